/*
 * Holds one label's text, font size and weight, position and maximum width, with no logic of its
 * own.
 */
using System.Windows;

namespace GalvaRia.UI
{
    /// <summary>
    /// Data class for bindings in ItemsControl.ItemsSource
    /// </summary>
    public class InImageLabel
    {
        public string Text { get; set; }
        public double FontSize { get; set; }
        public FontWeight FontWeight { get; set; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double MaxWidth { get; set; }
    }
}
