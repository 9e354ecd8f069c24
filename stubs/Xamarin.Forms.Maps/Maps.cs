// Stand-in for Xamarin.Forms.Maps: Map (a plain view holding pins and the region it was last moved to), Pin, Position, MapSpan, Distance and GeographyUtils with real geometry.
using System;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
    public static class GeographyUtils
    {
        public const double EarthRadiusKm = 6371;
        public static double ToRadians(double degrees) => degrees * Math.PI / 180;
    }

    public struct Position : IEquatable<Position>
    {
        public Position(double latitude, double longitude)
        {
            Latitude = Math.Min(Math.Max(latitude, -90), 90);
            Longitude = Math.Min(Math.Max(longitude, -180), 180);
        }

        public double Latitude { get; }
        public double Longitude { get; }

        public bool Equals(Position other) => Latitude == other.Latitude && Longitude == other.Longitude;
        public override bool Equals(object obj) => obj is Position p && Equals(p);
        public override int GetHashCode() => HashCode.Combine(Latitude, Longitude);
        public static bool operator ==(Position a, Position b) => a.Equals(b);
        public static bool operator !=(Position a, Position b) => !a.Equals(b);
        public override string ToString() => $"{Latitude}, {Longitude}";
    }

    public struct Distance
    {
        public const double MetersPerMile = 1609.344;

        public Distance(double meters) => Meters = meters;

        public double Meters { get; }
        public double Kilometers => Meters / 1000;

        public static Distance FromMiles(double miles) => new Distance(miles * MetersPerMile);
    }

    public sealed class MapSpan : IEquatable<MapSpan>
    {
        const double KmPerDegree = GeographyUtils.EarthRadiusKm * Math.PI / 180;

        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = Math.Min(Math.Abs(latitudeDegrees), 90);
            LongitudeDegrees = Math.Min(Math.Abs(longitudeDegrees), 180);
        }

        public Position Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            var latDeg = 2 * radius.Kilometers / KmPerDegree;
            var cos = Math.Cos(GeographyUtils.ToRadians(center.Latitude));
            var lonDeg = cos < 1e-9 ? 360 : 2 * radius.Kilometers / (KmPerDegree * cos);
            return new MapSpan(center, latDeg, lonDeg);
        }

        public bool Equals(MapSpan other) => other is object && Center == other.Center && LatitudeDegrees == other.LatitudeDegrees && LongitudeDegrees == other.LongitudeDegrees;
        public override bool Equals(object obj) => Equals(obj as MapSpan);
        public override int GetHashCode() => HashCode.Combine(Center, LatitudeDegrees, LongitudeDegrees);
        public static bool operator ==(MapSpan a, MapSpan b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(MapSpan a, MapSpan b) => !(a == b);
    }

    /// <summary>
    /// Only Generic and SearchResult exist, and SearchResult keeps the library's value 3, since the
    /// library's Place and SavedPin are left out.
    /// </summary>
    public enum PinType { Generic, SearchResult = 3 }

    public enum MapType { Street }

    public class PinClickedEventArgs : EventArgs { }

    public class Pin : Element
    {
        public static readonly BindableProperty LabelProperty = BindableProperty.Create(nameof(Label), typeof(string), typeof(Pin), null);
        public static readonly BindableProperty AddressProperty = BindableProperty.Create(nameof(Address), typeof(string), typeof(Pin), null);
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(Position), typeof(Pin), default(Position));
        public static readonly BindableProperty TypeProperty = BindableProperty.Create(nameof(Type), typeof(PinType), typeof(Pin), PinType.Generic);

        public string Label { get => (string)GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
        public string Address { get => (string)GetValue(AddressProperty); set => SetValue(AddressProperty, value); }
        public Position Position { get => (Position)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public PinType Type { get => (PinType)GetValue(TypeProperty); set => SetValue(TypeProperty, value); }

        public event EventHandler<PinClickedEventArgs> MarkerClicked;
    }

    public class Map : View
    {
        public static readonly BindableProperty IsShowingUserProperty = BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(Map), false);
        public static readonly BindableProperty HasScrollEnabledProperty = BindableProperty.Create(nameof(HasScrollEnabled), typeof(bool), typeof(Map), true);
        public static readonly BindableProperty HasZoomEnabledProperty = BindableProperty.Create(nameof(HasZoomEnabled), typeof(bool), typeof(Map), true);
        public static readonly BindableProperty MapTypeProperty = BindableProperty.Create(nameof(MapType), typeof(MapType), typeof(Map), MapType.Street);

        public bool IsShowingUser { get => (bool)GetValue(IsShowingUserProperty); set => SetValue(IsShowingUserProperty, value); }
        public bool HasScrollEnabled { get => (bool)GetValue(HasScrollEnabledProperty); set => SetValue(HasScrollEnabledProperty, value); }
        public bool HasZoomEnabled { get => (bool)GetValue(HasZoomEnabledProperty); set => SetValue(HasZoomEnabledProperty, value); }
        public MapType MapType { get => (MapType)GetValue(MapTypeProperty); set => SetValue(MapTypeProperty, value); }

        public ObservableCollection<Pin> Pins { get; } = new ObservableCollection<Pin>();

        public MapSpan LastMoveToRegion { get; private set; }

        // No camera here: the map's renderer moves its camera to the region.
        public void MoveToRegion(MapSpan mapSpan)
        {
            LastMoveToRegion = mapSpan ?? throw new ArgumentNullException(nameof(mapSpan));
            // Only records the span and raises a property change for it, whereas
            // Xamarin.Forms.Maps sends the span to the renderer through MessagingCenter.
            OnPropertyChanged(nameof(LastMoveToRegion));
        }
    }
}
