// Stand-in for CarouselView.FormsPlugin (not served by NuGet here): a horizontal pager of views.
// Only the members that Social calls. A change of Position is taken as a finished swipe.
using System;
using System.Collections;
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
    public enum CarouselViewOrientation { Horizontal }

    public enum ScrollDirection { Left, Right }

    public class PositionSelectedEventArgs : EventArgs
    {
        public int NewValue { get; set; }
    }

    public class ScrolledEventArgs : EventArgs
    {
        /// <summary>
        /// How far the swipe has gone, in per cent.
        /// </summary>
        public double NewValue { get; set; }
        public ScrollDirection Direction { get; set; }
    }

    /// <summary>
    /// Each item of ItemsSource is a view and one page of the carousel; all pages share the
    /// carousel's bounds.
    /// </summary>
    public class CarouselViewControl : Layout<View>
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CarouselViewControl), null,
                propertyChanged: (b, o, n) => ((CarouselViewControl)b).fillpages());
        public static readonly BindableProperty PositionProperty =
            BindableProperty.Create(nameof(Position), typeof(int), typeof(CarouselViewControl), 0, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((CarouselViewControl)b).swiped((int)o, (int)n));
        /// <summary>
        /// IsSwipeEnabled, ShowArrows and ShowIndicators are only stored in this stub, which draws
        /// no arrows or indicators and takes no touch input, unlike the plugin.
        /// </summary>
        public static readonly BindableProperty IsSwipeEnabledProperty =
            BindableProperty.Create(nameof(IsSwipeEnabled), typeof(bool), typeof(CarouselViewControl), true);
        public static readonly BindableProperty ShowArrowsProperty =
            BindableProperty.Create(nameof(ShowArrows), typeof(bool), typeof(CarouselViewControl), false);
        public static readonly BindableProperty ShowIndicatorsProperty =
            BindableProperty.Create(nameof(ShowIndicators), typeof(bool), typeof(CarouselViewControl), false);
        public static readonly BindableProperty OrientationProperty =
            BindableProperty.Create(nameof(Orientation), typeof(CarouselViewOrientation), typeof(CarouselViewControl), CarouselViewOrientation.Horizontal);

        public event EventHandler<PositionSelectedEventArgs> PositionSelected;
        public event EventHandler<ScrolledEventArgs> Scrolled;

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public int Position
        {
            get { return (int)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        public bool IsSwipeEnabled
        {
            get { return (bool)GetValue(IsSwipeEnabledProperty); }
            set { SetValue(IsSwipeEnabledProperty, value); }
        }

        public bool ShowArrows
        {
            get { return (bool)GetValue(ShowArrowsProperty); }
            set { SetValue(ShowArrowsProperty, value); }
        }

        public bool ShowIndicators
        {
            get { return (bool)GetValue(ShowIndicatorsProperty); }
            set { SetValue(ShowIndicatorsProperty, value); }
        }

        public CarouselViewOrientation Orientation
        {
            get { return (CarouselViewOrientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// Items that are not views are dropped, and this stub has no ItemTemplate, unlike the
        /// plugin, which builds pages from a template.
        /// </summary>
        void fillpages()
        {
            Children.Clear();
            if (ItemsSource == null) return;
            foreach (var item in ItemsSource)
            {
                if (item is View v) Children.Add(v);
            }
        }

        /// <summary>
        /// Every change of Position raises Scrolled exactly once, with NewValue 100; the plugin
        /// instead reports progress during a swipe.
        /// </summary>
        void swiped(int oldpos, int newpos)
        {
            Scrolled?.Invoke(this, new ScrolledEventArgs
            {
                NewValue = 100,
                Direction = newpos > oldpos ? ScrollDirection.Right : ScrollDirection.Left
            });
            PositionSelected?.Invoke(this, new PositionSelectedEventArgs { NewValue = newpos });
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            foreach (var v in Children) LayoutChildIntoBoundingRegion(v, new Rectangle(x, y, width, height));
        }
    }
}
