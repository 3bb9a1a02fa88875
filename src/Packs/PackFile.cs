/*
 * Holds a pack's metadata, menu items, item types, assembly bytes and named resources, and stores
 * them as a zip archive signed with an RSA private key. Saving writes the entries "menu",
 * "menuTypes", "info" and "assembly", plus one "resources/<name>" entry per resource. It then
 * writes an unsigned "manifest" entry holding the public key and each entry's signature. Loading
 * reads these entries back. When asked to verify, it requires every entry it read to have a
 * manifest signature that checks against the manifest's public key. UI settings live as JSON in
 * the "__UISettings" resource and are cached on first access.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.Encoders;

namespace PriroTia.Common.Packs
{
	[Serializable]
	public class PackFile
	{
		[JsonProperty(PropertyName = "id")]
		public Guid Guid = Guid.NewGuid();
		[JsonProperty(PropertyName = "fileVersion")]
		public ulong FileVersion = 1;
		[JsonProperty(PropertyName = "packName")]
		public string PackName;
		[JsonProperty(PropertyName = "packDescription")]
		public string PackDescription;
		[JsonProperty(PropertyName = "packAuthor")]
		public string PackAuthor;
		[JsonProperty(PropertyName = "packVersion")]
		public uint PackVersion = 1;
		[JsonProperty(PropertyName = "updateURL")]
		public string UpdateURL;
		[JsonProperty(PropertyName = "connectorType")]
		public Connector ConnectorType;
		[JsonProperty(PropertyName = "publicKey")]
		public string PublicKey;
		[JsonProperty(PropertyName = "minCCVersion")]
		public string MinCCVersion;
		[JsonProperty(PropertyName = "maxCCVersion")]
		public string MaxCCVersion;
		[JsonProperty(PropertyName = "packAssembly")]
		public byte[] PackAssembly = Array.Empty<byte>();
		[JsonProperty(PropertyName = "items")]
		public List<EffectDescription> Items = new List<EffectDescription>();
		[JsonProperty(PropertyName = "itemTypes")]
		public List<ItemType> ItemTypes = new List<ItemType>();
		[JsonProperty(PropertyName = "resources")]
		public Dictionary<string, byte[]> Resources = new Dictionary<string, byte[]>();

		/// <summary>
		/// Algorithm name given to SignerUtilities for both signing and verifying; changing it
		/// makes previously saved packs fail verification.
		/// </summary>
		private const string SIGNING_ALGO = "SHA-512withRSAandMGF1";
		private const string SIGNING_PRNG = "WHIRLPOOLPRNG";

		/// <summary>
		/// Set after a successful file load or file save; it is not written into the archive.
		/// </summary>
		[JsonIgnore]
		public string LoadedPath;

		[JsonIgnore]
		private UISettings _uiSettings;
		[JsonIgnore]
		public UISettings UISettings
		{
			get
			{
				// Once cached, later changes to the "__UISettings" resource are not seen; the
				// cached object is what PrepResources writes back on save.
				if (_uiSettings != null)
					return _uiSettings;

				if (Resources.TryGetValue("__UISettings", out var data))
				{
					var json = Encoding.UTF8.GetString(data);
					_uiSettings = JsonConvert.DeserializeObject<UISettings>(json);
				}

				// With no stored settings, or JSON that yields null, an empty settings object is
				// cached.
				return _uiSettings ?? (_uiSettings = new UISettings());
			}
			// Assigning serializes the object back into the "__UISettings" resource, keeping the
			// bytes and the cache in step.
			private set
			{
				_uiSettings = value;
				var json = JsonConvert.SerializeObject(value);
				var bytes = Encoding.UTF8.GetBytes(json);
				Resources["__UISettings"] = bytes;
			}
		}

		/// <summary>
		/// Compares dot-separated numeric versions part by part, with missing parts counting as 0,
		/// and both bounds are inclusive. With MaxCCVersion "1.2", version "1.2" passes, but
		/// "1.2.1" fails because its third part 1 exceeds the bound's implied 0. A null
		/// MinCCVersion accepts anything, and a null MaxCCVersion acts as an unlimited first part.
		/// A null or non-numeric version is logged and returns false.
		/// </summary>
		public bool CheckVersion(string version)
		{
			try
			{
				var ccVersion = version.Split('.').Select(ulong.Parse).ToArray();
				var minCcVersion = MinCCVersion?.Split('.').Select(ulong.Parse).ToArray() ?? Array.Empty<ulong>();

				var length = Math.Max(ccVersion.Length, minCcVersion.Length);
				for (var i = 0; i < length; ++i)
				{
					var bound = i < minCcVersion.Length ? minCcVersion[i] : 0;
					var part = i < ccVersion.Length ? ccVersion[i] : 0;

					if (part < bound) return false;
					if (part > bound) break; //If it's newer, no need to check more
				}

				var maxCcVersion = MaxCCVersion?.Split('.').Select(ulong.Parse).ToArray() ?? new[] { ulong.MaxValue };
				length = Math.Max(ccVersion.Length, maxCcVersion.Length);
				for (var i = 0; i < length; ++i)
				{
					var bound = i < maxCcVersion.Length ? maxCcVersion[i] : 0;
					var part = i < ccVersion.Length ? ccVersion[i] : 0;

					if (part > bound) return false;
					if (part < bound) break; //If it's older, no need to check more
				}

				return true;
			}
			catch (Exception ex)
			{
				Log.Error(ex);
				return false;
			}
		}

		/// <summary>
		/// Builds the whole archive in memory first, so the file at path is written only after
		/// every entry has been added and signed.
		/// </summary>
		public bool TrySave(string path, string publicKey = null, string privateKey = null)
		{
			try
			{
				using (var stream = new MemoryStream())
				{
					var success = TrySave(stream, publicKey, privateKey);

					if (success)
					{
						LoadedPath = path;
						File.WriteAllBytes(path, stream.ToArray());
					}

					return success;
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex);
				return false;
			}
		}

		public bool TrySave(Stream stream, string publicKey = null, string privateKey = null)
		{
			try
			{
				// leaveOpen keeps the caller's stream usable. Disposing the archive here, before
				// returning, writes out the zip directory, so the stream then holds a complete
				// file.
				using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
				{
					return TrySave(zip, publicKey, privateKey);
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex);
				return false;
			}
		}

		private bool TrySave(ZipArchive zip, string publicKey, string privateKey)
		{
			// Unless both keys are given, a fresh 4096-bit pair is generated. Each such save is
			// therefore signed by a different key, and the manifest carries that new public key
			// rather than the PublicKey field.
			if (publicKey == null || privateKey == null)
				(publicKey, privateKey) = GenerateKeyPair();

			var entries = new List<ManifestEntry>();

			var data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(Items));
			using (var stream = zip.CreateEntry("menu", CompressionLevel.Optimal).Open())
				stream.Write(data, 0, data.Length);
			entries.Add(CreateManifestEntry(privateKey, "menu", data));

			data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(ItemTypes));
			using (var stream = zip.CreateEntry("menuTypes", CompressionLevel.Optimal).Open())
				stream.Write(data, 0, data.Length);
			entries.Add(CreateManifestEntry(privateKey, "menuTypes", data));

			data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(GetFileInfo(this)));
			using (var stream = zip.CreateEntry("info", CompressionLevel.Optimal).Open())
				stream.Write(data, 0, data.Length);
			entries.Add(CreateManifestEntry(privateKey, "info", data));

			using (var stream = zip.CreateEntry("assembly", CompressionLevel.Optimal).Open())
				stream.Write(PackAssembly, 0, PackAssembly.Length);
			entries.Add(CreateManifestEntry(privateKey, "assembly", PackAssembly));

			// Flushes the cached UI settings into Resources before the loop, so their latest state
			// is saved as "resources/__UISettings".
			PrepResources();

			foreach (var kvp in Resources)
			{
				var path = "resources/" + kvp.Key;
				using (var stream = zip.CreateEntry(path, CompressionLevel.Optimal).Open())
					stream.Write(kvp.Value, 0, kvp.Value.Length);
				entries.Add(CreateManifestEntry(privateKey, path, kvp.Value));
			}

			// The manifest is written last and is not signed itself; it lists the path and
			// signature of each entry above.
			data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(CreateManifest(publicKey, entries.ToArray())));
			using (var stream = zip.CreateEntry("manifest", CompressionLevel.Optimal).Open())
				stream.Write(data, 0, data.Length);

			return true;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private void PrepResources()
		{
			if (_uiSettings != null)
				UISettings = _uiSettings;
		}

		/// <summary>
		/// Reads the whole file into memory before opening it as a zip; on success LoadedPath
		/// becomes the full path.
		/// </summary>
		public static bool TryLoad(string path, out PackFile result, out string message, bool verify = true)
		{
			try
			{
				if (File.Exists(path))
				{
					using (Stream stream = new MemoryStream(File.ReadAllBytes(path)))
					using (ZipArchive zip = new ZipArchive(stream))
					{
						var success = TryLoad(zip, out result, out message, verify);

						if (success)
							result.LoadedPath = Path.GetFullPath(path);

						return success;
					}
				}
				else
				{
					result = null;
					message = "The pack file path does not exist.";
					return false;
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex);
				result = null;
				message = "The pack file failed to load with an exception.";
				return false;
			}
		}
		public static bool TryLoad(byte[] bytes, out PackFile result, out string message, bool verify = true)
		{
			return TryLoad(new MemoryStream(bytes), out result, out message, verify);
		}
		/// <summary>
		/// The archive is disposed once loading finishes, and since leaveOpen is not set, the
		/// stream is disposed with it.
		/// </summary>
		public static bool TryLoad(Stream stream, out PackFile result, out string message, bool verify = true)
		{
			try
			{
				using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Read))
				{
					return TryLoad(zip, out result, out message, verify);
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex);
				result = null;
				message = "The pack file failed to load with an exception.";
				return false;
			}
		}

		private static bool TryLoad(ZipArchive zip, out PackFile result, out string message, bool verify)
		{
			result = new PackFile();

			var rawPack = new Dictionary<string, byte[]>();
			Manifest manifest = null;

			// Entries may come in any order because verification waits until all have been read;
			// entries with other names are ignored.
			foreach (var entry in zip.Entries)
			{
				using (var stream = entry.Open())
				{
					// Non-resource entries are matched by file name alone, whatever folder they
					// sit in, and directory entries with an empty name are skipped.
					var fname = Path.GetFileName(entry.FullName);
					var fpath = entry.FullName.Split(new char[] { '\\', '/' });

					if (string.IsNullOrWhiteSpace(fname))
						continue;

					byte[] dat;
					// Resource bytes are kept under two keys: the full zip path for signature
					// lookup, and the path without "resources/" as the resource name, matching how
					// TrySave builds it. A duplicate path throws, and the calling overload reports
					// a load failure.
					if (fpath.FirstOrDefault() == "resources")
					{
						dat = stream.GetBytes();
						rawPack.Add(entry.FullName, dat);
						result.Resources.Add(string.Join("/", fpath.Skip(1)), dat);
					}
					else switch (fname)
					{
						case "menu":
							dat = stream.GetBytes();
							rawPack.Add("menu", dat);
							var itemJson = Encoding.UTF8.GetString(dat);
							result.Items.AddRange(JsonConvert.DeserializeObject<EffectDescription[]>(itemJson));
							break;
						case "menuTypes":
							dat = stream.GetBytes();
							rawPack.Add("menuTypes", dat);
							var typeJson = Encoding.UTF8.GetString(dat);
							result.ItemTypes.AddRange(JsonConvert.DeserializeObject<ItemType[]>(typeJson));
							break;
						case "info":
							dat = stream.GetBytes();
							rawPack.Add("info", dat);
							var metaJson = Encoding.UTF8.GetString(dat);
							var metaInfo = JsonConvert.DeserializeObject<PackFileInfo>(metaJson);
							SetFileInfo(result, metaInfo);
							break;
						// The manifest is not added to rawPack because it carries the signatures
						// rather than being signed.
						case "manifest":
							dat = stream.GetBytes();
							manifest = JsonConvert.DeserializeObject<Manifest>(Encoding.UTF8.GetString(dat));
							result.PublicKey = manifest.publicKey;
							break;
						case "assembly":
							dat = stream.GetBytes();
							rawPack.Add("assembly", dat);
							result.PackAssembly = dat;
							break;
					}
				}
			}

			// With verify off the pack is returned unchecked, and PublicKey stays null if there
			// was no manifest.
			if (verify)
			{
				if (string.IsNullOrWhiteSpace(manifest?.publicKey))
				{
					message = "The pack public key was blank or missing.";
					result = null;
					return false;
				}

				var signList = new List<(string, byte[])>();
				foreach (var kvp in rawPack)
				{
					// Paths are matched ignoring case, and a single read entry without a signature
					// fails the whole load.
					var entry = manifest.entries.FirstOrDefault(e => string.Equals(e.path, kvp.Key, StringComparison.InvariantCultureIgnoreCase));

					if (entry == null)
					{
						message = "The signature for resource " + kvp.Key + " key was missing.";
						result = null;
						return false;
					}

					signList.Add((entry.signature, kvp.Value));
				}

				// Checks against the manifest's own public key; CheckForUpdates additionally
				// compares that key with the current pack's.
				if (!VerifyManifestEntries(result.PublicKey, signList))
				{
					message = "The pack signature failed to verify.";
					result = null;
					return false;
				}
			}

			message = string.Empty;
			return true;
		}

		/// <summary>
		/// Produces a 4096-bit RSA key pair using randomness from the named PRNG and returns both
		/// halves as PEM text, the form ReadPEM parses.
		/// </summary>
		public static (string publicKey, string privateKey) GenerateKeyPair()
		{
			var kpGen = new RsaKeyPairGenerator();
			kpGen.Init(new KeyGenerationParameters(SecureRandom.GetInstance(SIGNING_PRNG), 4096));
			var result = kpGen.GenerateKeyPair();
			return (result.Public.ToPEMString(), result.Private.ToPEMString());
		}

		/// <summary>
		/// Metadata stored as the "info" entry, and also the shape of the update descriptor fetched
		/// from UpdateURL; downloadURL is read only from that descriptor.
		/// </summary>
		[Serializable]
		public class PackFileInfo
		{
			public Guid id;
			public string packName;
			public string packDescription;
			public string packAuthor;
			public uint packVersion;
			public ulong fileVersion;
			public string updateURL;
			public string downloadURL;
			public Connector connectorType;
			public string minCCVersion;
			public string maxCCVersion;

			/// <summary>
			/// The explicit cast copies the pack's metadata through GetFileInfo.
			/// </summary>
			public static explicit operator PackFileInfo(PackFile packFile) => GetFileInfo(packFile);
		}

		/// <summary>
		/// Fetches the descriptor at UpdateURL and returns newer as false unless its packVersion is
		/// greater than this pack's. Otherwise it downloads downloadURL; with verify on, the
		/// download must load with valid signatures and carry the same public key as this pack. The
		/// tuple's data holds the downloaded bytes even when a check fails, and any exception
		/// becomes a failed result.
		/// </summary>
		public async Task<(bool success, bool newer, string message, byte[] data)> CheckForUpdates(bool verify = true)
		{
			try
			{
				using (WebClient wc = new WebClient())
				{
					var data = await wc.DownloadDataTaskAsync(UpdateURL);
					var file = JsonConvert.DeserializeObject<PackFileInfo>(Encoding.UTF8.GetString(data));

					if (file.packVersion <= PackVersion)
						return (true, false, string.Empty, null);

					data = await wc.DownloadDataTaskAsync(file.downloadURL);

					if (verify)
					{
						if (!TryLoad(data, out var pack, out var error))
							return (false, false, "An update was downloaded successfully but failed to load with the message \"" + error + "\".", data);

						if (pack.PublicKey != PublicKey)
							return (false, true, "An update was downloaded and validated but the update did not contain a matching public key.", data);
					}

					return (true, true, string.Empty, data);
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex);
				return (false, false, "The update check threw an exception: " + ex.Message, null);
			}
		}

		/// <summary>
		/// Copies every PackFileInfo field except downloadURL onto the pack, mirroring GetFileInfo.
		/// </summary>
		private static void SetFileInfo(PackFile pack, PackFileInfo info)
		{
			pack.Guid = info.id;
			pack.PackName = info.packName;
			pack.PackDescription = info.packDescription;
			pack.PackAuthor = info.packAuthor;
			pack.PackVersion = info.packVersion;
			pack.FileVersion = info.fileVersion;
			pack.UpdateURL = info.updateURL;
			pack.ConnectorType = info.connectorType;
			pack.MinCCVersion = info.minCCVersion;
			pack.MaxCCVersion = info.maxCCVersion;
		}

		private static PackFileInfo GetFileInfo(PackFile pack)
		{
			return new PackFileInfo
			{
				id = pack.Guid,
				packName = pack.PackName,
				packDescription = pack.PackDescription,
				packAuthor = pack.PackAuthor,
				packVersion = pack.PackVersion,
				fileVersion = pack.FileVersion,
				updateURL = pack.UpdateURL,
				connectorType = pack.ConnectorType,
				minCCVersion = pack.MinCCVersion,
				maxCCVersion = pack.MaxCCVersion
			};
		}

		[Serializable]
		private class Manifest
		{
			public string publicKey;
			public ManifestEntry[] entries;
		}

		[Serializable]
		private class ManifestEntry
		{
			public string path;
			public string signature;
		}

		private static Manifest CreateManifest(string publicKey, ManifestEntry[] entries)
		{
			return new Manifest { publicKey = publicKey, entries = entries };
		}
		private static ManifestEntry CreateManifestEntry(string privateKey, string path, byte[] data)
		{
			// A new signer is built for each entry, and the private key PEM is parsed each time.
			var sign = SignerUtilities.InitSigner(SIGNING_ALGO, true, ReadPEM(privateKey), SecureRandom.GetInstance(SIGNING_PRNG));
			sign.BlockUpdate(data, 0, data.Length);
			return new ManifestEntry { path = path, signature = Base64.ToBase64String(sign.GenerateSignature()) };
		}
		private static bool VerifyManifestEntries(string publicKey, IEnumerable<(string signature, byte[] data)> data)
		{
			var signer = SignerUtilities.InitSigner(SIGNING_ALGO, false, ReadPEM(publicKey), SecureRandom.GetInstance(SIGNING_PRNG));
			// One verifier is reused and reset before each entry. All stops at the first failed
			// signature and returns true for an empty list.
			return data.All(d =>
			{
				signer.Reset();
				signer.BlockUpdate(d.data, 0, d.data.Length);
				return signer.VerifySignature(Base64.Decode(d.signature));
			});
		}

		/// <summary>
		/// A bare RSA key parameter object is returned as it is, and a key pair yields its private
		/// half; anything else throws ArgumentException.
		/// </summary>
		private static AsymmetricKeyParameter ReadPEM(string pemEncodedKey)
		{
			using (var stringReader = new StringReader(pemEncodedKey))
			{
				var result = new PemReader(stringReader).ReadObject();

				switch (result)
				{
					case RsaKeyParameters publicKey:
						return publicKey;
					case AsymmetricCipherKeyPair keyPair:
						return keyPair.Private;
				}

				throw new ArgumentException("The PEM key was not of a known type.", nameof(pemEncodedKey));
			}
		}
	}
}
