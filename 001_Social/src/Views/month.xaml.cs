/*
 * Code-behind for a page that lists conferences and drives each row's interactive parts: sign-up,
 * expanding a details area with a map, and tap animations on icons. The constructor binds an
 * anonymous object whose commands route XAML events to the handlers below. The handlers share the
 * global `vars` state: `powerstate` 1 skips animations, and the sign-in state chooses the sign-up
 * path. Each handler sets a flag on entry and clears it on exit, so repeated taps are ignored.
 */
namespace Social.Views {
	using System;
	using System.Net.Http;
	using System.Runtime.CompilerServices;
	using System.Threading.Tasks;
	using System.Xml.XPath;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;
	
	
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class month : global::Xamarin.Forms.ContentPage {
		
		private int ExpandPartHeight;
		
		public ListView monthConferenceList {
			get { return this.conferenceList; }
		}
		
		public month() {
			double size_factor = 1;
			// Font scale is 0.95 on Android, 0.8 on iOS and 1 elsewhere.
			if(Device.RuntimePlatform=="Android")size_factor=0.95;
			if(Device.RuntimePlatform=="iOS")size_factor=0.8;
			this.BindingContext=new {FontSizeFactor=size_factor,
									TitleFactor=1,
									OnClickexpand=new Command(o=>OnClickexpand(o)),
									animexpand=new Command(o=>animexpand(o)),
									onsignevent=new Command(o=>OnSignEvent(o)),
									onprogram=new Command(o=>onProgram(o)),
									onusers=new Command(o=>onUsers(o)),
									oncontacts=new Command(o=>onContacts(o))};
			// The binding context is assigned before the XAML loads, so bindings created here
			// already find the commands.
			this.InitializeComponent();
		}
		
		public async void OnSignEvent(Object param) {
			Grid g=param as Grid;
			vars.cureventbutton=g;
			Models.Conference c=g.BindingContext as Models.Conference;
			// `Locked` stops a second tap from starting another sign-up while the first awaits.
			if(c.Locked)return;
			c.Locked=true;
			//обработка кнопки Участвую
			if(vars.powerstate!=1){
				try{
					await g.ScaleTo(0.9d, 100);
					await g.ScaleTo(1, 100);
				}catch{}
			}
			// A known email signs up directly; otherwise the auth dialog is shown for this
			// conference.
			if (vars.userinfo!=null && !string.IsNullOrEmpty(vars.userinfo.email)){
				await vars.mp.performsign();
			}else{
				vars.mp.initauthdialog();
				await vars.mp.authdialog.show(c);
			}
			c.Locked=false;
		}
		public async void OnClickexpand(Object param) {
			var g = param as Grid;
			ViewCell vcell = g.Parent as ViewCell;
			Models.Conference C=g.BindingContext as Models.Conference;
			// Integer division: a 100-character overview gives 100/40 = 2, then 2 × 18 = 36, so
			// `ExpandPartHeight` is 330 + 36 − 140 = 226.
			C.Label_h=C.Overview.Length/40*18;
			ExpandPartHeight=330+C.Label_h-140;
			C.Expand_h=ExpandPartHeight;
			// Row 9 holds the expandable part. A height under the target minus 5 counts as
			// collapsed and is animated open over 400 ms; otherwise it is animated shut.
			if ((g.RowDefinitions[9].Height.Value) < ExpandPartHeight - 5) {
				C.ConfMap.Opacity=0.10f;
				g.RowDefinitions[9].Height = new GridLength(0, GridUnitType.Absolute);
				await g.RowResizeHeightWithCell(9,ExpandPartHeight,400,vcell);
				// After the animation, the exact height is set so the row ends at its final size.
				g.RowDefinitions[9].Height = new GridLength(ExpandPartHeight, GridUnitType.Absolute);
				C.Expanded = true;
			} else {
				C.ConfMap.Opacity=0;
				g.RowDefinitions[9].Height = new GridLength(ExpandPartHeight, GridUnitType.Absolute);
				await g.RowResizeHeightWithCell(9,-ExpandPartHeight,400,vcell);
				g.RowDefinitions[9].Height = new GridLength(0, GridUnitType.Absolute);
				C.Expanded = false;
			}
			if(C.Expanded){
				// Coordinates are parsed with the invariant culture so a dot decimal separator
				// works on any locale. The map first shows a 0.02-mile radius, then widens to 0.3
				// miles.
				Xamarin.Forms.Maps.MapSpan ms=Xamarin.Forms.Maps.MapSpan.FromCenterAndRadius(new Xamarin.Forms.Maps.Position(Convert.ToDouble(C.Lat, System.Globalization.CultureInfo.InvariantCulture),Convert.ToDouble(C.Lon, System.Globalization.CultureInfo.InvariantCulture)),Xamarin.Forms.Maps.Distance.FromMiles(0.02));
				Xamarin.Forms.Maps.MapSpan ms2=Xamarin.Forms.Maps.MapSpan.FromCenterAndRadius(new Xamarin.Forms.Maps.Position(Convert.ToDouble(C.Lat, System.Globalization.CultureInfo.InvariantCulture),Convert.ToDouble(C.Lon, System.Globalization.CultureInfo.InvariantCulture)),Xamarin.Forms.Maps.Distance.FromMiles(0.3));
				Xamarin.Forms.Maps.Map m=(C.ConfMap as Grid).Children[0] as Xamarin.Forms.Maps.Map;
				try{
					m.MoveToRegion(ms);
				}catch{}
				Device.BeginInvokeOnMainThread(async ()=>{
					try{
						if(vars.powerstate!=1){
							await C.ConfMap.FadeTo(1, 250);
						}
						C.ConfMap.Opacity=1;
						// After a 3-second pause, the map zooms out to the wider region.
						await Task.Delay(3000);
						m.MoveToRegion(ms2);
					}catch{}
				});
			}
		}
		
		public async void onProgram(Object param) {
			Image img=(Image)param;
			// `IsEnabled` acts as the re-entry guard. The icon ends transparent at scale 1 whether
			// or not it was animated.
			if(img.IsEnabled==false)return;
			img.IsEnabled=false;
			if(vars.powerstate!=1){
				await img.FadeTo(0.5, 100);
				await Task.WhenAll(
					img.FadeTo(0, 100),
					img.ScaleTo(1.5, 100)
				);
			}
			img.Scale=1;
			img.Opacity=0;
			img.IsEnabled=true;
		}
		public async void onUsers(Object param) {
			Image img=(Image)param;
			if(img.IsEnabled==false)return;
			img.IsEnabled=false;
			if(vars.powerstate!=1){
				await img.FadeTo(0.5, 100);
				await Task.WhenAll(
					img.FadeTo(0, 100),
					img.ScaleTo(1.5, 100)
				);
			}
			img.Scale=1;
			img.Opacity=0;
			img.IsEnabled=true;
		}
		public async void onContacts(Object param) {
			Image img=(Image)param;
			if(img.IsEnabled==false)return;
			img.IsEnabled=false;
			if(vars.powerstate!=1){
				await img.FadeTo(0.5, 100);
				await Task.WhenAll(
					img.FadeTo(0, 100),
					img.ScaleTo(1.5, 100)
				);
			}
			img.Scale=1;
			img.Opacity=0;
			img.IsEnabled=true;
		}
		
		private async void animexpand(Object param){
			Image img=param as Image;
			if(img.IsEnabled==false)return;
			img.IsEnabled=false;
			// Each tap flips the image between 0 and 180 degrees about the X axis.
			if(img.RotationX!=0.0f){
				await img.RotateXTo(0,150,Easing.SinInOut);
			}else{
				await img.RotateXTo(180,150,Easing.SinInOut);
			}
			img.IsEnabled=true;
		}
		
		void conferenceList_ItemSelected(System.Object sender, Xamarin.Forms.SelectedItemChangedEventArgs e) {
			if(sender==null) return;
			// Clearing the selection lets the same row raise the event again on the next tap.
			try{((ListView)sender).SelectedItem=null;}catch{}
		}
	}
}
