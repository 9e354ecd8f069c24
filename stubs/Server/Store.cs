// Stand-in servers' state: data.json plus the members, tokens and messages kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace TalsafenServer
{
    public class Member
    {
        public string Card;
        public Dictionary<string, string> Info = new Dictionary<string, string>();
        public int Balance;
        public JsonArray Issues = new JsonArray(), Redemptions = new JsonArray();
        public HashSet<string> Clips = new HashSet<string>(), UsedPromos = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        public JsonObject Punches = new JsonObject(), Groups = new JsonObject();
        public string PhoneCode, DeviceToken;

        public string Get(string key) => Info.TryGetValue(key, out var v) ? v : "";
        public string Phone => Store.Digits(Get("mobile") != "" ? Get("mobile") : Get("phone"));
    }

    public class Store
    {
        // Profile keys in the spelling getinfo returns; input names are matched without case.
        public static readonly string[] ProfileKeys = {
            "PIN", "LastName", "FirstName", "MiddleName", "Prefix", "Address1", "Address2", "City", "State", "Zip", "Country",
            "Email", "mobile", "phone", "BirthDate", "gender", "flag1", "alcohol_offers", "tobacco_offers", "age_verified",
            "age_checker_uid", "phone_confirmed_at", "DriversLicense", "LocationEnrolled", "PromoID", "MothersMaiden", "ActivationCode" };

        public readonly object Lock = new object();
        public readonly JsonObject Data;
        public readonly List<Member> Members = new List<Member>();
        public readonly Dictionary<string, string> Tokens = new Dictionary<string, string>();
        public readonly JsonArray Outbox = new JsonArray();
        public readonly JsonArray Tracking = new JsonArray();
        public readonly Dictionary<string, JsonObject> AgeChecks = new Dictionary<string, JsonObject>();
        public readonly List<JsonObject> BybeClips = new List<JsonObject>();
        long _nextCard;

        public Store(string dataFile)
        {
            Data = JsonNode.Parse(File.ReadAllText(dataFile)).AsObject();
            foreach (var m in Data["members"].AsArray())
            {
                var member = new Member { Card = (string)m["cardnumber"], Balance = (int?)m["balance"] ?? 0 };
                foreach (var p in m.AsObject())
                    if (p.Value is JsonValue v && Canonical(p.Key) is string key) member.Info[key] = v.ToString();
                foreach (var i in m["issues"]?.AsArray() ?? new JsonArray()) member.Issues.Add(History(member, i.AsObject()));
                foreach (var r in m["redemptions"]?.AsArray() ?? new JsonArray()) member.Redemptions.Add(History(member, r.AsObject()));
                if (m["punches"] is JsonObject punches) member.Punches = (JsonObject)punches.DeepClone();
                if (m["groups"] is JsonObject groups) member.Groups = (JsonObject)groups.DeepClone();
                Members.Add(member);
            }
            _nextCard = long.Parse((string)Data["card_rule"]["dispense_prefix"]) * 100000000;
        }

        public JsonObject Program => Data["program"].AsObject();
        public string ProgramName => (string)Program["program_name"];
        public bool UniquePhone => (string)Program["unique_phone_numbers"] == "true";

        public static string Canonical(string name) => ProfileKeys.FirstOrDefault(k => k.Equals(name, StringComparison.OrdinalIgnoreCase));
        public static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());

        public Member ByCard(string card) => Members.FirstOrDefault(m => m.Card == card);
        public IEnumerable<Member> ByPhone(string phone) { var d = Digits(phone); return d == "" ? Enumerable.Empty<Member>() : Members.Where(m => m.Phone == d); }

        public bool ValidCard(string card)
        {
            var rule = Data["card_rule"];
            return !string.IsNullOrEmpty(card) && card.All(char.IsDigit) && card.Length >= (int)rule["min_length"]
                && card.Length <= (int)rule["max_length"] && card.StartsWith((string)rule["prefix"])
                && !Data["cancelled_cards"].AsArray().Any(c => (string)c == card);
        }

        public string DispenseCard()
        {
            string card;
            do card = (_nextCard++).ToString(); while (ByCard(card) != null);
            return card;
        }

        public string IssueToken(string card)
        {
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
            Tokens[token] = card;
            return token;
        }

        public string HashedUserToken(Member m) =>
            Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(ProgramName + ":" + m.Card))).Substring(0, 32).ToLowerInvariant();

        public JsonObject Location(string siteId) =>
            Data["locations"].AsArray().Select(l => l.AsObject()).FirstOrDefault(l => (string)l["site_id"] == siteId || (string)l["customer_id"] == siteId);

        public JsonObject History(Member m, JsonObject entry)
        {
            var loc = Location((string)entry["location"] ?? "");
            return new JsonObject
            {
                ["cardnumber"] = m.Card, ["name"] = (string)entry["name"], ["datetime"] = (string)entry["datetime"],
                ["quantity"] = (string)entry["quantity"] ?? "1", ["points"] = (string)entry["points"],
                ["address"] = (string)loc?["address"] ?? "", ["city"] = (string)loc?["city"] ?? "", ["state"] = (string)loc?["state"] ?? "",
                ["zip"] = (string)loc?["postal_code"] ?? "", ["country"] = "US", ["phone"] = (string)loc?["phone"] ?? ""
            };
        }

        public void Send(string kind, string to, string text)
        {
            Outbox.Add(new JsonObject { ["kind"] = kind, ["to"] = to, ["text"] = text, ["at"] = DateTime.Now.ToString("s") });
            Console.WriteLine($"[outbox] {kind} to {to}: {text}");
        }
    }
}
