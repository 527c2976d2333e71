/*
 * Bindable record for one topic within a conference day, carrying display times, title,
 * description, place, date, an integer flag and a color. Each property setter raises
 * PropertyChanged under its own name, and only on a real change. Two raw time values are public
 * fields instead of properties, so they sit outside change notification.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Social.Models
{
    public class Topic : INotifyPropertyChanged
    {
        private int topic_id;
        private int conference_day_id;
        private string time_beg;
        private string time_end;
        /// <summary>
        /// Public fields, not properties. Assigning them raises no PropertyChanged and does not
        /// touch Time_beg or Time_end, which must be set on their own.
        /// </summary>
        public string time_begRAW;
        public string time_endRAW;
        /// <summary>
        /// Not computed from the start and end times; changing Time_beg or Time_end leaves Time_all
        /// as it was.
        /// </summary>
        private string time_all;
        private string title;
        private string description;
        private string place;
        private string day_date;
        private int canopen_visible;
        private string color;

        /// <summary>
        /// Идентификатор темы
        /// </summary>
        public int Topic_id
        {
            get { return topic_id; }
            set
            {
                if (topic_id != value)
                {
                    topic_id = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Идентификатор дня программы
        /// </summary>
        public int Conference_day_id

        {
            get { return conference_day_id; }
            set
            {
                // A plain int reference to the day; the class does not check that it agrees with
                // Day_date.
                if (conference_day_id != value)
                {
                    conference_day_id = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Время начала
        /// </summary>
        public string Time_beg
        {
            get { return time_beg; }
            set
            {
                // Times are kept as strings and compared by characters, so "9:00" and "09:00"
                // count as different values and raise an event.
                if (time_beg != value)
                {
                    time_beg = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Время окончания
        /// </summary>
        public string Time_end
        {
            get { return time_end; }
            set
            {
                if (time_end != value)
                {
                    time_end = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Время начала и время окончания
        /// </summary>
        public string Time_all
        {
            get { return time_all; }
            set
            {
                if (time_all != value)
                {
                    time_all = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Тема(заголовок)
        /// </summary>
        public string Title
        {
            get { return title; }
            set
            {
                if (title != value)
                {
                    title = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Описание темы
        /// </summary>
        public string Description
        {
            get { return description; }
            set
            {
                if (description != value)
                {
                    description = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Место проведения
        /// </summary>
        public string Place
        {
            get { return place; }
            set
            {
                if (place != value)
                {
                    place = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        ///  дата дня программы -  день, скоторым привязано день(например 01.01.2019) 
        /// </summary>
        public string Day_date
        {
            get { return day_date; }
            set
            {
                // Stored as text in whatever format the caller supplies; nothing here parses it.
                if (day_date != value)
                {
                    day_date = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// An int flag. Any value is accepted and compared numerically, with no range check.
        /// </summary>
        public int Canopen_visible
        {
            get { return canopen_visible; }
            set
            {
                if (canopen_visible != value)
                {
                    canopen_visible = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Kept as a string and not converted to a Xamarin.Forms Color here; any text, including an
        /// empty string, is accepted.
        /// </summary>
        public string Color
        {
            get { return color; }
            set
            {
                if (color != value)
                {
                    color = value;
                    OnPropertyChanged();
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName]string prop = "")
        {
            // Raising is skipped when no handler is attached.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
        /// <summary>
        /// Leaves every field null or zero.
        /// </summary>
        public Topic() { }
    }
}
