using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DranoRio
{
    /// <summary>
    /// A border whose child can be zoomed and panned: setting the child gives it a scale and a
    /// translate transform (GetScaleTransform/GetTranslateTransform find them), which the window's
    /// mouse handlers change; Reset returns the child to its fitted size and place.
    /// </summary>
    public class ZoomBorder : Border
    {
        public override UIElement Child
        {
            get { return base.Child; }
            set
            {
                if (value != null && value != base.Child)
                {
                    var group = new TransformGroup();
                    group.Children.Add(new ScaleTransform());
                    group.Children.Add(new TranslateTransform());
                    value.RenderTransform = group;
                    value.RenderTransformOrigin = new Point(0.0, 0.0);
                }
                base.Child = value;
            }
        }

        public static ScaleTransform GetScaleTransform(UIElement element)
        {
            return ((TransformGroup)element.RenderTransform).Children.OfType<ScaleTransform>().First();
        }

        public static TranslateTransform GetTranslateTransform(UIElement element)
        {
            return ((TransformGroup)element.RenderTransform).Children.OfType<TranslateTransform>().First();
        }

        /// <summary>
        /// Scale 1, no offset.
        /// </summary>
        public void Reset()
        {
            if (Child == null || !(Child.RenderTransform is TransformGroup))
            {
                return;
            }
            var scale = GetScaleTransform(Child);
            scale.ScaleX = 1.0;
            scale.ScaleY = 1.0;
            var translate = GetTranslateTransform(Child);
            translate.X = 0.0;
            translate.Y = 0.0;
        }
    }
}
