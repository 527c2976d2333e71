/*
 * Builds a header view whose binding context carries an onMenu command and a platform TitleFactor,
 * then exposes the caption, menu and alert elements. On Android and iOS it also pushes the caption
 * down by a fixed top margin.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Social.Components
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class monthelem : ContentView
	{
		public delegate void method(object param);

		public MyLabel caption
		{
			get { return cap; }
		} 
		public Image Menu
		{
			get { return menu; }
		}
		public Image Alert
		{
			get { return alert; }
		}


		public monthelem(method m)
		{
			double fa = 1;
			if (Device.RuntimePlatform == "Android") fa = 0.95;
			if (Device.RuntimePlatform == "iOS") fa = 0.8;
            
			// onMenu passes its command parameter straight to the constructor's callback;
			// TitleFactor is 0.95 on Android, 0.8 on iOS and 1 elsewhere.
			this.BindingContext = new
			{
				onMenu = new Command(o => { m(o);
				}),
				TitleFactor = fa
			};

			InitializeComponent();

			if (Device.RuntimePlatform == "Android")cap.Margin = new Thickness(0, 10, 0, 0);

			if (Device.RuntimePlatform == "iOS")cap.Margin=new Thickness(0,16,0,0);

		}            
	}
}
