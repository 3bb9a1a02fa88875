/*
 * Models a JSON pack repository manifest listing downloadable packs, and fetches manifests and
 * packs over HTTP. TryFromURL downloads and deserializes a manifest, and TryDownloadPack fetches
 * one entry's pack bytes, loads them through PackFile.TryLoad, compares its public key with the
 * entry's, and can copy the pack's metadata back into that entry. Both use a fresh WebClient per
 * call.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Net;
using System.Security.Cryptography;
using JetBrains.Annotations;

namespace PriroTia.Common.Packs
{
    #nullable enable
    [Serializable]
    public class PackRepository
    {   
        [JsonProperty(PropertyName = "id")]
        public Guid Guid = Guid.NewGuid();
        [JsonProperty(PropertyName = "fileVersion")]
        public ulong FileVersion = 1;
        [JsonProperty(PropertyName = "repositoryVersion")]
        public uint RepositoryVersion = 1;
        [JsonProperty(PropertyName = "repositoryAuthor")]
        public string? RepositoryAuthor;
        [JsonProperty(PropertyName = "repositoryDescription")]
        public string? RepositoryDescription;
        [JsonProperty(PropertyName = "packs")]
        public PackRepositoryEntry?[]? Packs;

        /// <summary>
        /// An absent updateURL leaves this null, but an explicit null in the JSON makes Json.NET
        /// throw during deserialization.
        /// </summary>
        [JsonProperty(PropertyName = "updateURL", Required = Required.DisallowNull)]
        public string UpdateURL = null!;
        [JsonProperty(PropertyName = "publicKey")]
        public string? PublicKey;

        /// <summary>
        /// Returns (success, reason, pack); on success the reason is empty, on failure the pack is
        /// null.
        /// </summary>
        public static async Task<(bool, string, PackFile?)> TryDownloadPack(PackRepositoryEntry repositoryEntry, bool updateEntry = true, bool ignoreLocalSignature = false)
        {
            using var web = new WebClient();
            // A load failure passes PackFile's own reason straight back to the caller; download
            // exceptions are not caught here and propagate.
            if(!PackFile.TryLoad(await web.DownloadDataTaskAsync(repositoryEntry.PackURL), out var pack, out var reason, true)) return (false, reason, null);
            // Plain string comparison, so a pack and an entry that both lack a key count as a
            // match.
            if(!ignoreLocalSignature && pack.PublicKey != repositoryEntry.PublicKey) return (false, "The pack public key did not match the key in the repository manifest.", null);
            // Mutates the caller's entry in place, so keys and metadata come from the downloaded
            // pack from then on, including the public key checked on later calls.
            if(updateEntry)
            {
                repositoryEntry.PackName = pack.PackName;
                repositoryEntry.PackDescription = pack.PackDescription;
                repositoryEntry.PackAuthor = pack.PackAuthor;
                repositoryEntry.MinCCVersion = pack.MinCCVersion;
                repositoryEntry.MaxCCVersion = pack.MaxCCVersion;
                repositoryEntry.PublicKey = pack.PublicKey;
            }
            return (true, string.Empty, pack);
        }

        [Serializable]
        public class PackRepositoryEntry
        {
            [JsonProperty(PropertyName = "packName")]
            public string? PackName;
            [JsonProperty(PropertyName = "packAuthor")]
            public string? PackAuthor;
            [JsonProperty(PropertyName = "packDescription")]
            public string? PackDescription;
            [JsonProperty(PropertyName = "packURL")]
            public string PackURL = null!;
            [JsonProperty(PropertyName = "minCCVersion")]
            public string? MinCCVersion;
            [JsonProperty(PropertyName = "maxCCVersion")]
            public string? MaxCCVersion;
            [JsonProperty(PropertyName = "publicKey")]
            public string? PublicKey;
        }

        /// <summary>
        /// Any exception during download or parsing is logged and yields null; a JSON body of null
        /// also yields null.
        /// </summary>
        public static async Task<PackRepository?> TryFromURL(string url)
        {
            try
            {
                using var web = new WebClient();
                return JsonConvert.DeserializeObject<PackRepository>(await web.DownloadStringTaskAsync(url));
            }
            catch (Exception e)
            {
                Log.Error(e);
                return null;
            }
        }
    }
}
