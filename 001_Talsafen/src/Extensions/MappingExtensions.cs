/*
 * Converts between a map span, given as a center plus degree extents, and a bounding box of edge
 * coordinates. It also gives great-circle distance in miles between two positions.
 */
using Talsafen.Models;
using System;
using Xamarin.Forms.Maps;

namespace Talsafen.Extensions
{
    public static class MappingExtensions
    {
        public static BoundingBox GetBoundingBox(this MapSpan span)
        {
            if (span == null)
                return null;

            var center = span.Center;
            // Half extents are applied on each side of the center, so a span 10 degrees tall
            // centered at latitude 35 gives a top of 40 and a bottom of 30.
            var halfheightDeg = span.LatitudeDegrees / 2;
            var halfwidthDeg = span.LongitudeDegrees / 2;

            var left = center.Longitude - halfwidthDeg;
            var right = center.Longitude + halfwidthDeg;
            var top = center.Latitude + halfheightDeg;
            var bottom = center.Latitude - halfheightDeg;

            // Check if the region spans the 180 degree longitude line
            if (left < -180)
                left += 360;
            if (right > 180)
                right -= 360;

            return new BoundingBox()
            {
                WesternLongitude = left,
                EasternLongitude = right,
                NorthernLatitude = top,
                SouthernLatitude = bottom
            };
        }

        /// <summary>
        /// The center is the midpoint of each edge pair and the extents are the edge differences:
        /// north 40 and south 30 give a center latitude of 35 and a height of 10 degrees.
        /// </summary>
        public static MapSpan GetMapSpan(this BoundingBox box)
        {
            if (box == null)
                return null;

            double Longitude;

            var latitudeDegrees = box.NorthernLatitude - box.SouthernLatitude;
            var longitudeDegrees = box.EasternLongitude - box.WesternLongitude;

            Longitude = box.EasternLongitude - longitudeDegrees / 2;

            return new MapSpan(new Position(box.NorthernLatitude - latitudeDegrees / 2, Longitude), latitudeDegrees, longitudeDegrees);
        }


        /// <summary>
        /// Uses the haversine formula on a sphere. One degree of latitude at the same longitude
        /// gives 3960 × π/180 ≈ 69.1 miles.
        /// </summary>
        public static double DistanceTo(this Position me, Position destination)
        {
            int radius = 3960; // in miles
            var dLat = destination.Latitude - me.Latitude;
            var dLon = destination.Longitude - me.Longitude;
            var dLatRad = GeographyUtils.ToRadians(dLat);
            var dLonRad = GeographyUtils.ToRadians(dLon);

            var a = Math.Sin(dLatRad / 2) * Math.Sin(dLatRad / 2) + Math.Sin(dLonRad / 2) * Math.Sin(dLonRad / 2) * Math.Cos(GeographyUtils.ToRadians(me.Latitude)) * Math.Cos(GeographyUtils.ToRadians(destination.Latitude));
            // c is the central angle in radians, so multiplying by the radius gives the arc
            // length.
            var c = 2 * Math.Asin(Math.Sqrt(a));

            return radius * c;
        }

    }
}
