/*
 * An ItemsControl that adds a bindable Compact flag, defaulting to false; nothing in this class
 * reads the flag, so any layout effect must come from a style or template.
 */
using System.Windows;
using System.Windows.Controls;

namespace GalvaRia.UI.Components
{
    public class Win11ButtonGroup : ItemsControl
    {
        public static readonly DependencyProperty CompactProperty =
            DependencyProperty.Register(
                "Compact",
                typeof(bool),
                typeof(Win11ButtonGroup),
                new PropertyMetadata(false)
            );

        [System.ComponentModel.Bindable(true)]
        public bool Compact
        {
            get { return (bool)GetValue(CompactProperty); }
            set { SetValue(CompactProperty, value); }
        }
    }
}
