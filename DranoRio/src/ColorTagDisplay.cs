using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DranoRio
{
    /// <summary>
    /// Shows a tool's color tag: the tag's value (0: none) as a swatch of its RGB color and its hex code.
    /// </summary>
    public class ColorTagDisplay : StackPanel
    {
        private readonly Border mSwatch = new Border { Width = 16, Height = 16, BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Margin = new Thickness(0, 0, 4, 0) };
        private readonly TextBlock mCode = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
        private int mColorTagValue;

        public ColorTagDisplay()
        {
            Orientation = Orientation.Horizontal;
            Children.Add(mSwatch);
            Children.Add(mCode);
            ColorTagValue = 0;
        }

        public int ColorTagValue
        {
            get { return mColorTagValue; }
            set
            {
                mColorTagValue = value;
                if (value == 0)
                {
                    mSwatch.Background = Brushes.Transparent;
                    mCode.Text = string.Empty;
                }
                else
                {
                    mSwatch.Background = new SolidColorBrush(Color.FromRgb((byte)(value >> 16), (byte)(value >> 8), (byte)value));
                    mCode.Text = string.Format("{0:X6}", value & 0xFFFFFF);
                }
            }
        }
    }
}
