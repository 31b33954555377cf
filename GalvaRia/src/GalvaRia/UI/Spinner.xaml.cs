/*
 * Draws a circular spinner with a check mark, where all geometry is computed from Diameter
 * (default 80). The constructor sets RootLayout's DataContext to the control itself, so the XAML
 * binds straight to these read-only geometry properties, and Complete and Text sit next to them
 * for binding. At the default size the outer radius is 40, the inner radius 34 and the stroke 6,
 * so the ring and the check mark have the same width.
 */
using System.Windows;
using System.Windows.Controls;

namespace GalvaRia.UI
{
    public partial class Spinner : UserControl
    {
        /// <summary>
        /// Stroke width as a fraction of the diameter: 80 × 0.075 = 6.
        /// </summary>
        private const double ThicknessPercent = 0.075;
        private const double CheckLengthPercent = 0.25;

        /// <summary>
        /// These points are relative to the origin of the control.
        /// </summary>
        public static readonly Point GradientTopStart = new Point(0.075, 0.1);
        /// <summary>
        /// The 0.075 and 0.925 coordinates leave the same fractional margin as ThicknessPercent on
        /// each side.
        /// </summary>
        public static readonly Point GradientTopEnd = new Point(0.925, 0.1);
        public static readonly Point GradientBottomStart = new Point(0.075, 0.9);
        public static readonly Point GradientBottomEnd = new Point(0.925, 0.9);

        public static readonly DependencyProperty DiameterProperty = DependencyProperty.Register("Diameter", typeof(double), typeof(Spinner), new PropertyMetadata(80.0));
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(Spinner), new PropertyMetadata(string.Empty));
        /// <summary>
        /// Defaults to false.
        /// </summary>
        public static readonly DependencyProperty CompleteProperty = DependencyProperty.Register("Complete", typeof(bool), typeof(Spinner), new PropertyMetadata(false));

        public Spinner()
        {
            InitializeComponent();
            RootLayout.DataContext = this;
        }

        public double Diameter { get { return (double)GetValue(DiameterProperty); } set { SetValue(DiameterProperty, value); } }
        public string Text { get { return GetValue(TextProperty) as string; } set { SetValue(TextProperty, value); } }

        public bool Complete { get { return (bool)GetValue(CompleteProperty); } set { SetValue(CompleteProperty, value); } }

        public double OuterRadius { get { return Diameter * 0.5; } }
        /// <summary>
        /// 0.5 − 0.425 = 0.075 of the diameter, so the ring width equals CheckThickness.
        /// </summary>
        public double InnerRadius { get { return Diameter * 0.425; } }

        public Point SpinnerCenter { get { return new Point(OuterRadius, OuterRadius); } }
        public Rect SpinnerRect { get { return new Rect(0, 0, Diameter, Diameter); } }

        public double CheckThickness { get { return Diameter * ThicknessPercent; } }
        /// <summary>
        /// At diameter 80 the check runs from Start (38, 4) down-left to Mid (18, 24), then half as
        /// far up-left to End (8, 14).
        /// </summary>
        public Point CheckStart { get { return new Point(Diameter * 0.475, Diameter * 0.05); } }
        public Point CheckMid { get { return new Point(CheckStart.X - Diameter * CheckLengthPercent, CheckStart.Y + Diameter * CheckLengthPercent); } }
        public Point CheckEnd { get { return new Point(CheckMid.X - Diameter * CheckLengthPercent * 0.5, CheckMid.Y - Diameter * CheckLengthPercent * 0.5); } }
    }
}
