/*
 * Exercises signed .ccpak packs from end to end: building a pack in memory, saving and loading it
 * with RSA keys, tampering with its zip entries, building it from a media folder, and fetching
 * updates and repository listings over HTTP. Each test instance gets its own temporary folder,
 * which Dispose deletes, while the key pairs are static and shared by every test. Save and Rewrite
 * produce raw pack bytes that TryLoad accepts directly, and LocalServer serves whatever bytes a
 * test puts into its Files map, so update checks run against packs signed on the spot.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PriroTia.Common;
using PriroTia.Common.Packs;
using Xunit;

namespace PriroTia.Common.Tests
{
    public class PackFileTests : IDisposable
    {
        /// <summary>
        /// RSA-4096 generation takes seconds: one pair for the whole class, and a second only
        /// where a mismatched key is needed.
        /// </summary>
        private static readonly (string publicKey, string privateKey) KEYS = PackFile.GenerateKeyPair();
        /// <summary>
        /// Lazy, so the second slow generation happens only in a test that needs a key that does
        /// not match KEYS.
        /// </summary>
        private static readonly Lazy<(string publicKey, string privateKey)> OTHER_KEYS = new(PackFile.GenerateKeyPair);

        /// <summary>
        /// xUnit creates one class instance per test and calls Dispose after it, so every test
        /// writes into a fresh folder that is then removed recursively.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory("prirotia-").FullName;

        public void Dispose() => Directory.Delete(_folder, true);

        /// <summary>
        /// Fills every part that the load round trip compares: metadata, version range, assembly
        /// bytes, two items including a folder, one item type and one resource. The version
        /// parameter lets the update tests offer packs that differ only in PackVersion.
        /// </summary>
        private static PackFile NewPack(uint version = 2) => new PackFile
        {
            PackName = "Sounds",
            PackDescription = "Some sounds.",
            PackAuthor = "Ann",
            PackVersion = version,
            UpdateURL = "http://127.0.0.1/none",
            ConnectorType = Connector.Lua,
            MinCCVersion = "1.2",
            MaxCCVersion = "2.0.5",
            PackAssembly = new byte[] { 1, 2, 3 },
            Items = { new EffectDescription("Honk", "1") { Description = "Loud", Durational = true }, new EffectDescription("Clips", "2") { Kind = ItemKind.Folder } },
            ItemTypes = { new ItemType { ID = 3, Name = "Tint", SafeName = "tint", Type = ItemType.Subtype.HexColor, Meta = "rgb" } },
            Resources = { ["sounds/honk.mp3"] = new byte[] { 4, 5 } },
        };

        private byte[] Save(PackFile pack, (string publicKey, string privateKey) keys)
        {
            var path = Path.Combine(_folder, Guid.NewGuid() + ".ccpak");
            Assert.True(pack.TrySave(path, keys.publicKey, keys.privateKey));
            return File.ReadAllBytes(path);
        }

        [Fact]
        public void Pack_SavesAndLoadsBackVerified()
        {
            var pack = NewPack();
            pack.UISettings.Entries["volume"] = new UISettingsEntry { name = "Volume", value = "0.5" };
            var path = Path.Combine(_folder, "sounds.ccpak");
            Assert.True(pack.TrySave(path, KEYS.publicKey, KEYS.privateKey));

            Assert.True(PackFile.TryLoad(path, out var loaded, out var message), message);

            Assert.Equal(Path.GetFullPath(path), loaded.LoadedPath);
            Assert.Equal(KEYS.publicKey, loaded.PublicKey);
            // All header fields are compared at once, as the JSON of their PackFileInfo
            // conversion.
            Assert.Equal(JsonConvert.SerializeObject((PackFile.PackFileInfo)pack), JsonConvert.SerializeObject((PackFile.PackFileInfo)loaded));
            Assert.Equal(("1.2", "2.0.5", Connector.Lua), (loaded.MinCCVersion, loaded.MaxCCVersion, loaded.ConnectorType));
            Assert.Equal(JsonConvert.SerializeObject(pack.Items), JsonConvert.SerializeObject(loaded.Items));
            Assert.Equal(JsonConvert.SerializeObject(pack.ItemTypes), JsonConvert.SerializeObject(loaded.ItemTypes));
            Assert.Equal(pack.PackAssembly, loaded.PackAssembly);
            Assert.Equal(new byte[] { 4, 5 }, loaded.Resources["sounds/honk.mp3"]);
            Assert.Equal("0.5", loaded.UISettings.Entries["volume"].value);

            // The bounds are inclusive, and version parts compare as numbers: 1.10.3 passes
            // because 10 is above 2 in the second part, whereas a text comparison would put 1.10
            // before 1.2.
            Assert.True(loaded.CheckVersion("1.2"));
            Assert.True(loaded.CheckVersion("2.0.5"));
            Assert.True(loaded.CheckVersion("1.10.3"));
            Assert.False(loaded.CheckVersion("1.1.9"));
            Assert.False(loaded.CheckVersion("2.0.6"));
            Assert.False(loaded.CheckVersion("two"));
        }

        [Fact]
        public void Pack_WithAChangedOrUnsignedEntryIsRefused()
        {
            // The pack is saved once, and each case below edits a fresh copy of its bytes, so the
            // cases do not affect each other.
            var bytes = Save(NewPack(), KEYS);

            // Replacing the assembly entry breaks the signature, yet with verify: false the same
            // bytes load and the new assembly is used.
            Assert.False(PackFile.TryLoad(Rewrite(bytes, "assembly", new byte[] { 9 }), out var pack, out var message));
            Assert.Equal(("The pack signature failed to verify.", null), (message, pack));
            Assert.True(PackFile.TryLoad(Rewrite(bytes, "assembly", new byte[] { 9 }), out pack, out _, verify: false));
            Assert.Equal(new byte[] { 9 }, pack.PackAssembly);

            // An entry that was never signed is refused by its name, and removing manifest makes
            // the public key missing, which shows that the key is read from that entry.
            Assert.False(PackFile.TryLoad(Rewrite(bytes, "resources/extra", new byte[] { 1 }), out _, out message));
            Assert.Equal("The signature for resource resources/extra key was missing.", message);
            Assert.False(PackFile.TryLoad(Rewrite(bytes, "manifest", null), out _, out message));
            Assert.Equal("The pack public key was blank or missing.", message);
            // Bytes that are not a zip and a path that does not exist each end in their own
            // message rather than an exception.
            Assert.False(PackFile.TryLoad(new byte[] { 1, 2, 3 }, out _, out message));
            Assert.Equal("The pack file failed to load with an exception.", message);
            Assert.False(PackFile.TryLoad(Path.Combine(_folder, "none.ccpak"), out _, out message));
            Assert.Equal("The pack file path does not exist.", message);
        }

        /// <summary>
        /// The pack with one entry replaced, added, or removed where data is null.
        /// </summary>
        private static byte[] Rewrite(byte[] pack, string entryName, byte[] data)
        {
            // The archive leaves the stream open because ZipArchive writes the updated central
            // directory only when it is disposed, so ToArray must run after that.
            var stream = new MemoryStream();
            stream.Write(pack);
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Update, true))
            {
                zip.GetEntry(entryName)?.Delete();
                if (data != null)
                    using (var entry = zip.CreateEntry(entryName).Open())
                        entry.Write(data);
            }
            return stream.ToArray();
        }

        [Fact]
        public void BuildFromFolder_MakesAnItemPerMediaFileAndFolder()
        {
            // The folder holds one audio file with an ini beside it, a text file that is not
            // media, and a subfolder containing one video file.
            var source = Directory.CreateDirectory(Path.Combine(_folder, "media")).FullName;
            File.WriteAllBytes(Path.Combine(source, "Horn.mp3"), new byte[] { 1, 2 });
            File.WriteAllText(Path.Combine(source, "Horn.ini"), "name=Air Horn\ndescription=Loud.\nvolume=0.5\n");
            File.WriteAllText(Path.Combine(source, "notes.txt"), "not media");
            Directory.CreateDirectory(Path.Combine(source, "Clips"));
            File.WriteAllBytes(Path.Combine(source, "Clips", "Wave.webm"), new byte[] { 3 });
            var dest = Path.Combine(_folder, "media.ccpak");

            var (success, message) = FolderReader.BuildFromFolder(source, dest, out var built);
            Assert.True(success, message);
            Assert.True(PackFile.TryLoad(dest, out var pack, out message), message);

            Assert.Equal(Connector.Null, pack.ConnectorType);
            // IDs count every group of same-named files, so they follow the folder's listing order.
            var items = pack.Items.ToDictionary(i => i.Name);
            var (horn, clips, wave) = (items["Air Horn"], items["Clips"], items["Wave"]);
            // There are three items: notes.txt makes none, Horn.mp3 takes its name and description
            // from Horn.ini, and Clips becomes a folder item that Wave names as its Parent.
            Assert.Equal(3, items.Count);
            Assert.Equal(("Loud.", null, ItemKind.Effect, true), (horn.Description, horn.Parent, horn.Kind, horn.Durational));
            Assert.Equal((null, ItemKind.Folder), (clips.Parent, clips.Kind));
            Assert.Equal(("", clips.ID, ItemKind.Effect), (wave.Description, wave.Parent, wave.Kind));
            // Every effect gets a volume setting keyed by its ID and named after the effect;
            // Horn.ini supplies 0.5, and Wave, which has no ini, gets 1.
            Assert.Equal(new[] { horn.ID, wave.ID }.Order(), pack.UISettings.Entries.Keys.Order());
            Assert.Equal(("Air Horn Volume", "0.5"), (pack.UISettings.Entries[horn.ID].name, pack.UISettings.Entries[horn.ID].value));
            Assert.Equal(("Wave Volume", "1"), (pack.UISettings.Entries[wave.ID].name, pack.UISettings.Entries[wave.ID].value));
            // Resources are keyed by their path relative to the source folder, so the nested file
            // uses the platform separator.
            Assert.Equal(new byte[] { 1, 2 }, pack.Resources["Horn.mp3"]);
            Assert.Equal(new byte[] { 3 }, pack.Resources[Path.Combine("Clips", "Wave.webm")]);
            // The manifest resource maps each item ID to its file name and a type: audio for the
            // mp3 and video for the webm.
            var manifest = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(Encoding.UTF8.GetString(pack.Resources["manifest"]));
            Assert.Equal(("Horn.mp3", "audio"), (manifest[horn.ID]["resourceName"], manifest[horn.ID]["resourceType"]));
            Assert.Equal("video", manifest[wave.ID]["resourceType"]);

            pack.UISettings.Entries[horn.ID].value = "0.2";
            Assert.True(pack.TrySave(dest, KEYS.publicKey, KEYS.privateKey));
            // Rebuilding over an existing pack with the false argument keeps that pack's saved
            // volume of 0.2 and leaves Horn.mp3 out of Resources.
            Assert.True(FolderReader.BuildFromFolder(source, dest, false, out built).Item1);
            Assert.Equal("0.2", built.UISettings.Entries[horn.ID].value);
            Assert.False(built.Resources.ContainsKey("Horn.mp3"));

            Assert.Equal((false, "Path not found or not a folder."), FolderReader.BuildFromFolder(Path.Combine(_folder, "none"), dest, out built));
        }

        [Fact]
        public async Task Updates_AndRepositories_ComeFromTheServer()
        {
            using var server = new LocalServer();
            var local = NewPack(version: 2);
            local.PublicKey = KEYS.publicKey;
            local.UpdateURL = server.Url + "info";
            // Offer puts a pack of the given version, signed with the given keys, at /pack, and
            // puts an info document pointing to it at /info, which UpdateURL reads.
            void Offer(uint version, (string, string) keys)
            {
                server.Files["/pack"] = Save(NewPack(version), keys);
                server.Files["/info"] = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new PackFile.PackFileInfo { packVersion = version, downloadURL = server.Url + "pack" }));
            }

            async Task<(bool, bool)> Check()
            {
                var (success, newer, _, _) = await local.CheckForUpdates();
                return (success, newer);
            }

            // Versions 1 and 2 are not newer than the local version 2, so only a strictly greater
            // version counts as an update.
            Offer(1, KEYS);
            Assert.Equal((true, false), await Check());
            Offer(2, KEYS);
            Assert.Equal((true, false), await Check());
            Offer(3, KEYS);
            // The update's bytes come back in data and load as a verified pack of version 3.
            var newer = await local.CheckForUpdates();
            Assert.Equal((true, true), (newer.success, newer.newer));
            Assert.True(PackFile.TryLoad(newer.data, out var update, out _));
            Assert.Equal(3u, update.PackVersion);
            // A newer pack signed with another key is still reported as newer, but the check fails
            // because its key differs from local.PublicKey.
            Offer(3, OTHER_KEYS.Value);
            var mismatch = await local.CheckForUpdates();
            Assert.Equal((false, true, "An update was downloaded and validated but the update did not contain a matching public key."), (mismatch.success, mismatch.newer, mismatch.message));
            local.UpdateURL = server.Url + "missing";
            Assert.Equal((false, false), await Check());

            server.Files["/repo"] = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new PackRepository
            {
                UpdateURL = server.Url + "repo",
                Packs = new[] { new PackRepository.PackRepositoryEntry { PackName = "Listed", PackURL = server.Url + "pack", PublicKey = OTHER_KEYS.Value.publicKey } },
            }));
            var repository = await PackRepository.TryFromURL(server.Url + "repo");
            var entry = Assert.Single(repository.Packs);
            Assert.Equal("Listed", entry.PackName);

            // A successful download copies the pack's name and version range into the entry, so
            // Listed is replaced by Sounds.
            var (downloaded, reason, pack) = await PackRepository.TryDownloadPack(entry);
            Assert.True(downloaded, reason);
            Assert.Equal(("Sounds", "1.2", "2.0.5", 3u), (entry.PackName, entry.MinCCVersion, entry.MaxCCVersion, pack.PackVersion));

            // When the entry's key does not match the pack's signer, the download fails and the
            // entry's fields stay as they were.
            entry.PublicKey = KEYS.publicKey;
            entry.PackName = "Listed";
            Assert.Equal((false, "The pack public key did not match the key in the repository manifest.", null), await PackRepository.TryDownloadPack(entry));
            Assert.Equal("Listed", entry.PackName);
            Assert.Null(await PackRepository.TryFromURL(server.Url + "missing"));
        }

        /// <summary>
        /// Serves Files by path on 127.0.0.1, on a port free at the start, until disposed.
        /// </summary>
        private sealed class LocalServer : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
            public readonly string Url;

            public LocalServer()
            {
                // Binding a TcpListener to port 0 lets the system pick a free port, which is read
                // and then released before HttpListener takes it.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
                probe.Stop();
                _listener.Prefixes.Add(Url);
                _listener.Start();
                _ = Task.Run(Serve);
            }

            private async Task Serve()
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    // GetContextAsync throws once Dispose closes the listener, and that ends the
                    // loop.
                    try { context = await _listener.GetContextAsync(); }
                    catch (Exception) { return; }
                    // Lookup uses only the absolute path, so /pack and /info match the keys stored
                    // in Files.
                    if (Files.TryGetValue(context.Request.Url.AbsolutePath, out var body))
                        await context.Response.OutputStream.WriteAsync(body);
                    else
                        context.Response.StatusCode = 404;
                    context.Response.Close();
                }
            }

            public void Dispose() => _listener.Close();
        }
    }
}
