/*
 * Bindable record for one question, with author, speaker, rating and identifier fields, all stored
 * as strings. Each setter stores the value and raises PropertyChanged only when the new string
 * differs in content from the old one.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Social.Models
{
    public class Questions : INotifyPropertyChanged
    {
        private string author;
        private string datetime;
        private string rawdatetime;
        private string question;
        private string speaker;
        private string rating;
        private string guid;

        public string Author
        {
            get { return author; }
            set
            {
                if (author != value)
                {
                    author = value;
                    OnPropertyChanged();
                }
            }
        }
        public string Datetime
        {
            get { return datetime; }
            set
            {
                // Datetime and Rawdatetime are independent. Setting one never updates the other,
                // so a caller that changes the raw value must also set Datetime if both are bound.
                if (datetime != value)
                {
                    datetime = value;
                    OnPropertyChanged();
                }
            }
        }
        public string Rawdatetime
        {
            get { return rawdatetime; }
            set
            {
                if (rawdatetime != value)
                {
                    rawdatetime = value;
                    OnPropertyChanged();
                }
            }
        }
        public string Question
        {
            get { return question; }
            set
            {
                if (question != value)
                {
                    question = value;
                    OnPropertyChanged();
                }
            }
        }
        public string Speaker
        {
            get { return speaker; }
            set
            {
                if (speaker != value)
                {
                    speaker = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Text, so comparison is by characters rather than value: changing "5" to "5.0" raises
        /// PropertyChanged even though the number is the same.
        /// </summary>
        public string Rating
        {
            get { return rating; }
            set
            {
                if (rating != value)
                {
                    rating = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Уникальный идентификатор (GUID)
        /// </summary>
        public string GUID
        {
            get { return guid; }
            set
            {
                // Kept as a string with no format check. The event it raises is named GUID in
                // capitals.
                if (guid != value)
                {
                    guid = value;
                    OnPropertyChanged();
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises nothing when no handler is attached; the name defaults to the calling property.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName]string prop = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
        public Questions() { }
    }
}
