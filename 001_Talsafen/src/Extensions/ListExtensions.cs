/*
 * Helpers for ordered name and value lists: checked adds, lookups by name, and URL-encoded form
 * bodies. Unlike a dictionary, the list accepts repeated names, and the lookups return the first
 * match.
 */
using Talsafen.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Talsafen.Extensions
{
    public static class ListExtensions
    {
        /// <summary>
        /// A blank name or a blank value throws, so a missing required parameter fails while the
        /// list is being built.
        /// </summary>
        public static void AddRequiredParam(this List<NameValue> me, string name, string value)
        {
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentNullException("Name for Required param IsNullOrWhiteSpace");

            if (string.IsNullOrWhiteSpace(value))
                throw new ArgumentNullException("Required param " + name + " IsNullOrWhiteSpace");


            me.Add(new NameValue(name, value));
        }

        /// <summary>
        /// A blank value is dropped silently, while a repeated name is appended rather than
        /// rejected.
        /// </summary>
        public static void AddIfNotNull(this List<NameValue> me, string name, string value)
        {
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentNullException(nameof(name));

            if (!string.IsNullOrWhiteSpace(value))
            {
                me.Add(new NameValue(name, value));
            }
        }

        /// <summary>
        /// Matches name and value exactly, with case; a null value matches only an entry whose
        /// value is null.
        /// </summary>
        public static bool HasValueForKey(this List<NameValue> me, string key, string value) => 
                                me.Any(x => x.Name == key && x.Value == value);


        /// <summary>
        /// Pairs keep list order. Null values are skipped, but empty ones still emit "name=".
        /// </summary>
        public static string ToPost(this List<NameValue> me)
        {
            var items = me.Where(x => x.Value != null)
                          .Select(x => WebUtility.UrlEncode(x.Name) + "=" + WebUtility.UrlEncode(x.Value))
                          .ToArray();
            return String.Join("&", items);
        }

        /// <summary>
        /// True only when some entry with that name has a non-empty value.
        /// </summary>
        public static bool HasKeyAndValue(this IEnumerable<NameValue> me, string key) => me.Any(x => x.Name == key && !String.IsNullOrEmpty(x.Value));
        public static NameValue FromKey(this IEnumerable<NameValue> me, string key) => me.FirstOrDefault(x => x.Name == key);

        /// <summary>
        /// The default is returned only when no entry has the key; a present entry with a null
        /// value returns null.
        /// </summary>
        public static string ValueFromKey(this IEnumerable<NameValue> me, string key, string defaultValue)
        {
            NameValue nmValue = me.FirstOrDefault(x => x.Name == key);

            return nmValue == null ? defaultValue : nmValue.Value;
        }
    }

    
}
