/*
 * Holds one conference record for data binding and builds a small map view for it on demand. Each
 * public property raises PropertyChanged through OnPropertyChanged, and its CallerMemberName
 * default supplies the property name. Some setters cascade: Overview resets Label_h to 140,
 * Label_h sets Box_h to ten less, and Expand_h sets Grid_offset to 270 less, so one assignment can
 * raise several events in a row. ConfMap reads Lat, Lon and Adress only once, on its first read,
 * so those three must be filled in before anything reads ConfMap.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

using Xamarin.Forms.Maps;

namespace Social.Models
{
    /// <summary>
    /// Bindable event model. Setters skip notification when the new value equals the stored one,
    /// except Lat and Lon.
    /// </summary>
    public class Conference : INotifyPropertyChanged
    {
        private int conference_id;
        private int sorttype;
        private string orgstructure_title;
        private string title;
        private string code;
        private string logo_url;
        private string image_url;
        private string survey_url;
        private string person_qty;
        private string date_beg;
        private string time_beg;
        private string date_end;
        private string pass;
        private int pass_required;
        private bool expanded;

        /// <summary>
        /// Cache behind ConfMap. It stays null until the first read and nothing in the class clears
        /// it, so later changes to the coordinates or address do not reach an existing map.
        /// </summary>
        private View confmap;

        private string adress;
        private string lat;
        private string lon;

        private bool locked=false;

        private string overview;


        /// <summary>
        /// Copies thirteen fields straight from another instance and bypasses the setters, so no
        /// PropertyChanged is raised and the old instance's subscribers are not carried over.
        /// Time_beg, Adress, Lat, Lon, Overview, Expanded, the four layout heights and the cached
        /// map keep their defaults in the copy. Passing null throws NullReferenceException on the
        /// first field read.
        /// </summary>
        public Conference(Conference old)
        {
            this.conference_id = old.conference_id;
            this.sorttype = old.sorttype;
            this.orgstructure_title = old.orgstructure_title;
            this.title = old.title;
            this.code = old.code;
            this.logo_url = old.logo_url;
            this.image_url = old.image_url;
            this.survey_url = old.survey_url;
            this.person_qty = old.person_qty;
            this.date_beg = old.date_beg;
            this.date_end =old.date_end;
            this.pass = old.pass;
            this.pass_required = old.pass_required;
        }

        /// <summary>
        /// On the first get this calls createmap, stores the result, and then raises
        /// PropertyChanged named ConfMap from inside the getter. The view is stored before the
        /// event fires, so a handler that reads ConfMap again gets the cached view and does not
        /// cause recursion.
        /// </summary>
        public View ConfMap
        {
            get
            {
                if (confmap == null)
                {
                    confmap = createmap();
                    OnPropertyChanged();
                }
                return confmap;
            }
        }

        /// <summary>
        /// Latitude as text; createmap parses it with the invariant culture, so "55.75" reads as
        /// 55.75 on any device locale.
        /// </summary>
        public string Lat
        {
            get { return lat;}
            set
            {
                lat = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Paired with Lat in createmap. A null value converts to 0, while non-numeric text makes
        /// the first ConfMap read throw FormatException.
        /// </summary>
        public string Lon
        {
            get { return lon;}
            set
            {
                lon = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Becomes the label of the map pin, but only if it is set before ConfMap is first read.
        /// </summary>
        public string Adress
        {
            get { return adress; }
            set
            {
                if (adress != value)
                {
                    adress = value;
                    OnPropertyChanged();
                }
            }
        }

        public string Overview
        {
            get { return overview; }
            set
            {
                if (overview != value)
                {
                    overview = value;
                    // Every real change of Overview pins Label_h at 140. Starting from the default
                    // 0, Box_h becomes 130, and events fire in the order Box_h, Label_h, Overview.
                    // Later Overview changes raise only Overview, because Label_h is already 140.
                    Label_h = 140;
                    OnPropertyChanged();
                }
            }
        }

        public bool Locked
        {
            get { return locked; }
            set
            {
                if (locked != value)
                {
                    locked = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Stacks a map and an icon in a single star-sized grid cell. The icon is added second, so
        /// it is drawn over the map's top-left corner.
        /// </summary>
        private View createmap()
        {
            Grid oGrid = new Grid() { Margin = new Thickness(0,0,0,0), Padding = new Thickness(0, 0, 0, 0), RowSpacing = 0, ColumnSpacing = 0, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
            oGrid.RowDefinitions.Add(new RowDefinition());
            oGrid.ColumnDefinitions.Add(new ColumnDefinition());
            oGrid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
            oGrid.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);

            // Opacity on the grid applies to both children, so the map and the icon render at one
            // tenth.
            oGrid.Opacity = 0.1;

            var oMap = new Map {IsShowingUser=false,MapType=MapType.Street, WidthRequest = App.ScreenWidth, HeightRequest= App.MapTemplateHeight,HasZoomEnabled =true };
            var oPosition = new Position(Convert.ToDouble(Lat, System.Globalization.CultureInfo.InvariantCulture), Convert.ToDouble(Lon, System.Globalization.CultureInfo.InvariantCulture));
            // Adds exactly one pin, at the parsed position.
            oMap.Pins.Add(new Pin() { Label = Adress, Position = oPosition, Type=PinType.Place });
            oGrid.Children.Add(oMap, 0, 0);

            var oIcon = new Image() { Margin = new Thickness(5, 6, 0, 0), WidthRequest=50,  HeightRequest=50, VerticalOptions = LayoutOptions.Start, HorizontalOptions=LayoutOptions.Start};
            oIcon.Source = "expand_map.png";
            oIcon.Aspect = Aspect.AspectFit;
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.NumberOfTapsRequired = 1;
            oIcon.GestureRecognizers.Add(tapGestureRecognizer);
            oGrid.Children.Add(oIcon, 0, 0);

            return oGrid;
        }

        public bool Expanded
        {
            get { return expanded; }
            set
            {
                if (expanded != value)
                {
                    expanded = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Declared explicitly because the copy constructor would otherwise remove the implicit
        /// parameterless one. It leaves every field at its default, and locked gets false from its
        /// initializer.
        /// </summary>
        public Conference() { }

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
                    OnPropertyChanged();
                }
            }
        }

        private int label_h;
        public int Label_h
        {
            get { return label_h; }
            set
            {
                if (label_h != value)
                {
                    label_h = value;
                    // Box_h follows at ten less, for example 140 gives 130. A direct Box_h
                    // assignment is overwritten the next time Label_h changes.
                    Box_h = Label_h-10;
                    OnPropertyChanged();
                }
            }
        }

        private int box_h;
        public int Box_h
        {
            get { return box_h; }
            set
            {
                if (box_h != value)
                {
                    box_h = value;
                    OnPropertyChanged();
                }
            }
        }

        private int expand_h;
        public int Expand_h
        {
            get { return expand_h; }
            set
            {
                if (expand_h != value)
                {
                    expand_h = value;
                    // Expand_h minus 270: 400 gives 130, and anything below 270 gives a negative
                    // offset, which is not clamped.
                    Grid_offset = expand_h - 270;
                    OnPropertyChanged();
                }
            }
        }

        private int grid_offset;
        public int Grid_offset
        {
            get { return grid_offset; }
            set
            {
                if (grid_offset != value)
                {
                    grid_offset = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// As in the other string setters, != compares contents, so assigning an equal string
        /// raises nothing. Null and the empty string still count as different.
        /// </summary>
        public string Pass
        {
            get { return pass; }
            set
            {
                if (pass != value)
                {
                    pass = value;
                    OnPropertyChanged();
                }
            }
        }

        public int Pass_required
        {
            get { return pass_required; }
            set
            {
                if (pass_required != value)
                {
                    pass_required = value;
                    OnPropertyChanged();
                }
            }
        }
        public int Sorttype
        {
            get { return sorttype; }
            set
            {
                if (sorttype != value)
                {
                    sorttype = value;
                    OnPropertyChanged();
                }
            }
        }
        public string Orgstructure_title
        {
            get { return orgstructure_title; }
            set
            {
                if (orgstructure_title != value)
                {
                    orgstructure_title = value;
                    OnPropertyChanged();
                }

            }
        }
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
        public string Code
        {
            get { return code; }
            set
            {
                if (code != value)
                {
                    code = value;
                    OnPropertyChanged();
                }

            }
        }
        public string Logo_url
        {
            get { return logo_url; }
            set
            {
                if (logo_url != value)
                {
                    logo_url = value;
                    OnPropertyChanged();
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
                    OnPropertyChanged();
                }

            }
        }

        public string Survey_url
        {
            get { return survey_url; }
            set
            {
                if (survey_url != value)
                {
                    survey_url = value;
                    OnPropertyChanged();
                }

            }
        }
        public string Person_qty
        {
            get { return person_qty; }
            set
            {
                if (person_qty != value)
                {
                    person_qty = value;
                    OnPropertyChanged();
                }

            }
        }
        public string Date_beg
        {
            get { return date_beg; }
            set
            {
                if (date_beg != value)
                {
                    date_beg = value;
                    OnPropertyChanged();
                }

            }
        }
        public string Time_beg
        {
            get { return time_beg; }
            set
            {
                if (time_beg != value)
                {
                    time_beg = value;
                    OnPropertyChanged();
                }

            }
        }
        public string Date_end
        {
            get { return date_end; }
            set
            {
                if (date_end != value)
                {
                    date_end = value;
                    OnPropertyChanged();
                }

            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Public, so outside code can raise an event under any name. The null check skips raising
        /// when nobody has subscribed.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName]string prop = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
    }
}
