using System;

using Xamarin.Forms;
using Gestures;
using Xamarin.Essentials;
using Social.Components;
using Social.Model;
using static Social.Model.Model;

namespace Social.Views
{
	/// <summary>
	/// Parallel arrays describing month tab headers, one index per month.
	/// </summary>
	public struct tabbedheader
	{
		public DateTime[] mymonths;
		public Image[] menu, alert;
		public MyLabel[] cap;
	}
}
