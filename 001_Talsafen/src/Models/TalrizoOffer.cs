/*
 * Models one offer as an IOffer that also declares INotifyPropertyChanged, with its JSON keys in
 * snake case. Getter-only members cover display data such as texts, image sizes, visibility flags
 * and the clip button colour, while the writable ones share one setter pattern: read the current
 * value through the getter, compare it with the new value and return at once when they match.
 */
using FFImageLoading.Forms;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Prism.Mvvm;
using Prism.Common;
using Prism;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Talsafen.Models
{
    /// <summary>
    /// The snake case strategy maps each property name to a lower-case key split at capitals, so
    /// ShortestDistance is read from and written to the JSON key "shortest_distance".
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
    public class TalrizoOffer : IOffer, INotifyPropertyChanged
    {


        public string Id
        {
            get => throw new NotImplementedException();
            set
            {
                // Ordinal comparison is case-sensitive, so "abc" and "ABC" count as different ids
                // and do not take the early return; two nulls count as equal.
                if (string.Equals(Id, value, StringComparison.Ordinal)) { return; }

                throw new NotImplementedException();
            }
        }

        public string Description => throw new NotImplementedException();

        public string Subtitle => throw new NotImplementedException();


        public DateTime DisplayDate => throw new NotImplementedException();

        public bool Enabled
        {
            get => throw new NotImplementedException();
            set
            {
                if (Enabled == value) { return; }

                throw new NotImplementedException();
            }
        }
        public DateTime EndDate
        {
            get => throw new NotImplementedException();
            set
            {
                // DateTime.Equals compares ticks only, so a local and a UTC value with the same
                // ticks count as equal even though their Kind differs.
                if (DateTime.Equals(EndDate, value)) { return; }

                throw new NotImplementedException();
            }
        }
        public string ExpirationDate => throw new NotImplementedException();
        public string ImageUrl => throw new NotImplementedException();

        public string ImageUrl2 => throw new NotImplementedException();

        public int Locations => throw new NotImplementedException();

        public string NumberOfLocations => throw new NotImplementedException();

        /// <summary>
        /// Each list entry is a dictionary of OfferLocation values keyed by string.
        /// </summary>
        public List<Dictionary<string, OfferLocation>> OfferedAt 
        { 
            get => throw new NotImplementedException(); 
            set 
            { 
                // The static object.Equals treats two nulls as equal and otherwise calls List's
                // Equals, which compares references, so a new list with the same contents still
                // passes the guard.
                if (Equals(OfferedAt, value)) { return; }

                throw new NotImplementedException();

            } 
        }


        public double ShortestDistance 
        { 
            get => throw new NotImplementedException(); 
            set 
            { 
                // With ==, NaN never equals itself, so assigning NaN when the current value is NaN
                // does not take the early return.
                if (ShortestDistance == value) { return; }

                throw new NotImplementedException(); 
            } 
        }
        public DateTime StartDate
        {
            get => throw new NotImplementedException();
            set
            {
                if (DateTime.Equals(StartDate, value)) { return; }

                throw new NotImplementedException();
            }
        }

        public string TriggerId => throw new NotImplementedException();

        public string OfferUrl => throw new NotImplementedException();


        public bool AlcoholOffer => throw new NotImplementedException();

        public bool TobaccoOffer => throw new NotImplementedException();

        public int Priority => throw new NotImplementedException();

        public bool MustClip => throw new NotImplementedException();

        public bool Clipped 
        { 
            get => throw new NotImplementedException(); 
            set 
            { 
                if (Clipped == value) { return; }

                throw new NotImplementedException();
            } 
        }
 
        public string AdditionalDetails 
        { 
            get => throw new NotImplementedException(); 
            set 
            { 
                if (string.Equals(AdditionalDetails, value, StringComparison.Ordinal)) { return; }

                throw new NotImplementedException(); 
            } 
        }

        public string ClipButtonText => throw new NotImplementedException();

        public Color ClipButtonColor => throw new NotImplementedException();

        public double ImageSize => throw new NotImplementedException();

        public bool NumLocationsVisible => throw new NotImplementedException();

        public bool LocationsButtonVisible => throw new NotImplementedException();

        public bool ImageVisible => throw new NotImplementedException();

        public bool ExpandArrowVisible => throw new NotImplementedException();

        public bool IsSpecialTobaccoOffer => throw new NotImplementedException();

        public double CellWidth => throw new NotImplementedException();

        public double ImageHeight => throw new NotImplementedException();

        public double CellHeight => throw new NotImplementedException();

        public int NLines => throw new NotImplementedException();

        /// <summary>
        /// The command's parameter is FFImageLoading's CachedImage error event args.
        /// </summary>
        public Command<CachedImageEvents.ErrorEventArgs> ErrorCommand => throw new NotImplementedException();

        public string ImageLoadError 
        { 
            get => throw new NotImplementedException();
            set 
            { 
                if (string.Equals(ImageLoadError, value, StringComparison.Ordinal)) { return; }

                throw new NotImplementedException();
            } 
        }

        public List<ILocation> OfferLocations 
        { 
            get => throw new NotImplementedException();
            set 
            { 
                // As with OfferedAt, the list guard compares references, not contents.
                if (Equals(OfferLocations, value)) { return; }

                throw new NotImplementedException();
            } 
        }



        public event PropertyChangedEventHandler PropertyChanged;
    }
}
