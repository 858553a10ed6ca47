// Stand-in for the FontAwesome.WPF package, which NuGet does not serve here. It holds only what the
// app's XAML uses: the xmlns mapping, the Spinner icon and the ImageAwesome control with Icon and
// Spin. The spinner is drawn with WPF geometry (no font file) and turns while Spin is true.
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

[assembly: XmlnsDefinition("http://schemas.fontawesome.io/icons/", "FontAwesome.WPF")]

namespace FontAwesome.WPF
{
    public enum FontAwesomeIcon
    {
        Spinner
    }

    public class ImageAwesome : Shape
    {
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
            "Icon", typeof(FontAwesomeIcon), typeof(ImageAwesome),
            new FrameworkPropertyMetadata(FontAwesomeIcon.Spinner, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty SpinProperty = DependencyProperty.Register(
            "Spin", typeof(bool), typeof(ImageAwesome), new PropertyMetadata(false, OnSpinChanged));

        private readonly RotateTransform rotation = new RotateTransform();

        public ImageAwesome()
        {
            Fill = Brushes.Black;
            Stretch = Stretch.Uniform;
            RenderTransformOrigin = new Point(0.5, 0.5);
            RenderTransform = rotation;
        }

        public FontAwesomeIcon Icon
        {
            get { return (FontAwesomeIcon)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public bool Spin
        {
            get { return (bool)GetValue(SpinProperty); }
            set { SetValue(SpinProperty, value); }
        }

        // Eight dots on a circle around (50, 50), so that the shape turns about its own centre.
        protected override Geometry DefiningGeometry
        {
            get
            {
                GeometryGroup dots = new GeometryGroup();
                for (int i = 0; i < 8; i++)
                {
                    double angle = i * Math.PI / 4;
                    Point center = new Point(50 + 38 * Math.Sin(angle), 50 - 38 * Math.Cos(angle));
                    dots.Children.Add(new EllipseGeometry(center, 10, 10));
                }
                return dots;
            }
        }

        private static void OnSpinChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RotateTransform rotation = ((ImageAwesome)d).rotation;
            if ((bool)e.NewValue)
            {
                rotation.BeginAnimation(RotateTransform.AngleProperty, new DoubleAnimation(0, 360, TimeSpan.FromSeconds(1))
                {
                    RepeatBehavior = RepeatBehavior.Forever
                });
            }
            else
            {
                rotation.BeginAnimation(RotateTransform.AngleProperty, null);
            }
        }
    }
}
