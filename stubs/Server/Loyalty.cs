// Stand-in for the loyalty RPC server: POST form fields (call=...) answered as {"status","message","data",...}.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;

namespace TalsafenServer
{
    public static class Loyalty
    {
        // Status codes as the client's KickbackStatusCode has them.
        const int Ok = 0, InvalidCard = 1, AlreadyEnrolled = 2, Fatal = 4, NotEnrolled = 5, DuplicatePhone = 6, VerifyPhone = 7;

        class Unauthorized : Exception { public Unauthorized(string m) : base(m) { } }

        class Call
        {
            public Dictionary<string, string> F;
            public string Token;
            public string this[string name] => F.TryGetValue(name, out var v) ? v : null;
            public string Card => this["cardnumber"];
        }

        public static void Map(WebApplication app, Store store)
        {
            async Task Handle(HttpContext ctx)
            {
                using var reader = new StreamReader(ctx.Request.Body);
                var body = await reader.ReadToEndAsync();
                var fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var p in QueryHelpers.ParseQuery(body).Concat(ctx.Request.Query))
                    if (!fields.ContainsKey(p.Key)) fields[p.Key] = p.Value.FirstOrDefault();
                var auth = ctx.Request.Headers.Authorization.ToString();
                var call = new Call { F = fields, Token = auth.StartsWith("Bearer ") ? auth.Substring(7).Trim() : null };
                JsonObject reply;
                lock (store.Lock)
                {
                    try { reply = Dispatch(store, call); }
                    catch (Unauthorized e) { ctx.Response.StatusCode = 401; reply = Reply(401, e.Message); }
                    catch (Fail e) { reply = e.Reply; }
                }
                ctx.Response.ContentType = "application/json";
                await ctx.Response.WriteAsync(reply.ToJsonString());
            }
            app.MapPost("/rpc", Handle);
        }

        static JsonObject Reply(int status, string message, JsonNode data = null)
        {
            var o = new JsonObject { ["status"] = status, ["message"] = message };
            if (data != null) o["data"] = data;
            return o;
        }

        static JsonObject Done(JsonNode data = null) => Reply(Ok, "Success", data);

        static JsonObject Dispatch(Store s, Call c)
        {
            var users = s.Data["api_users"].AsObject();
            if (string.IsNullOrEmpty(c["user"]) || users.Count > 0 && (string)users[c["user"]] != c["pass"])
                return Reply(Fatal, "Invalid API credentials.");
            if (!string.IsNullOrEmpty(c["program"]) && !c["program"].Equals(s.ProgramName, StringComparison.OrdinalIgnoreCase))
                return Reply(Fatal, "Unknown program " + c["program"] + ".");
            var name = c["call"];
            if (name != "Login" && c.Token != null && !s.Tokens.ContainsKey(c.Token))
                throw new Unauthorized("Invalid or expired token.");
            switch (name)
            {
                case "validateCard": return s.ValidCard(c.Card) ? Done() : Reply(InvalidCard, "Invalid card number.");
                case "check_registered":
                    if (!s.ValidCard(c.Card)) return Reply(InvalidCard, "Invalid card number.");
                    return s.ByCard(c.Card) != null ? Done() : Reply(NotEnrolled, "Card is not registered.");
                case "card_from_phone":
                    var byPhone = s.ByPhone(c["phone"] ?? c["mobile"]).FirstOrDefault();
                    return byPhone == null ? Reply(NotEnrolled, "No card is registered to that phone number.") : Done(new JsonObject { ["cardnumber"] = byPhone.Card });
                case "getbalance":
                    var holder = s.ByCard(c.Card);
                    return holder == null ? NotFound(s, c.Card) : Done(new JsonObject { ["BALANCE"] = holder.Balance.ToString() });
                case "register": return Register(s, c, c.Card, false);
                case "RegisterAndDispense": return Register(s, c, s.DispenseCard(), false);
                case "RegisterUniquePhone": return Register(s, c, string.IsNullOrEmpty(c.Card) ? s.DispenseCard() : c.Card, true);
                case "Login": return Login(s, c);
                case "GetProgramProperties": return Done(s.Program.DeepClone());
                case "GetEnrollmentConfig": { var r = Done(); r["fields"] = s.Data["enrollment_fields"].DeepClone(); return r; }
                case "get_featured_promotion":
                    var promo = s.Data["promotion"]?.DeepClone().AsObject();
                    if (promo == null) return Reply(1, "No featured promotion.");
                    promo["status"] = Ok; promo["message"] = "Success";
                    return promo;
                case "GetPublicOffers": return Done(Offers(s, null, null, false));
                case "GetCatalogOffers": return Done(s.Data["catalog"].DeepClone());
                case "getlocationsinbox":
                    var box = Box(c);
                    if (box == null) return Reply(Fatal, "Missing bounding box.");
                    var locs = s.Data["locations"].AsArray().Select(l => l.AsObject()).Where(l => In(box, l)
                        && (c["companyId"] == null || l["company_id"]?.ToString() == c["companyId"]));
                    if (int.TryParse(c["limit"], out var limit)) locs = locs.Take(limit);
                    return new JsonObject { ["status"] = Ok, ["message"] = "Success", ["d"] = new JsonObject { ["results"] = new JsonArray(locs.Select(l => l.DeepClone()).ToArray()) } };
                case "SendResetPinLink":
                    var forgot = s.ByCard(c.Card);
                    if (forgot == null) return NotFound(s, c.Card);
                    s.Send("email", forgot.Get("Email"), $"Reset your PIN: http://127.0.0.1:5080/pages/resetpin?card={forgot.Card}");
                    return Done();
                case "hasactivationcode":
                case "verifyactivationcode":
                    if (!s.ValidCard(c.Card)) return Reply(InvalidCard, "Invalid card number.");
                    var code = (string)s.Data["activation_codes"][c.Card];
                    var valid = name == "hasactivationcode" ? code != null : code != null && code.Equals(c["ActivationCode"], StringComparison.OrdinalIgnoreCase);
                    var ac = Reply(valid || name == "hasactivationcode" ? Ok : Fatal, valid ? "Success" : "No matching activation code.");
                    ac["isValid"] = valid;
                    if (valid && name == "verifyactivationcode") ac["activationCode"] = code;
                    return ac;
                case "SendPhoneVerification":
                    var toVerify = s.ByCard(c.Card) ?? s.ByPhone(c["mobile"] ?? c["phone"]).FirstOrDefault();
                    if (toVerify == null) return NotFound(s, c.Card);
                    SendCode(s, toVerify, c["mobile"] ?? c["phone"]);
                    return Done();
                case "confirmphone":
                    var confirming = s.ByCard(c.Card) ?? s.ByPhone(c["mobile"] ?? c["phone"]).FirstOrDefault();
                    if (confirming == null) return NotFound(s, c.Card);
                    if (confirming.PhoneCode == null || confirming.PhoneCode != c["phone_confirmation_token"]) return Reply(Fatal, "Invalid confirmation code.");
                    confirming.PhoneCode = null;
                    confirming.Info["phone_confirmed_at"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    return Done();
            }
            var m = Member(s, c);
            switch (name)
            {
                case "getinfo":
                    var info = new JsonObject();
                    foreach (var p in m.Info.Where(p => p.Key != "PIN" && p.Key != "ActivationCode")) info[p.Key] = p.Value;
                    info["cardnumber"] = m.Card;
                    info["token"] = s.HashedUserToken(m);
                    return Done(info);
                case "getissues": return Done(m.Issues.DeepClone());
                case "getredeem": return Done(m.Redemptions.DeepClone());
                case "update": return Update(s, c, m);
                case "update_opt_in_status":
                    return c["flag1"] == null ? Reply(Fatal, "flag1 is required.") : Update(s, c, m);
                case "GetCardClubStatus":
                    return Done(new JsonArray(s.Data["clubs"].AsArray().Select(club =>
                    {
                        var o = club.DeepClone().AsObject();
                        var have = (int?)m.Punches[(string)club["id"]] ?? 0;
                        o["current_punches"] = have;
                        o["punches"] = $"{have} of {(int)club["number_to_get"]}";
                        return (JsonNode)o;
                    }).ToArray()));
                case "GetMemberGroups":
                    var groups = new JsonObject();
                    foreach (var g in m.Groups)
                        groups[g.Key] = new JsonObject
                        {
                            ["groupnumber"] = g.Key, ["expirations"] = new JsonArray((string)g.Value["expires"] ?? ""),
                            ["MembershipExpires"] = (string)g.Value["expires"] ?? "", ["isRegistrationGroup"] = g.Key == "0", ["times"] = (int?)g.Value["times"] ?? 0
                        };
                    var mg = Done(); mg["memberGroup"] = groups; return mg;
                case "getcardholderofferslocationsinbox":
                    var offerBox = Box(c);
                    if (offerBox == null) return Reply(Fatal, "Missing bounding box.");
                    var restricted = c["age_verified"] == "both";
                    var offers = Done(Offers(s, m, offerBox, restricted));
                    offers["specialOffers"] = s.Data["special_offers"].DeepClone();
                    return offers;
                case "get_locations_for_offer_inbox":
                    var offer = s.Data["offers"].AsArray().FirstOrDefault(o => (string)o["trigger_id"] == c["triggerID"]);
                    if (offer == null) return Reply(Fatal, "Unknown offer trigger.");
                    return Done(new JsonArray(OfferLocations(s, offer).Where(l => Box(c) is double[] b && In(b, l)).Select(l => l.DeepClone()).ToArray()));
                case "updateClips":
                    if (!s.Data["offers"].AsArray().Any(o => (string)o["id"] == c["offerId"])) return Reply(Fatal, "Unknown offer.");
                    if (c["action"] == "add") m.Clips.Add(c["offerId"]);
                    else if (c["action"] == "remove") m.Clips.Remove(c["offerId"]);
                    else return Reply(Fatal, "action must be add or remove.");
                    return Done();
                case "TrackOfferSent":
                    s.Tracking.Add(new JsonObject { ["cardnumber"] = m.Card, ["offerIds"] = c["offerIds"], ["externalIds"] = c["externalIds"], ["status"] = c["status"] });
                    return Done();
                case "applypromocode":
                    var promoCode = (c["promocode"] ?? "").Trim();
                    var points = s.Data["promo_codes"].AsObject().FirstOrDefault(p => p.Key.Equals(promoCode, StringComparison.OrdinalIgnoreCase)).Value;
                    if (points == null) return Reply(Fatal, "Invalid promo code.");
                    if (!m.UsedPromos.Add(promoCode)) return Reply(Fatal, "Promo code already used.");
                    m.Balance += (int)points;
                    m.Issues.Insert(0, s.History(m, new JsonObject { ["name"] = "Promo code " + promoCode.ToUpperInvariant(), ["datetime"] = DateTime.Now.ToString("s"), ["points"] = points.ToString() }));
                    return Reply(Ok, $"{points} points added.");
                case "SendOfferNotification":
                    var site = s.Location(c["locationid"] ?? "");
                    if (site == null) return Reply(Fatal, "Unknown location.");
                    var here = Offers(s, m, null, false).Where(o => o["offered_at"].AsArray().Any(d => d.AsObject().Any(kv => (string)kv.Value["site_id"] == (string)site["site_id"]))).ToList();
                    if (here.Count > 0) s.Send("push", c["token"] ?? m.DeviceToken ?? m.Card, $"{here.Count} offers at {(string)site["name"]}: {(string)here[0]["description"]}");
                    return Reply(Ok, here.Count + " offers notified.");
                case "UpdateDeviceToken":
                    m.DeviceToken = c["token"];
                    m.Info["push_opt_in"] = c["optin"];
                    return Done();
                case "DeleteAccount":
                    s.Members.Remove(m);
                    foreach (var t in s.Tokens.Where(t => t.Value == m.Card).Select(t => t.Key).ToList()) s.Tokens.Remove(t);
                    return Done();
            }
            return Reply(Fatal, "Unknown call " + name + ".");
        }

        static JsonObject NotFound(Store s, string card) =>
            s.ValidCard(card) ? Reply(NotEnrolled, "Card is not registered.") : Reply(InvalidCard, "Invalid card number.");

        // The member named by cardnumber, signed in by its token or by its PIN; else 401.
        static Member Member(Store s, Call c)
        {
            var m = s.ByCard(c.Card);
            if (m == null) throw new Fail(NotFound(s, c.Card));
            if (c.Token != null && s.Tokens[c.Token] == m.Card) return m;
            if (c["PIN"] != null)
            {
                if (c["PIN"] == m.Get("PIN")) return m;
                throw new Fail(Reply(Fatal, "Invalid Credentials."));
            }
            throw new Unauthorized("Sign in required.");
        }

        class Fail : Exception { public readonly JsonObject Reply; public Fail(JsonObject r) : base((string)r["message"]) { Reply = r; } }

        static JsonObject Register(Store s, Call c, string card, bool uniquePhone)
        {
            if (!s.ValidCard(card)) return Reply(InvalidCard, "Invalid card number.");
            if (s.ByCard(card) != null) return Reply(AlreadyEnrolled, "Card is already registered.");
            foreach (var required in new[] { "PIN", "LastName" })
                if (string.IsNullOrWhiteSpace(c[required])) return Reply(Fatal, required + " is required.");
            if (!s.Data["enrollment_fields"].AsArray().All(f => (bool?)f["isRequired"] != true || (bool?)f["isHidden"] == true || !string.IsNullOrWhiteSpace(c[(string)f["name"]])))
                return Reply(Fatal, "A required enrollment field is missing.");
            var phone = c["mobile"] ?? c["phone"];
            if (uniquePhone && Store.Digits(phone).Length != 10) return Reply(Fatal, "A 10-digit mobile number is required.");
            if (uniquePhone && s.ByPhone(phone).Any()) return Reply(DuplicatePhone, "That phone number is already registered.");
            var m = new Member { Card = card };
            Apply(s, m, c);
            var bonus = new JsonObject { ["name"] = "Welcome bonus", ["datetime"] = DateTime.Now.ToString("s"), ["points"] = "50" };
            m.Issues.Add(s.History(m, bonus));
            m.Balance = 50;
            s.Members.Add(m);
            JsonObject reply;
            if (uniquePhone)
            {
                SendCode(s, m, phone);
                reply = Reply(VerifyPhone, "Enter the code sent to your phone to finish enrolling.");
            }
            else reply = Done();
            reply["cardnumber"] = card;
            return reply;
        }

        // The profile keys and the enrollment config's own fields (FavoriteStore...) are kept for the member.
        static void Apply(Store s, Member m, Call c)
        {
            foreach (var f in c.F)
                if ((Store.Canonical(f.Key) ?? s.Data["enrollment_fields"].AsArray().Select(e => (string)e["name"]).FirstOrDefault(n => n.Equals(f.Key, StringComparison.OrdinalIgnoreCase))) is string key
                    && key != "phone_confirmed_at" && f.Value != null)
                    m.Info[key == "phone" ? "mobile" : key] = key == "mobile" || key == "phone" ? Store.Digits(f.Value) : f.Value;
            foreach (var optIn in new[] { "email_opt_in", "mobile_opt_in" }) m.Info.Remove(optIn);
        }

        static void SendCode(Store s, Member m, string phone)
        {
            m.PhoneCode = new Random().Next(100000, 1000000).ToString();
            s.Send("sms", Store.Digits(phone ?? m.Phone), "Your verification code is " + m.PhoneCode);
        }

        static JsonObject Login(Store s, Call c)
        {
            Member m;
            if (!string.IsNullOrEmpty(c.Card))
            {
                m = s.ByCard(c.Card);
                if (m == null) return NotFound(s, c.Card);
            }
            else
            {
                var phone = c["mobile"] ?? c["phone"];
                var candidates = s.ByPhone(phone).ToList();
                if (candidates.Count == 0) return Reply(NotEnrolled, "No card is registered to that phone number.");
                m = candidates.FirstOrDefault(x => Matches(x, c)) ?? candidates[0];
            }
            if (!Matches(m, c) || c["PIN"] != m.Get("PIN")) return Reply(Fatal, "Invalid Credentials.");
            if (s.UniquePhone && string.IsNullOrEmpty(m.Get("phone_confirmed_at"))) return PhoneUnconfirmed(s, m);
            var r = Done();
            r["cardnumber"] = m.Card;
            r["token"] = s.IssueToken(m.Card);
            return r;
        }

        // A code texted to the member's phone, and the answer that it needs confirming.
        static JsonObject PhoneUnconfirmed(Store s, Member m)
        {
            SendCode(s, m, m.Phone);
            var verify = Reply(VerifyPhone, "Phone verification required.");
            verify["cardnumber"] = m.Card;
            return verify;
        }

        static bool Matches(Member m, Call c) =>
            c["LastName"] != null ? c["LastName"].Trim().Equals(m.Get("LastName"), StringComparison.OrdinalIgnoreCase)
            : c["FirstName"] != null && c["FirstName"].Trim().Equals(m.Get("FirstName"), StringComparison.OrdinalIgnoreCase);

        static JsonObject Update(Store s, Call c, Member m)
        {
            var phone = c["mobile"] ?? c["phone"];
            if (phone != null && s.UniquePhone && s.ByPhone(phone).Any(x => x != m)) return Reply(DuplicatePhone, "That phone number is already registered.");
            var newPhone = phone != null && Store.Digits(phone) != m.Phone;
            if (c["flag1"] is string flag && !"none text email both".Split(' ').Contains(flag)) return Reply(Fatal, "flag1 must be none, text, email or both.");
            var pin = m.Get("PIN");
            Apply(s, m, c);
            m.Info["PIN"] = c["newPIN"] ?? pin;
            if (newPhone) m.Info["phone_confirmed_at"] = "";
            return newPhone && s.UniquePhone ? PhoneUnconfirmed(s, m) : Done();
        }

        static double[] Box(Call c)
        {
            var edges = new[] { "northernlat", "southernlat", "westernlong", "easternlong" }
                .Select(k => double.TryParse(c[k], NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : double.NaN).ToArray();
            return edges.Any(double.IsNaN) ? null : edges;
        }

        static bool In(double[] box, JsonObject l)
        {
            double lat = (double)l["latitude"], lon = (double)l["longitude"];
            return lat <= box[0] && lat >= box[1] && lon >= box[2] && lon <= box[3];
        }

        static IEnumerable<JsonObject> OfferLocations(Store s, JsonNode offer) =>
            offer["locations"].AsArray().Select(id => s.Location((string)id)).Where(l => l != null);

        // Offers shown to member (null: public ones, those running today), inside box when given;
        // restricted ones need includeRestricted and the member's opt-in.
        static JsonArray Offers(Store s, Member m, double[] box, bool includeRestricted)
        {
            var list = new JsonArray();
            var today = DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            foreach (var o in s.Data["offers"].AsArray())
            {
                bool alcohol = (bool?)o["alcohol_offer"] == true, tobacco = (bool?)o["tobacco_offer"] == true;
                bool running = string.CompareOrdinal((string)o["start_date"], today) <= 0 && string.CompareOrdinal(today, (string)o["end_date"]) <= 0;
                if (m == null && (alcohol || tobacco || (bool?)o["members_only"] == true || !running)) continue;
                if (m != null && (alcohol && (!includeRestricted || m.Get("alcohol_offers") != "1") || tobacco && (!includeRestricted || m.Get("tobacco_offers") != "1"))) continue;
                var locations = OfferLocations(s, o).ToList();
                if (box != null && locations.Count > 0 && !locations.Any(l => In(box, l))) continue;
                var offer = o.DeepClone().AsObject();
                offer.Remove("locations");
                offer.Remove("members_only");
                offer["clipped"] = m?.Clips.Contains((string)o["id"]) == true;
                offer["offered_at"] = new JsonArray(locations.Select(l => (JsonNode)new JsonObject { [(string)l["site_id"]] = l.DeepClone() }).ToArray());
                list.Add(offer);
            }
            return list;
        }
    }
}
