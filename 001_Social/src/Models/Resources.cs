/*
 * Bindable record for one resource attached to a conference, with a type id and name, three info
 * text levels, an order number and an image link. Each setter compares, stores and then raises
 * PropertyChanged. It passes the lowercase backing field name, such as resources_id, rather than
 * the property name Resources_id.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Social.Models
{
    public class Resources : INotifyPropertyChanged
    {
        private int resources_id;
        private int conference_id;
        private int ref_type_resource_id;
        private string ref_type_resource_name;
        private string info_level1;
        private string info_level2;
        private string info_level3;
        private int order_num;
        private string image_url;

        public int Resources_id
        {
            get { return resources_id; }
            set
            {
                if (resources_id != value)
                {
                    resources_id = value;
                    // The PropertyName here is resources_id. A handler that compares names
                    // case-sensitively must test for this lowercase form, not Resources_id.
                    OnPropertyChanged("resources_id");
                }
            }
        }

        public int Conference_id
        {
            get { return conference_id; }
            set
            {
                if (conference_id != value)
                {
                    conference_id = value;
                    OnPropertyChanged("conference_id");
                }
            }
        }

        /// <summary>
        /// Ref_type_resource_id and Ref_type_resource_name are set independently; changing the id
        /// does not update the name.
        /// </summary>
        public int Ref_type_resource_id
        {
            get { return ref_type_resource_id; }
            set
            {
                if (ref_type_resource_id != value)
                {
                    ref_type_resource_id = value;
                    OnPropertyChanged("ref_type_resource_id");
                }
            }
        }

        public string Ref_type_resource_name
        {
            get { return ref_type_resource_name; }
            set
            {
                if (ref_type_resource_name != value)
                {
                    ref_type_resource_name = value;
                    OnPropertyChanged("ref_type_resource_name");
                }
            }
        }

        /// <summary>
        /// The three info levels are separate strings with no link between them. An empty level is
        /// an ordinary value and raises an event when it replaces null.
        /// </summary>
        public string Info_level1
        {
            get { return info_level1; }
            set
            {
                if (info_level1 != value)
                {
                    info_level1 = value;
                    OnPropertyChanged("info_level1");
                }
            }
        }
        public string Info_level2
        {
            get { return info_level2; }
            set
            {
                if (info_level2 != value)
                {
                    info_level2 = value;
                    OnPropertyChanged("info_level2");
                }
            }
        }
        public string Info_level3
        {
            get { return info_level3; }
            set
            {
                if (info_level3 != value)
                {
                    info_level3 = value;
                    OnPropertyChanged("info_level3");
                }
            }
        }

        /// <summary>
        /// Any int is accepted; the class itself does not sort resources or keep the numbers
        /// unique.
        /// </summary>
        public int Order_num
        {
            get { return order_num; }
            set
            {
                if (order_num != value)
                {
                    order_num = value;
                    OnPropertyChanged("order_num");
                }
            }
        }

        public string Image_url
        {
            get { return image_url; }
            set
            {
                if (image_url != value)
                {
                    image_url = value;
                    // Notified as image_url, the same lowercase convention as the other setters in
                    // this class.
                    OnPropertyChanged("image_url");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The setters here never use the CallerMemberName default, since each passes an explicit
        /// string. It applies only to callers that omit the name.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName]string prop = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        public Resources() { }
    }
}
