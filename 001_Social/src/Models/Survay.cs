/*
 * Wraps a single URL string for binding. Assigning a string with different content raises
 * PropertyChanged named URL, and an equal string raises nothing.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Social.Models
{
    /// <summary>
    /// Holds one survey link.
    /// </summary>
    public class Survay : INotifyPropertyChanged
    {
        private string url;

        public string URL
        {
            get { return url; }
            set
            {
                if (url != value)
                {
                    url = value;
                    OnPropertyChanged();
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName]string prop = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
        /// <summary>
        /// URL starts null.
        /// </summary>
        public Survay() { }
    }
}
