/*
 * Android renderer for MyScrollView that hides the scroll bars of the native view and of its first
 * child. It subscribes to the Forms element's PropertyChanged event and turns the bars off again
 * on every property change, so they stay off after the element is updated.
 */
using System.ComponentModel;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Social.MyScrollView), typeof(Social.Droid.ScrollViewExRenderer))]
namespace Social.Droid
{
    public class ScrollViewExRenderer : ScrollViewRenderer
    {
        protected override void OnElementChanged(VisualElementChangedEventArgs e)
        {
            base.OnElementChanged(e);

            try
            {
                if (Element == null)
                    return;

                // Unsubscribing from the previous element stops a reused renderer from reacting to
                // an element it no longer displays.
                if (e.OldElement != null)
                    e.OldElement.PropertyChanged -= this.OnElementPropertyChanged;

                e.NewElement.PropertyChanged += this.OnElementPropertyChanged;
            }
            catch
            { }
        }

        protected void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                this.HorizontalScrollBarEnabled = false;
                this.VerticalScrollBarEnabled = false;
                // Only index 0 is handled. Checking ChildCount first prevents GetChildAt from
                // returning null before any content has been added.
                if (this.ChildCount > 0)
                {
                    this.GetChildAt(0).HorizontalScrollBarEnabled = false;
                    this.GetChildAt(0).VerticalScrollBarEnabled = false;
                }
            }
            catch
            { }
        }
    }
}
