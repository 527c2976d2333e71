/*
 * A modal sign-in overlay: show fades in a shadow and a dialog panel, and hide, a tap on the
 * shadow or the back image fades them out again. Sign-in either goes to a provider method on
 * vars.mainp or, after the name, email and password entries pass checks, to vars.mainp.authNew.
 * When vars.powerstate is 1, every animation is skipped and the end values are set directly. The
 * once flag, set by show, lets only the first field focus after opening scroll the form.
 */
using System;
using System.Threading.Tasks;
using Social.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Social.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class authdialog : ContentView
    {
        public BoxView Shadow { get { return shadow; } }
        private double width, height;
        private Conference conf;
        private bool once;

        public authdialog()
        {
            InitializeComponent();
        }

		#region
		/// <summary>
		/// Sets the start pose first (opacity 0, dialog scale 1.1, scroll at top), then animates to
		/// shadow 0.7 and the dialog at full opacity and scale 1.
		/// </summary>
		public async Task show(Conference c)
		{
            once = true;
            conf = c;
			try
			{
				IsVisible = true;
				shadow.IsVisible = true;
				shadow.Opacity = 0;
				dialog.Opacity = 0;
				dialog.Scale = 1.1;
				sc.ScrollToAsync(0, 0, false);

				if (vars.powerstate != 1)
				{
					await shadow.FadeTo(0.7, 100);
				}
				// Set after the animation as well, so the end state holds even when the animation
				// was skipped.
				shadow.Opacity = 0.7;
                
				if (vars.powerstate != 1)
				{
					await Task.WhenAll(
						dialog.FadeTo(1, 150),
						dialog.ScaleTo(1, 100)
					);
				}
				dialog.Opacity = 1;
				dialog.Scale = 1;
			}
			catch
			{
			}
		}

		/// <summary>
		/// Writes each hash byte as two lowercase hex digits, so MD5's 16 bytes give a 32-character
		/// string.
		/// </summary>
		string GetMd5Hash(System.Security.Cryptography.MD5 md5Hash, string input)
		{
			byte[] data = md5Hash.ComputeHash(System.Text.Encoding.UTF8.GetBytes(input));

			System.Text.StringBuilder sBuilder = new System.Text.StringBuilder();

            for (int i = 0; i<data.Length; i++)
            {
				sBuilder.Append(data[i].ToString("x2"));
            }

			return sBuilder.ToString();
		}
        
		bool VerifyMd5Hash(System.Security.Cryptography.MD5 md5Hash, string input, string hash)
		{
			string hashOfInput = GetMd5Hash(md5Hash, input);

			// Case is ignored, so an uppercase hex hash such as "9E1..." matches the lowercase
			// text GetMd5Hash produces.
			StringComparer comparer = StringComparer.OrdinalIgnoreCase;

			if (comparer.Compare(hashOfInput, hash) == 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
        
		public async Task hide()
		{
			try
			{
				if (vars.powerstate != 1)
				{
					await Task.WhenAll(
						shadow.FadeTo(0, 150),
						dialog.FadeTo(0, 150),
						dialog.ScaleTo(0.9, 150)
					);
				}
				// The final values are set whether or not the fade ran, which leaves the view in
				// the state show expects as its start.
				shadow.Opacity = 0;
				dialog.Opacity = 0;
				dialog.Scale = 0.9;
				sc.ScrollToAsync(0, 0, false);
                shadow.IsVisible = false;
				IsVisible = false;
			}
			catch
			{
			}
		}
        
		private async void onShadow(object sender, EventArgs args)
		{
			await hide();
		}

		private async void onBack(object sender, EventArgs args)
		{
			Image img = (Image)sender;
			// The image stays disabled during the pulse and the hide, so repeated taps are ignored
			// until both finish.
			if (!img.IsEnabled) return;
			img.IsEnabled = false;
			if (vars.powerstate!=1)
			{
				await img.ScaleTo(0.9, 100);
				await img.ScaleTo(1, 100);
			}
            await hide();
			img.IsEnabled = true;
		}
		#endregion

		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);
			// Layout runs only when the size really changes: a wider-than-tall size gives row 1 a
			// 4* share, otherwise 1*.
			if (width != this.width || height != this.height)
			{
				this.width = width;
				this.height = height;

				if (width > height)
				{
					scrgrid.RowDefinitions[1].Height = new GridLength(4, GridUnitType.Star);
				}
				else
				{
					scrgrid.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
				}
			}
		}

		private void username_Focused(object sender, FocusEventArgs e)
		{
            // Only the first focus after show scrolls the username entry to the top; later focuses
            // leave the scroll position alone.
            if (once) sc.ScrollToAsync(username, ScrollToPosition.Start, true);
            once = false;
		}

		private void userpass_Focused(object sender, FocusEventArgs e)
		{
			if (once) sc.ScrollToAsync(username, ScrollToPosition.Start, true);
			once = false;
		}

		private void email_Focused(object sender, FocusEventArgs e)
		{
			if (once) sc.ScrollToAsync(username, ScrollToPosition.Start, true);
			once = false;
		}

		async void onyandex(object sender, EventArgs e)
		{
			ContentView cv = (sender as ContentView);
			// The same disable, pulse, call, re-enable pattern is used by each provider button, so
			// a second tap during the pulse does nothing.
			if (!cv.IsEnabled) return;
			cv.IsEnabled = false;
			if (vars.powerstate != 1)
			{
				await yandex.ScaleTo(0.9, 100);
				await yandex.ScaleTo(1, 100);
			}

            vars.mainp.authYandex();
            
			cv.IsEnabled = true;
		}

        async void onfacebook(object sender, EventArgs e)
        {
            ContentView cv = (sender as ContentView);
            if (!cv.IsEnabled) return;
            cv.IsEnabled = false;
            if (vars.powerstate != 1)
            {
                await facebook.ScaleTo(0.9, 100);
                await facebook.ScaleTo(1, 100);
            }

            vars.mainp.authFacebook();

            cv.IsEnabled = true;
        }

        async void ongoogle(object sender, EventArgs e)
        {
			ContentView cv = (sender as ContentView);
			if (!cv.IsEnabled) return;
			cv.IsEnabled = false;
			if (vars.powerstate != 1)
			{
				await google.ScaleTo(0.9, 100);
				await google.ScaleTo(1, 100);
			}

			vars.mainp.authGoogle();

            cv.IsEnabled = true;
        }
        

        async void onsocial(object sender, EventArgs e)
        {
            ContentView cv = (sender as ContentView);
            if (!cv.IsEnabled) return;
            cv.IsEnabled = false;
			if (vars.powerstate != 1)
			{
				await social.ScaleTo(0.9, 100);
				await social.ScaleTo(1, 100);
			}
			// A name shorter than 2 characters is cleared, focused and reported; the button is
			// re-enabled before returning so the user can try again.
			if (string.IsNullOrEmpty(uname.Text) || uname.Text.Length<2)
			{
				uname.Text = "";
				Device.BeginInvokeOnMainThread(async () =>
				{
                    uname.Focus();
					await vars.mp.DisplayAlert("", "Пожалуйста, введите ваше имя", "Ok");
				});
				cv.IsEnabled = true;
				return;
			}
			if (string.IsNullOrEmpty(uemail.Text) || uemail.Text.Length < 5 || uemail.Text.IndexOf("@") == -1)
			{
				uemail.Text = "";
				Device.BeginInvokeOnMainThread(async () =>
				{
					uemail.Focus();
					await vars.mp.DisplayAlert("", "Пожалуйста, введите ваш Email", "Ok");
				});
				cv.IsEnabled = true;
				return;
			}
			// A password shorter than 3 characters is rejected the same way as the fields above.
			if (string.IsNullOrEmpty(upass.Text) || upass.Text.Length < 3)
			{
				upass.Text = "";
				Device.BeginInvokeOnMainThread(async () =>
				{
					upass.Focus();
					await vars.mp.DisplayAlert("", "Пожалуйста, придумайте пароль", "Ok");
				});
				cv.IsEnabled = true;
				return;
			}


			// Reached only when all three checks pass.
			vars.mainp.authNew(uname.Text, uemail.Text, upass.Text);


			cv.IsEnabled = true;
		}
	}
}
