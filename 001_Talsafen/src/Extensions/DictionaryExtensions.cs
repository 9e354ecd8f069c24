/*
 * Helpers for string-keyed dictionaries: conditional adds, URL-encoded form bodies, and lookups
 * that return a default instead of throwing when a key is missing or a value is bad.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Talsafen.Extensions
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// A blank value is skipped silently, but a blank name throws, and a duplicate name throws
        /// from Dictionary.Add.
        /// </summary>
        public static void AddIfNotNull(this Dictionary<string, string> me, string name, string value)
        {
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentNullException(nameof(name));

            if (!string.IsNullOrWhiteSpace(value))
            {
                me.Add(name, value);
            }
        }

        /// <summary>
        /// Joins encoded pairs with &amp; in enumeration order, skipping null values but keeping
        /// empty ones. For example, a key "a" with value "x y" gives a=x+y.
        /// </summary>
        public static string ToPost(this Dictionary<string, string> me)
        {
            var items = me.Where(x => x.Value != null)
                          .Select(x => WebUtility.UrlEncode(x.Key) + "=" + WebUtility.UrlEncode(x.Value))
                          .ToArray();
            return String.Join("&", items);
        }

        public static bool GetBool(this Dictionary<string, string> dict, string key, bool def)
        {
            if (key == null || dict == null || !dict.ContainsKey(key)) return def;

            // Only "true" or "false" in any case parses, so "1" or "yes" returns def.
            if (!bool.TryParse(dict[key], out var res)) return def;
            return res;
        }

        public static string GetString(this Dictionary<string, string> dict, string key)
        {
            if (dict == null || key == null || !dict.TryGetValue(key, out var res)) return null;
            return res;
        }

        public static DateTime DateOrDefault(this Dictionary<string, string> me, string key)
        {
            DateTime dt            = default; 
            // A missing key, or text that does not parse under the current culture, yields
            // DateTime.MinValue.
            if ( key == null || !me.ContainsKey(key) )
                return dt;

             DateTime.TryParse( me[key], out dt );
             return dt;
         }
    }
}
