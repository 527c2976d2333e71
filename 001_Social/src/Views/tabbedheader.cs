/*
 * Holds an array of dates alongside arrays of menu images, alert images and caption labels.
 */
using System;

using Xamarin.Forms;
using Xamarin.Essentials;
using Social.Components;

namespace Social.Views
{
	public struct tabbedheader
	{
		public DateTime[] mymonths;
		public Image[] menu, alert;
		public MyLabel[] cap;
	}
}
