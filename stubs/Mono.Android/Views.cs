// Stand-in for Android.Views (Mono.Android is not served here): the window and its layout flags,
// and views with the scroll-bar flags.
using System;
using System.Collections.Generic;

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags
    {
        Fullscreen = 0x400,
    }

    public class WindowManagerLayoutParams
    {
        public WindowManagerFlags Flags { get; set; }
    }

    public class Window
    {
        WindowManagerLayoutParams attributes = new WindowManagerLayoutParams();

        /// <summary>
        /// Setting the attributes applies them: the status bar hides while Fullscreen is set.
        /// </summary>
        public WindowManagerLayoutParams Attributes
        {
            get { return new WindowManagerLayoutParams { Flags = attributes.Flags }; }
            set
            {
                attributes = new WindowManagerLayoutParams { Flags = value.Flags };
                Host.StatusBarHidden = (value.Flags & WindowManagerFlags.Fullscreen) != 0;
            }
        }
    }

    public class View
    {
        public bool HorizontalScrollBarEnabled { get; set; } = true;
        public bool VerticalScrollBarEnabled { get; set; } = true;
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public int ChildCount => children.Count;

        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

        public void AddView(View child) => children.Add(child);

        public void RemoveAllViews() => children.Clear();
    }
}
