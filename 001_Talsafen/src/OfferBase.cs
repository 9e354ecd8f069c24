/*
 * Bindable offer models that Newtonsoft.Json fills from server JSON and that the UI binds to
 * through Prism's change notification. Offer inherits OfferBase, which holds screen-size-based
 * layout values, the offer's locations and distance, tracking state and image-load error capture.
 * Each setter returns early when the value is unchanged; otherwise it stores it and raises
 * PropertyChanged for the property and for every computed property that reads it, such as EndDate
 * raising ExpirationDate. Computed display properties marked JsonIgnore are never read from or
 * written to JSON.
 */
using FFImageLoading.Forms;
using FFImageLoading.Work;
using Talsafen.Extensions;
using Talsafen.Resx;
using Talsafen.Services;
using Talsafen.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Talsafen
{
    /// <summary>
    /// Holds display state rather than server fields. Only the members marked JsonIgnore are
    /// skipped by Newtonsoft; the remaining public properties are still visible to the serializer.
    /// </summary>
    public class OfferBase : Prism.Mvvm.BindableBase
    {
        public OfferBase()
        {
            // The command is created in the constructor so it exists before any image binding
            // fires, and it routes image failures to Error.
            ErrorCommand = new Command<CachedImageEvents.ErrorEventArgs>(Error);
        }

        [Newtonsoft.Json.JsonIgnore]
        public int Locations => OfferLocations?.Count ?? 0;

        [Newtonsoft.Json.JsonIgnore]
        public string NumberOfLocations => $"{Locations} locations";

        [Newtonsoft.Json.JsonIgnore]
        public double ShortestDistance
        {
            get => shortestDistance;
            set
            {
                // The early return suppresses redundant notifications; visibility is raised
                // together with the value because it is derived from it.
                if (shortestDistance == value) return;
                shortestDistance = value;
                OnPropertyChanged(nameof(ShortestDistanceVisible));
                OnPropertyChanged(nameof(ShortestDistance));
            }
        }
        /// <summary>
        /// Starting at the maximum keeps ShortestDistanceVisible false until a smaller distance is
        /// assigned.
        /// </summary>
        double shortestDistance = Helpers.AppConstant.MAX_OFFER_DISTANCE;

        [Newtonsoft.Json.JsonIgnore]
        public double ImageSize => (Application.Current.MainPage.Width - 30) * 0.75;

        [Newtonsoft.Json.JsonIgnore]
        public bool ShortestDistanceVisible => ShortestDistance < Helpers.AppConstant.MAX_OFFER_DISTANCE;

        [Newtonsoft.Json.JsonIgnore]
        public bool LocationsButtonVisible => OfferLocations?.Any() == true && (Device.Idiom == TargetIdiom.Phone || Device.RuntimePlatform == "Android");

        [Newtonsoft.Json.JsonIgnore]
        public OffersService.TrackingFlag TrackingStatus
        {
            get => trackingStatus;
            set
            {
                if (trackingStatus == value) return;
                trackingStatus = value;
                OnPropertyChanged(nameof(TrackingStatus));
            }
        }
        OffersService.TrackingFlag trackingStatus;

		[Newtonsoft.Json.JsonIgnore]
		public bool IsSpecialTobaccoOffer
		{
			get => isSpecialTobaccoOffer;
			set
			{
				if (isSpecialTobaccoOffer == value) return;
				isSpecialTobaccoOffer = value;
				OnPropertyChanged(nameof(IsSpecialTobaccoOffer));
			}
		}
		bool isSpecialTobaccoOffer;

        //applies to Grid_ItemTemplate
        public double CellWidth
        {
            get
            {
                // Converts physical pixels to device-independent units. For example, 1080 px at
                // density 2.7 gives 400, and a phone then gets 400 / 2 - 10 = 190. It is
                // recomputed on every get and raises no change notification.
                var width = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;
                if (Device.Idiom != TargetIdiom.Phone)
                    width = width / 4 - 20; //this is not designed to actually return exactly four columns
                else
                    width = width / 2 - 10;
                return width;
            }
        }

        //applies to Grid_ItemTemplate
        public double ImageHeight => CellWidth;  

        /// <summary>
        /// Cell height is 1.64 times CellWidth, halved only on the tablet idiom, with a floor of
        /// 240. A phone cell 190 wide gives 311.6. A tablet cell 300 wide gives 246, while a tablet
        /// cell 200 wide gives 164, which is raised to 240. Desktop and other idioms are not
        /// halved.
        /// </summary>
        public double CellHeight => Math.Max(CellWidth * 1.64 / (Device.Idiom == TargetIdiom.Tablet ? 2 : 1), 240);

        //applies to  List_ItemTemplate
        public Command<CachedImageEvents.ErrorEventArgs> ErrorCommand
        {
            get => errorCommand;
            private set
            {
                if (Equals(errorCommand, value))
                    return;
                errorCommand = value;
                OnPropertyChanged(nameof(ErrorCommand));
            }
        }
        Command<CachedImageEvents.ErrorEventArgs> errorCommand;
        /// <summary>
        /// Copies the failure message into ImageLoadError so bound views can display it.
        /// </summary>
        public void Error(CachedImageEvents.ErrorEventArgs e)
        {
            ImageLoadError = e.Exception.Message;
        }

        public string ImageLoadError
        {
            get => imageLoadError;
            set
            {
                if (string.Equals(imageLoadError, value, StringComparison.Ordinal))
                    return;
                imageLoadError = value;
                OnPropertyChanged(nameof(ImageLoadError));
            }
        }
        string imageLoadError;

		/// <summary>
		/// Starts as an empty list, so Locations is 0 and LocationsButtonVisible is false until
		/// locations are assigned.
		/// </summary>
		List<Models.ILocation> offerLocations = new List<Models.ILocation>();
		[Newtonsoft.Json.JsonIgnore] public List<Models.ILocation> OfferLocations
        {
            get => offerLocations;
            set
            {
                // List equality is by reference. Adding to or removing from the same list raises
                // nothing; only assigning a different list instance notifies the dependent
                // properties.
                if (Equals(OfferLocations, value))
                    return;
                offerLocations = value;
                // Dependent properties are raised before the list itself, so every count, text and
                // visibility binding refreshes together.
                OnPropertyChanged(nameof(Locations));
                OnPropertyChanged(nameof(NumberOfLocations));
                OnPropertyChanged(nameof(LocationsButtonVisible));
                OnPropertyChanged(nameof(OfferLocations));
            }
        }
    }

    /// <summary>
    /// Properties without an explicit JsonProperty name are matched in camelCase, for example Id as
    /// "id" and Description as "description". The lowercase snake_case names given in JsonProperty
    /// attributes are used as written.
    /// </summary>
    [Newtonsoft.Json.JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class Offer : OfferBase, IOffer
    {
        public Offer() : base()
        {
        }

        public string Id
        {
            get => id;
            set
            {
                if (string.Equals(id, value, StringComparison.Ordinal))
                    return;
                id = value;
                OnPropertyChanged(nameof(Id));
            }
        }
        string id;

        public string Description
        {
            get => description;
            set
            {
                if (string.Equals(description, value, StringComparison.Ordinal))
                    return;
                description = value;
                OnPropertyChanged(nameof(Description));
            }
        }
        string description;

        public string Subtitle
        {
            get => subtitle;
            set
            {
                if (string.Equals(subtitle, value, StringComparison.Ordinal))
                    return;
                subtitle = value;
                OnPropertyChanged(nameof(Subtitle));
            }
        }
        string subtitle;

        [Newtonsoft.Json.JsonProperty("external_id")] public string ExternalId
        {
            get => externalId;
            set
            {
                if (string.Equals(externalId, value, StringComparison.Ordinal))
                    return;
                externalId = value;
				OnPropertyChanged(nameof(ExternalId));
            }
        }
        string externalId;

        [Newtonsoft.Json.JsonProperty("vendor_name")] public string VendorName
        {
            get => vendorName;
            set
            {
                if (string.Equals(vendorName, value, StringComparison.Ordinal))
                    return;
                vendorName = value;
				OnPropertyChanged(nameof(VendorName));
            }
        }
        string vendorName;

        [Newtonsoft.Json.JsonProperty("display_date"), Newtonsoft.Json.JsonConverter(typeof(Converters.DateTimeConverter))]
        public DateTime DisplayDate
        {
            get => displayDate;
            set
            {
                // DateTime.Equals compares ticks only, so values that differ only in DateTimeKind
                // count as unchanged.
                if (DateTime.Equals(displayDate, value))
                    return;
                displayDate = value;
				OnPropertyChanged(nameof(DisplayDate));
            }
        }
        DateTime displayDate;

        [Newtonsoft.Json.JsonProperty("enabled"), Newtonsoft.Json.JsonConverter(typeof(Converters.BoolConverter))]
        public bool Enabled
        {
            get => enabled;
            set
            {
                if (enabled == value)
                    return;
                enabled = value;
				OnPropertyChanged(nameof(Enabled));
            }
        }
        bool enabled;

        [Newtonsoft.Json.JsonProperty("end_date"), Newtonsoft.Json.JsonConverter(typeof(Converters.DateTimeConverter))]
        public DateTime EndDate
        {
            get => endDate;
            set
            {
                if (DateTime.Equals(endDate, value))
                    return;
                endDate = value;
                // ExpirationDate is derived from EndDate, so it is refreshed whenever the end date
                // changes.
                OnPropertyChanged(nameof(ExpirationDate));
                OnPropertyChanged(nameof(EndDate));
            }
        }
        DateTime endDate;

        [Newtonsoft.Json.JsonIgnore]
        public string ExpirationDate
        {
            get
            {
                var endDate = EndDate;
                // DateTime.MinValue is the default, which is what EndDate holds when the JSON
                // never sets it, so such offers show "N/A" instead of a year-1 date.
                if (endDate == DateTime.MinValue)
                    return "Expires: N/A"; //special condition
                // The custom format writes a two-digit month, a two-digit day and a four-digit
                // year, separated by literal hyphens.
                return "Expires: " + endDate.ToString("MM-dd-yyyy");
            }
        }

        [Newtonsoft.Json.JsonProperty("image_url"), Newtonsoft.Json.JsonConverter(typeof(Converters.ImageUrlConverter))]
        public string ImageUrl
        {
            get => imageUrl;
            set
            {
                if (string.Equals(imageUrl, value, StringComparison.Ordinal))
                    return;
                imageUrl = value;
                // ImageUrl2 falls back to ImageUrl, so bindings to the alternate image must
                // refresh when the primary URL changes.
                OnPropertyChanged(nameof(ImageUrl2));
                OnPropertyChanged(nameof(ImageUrl));
            }
        }
        string imageUrl;

        [Newtonsoft.Json.JsonProperty("image_url2"), Newtonsoft.Json.JsonConverter(typeof(Converters.ImageUrlConverter))]
        public string ImageUrl2 //alternate image URL
        {
            // The fallback applies when the alternate URL is null, empty or only whitespace.
            get => string.IsNullOrWhiteSpace(imageUrl2) ? ImageUrl : imageUrl2;
            set
            {
                if (string.Equals(imageUrl2, value, StringComparison.Ordinal))
                    return;
                // SetProperty assigns the backing field and raises PropertyChanged for ImageUrl2.
                SetProperty(ref imageUrl2, value, nameof(ImageUrl2));
            }
        }
        string imageUrl2;

        [Newtonsoft.Json.JsonProperty("offered_at")] public List<Dictionary<string, Models.OfferLocation>> OfferedAt
        {
            get => offeredAt;
            set
            {
                // Reference comparison, so only a new list instance triggers a notification.
                if (Equals(OfferedAt, value)) return;
                offeredAt = value;
                OnPropertyChanged(nameof(OfferedAt));
            }
        }
        List<Dictionary<string, Models.OfferLocation>> offeredAt;

        [Newtonsoft.Json.JsonProperty("start_date"), Newtonsoft.Json.JsonConverter(typeof(Converters.DateTimeConverter))]
        public DateTime StartDate
        {
            get => startDate;
            set
            {
                if (DateTime.Equals(startDate, value))
                    return;
                startDate = value;
                OnPropertyChanged(nameof(StartDate));
            }
        }
        DateTime startDate;

        [Newtonsoft.Json.JsonProperty("trigger_id")]
        public string TriggerId
        {
            get => triggerId;
            set
            {
                if (string.Equals(triggerId, value, StringComparison.Ordinal))
                    return;
                triggerId = value;
                OnPropertyChanged(nameof(TriggerId));
            }
        }
        string triggerId;

		[Newtonsoft.Json.JsonProperty("offer_url")]
        public string OfferUrl
        {
            get => offerUrl;
            set
            {
                if (string.Equals(offerUrl, value, StringComparison.Ordinal))
                    return;
                offerUrl = value;
                // The expand arrow depends on whether an offer URL exists, so it is re-evaluated
                // with every URL change.
                OnPropertyChanged(nameof(ExpandArrowVisible));
                OnPropertyChanged(nameof(OfferUrl));
            }
        }
        string offerUrl;

        [Newtonsoft.Json.JsonProperty("alcohol_offer"), Newtonsoft.Json.JsonConverter(typeof(Converters.BoolConverter))]
        public bool AlcoholOffer
        {
            get => alcoholOffer;
            set
            {
                if (alcoholOffer == value)
                    return;
                alcoholOffer = value;
                OnPropertyChanged(nameof(AlcoholOffer));
            }
        }
        bool alcoholOffer;

		[Newtonsoft.Json.JsonProperty("tobacco_offer"), Newtonsoft.Json.JsonConverter(typeof(Converters.BoolConverter))]
		public bool TobaccoOffer
        {
            get => tobaccoOffer;
            set
            {
                if (tobaccoOffer == value)
                    return;
                tobaccoOffer = value;
                OnPropertyChanged(nameof(TobaccoOffer));
            }
        }
        bool tobaccoOffer;


		int? _priority;
		[Newtonsoft.Json.JsonProperty("offer_priority")]
		public int? Priority
        {
            get
            {
                // An unset priority reads as -1, so the getter never returns null and
                // serialization writes -1 for a missing priority.
                if (_priority.HasValue) return _priority;
                return -1;
            }
            set
            {
                // The comparison uses the getter, not the field. Assigning -1 while unset is
                // treated as unchanged and leaves the field null, while assigning null while unset
                // still stores null and raises a notification.
                if (Equals(Priority, value)) return;
                _priority = value;
                OnPropertyChanged(nameof(Priority));
            }
        }

		[Newtonsoft.Json.JsonProperty("must_clip")]
		public bool MustClip
        {
            get => mustClip;
            set
            {
                if (mustClip == value)
                    return;
                mustClip = value;
                // NLines depends on MustClip, so it is raised alongside it.
                OnPropertyChanged(nameof(NLines));
                OnPropertyChanged(nameof(MustClip));
            }
        }
        bool mustClip;

		[Newtonsoft.Json.JsonProperty("clipped")]
		public bool Clipped
        {
            get => clipped;
            set
            {
                if (clipped == value)
                    return;
                clipped = value;
                // Clipped drives both the button label and the button colour, so both bindings are
                // refreshed.
                OnPropertyChanged(nameof(ClipButtonText));
                OnPropertyChanged(nameof(ClipButtonColor));
                OnPropertyChanged(nameof(Clipped));
            }
        }
        bool clipped;

		[Newtonsoft.Json.JsonProperty("additional_details")]
        public string AdditionalDetails
        {
            get => additionalDetails;
            set
            {
                if (string.Equals(additionalDetails, value, StringComparison.Ordinal))
                    return;
                additionalDetails = value;
                OnPropertyChanged(nameof(AdditionalDetails));
            }
        }
        string additionalDetails;

        [Newtonsoft.Json.JsonIgnore] public string ClipButtonText => Clipped ? Strings.ClippedButtonText : Strings.ClipButtonText;

        /// <summary>
        /// Clipped offers show green; all others use the colour produced from
        /// Colors.LabelTextColor.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore] public Color ClipButtonColor => Clipped ? Color.Green : Colors.LabelTextColor.ToColor();

        /// <summary>
        /// The arrow shows only when OfferUrl is null or empty; a whitespace-only URL hides it.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore] public bool ExpandArrowVisible => string.IsNullOrEmpty(OfferUrl);

        /// <summary>
        /// Offers that must be clipped get 4 lines instead of 5.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore] public int NLines => MustClip ? 4 : 5;

        //locations are inherited in the OfferBase class
    }
}
