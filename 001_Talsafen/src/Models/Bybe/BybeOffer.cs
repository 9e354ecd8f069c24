/*
 * A bindable offer read from JSON with Newtonsoft, exposed through IOffer and raising change
 * notifications through OnPropertyChanged. Each setter returns early on an unchanged value, then
 * notifies its own property along with any derived property that reads it, such as ExpirationDate
 * from EndDate or ClipButtonText and ClipButtonColor from Clipped. Clipped tracks whether the
 * Clips collection holds anything, so the clip button updates as clips are added or removed.
 * Several IOffer members return fixed values for this vendor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Talsafen.Extensions;
using Newtonsoft.Json;
using Xamarin.Forms;
using Talsafen.Resx;

namespace Talsafen.Models.Bybe
{
    /// <summary>
    /// Untagged properties map to snake_case keys, e.g. PerConsumerLimit reads per_consumer_limit.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
    public class BybeOffer : OfferBase, IOffer
    {
        private string _id;
        private string _imageUrl;
        private string _description;
        private string _additionalDetails;
        private DateTime _startDate;
        private DateTime _endDate;
        private int _perConsumerLimit;
        private string _storeNumber;
        private List<Store> _stores;
        private ObservableCollection<Clip> _clips;
        private List<Redemption> _redemptions;
        private string _vendorName = "bybe";
        /// <summary>
        /// Starts as an empty list, so readers get an empty list rather than null until one is
        /// assigned.
        /// </summary>
        private List<ILocation> _allOfferLocations = new List<ILocation>();
        private bool _enabled = true;
        private List<Dictionary<string,OfferLocation>> _offeredAt;
        private bool _clipped;
        private Command _showLocationsCommand;

        /// <summary>
        /// Explicit names are used as written, since the snake_case strategy does not override
        /// specified names by default, so the key stays "Details".
        /// </summary>
        [JsonProperty("Details")]
        public string Description
        {
            get => _description;
            set
            {
                if (String.Equals(_description, value, StringComparison.Ordinal))
                    return;
                _description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        [JsonProperty("conditions")]
        public string AdditionalDetails
        {
            get => _additionalDetails;
            set
            {
                if (String.Equals(_additionalDetails, value, StringComparison.Ordinal))
                    return;
                _additionalDetails = value;
                OnPropertyChanged(nameof(AdditionalDetails));
            }
        }

        /// <summary>
        /// Also notifies ExternalId, whose getter returns Id.
        /// </summary>
        public string Id
        {
            get => _id;
            set
            {
                if (String.Equals(_id, value, StringComparison.Ordinal))
                    return;
                _id = value;
                OnPropertyChanged(nameof(ExternalId));
                OnPropertyChanged(nameof(Id));
            }
        }

        /// <summary>
        /// Also notifies ImageUrl2, which returns ImageUrl.
        /// </summary>
        public string ImageUrl
        {
            get => _imageUrl;
            set
            {
                if (String.Equals(_imageUrl, value, StringComparison.Ordinal))
                    return;
                _imageUrl = value;
                OnPropertyChanged(nameof(ImageUrl2));
                OnPropertyChanged(nameof(ImageUrl));
            }
        }

        /// <summary>
        /// Also notifies DisplayDate, which returns StartDate.
        /// </summary>
        [JsonProperty("start_date")]
        public DateTime StartDate
        {
            get => _startDate;
            set
            {
                if (DateTime.Equals(_startDate, value))
                    return;
                _startDate = value;
                OnPropertyChanged(nameof(DisplayDate));
                OnPropertyChanged(nameof(StartDate));
            }
        }

        /// <summary>
        /// Also notifies ExpirationDate, whose text is built from EndDate.
        /// </summary>
        [JsonProperty("end_date")]
        public DateTime EndDate
        {
            get => _endDate;
            set
            {
                if (DateTime.Equals(_endDate, value))
                    return;
                _endDate = value;
                OnPropertyChanged(nameof(ExpirationDate));
                OnPropertyChanged(nameof(EndDate));
            }
        }

        public int PerConsumerLimit
        {
            get => _perConsumerLimit;
            set
            {
                if (_perConsumerLimit == value)
                    return;
                _perConsumerLimit = value;
                OnPropertyChanged(nameof(PerConsumerLimit));
            }
        }

        /// <summary>
        /// JsonIgnore keeps this out of both reading and writing JSON; it is set only from code.
        /// </summary>
        [JsonIgnore]
        public string StoreNumber
        {
            get => _storeNumber;
            set
            {
                if (String.Equals(_storeNumber, value, StringComparison.Ordinal))
                    return;
                _storeNumber = value;
                OnPropertyChanged(nameof(StoreNumber));
            }
        }

        public List<Store> Stores
        {
            get => _stores;
            set
            {
                // Static Equals compares list references, so a different list with the same stores
                // still assigns and notifies.
                if (Equals(Stores, value))
                    return;
                _stores = value;
                OnPropertyChanged(nameof(Stores));
            }
        }

        public ObservableCollection<Clip> Clips
        {
            get => _clips;
            set
            {
                // Assigning the same collection again returns here, so no second handler is
                // attached to it.
                if (Equals(Clips, value))
                    return;
                _clips = value;
                // A null or empty collection gives false.
                Clipped = _clips?.Any() ?? false;
                // The handler is attached to each collection assigned and is never removed from a
                // replaced one, so a change to an old collection still recomputes Clipped.
                if (_clips != null)
                    _clips.CollectionChanged += (sender, e) =>
                    {
                        // Clipped stays true while the current collection holds any clip.
                        Clipped = _clips?.Any() ?? false;
                    };
                OnPropertyChanged(nameof(Clips));
            }
        }

        public List<Redemption> Redemptions
        {
            get => _redemptions;
            set
            {
                if (Equals(Redemptions, value))
                    return;
                _redemptions = value;
                OnPropertyChanged(nameof(Redemptions));
            }
        }

        /// <summary>
        /// Reads through to Id. Its setter stores nothing and only raises a notification when the
        /// value differs.
        /// </summary>
        [JsonIgnore]
        public string ExternalId
        {
            get => Id;
            set
            {
                if (String.Equals(ExternalId, value, StringComparison.Ordinal))
                    return;
                OnPropertyChanged(nameof(ExternalId));
            }
        }

        [JsonIgnore]
        public string VendorName
        {
            get => _vendorName;
            set
            {
                if (String.Equals(_vendorName, value, StringComparison.Ordinal))
                    return;
                _vendorName = value;
                OnPropertyChanged(nameof(VendorName));
            }
        }

        [JsonIgnore]
        public List<ILocation> AllOfferLocations
        {
            get => _allOfferLocations;
            set
            {
                if (Equals(AllOfferLocations, value))
                    return;
                _allOfferLocations = value;
                OnPropertyChanged(nameof(AllOfferLocations));
            }
        }

        [JsonIgnore]
        public string Subtitle => null;

        [JsonIgnore]
        public DateTime DisplayDate => StartDate;

        [JsonIgnore]
        public bool Enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                    return;
                _enabled = value;
                OnPropertyChanged(nameof(Enabled));
            }
        }

        [JsonIgnore]
        public string ImageUrl2 => ImageUrl;

        [JsonIgnore]
        public List<Dictionary<string,OfferLocation>> OfferedAt
        {
            get => _offeredAt;
            set
            {
                if (Equals(OfferedAt, value))
                    return;
                _offeredAt = value;
                OnPropertyChanged(nameof(OfferedAt));
            }
        }

        /// <summary>
        /// TriggerId, OfferUrl and Subtitle are null for every offer of this type.
        /// </summary>
        [JsonIgnore]
        public string TriggerId => null;

        [JsonIgnore]
        public string OfferUrl => null;

        /// <summary>
        /// Fixed flags: every instance is an alcohol offer, not a tobacco offer, must be clipped,
        /// and has priority 0.
        /// </summary>
        [JsonIgnore]
        public bool AlcoholOffer => true;

        [JsonIgnore]
        public bool TobaccoOffer => false;

        [JsonIgnore]
        public int? Priority => 0;

        [JsonIgnore]
        public bool MustClip => true;

        [JsonIgnore]
        public bool Clipped
        {
            get => _clipped;
            set
            {
                if (_clipped == value)
                    return;
                _clipped = value;
                // The button text and colour are computed from Clipped, so they are notified
                // before Clipped itself.
                OnPropertyChanged(nameof(ClipButtonText));
                OnPropertyChanged(nameof(ClipButtonColor));
                OnPropertyChanged(nameof(Clipped));
            }
        }

        [JsonIgnore]
        public string ClipButtonText => Clipped ? Strings.ClippedButtonText : Strings.ClipButtonText;

        /// <summary>
        /// Green once clipped; otherwise the label text colour converted by the ToColor extension.
        /// </summary>
        [JsonIgnore]
        public Color ClipButtonColor => Clipped ? Color.Green : Colors.LabelTextColor.ToColor();

        [JsonIgnore]
        public bool ExpandArrowVisible => false;

        [JsonIgnore]
        public Command ShowLocationsCommand
        {
            get => _showLocationsCommand;
            set
            {
                if (Equals(_showLocationsCommand, value))
                    return;
                _showLocationsCommand = value;
                OnPropertyChanged(nameof(ShowLocationsCommand));
            }
        }

        /// <summary>
        /// MustClip is fixed at true, so this returns 4.
        /// </summary>
        [JsonIgnore]
        public int NLines
        {
            get
            {
                if (MustClip)
                    return 4;
                return 5;
            }
        }

        [JsonIgnore]
        public string ExpirationDate
        {
            get
            {
                // An EndDate never set, such as when the JSON has no end_date, stays at
                // DateTime.MinValue and shows "Expires: N/A". Any other date prints as two-digit
                // month and day and a four-digit year, separated by hyphens.
                if (EndDate == DateTime.MinValue)
                    return "Expires: N/A";
                return $"Expires: {EndDate.ToString("MM-dd-yyyy")}";
            }
        }
    }
}
