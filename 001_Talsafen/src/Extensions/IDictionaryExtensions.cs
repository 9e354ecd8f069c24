/*
 * Extension helpers for string and object dictionaries: building URL-encoded form bodies, reading
 * typed values with fallbacks, and storing objects as JSON text. SetObject writes a value as JSON
 * under a key, and GetObject reads it back. GetObject falls back to the default when the entry is
 * missing, is not a string, or fails to deserialize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json;

namespace Talsafen.Extensions
{
    public static class IDictionaryExtensions
    {
        public static void AddIfNotNull(this IDictionary<string, string> me, string name, string value)
        {
            // A blank name throws, while a blank value is skipped. Add also throws when the key is
            // already present.
            if (string.IsNullOrWhiteSpace(name)) throw new ArgumentNullException("name");

            // ignore null or empty values
            if (!string.IsNullOrWhiteSpace(value))
            {
                me.Add(name, value);
            }
        }

        public static string ToPost(this IDictionary<string, string> me)
        {
            // Null values are dropped and keys and values are URL-encoded; for example, {a: "x y",
            // b: null} gives "a=x+y".
            var values = me.Where(x => x.Value != null).Select(x => $"{WebUtility.UrlEncode(x.Key)}={WebUtility.UrlEncode(x.Value)}").ToArray();
            return string.Join("&", values);
        }

        public static bool GetBool(this IDictionary<string, string> dict, string key, bool def)
        {
            if (key == null || dict == null || !dict.ContainsKey(key))
            {
                return def;
            }
            // Text that does not parse, such as "yes", also yields def; bool.TryParse accepts
            // "true" and "false" in any letter case.
            if (!bool.TryParse(dict[key], out var value))
            {
                return def;
            }
            return value;
        }
        public static string GetString(this IDictionary<string, string> dict, string key)
        {
            if (dict == null || key == null || !dict.TryGetValue(key, out var value))
            {
                return null;
            }
            return value;
        }


        #region Dictionary<string, object> 

        public static T Get<T>(this IDictionary<string, object> me, string key, T defaultValue = default(T))
        {
            if (me.TryGetValue(key, out var val))
            {
                // This is a type test, not a conversion, so a stored int requested as long returns
                // defaultValue.
                if (val is T result)
                {
                    return result;
                }
            }

            return defaultValue;
        }
        public static T GetObject<T>(this IDictionary<string, object> me, string key, T defaultValue = default(T))
        {
            if (me.TryGetValue(key, out var val))
            {
                try
                {
                    string result = val as string;
                    if (result != null)
                    {
                        return JsonConvert.DeserializeObject<T>(result);
                    }
                }
                catch
                {

                }
            }

            return defaultValue;
        }
        public static void SetObject<T>(this IDictionary<string, object> me, string key, T value)
        {
            // Overwrites any existing entry; a null value is stored as the JSON text "null".
            me[key] = JsonConvert.SerializeObject(value);
        }
        #endregion
    }
}
