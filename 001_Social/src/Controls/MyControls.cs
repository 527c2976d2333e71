/*
 * Custom Xamarin Forms controls: an empty ScrollView subclass, an Entry with a bindable integer
 * CursorType that defaults to 0, and a Label whose FontSize is recomputed from two bindable
 * properties.
 */
using Xamarin.Forms;

namespace Social
{
    public class MyScrollView : ScrollView
    {
    }

    public class MyEntry : Entry
    {
        public static readonly BindableProperty CursorTypeProperty =
            BindableProperty.Create(nameof(CursorType), typeof(int), typeof(MyEntry), 0);

        public int CursorType
        {
            get { return (int)GetValue(CursorTypeProperty); }
            set { SetValue(CursorTypeProperty, value); }
        }
    }

    /// <summary>
    /// A label whose font size is the named size times FontSizeFactor.
    /// </summary>
    public class MyLabel : Label
    {
        public static readonly BindableProperty NamedFontSizeProperty =
            BindableProperty.Create(nameof(NamedFontSize), typeof(NamedSize), typeof(MyLabel), NamedSize.Default,
                propertyChanged: (b, o, n) => ((MyLabel)b).updatesize());

        public static readonly BindableProperty FontSizeFactorProperty =
            BindableProperty.Create(nameof(FontSizeFactor), typeof(double), typeof(MyLabel), 1.0,
                propertyChanged: (b, o, n) => ((MyLabel)b).updatesize());

        public NamedSize NamedFontSize
        {
            get { return (NamedSize)GetValue(NamedFontSizeProperty); }
            set { SetValue(NamedFontSizeProperty, value); }
        }

        public double FontSizeFactor
        {
            get { return (double)GetValue(FontSizeFactorProperty); }
            set { SetValue(FontSizeFactorProperty, value); }
        }

        /// <summary>
        /// Runs only from the two propertyChanged callbacks, and Xamarin calls those only when a
        /// value actually changes, so a MyLabel with neither property changed keeps the Label's own
        /// FontSize. After a change, a NamedFontSize that resolves to 14 with a FontSizeFactor of
        /// 1.5 gives a FontSize of 21. A FontSize set directly is overwritten on the next change of
        /// either property.
        /// </summary>
        void updatesize()
        {
            FontSize = Device.GetNamedSize(NamedFontSize, this) * FontSizeFactor;
        }
    }
}
