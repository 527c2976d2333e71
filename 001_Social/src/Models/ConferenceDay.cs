/*
 * Bindable record for one programme day, carrying its conference id, order number, description,
 * location id and name, and a today flag. Each setter raises PropertyChanged only when the value
 * changes and passes its property name as an explicit string, so the setters never rely on the
 * CallerMemberName default in OnPropertyChanged.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Social.Models
{
    public class ConferenceDay : INotifyPropertyChanged
    {
        private int conference_day_id;
        private int conference_id;
        private string day_date;
        private int order_num;
        private string description;
        private int ref_location_id;
        private string location_name;

        private int is_today;

        /// <summary>
        /// Идентификатор дня программы
        /// </summary>
        public int Conference_day_id
        {
            get { return conference_day_id; }
            set
            {
                if (conference_day_id != value)
                {
                    conference_day_id = value;
                    // The literal has to match the property name. If the property is renamed
                    // without editing this string, listeners keep receiving the old name.
                    OnPropertyChanged("Conference_day_id");
                }
            }
        }

        /// <summary>
        /// Идентификатор конференции
        /// </summary>
        public int Conference_id
        {
            get { return conference_id; }
            set
            {
                if (conference_id != value)
                {
                    conference_id = value;
                    OnPropertyChanged("Conference_id");
                }
            }
        }

        /// <summary>
        /// Дата дня программы (ДД.ММ.ГГГГ)
        /// </summary>
        public string Day_date
        {
            get { return day_date; }
            set
            {
                // Kept as text and compared as a string, so two spellings of the same date count
                // as a change. Nothing here parses or checks the format.
                if (day_date != value)
                {
                    day_date = value;
                    OnPropertyChanged("Day_date");
                }
            }
        }

        /// <summary>
        /// Номер по порядку необходим для определения дня в проводимой конференции
        /// </summary>
        public int Order_num
        {
            get { return order_num; }
            set
            {
                // Any int is accepted, including zero and negatives. This class does not keep
                // order numbers unique within a conference.
                if (order_num != value)
                {
                    order_num = value;
                    OnPropertyChanged("Order_num");
                }
            }
        }

        /// <summary>
        /// Описание дня
        /// </summary>
        public string Description
        {
            get { return description; }
            set
            {
                if (description != value)
                {
                    description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        /// <summary>
        /// Идентификатор места проведения из списка
        /// </summary>
        public int Ref_location_id
        {
            get { return ref_location_id; }
            set
            {
                if (ref_location_id != value)
                {
                    ref_location_id = value;
                    OnPropertyChanged("Ref_location_id");
                }
            }
        }

        /// <summary>
        /// Наименование места проведения
        /// </summary>
        public string Location_name
        {
            get { return location_name; }
            set
            {
                if (location_name != value)
                {
                    location_name = value;
                    OnPropertyChanged("Location_name");
                }
            }
        }
        /// <summary>
        /// Stored as an int rather than a bool, so any value is accepted. This class does not
        /// compute it from Day_date.
        /// </summary>
        public int Is_today
        {
            get { return is_today; }
            set
            {
                if (is_today != value)
                {
                    is_today = value;
                    OnPropertyChanged("Is_today");
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The event is skipped when there are no subscribers. The default name only matters when
        /// outside code calls this without an argument.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName]string prop = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
        public ConferenceDay() { }
    }
}
