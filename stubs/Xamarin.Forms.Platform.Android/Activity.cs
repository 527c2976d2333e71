// Stand-in for Xamarin.Forms.Platform.Android (Android is not here): the activity that hosts a
// Forms application, and the platform's part for its pages: layout, Appearing and Disappearing,
// renderers, alerts and the Back key.
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.OS;
using Android.Support.V7.App;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AppCompatActivity
    {
        Application application;
        bool started;
        bool resumed;

        protected void LoadApplication(Application application)
        {
            this.application = application ?? throw new ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (sender, args) =>
            {
                // only the alerts of this activity's own pages
                Element root = sender;
                while (root.Parent != null) root = root.Parent;
                if (root == application) Platform.ShowAlert(args);
            });
            application.DescendantAdded += (s, e) => Platform.Attach(e.Element);
            application.PropertyChanging += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage) && application.MainPage != null)
                    Platform.Disappear(application.MainPage);
            };
            application.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage)) Platform.Show(application.MainPage);
            };
            foreach (var e in application.Descendants()) Platform.Attach(e);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (application == null || started) return;
            started = true;
            application.SendStart();
        }

        /// <summary>
        /// The pages come on screen when the activity first resumes, after the application has
        /// started.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (application == null || resumed) return;
            resumed = true;
            Platform.Show(application.MainPage);
        }

        protected override void OnDestroy()
        {
            if (application?.MainPage != null) Platform.Disappear(application.MainPage);
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            base.OnDestroy();
        }

        /// <summary>
        /// Back goes to the app's pages first; when none takes it, the activity finishes.
        /// </summary>
        public override void OnBackPressed()
        {
            if (application?.MainPage != null && application.MainPage.SendBackButtonPressed()) return;
            base.OnBackPressed();
        }
    }

    public interface IVisualElementRenderer
    {
        VisualElement Element { get; }
        void SetElement(VisualElement element);
    }

    public static class Platform
    {
        static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> renderers =
            new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();

        public static IVisualElementRenderer GetRenderer(VisualElement element) =>
            renderers.TryGetValue(element, out var r) ? r : null;

        /// <summary>
        /// An element joins the screen: it is enabled for the platform, gets the renderer
        /// registered for its type, and its pages are followed.
        /// </summary>
        internal static void Attach(Element element)
        {
            if (!(element is VisualElement ve)) return;
            ve.IsPlatformEnabled = true;
            if (GetRenderer(ve) == null)
            {
                var type = Registrar.Registered.GetHandlerTypeForObject(ve);
                if (type != null && typeof(IVisualElementRenderer).IsAssignableFrom(type))
                {
                    var r = (IVisualElementRenderer)Activator.CreateInstance(type);
                    renderers.Add(ve, r);
                    r.SetElement(ve);
                }
            }
            if (element is NavigationPage nav)
            {
                nav.Pushed += (s, e) =>
                {
                    var stack = nav.Navigation.NavigationStack;
                    if (stack.Count > 1) Disappear(stack[stack.Count - 2]);
                    Show(e.Page);
                };
                nav.Popped += (s, e) =>
                {
                    Disappear(e.Page);
                    Show(nav.CurrentPage);
                };
            }
        }

        /// <summary>
        /// A page comes on screen: laid out on the whole screen and sent Appearing, with the page
        /// it shows inside.
        /// </summary>
        internal static void Show(Page page)
        {
            if (page == null) return;
            var size = Device.Info.ScaledScreenSize;
            page.IsPlatformEnabled = true;
            page.Layout(new Rectangle(0, 0, size.Width, size.Height));
            Appear(page);
        }

        /// <summary>
        /// A page is shown, then sent Appearing; a NavigationPage shows its current page first,
        /// since that page's Appearing may already push another.
        /// </summary>
        static void Appear(Page page)
        {
            if (page is NavigationPage nav) Appear(nav.CurrentPage);
            if (!(page is NavigationPage) && !(page is FlyoutPage))
                global::Android.Host.Show(page.GetType().FullName + (string.IsNullOrWhiteSpace(page.Title) ? "" : " \"" + page.Title + "\""));
            page.SendAppearing();
            if (page is FlyoutPage flyout)
            {
                Appear(flyout.Flyout);
                Appear(flyout.Detail);
            }
        }

        internal static void Disappear(Page page)
        {
            if (page == null) return;
            page.SendDisappearing();
            if (page is NavigationPage nav) Disappear(nav.CurrentPage);
            if (page is FlyoutPage flyout)
            {
                Disappear(flyout.Flyout);
                Disappear(flyout.Detail);
            }
        }

        /// <summary>
        /// An alert goes to the phone; the button chosen there answers it.
        /// </summary>
        internal static void ShowAlert(AlertArguments args)
        {
            var buttons = new[] { args.Accept, args.Cancel }.Where(b => b != null).ToArray();
            new global::Android.App.AlertDialog(args.Title, args.Message, buttons,
                n => args.SetResult(args.Accept != null && n == 0)).Show();
        }
    }

    /// <summary>
    /// The native scroll view of a ScrollView: it carries out the element's scroll requests and
    /// reports them finished.
    /// </summary>
    public class ScrollViewRenderer : global::Android.Views.ViewGroup, IVisualElementRenderer
    {
        public ScrollView Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        public void SetElement(VisualElement element)
        {
            var old = Element;
            if (old != null) old.ScrollToRequested -= onscrollrequested;
            Element = (ScrollView)element;
            RemoveAllViews();
            if (Element != null)
            {
                Element.ScrollToRequested += onscrollrequested;
                AddView(new global::Android.Views.ViewGroup());
            }
            OnElementChanged(new VisualElementChangedEventArgs(old, Element));
        }

        protected virtual void OnElementChanged(VisualElementChangedEventArgs e)
        {
        }

        void onscrollrequested(object sender, ScrollToRequestedEventArgs e)
        {
            var view = Element;
            Device.BeginInvokeOnMainThread(() =>
            {
                Point p = e.Mode == ScrollToMode.Element
                    ? view.GetScrollPositionForElement((VisualElement)e.Element, e.Position)
                    : new Point(e.ScrollX, e.ScrollY);
                view.SetScrolledPosition(Math.Max(0, p.X), Math.Max(0, p.Y));
                view.SendScrollFinished();
            });
        }
    }
}
