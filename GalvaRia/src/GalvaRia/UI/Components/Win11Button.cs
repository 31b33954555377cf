/*
 * A Button subclass whose look is chosen by the Variant dependency property. When the property
 * changes, the button's resource dictionary source is replaced with the theme XAML named after the
 * variant. The static constructor points the default style key at Win11Button itself, so WPF looks
 * up a style for this type rather than for Button.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace GalvaRia.UI.Components
{
    /// <summary> A button look; each member names its theme file under UI/Components/Themes. </summary>
    public enum Variant { LightStandard }

    public class Win11Button : Button
    {
        /// <summary>
        /// WPF calls OnThemeChanged only when the effective value changes, so a button left at the
        /// default LightStandard loads no theme file through the callback.
        /// </summary>
        public static readonly DependencyProperty VariantProperty =
            DependencyProperty.Register(
                "Variant",
                typeof(Variant),
                typeof(Win11Button),
                new PropertyMetadata(
                    Variant.LightStandard,
                    new PropertyChangedCallback(OnThemeChanged)
                )
            );

        [System.ComponentModel.Bindable(true)]
        public Variant Variant
        {
            get { return (Variant)GetValue(VariantProperty); }
            set { SetValue(VariantProperty, value); }
        }

        static Win11Button()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(Win11Button),
                new FrameworkPropertyMetadata(typeof(Win11Button))
            );
        }

        #region Callbacks
        protected static void OnThemeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender == null || e.NewValue == e.OldValue)
            {
                return;
            }
            Win11Button obj = sender as Win11Button;

            // For Variant.LightStandard this builds the relative URI
            // "UI/Components/Themes/LightStandard.xaml".
            System.Text.StringBuilder resourceURI = new System.Text.StringBuilder("UI/Components/Themes/");
            resourceURI.Append(obj.Variant.ToString());
            resourceURI.Append(".xaml");
            obj.Resources.Source = new Uri(resourceURI.ToString(), UriKind.Relative);
        }

        #endregion Callbacks
    }
}
