// Stand-in for Xamarin.Forms.Platform.Android (Android is not here): Forms.Init, the renderer
// attribute and Forms' platform services on the stand-in phone's main thread.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.ScrollView), typeof(ScrollViewRenderer))]

namespace Xamarin.Forms
{
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public class VisualElementChangedEventArgs : ElementChangedEventArgs<VisualElement>
    {
        public VisualElementChangedEventArgs(VisualElement oldElement, VisualElement newElement) : base(oldElement, newElement)
        {
        }
    }

    public static class Forms
    {
        /// <summary>
        /// The activity that called Init.
        /// </summary>
        public static Context Context { get; private set; }
        static bool initialized;

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            if (initialized) return;
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            // Always Phone in this stub; Xamarin.Forms on Android picks Tablet when the smallest
            // screen width is 600 dp or more.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            initialized = true;
        }
    }

    sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        /// <summary>
        /// Empty in this stub; Xamarin.Forms on Android returns the styles behind Device.Styles,
        /// such as BodyStyle and TitleStyle.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// A phone screen of 360 by 640 units at three pixels a unit.
    /// </summary>
    sealed class AndroidDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);
        /// <summary>
        /// Fixed in this stub; Xamarin.Forms on Android reads these sizes from the device's display
        /// metrics.
        /// </summary>
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    sealed class AndroidPlatformServices : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();
        readonly Handler handler = new Handler(Looper.MainLooper);

        public bool IsInvokeRequired => Thread.CurrentThread != Looper.MainLooper.Thread;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// Always Light in this stub; Xamarin.Forms on Android follows the device's night mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => handler.Post(action);

        public Ticker CreateTicker() => new LooperTicker(handler);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        /// <summary>
        /// Android's text sizes in scaled units.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Throws in this stub; Xamarin.Forms on Android returns the app's isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        public void OpenUriAction(Uri uri) =>
            Forms.Context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri.OriginalString)));

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            long ms = (long)interval.TotalMilliseconds;
            void tick()
            {
                if (callback()) handler.PostDelayed(tick, ms);
            }
            handler.PostDelayed(tick, ms);
        }

        public void QuitApplication() => (Forms.Context as Android.App.Activity)?.FinishAffinity();

        /// <summary>
        /// The size a native view asks for: text by its length and font size, anything else a
        /// 40-unit square.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // Estimated from the text in this stub; Xamarin.Forms on Android measures the
            // element's native view.
            string text = null; double font = 14;
            if (view is Label l) { text = l.Text; font = l.FontSize; }
            else if (view is Entry e) { text = e.Text ?? e.Placeholder; font = e.FontSize; }
            else if (view is Button b) { text = b.Text; font = b.FontSize; }
            if (text == null) return new SizeRequest(new Size(40, 40));
            double w = text.Length * font * 0.55, h = font * 1.3;
            if (!double.IsInfinity(widthConstraint) && w > widthConstraint && widthConstraint > 0)
            {
                h *= Math.Ceiling(w / widthConstraint);
                w = widthConstraint;
            }
            return new SizeRequest(new Size(w, h));
        }
    }

    /// <summary>
    /// The animation clock: a frame every 16 ms on the main thread while animations run.
    /// </summary>
    sealed class LooperTicker : Ticker
    {
        readonly Handler handler;
        int generation;

        public LooperTicker(Handler handler)
        {
            this.handler = handler;
        }

        protected override void EnableTimer()
        {
            int g = ++generation;
            void frame()
            {
                if (g != generation) return;
                SendSignals();
                if (g == generation) handler.PostDelayed(frame, 16);
            }
            handler.PostDelayed(frame, 16);
        }

        protected override void DisableTimer()
        {
            generation++;
        }
    }
}
