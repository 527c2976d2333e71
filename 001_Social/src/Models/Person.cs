/*
 * Bindable participant record holding identity, organization, contact details, a manager's name
 * and organization, and integer flags named for visibility. Every property compares the new value
 * with the stored one, stores it, then raises PropertyChanged, so assigning an equal value again
 * stays silent. Fio and its parts Surname, Name and Patronymic are independent fields, and setting
 * one never updates the others. The lowercase selected property holds selection state apart from
 * the record data.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Social.Models
{
    /// <summary>
    /// A participant card. Each setter notifies under its property name.
    /// </summary>
    public class Person : INotifyPropertyChanged
    {
        private string employee_id;
        private string organization_sourse_id; 
        private string org_name;
        private string fio;
        private string surname;
        private string name;
        private string patronymic;
        private string post;
        private string photo_url;
        private string about;
        private string phone;
        private string email;
        private string role_code;
        private string fio_manag;
        private string org_name_manag;
        private int current_person;
        private int post_visible;
        private int phone_visible;
        private int email_visible;
        private int orgname_visible;
        private int footer_visible;
        private int org_name_manag_visible;

        /// <summary>
        /// Backs selected. The event it raises is named "selected" in lowercase, because the name
        /// comes from CallerMemberName.
        /// </summary>
        private bool _selected;


        public Person()
        {
            // _selected already starts false, so this assignment is stopped by the equality check
            // and raises no event.
            selected = false;
        }

        public bool selected
        {
            get { return _selected; }
            set
            {
                if (_selected != value)
                {
                    _selected = value;
                    OnPropertyChanged();
                }
            }
        }

        public string Employee_id
        {
            get { return employee_id; }
            set
            {
                // Ids are held as strings and compared by content. No numeric parsing or format
                // check happens here.
                if (employee_id != value)
                {
                    employee_id = value;
                    OnPropertyChanged();
                }
            }
        }
        public string Organization_sourse_id
        {
            get { return organization_sourse_id; }
            set
            {
                if (organization_sourse_id != value)
                {
                    organization_sourse_id = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Stored separately from Organization_sourse_id; changing the id does not look up or reset
        /// the name.
        /// </summary>
        public string Org_name
        {
            get { return org_name; }
            set
            {
                if (org_name != value)
                {
                    org_name = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Stored as given and not rebuilt when Surname, Name or Patronymic change, so the two
        /// forms can differ if only one side is updated.
        /// </summary>
        public string Fio
        {
            get { return fio; }
            set
            {
                if (fio != value)
                {
                    fio = value;
                    OnPropertyChanged();
                }
            }
        }
        public string Surname
        {
            get { return surname; }
            set
            {
                if (surname != value)
                {
                    surname = value;
                    OnPropertyChanged();
                }
            }
        }
        public string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    name = value;
                    OnPropertyChanged();
                }
            }
        }
        public string Patronymic
        {
            get { return patronymic; }
            set
            {
                if (patronymic != value)
                {
                    patronymic = value;
                    OnPropertyChanged();
                }
            }
        }
        public string Post
        {
            get { return post; }
            set
            {
                if (post != value)
                {
                    post = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// The URL text is stored as given; nothing here loads or checks it.
        /// </summary>
        public string Photo_url
        {
            get { return photo_url; }
            set
            {
                if (photo_url != value)
                {
                    photo_url = value;
                    OnPropertyChanged();
                }
            }
        }
        public string About
        {
            get { return about; }
            set
            {
                if (about != value)
                {
                    about = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Raw text with no format check. Null and the empty string are distinct values, so
        /// switching between them raises PropertyChanged.
        /// </summary>
        public string Phone
        {
            get { return phone; }
            set
            {
                if (phone != value)
                {
                    phone = value;
                    OnPropertyChanged();
                }
            }
        }
        public string Email
        {
            get { return email; }
            set
            {
                if (email != value)
                {
                    email = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Kept as an opaque string; this class does not interpret role codes.
        /// </summary>
        public string Role_code
        {
            get { return role_code; }
            set
            {
                if (role_code != value)
                {
                    role_code = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Fio_manag and Org_name_manag are separate from Fio and Org_name and are not copied from
        /// them.
        /// </summary>
        public string Fio_manag
        {
            get { return fio_manag; }
            set
            {
                if (fio_manag != value)
                {
                    fio_manag = value;
                    OnPropertyChanged();
                }
            }
        }

        public string Org_name_manag
        {
            get { return org_name_manag; }
            set
            {
                if (org_name_manag != value)
                {
                    org_name_manag = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// An int, not a bool. Any value is accepted and compared numerically, and nothing here
        /// limits it to a single Person.
        /// </summary>
        public int Current_person
        {
            get { return current_person; }
            set
            {
                if (current_person != value)
                {
                    current_person = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The visibility properties are ints with no range check. Whatever number is given is
        /// stored, and only a different number raises an event.
        /// </summary>
        public int Post_visible
        {
            get { return post_visible; }
            set
            {
                if (post_visible != value)
                {
                    post_visible = value;
                    OnPropertyChanged();
                }
            }
        }
        public int Phone_visible
        {
            get { return phone_visible; }
            set
            {
                if (phone_visible != value)
                {
                    phone_visible = value;
                    OnPropertyChanged();
                }
            }
        }

        public int Email_visible
        {
            get { return email_visible; }
            set
            {
                if (email_visible != value)
                {
                    email_visible = value;
                    OnPropertyChanged();
                }
            }
        }
        public int Orgname_visible
        {
            get { return orgname_visible; }
            set
            {
                if (orgname_visible != value)
                {
                    orgname_visible = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Set on its own like the other flags; nothing recomputes it from the other visibility
        /// values.
        /// </summary>
        public int Footer_visible
        {
            get { return footer_visible; }
            set
            {
                if (footer_visible != value)
                {
                    footer_visible = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Independent of whether Org_name_manag holds text; setting the text does not change this
        /// flag.
        /// </summary>
        public int Org_name_manag_visible
        {
            get { return org_name_manag_visible; }
            set
            {
                if (org_name_manag_visible != value)
                {
                    org_name_manag_visible = value;
                    OnPropertyChanged();
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Any caller can raise an event for an arbitrary or empty name. The null check skips
        /// raising when there are no subscribers.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName]string prop = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
    }
}
