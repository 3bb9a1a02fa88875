/*
 * Describes a user of an outside service: the service name and service-side ID, a PriroTiaID,
 * display name, login, avatar and subscriptions. ID joins the service and service ID into one key,
 * and Clone produces an independent copy. PortableName and SanitizedName give a display name
 * reduced to letters, digits and spaces. They fall back from the name to the login, and then to a
 * fixed default.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using PriroTia.Common.Converters;
using Newtonsoft.Json;

namespace PriroTia.Common
{
    [Serializable]
    [JsonConverter(typeof(FallbackJsonNameAttribute.Converter))]
    public class UserRecord : IEquatable<UserRecord>, ICloneable
    {
        private string _rawName;

        [JsonProperty(PropertyName = "profile")]
        [FallbackJsonName("profile", "service")]
        public readonly string Service;

        [JsonProperty(PropertyName = "originID")]
        [FallbackJsonName("originID", "id")]
        public readonly string ServiceID;
        
        [JsonProperty(PropertyName = "ccUID")]
        public readonly string PriroTiaID;

        [JsonProperty(PropertyName = "name")]
        public readonly string Name;

        [JsonProperty(PropertyName = "login")]
        public readonly string Login;
        private const string DEFAULT_NAME = "A viewer";

        [JsonProperty(PropertyName = "image")]
        public readonly string AvatarURL;

        /// <summary>
        /// Left out of the JSON when false.
        /// </summary>
        [JsonProperty(PropertyName = "anonymous", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool Anonymous;

        [JsonProperty(PropertyName = "subscriptions")]
        public string[] Subscriptions;

        [JsonConstructor]
        public UserRecord([JsonProperty(PropertyName = "ccUID")] string priroTiaID, [JsonProperty(PropertyName = "profile")] string service, [JsonProperty(PropertyName = "originID")] string serviceID, [JsonProperty(PropertyName = "name")] string name = null, [JsonProperty(PropertyName = "login")] string login = null, [JsonProperty(PropertyName = "image")] string avatarURL = null)
        {
            this._rawName = name;

            this.Service = service;
            this.ServiceID = serviceID;
            this.PriroTiaID = priroTiaID;
            // _rawName and Name both hold the name as passed, which may be null.
            this.Name = _rawName;
            this.Login = login;
            this.AvatarURL = avatarURL;
            this.Subscriptions = ArrayEx.Empty<string>();
        }

        [JsonIgnore]
        public string PortableName
        {
            get
            {
                // Example: a Name of "★★" strips to empty, so Login "bob_1" is tried and gives
                // "bob1"; if both come out blank, the default is returned.
                var v = Name;
                if (!string.IsNullOrWhiteSpace(v))
                {
                    v = PORTABLE_NAME_INVALID_CHARS.Replace(v, string.Empty);
                    if (!string.IsNullOrWhiteSpace(v))
                        return v;
                }
                v = Login;
                if (string.IsNullOrWhiteSpace(v))
                    return DEFAULT_NAME;
                v = PORTABLE_NAME_INVALID_CHARS.Replace(v, string.Empty);
                if (!string.IsNullOrWhiteSpace(v))
                    return v;
                return DEFAULT_NAME;
            }
        }

        public string SanitizedName(TextEncoding encoding)
        {
            switch(encoding)
            {
                case TextEncoding.UTF8:
                    // Returns the name as given, using the filtered form only when no name was
                    // supplied. Any encoding other than UTF8 gets the filtered form.
                    return _rawName ?? PortableName;
                case TextEncoding.Ascii:
                default:
                    return PortableName;
            }
        }

        [JsonIgnore]
        public string ID => $"{Service}_{ServiceID}";

        /// <summary>
        /// Matches any character that is not an ASCII letter, digit or space; one compiled instance
        /// is shared by all records.
        /// </summary>
        private static readonly Regex PORTABLE_NAME_INVALID_CHARS = new Regex("[^a-zA-Z0-9 ]", RegexOptions.Compiled);

        public bool Equals(UserRecord other)
        {
            if (other is null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            // Identity depends only on PriroTiaID; the name, login and service fields are ignored.
            return PriroTiaID == other.PriroTiaID;
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // An exact type match is required, so an instance of a subclass is never equal through
            // this overload.
            if (obj.GetType() != typeof(UserRecord))
                return false;
            return Equals((UserRecord)obj);
        }

        /// <summary>
        /// A null PriroTiaID hashes to 0, matching Equals, which treats two null IDs as equal.
        /// </summary>
        public override int GetHashCode() => PriroTiaID?.GetHashCode() ?? 0;

        object ICloneable.Clone() => Clone();
        /// <summary>
        /// Subscriptions is copied into a new array so the clone can be changed apart from the
        /// original. Anonymous is set afterwards because the constructor doesn't take it.
        /// </summary>
        public UserRecord Clone() => new UserRecord(PriroTiaID, Service, ServiceID, Name, Login, AvatarURL)
        {
            Anonymous = Anonymous,
            Subscriptions = Subscriptions.ToArray()
        };
    }
}
