/*
 * Turns a folder tree of media files into a pack and saves it to a destination path. Files in each
 * folder are grouped by name without extension, so a media file and a same-named .ini beside it
 * form one item. Subfolders become folder items and are walked recursively, and one shared counter
 * numbers every item to give its safe name. A manifest built along the way maps each safe name to
 * its resource path and media type, and each media item gets a volume slider setting. The manifest
 * is stored as the "manifest" resource, and the pack is then written with TrySave.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using IniParser;
using Newtonsoft.Json;

namespace PriroTia.Common.Packs
{
	public static class FolderReader
	{
		/// <summary>
		/// Same as the overload below, with media bytes embedded in the pack.
		/// </summary>
		public static (bool, string) BuildFromFolder(string sourcePath, string destPath, out PackFile pack) => BuildFromFolder(sourcePath, destPath, true, out pack);
		public static (bool, string) BuildFromFolder(string sourcePath, string destPath, bool includeResources, out PackFile pack)
		{
			try
			{
				if (!Directory.Exists(sourcePath))
				{
					pack = null;
					return (false, "Path not found or not a folder.");
				}

				var manifest = new Dictionary<string, Dictionary<string, string>>();
				var settings = new Dictionary<string, UISettingsEntry>();
				pack = new PackFile { ConnectorType = Connector.Null };

				var id = 0;
				AddFolder(pack, manifest, settings, sourcePath, ref id, sourcePath, includeResources, null);

				pack.Resources["manifest"] = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(manifest));

				pack.UISettings.Merge(settings, true);
				// A pack already at the destination is loaded without signature checks and its UI
				// settings are merged in after the new ones; a missing or unreadable file is
				// simply skipped.
				if (PackFile.TryLoad(destPath, out var existing, out _, false))
					pack.UISettings.Merge(existing.UISettings);

				if (!pack.TrySave(destPath)) return (false, "Unable to save ccpak to the specified destination path.");

				return (true, string.Empty);
			}
			catch (Exception ex)
			{
				// Any exception, whether from disk access, ini parsing or saving, comes back as a
				// failure message with the exception text, and pack is then null.
				pack = null;
				return (false, $"Conversion process failed with an exception: {ex}");
			}
		}

		private static void AddFolder(PackFile pack, Dictionary<string, Dictionary<string, string>> manifest, Dictionary<string, UISettingsEntry> settings, string path, ref int id, string basePath, bool includeResources, string parent)
		{
			var files = new Dictionary<string, List<string>>();

			foreach (var file in Directory.GetFiles(path))
			{
				var fname = Path.GetFileNameWithoutExtension(file);

				if (!files.ContainsKey(fname))
					files.Add(fname, new List<string>());

				files[fname].Add(file);
			}

			foreach (var kvp in files)
			{
				var parser = new FileIniDataParser();

				// Ids start at 1 and keep rising across the whole tree, so three name groups
				// followed by one subfolder at the top yield "1", "2", "3" and "4".
				var safeName = Interlocked.Increment(ref id).ToString("D");

				string name = null;
				var volume = 1.0f;
				string desc = null;
				string resourceName = null;

				string mediaPath = null;
				string mediaType = null;

				// If a group holds more than one media file, the last one listed wins; other
				// extensions are ignored.
				foreach (var file in kvp.Value)
				{
					switch (Path.GetExtension(file).ToLowerInvariant())
					{
						case ".ini":
							var ini = parser.ReadFile(file);

							if (ini.TryGetKey("name", out var nName))
								name = nName;

							if (ini.TryGetKey("description", out var nDesc))
								desc = nDesc;

							// A volume that fails to parse keeps the default of 1.0.
							if (ini.TryGetKey("volume", out var nVol) && float.TryParse(nVol, out var vol))
								volume = vol;

							break;

						case ".mp3":
						case ".ogg":
						case ".flac":
						case ".wav":
							mediaType = "audio";
							mediaPath = file;
							resourceName = Path.GetRelativePath(basePath, file).Replace(Path.GetInvalidPathChars(), "_");
							break;

						case ".mp4":
						case ".avi":
						case ".mkv":
						case ".ogv":
						case ".webm":
							mediaType = "video";
							mediaPath = file;
							resourceName = Path.GetRelativePath(basePath, file).Replace(Path.GetInvalidPathChars(), "_");
							break;
					}
				}

				// A group with only an .ini or unknown files produces no item, though it still
				// used up an id.
				if (mediaType != null)
				{
					if (name == null) name = kvp.Key;
					if (desc == null) desc = string.Empty;

					// The "R" format round-trips the float, so the slider starts at the exact
					// volume read from the .ini.
					if (mediaType == "audio" || mediaType == "video")
						settings.Add(safeName, new UISettingsEntry { name = name + " Volume", safeName = safeName, range = new[] { "0", "1" }, value = volume.ToString("R"), valueType = UISettingsEntry.ValueType.@float, uiType = UISettingsEntry.UIType.percentSlider });

					var item = new EffectDescription(name, safeName)
					{
						DefaultName = name,
						Description = desc,
						DefaultDescription = desc,
						Parent = parent,
						Durational = true
					};

					pack.Items.Add(item);

					// Without resources, the manifest still names the media file but its bytes are
					// not stored in the pack.
					if (includeResources) pack.Resources[resourceName] = File.ReadAllBytes(mediaPath);
					
					if (!manifest.ContainsKey(safeName)) manifest[safeName] = new Dictionary<string, string>();
					manifest[safeName]["resourceName"] = resourceName;
					manifest[safeName]["resourceType"] = mediaType;
				}
			}

			// Subfolders are handled after this folder's files, so their ids are larger; each
			// becomes a folder item and the parent of everything inside it.
			foreach (var folder in Directory.GetDirectories(path))
			{
				var safeName = Interlocked.Increment(ref id).ToString("D");

				var item = new EffectDescription(new DirectoryInfo(folder).Name, safeName)
				{
					Parent = parent,
					Kind = ItemKind.Folder
				};

				pack.Items.Add(item);

				AddFolder(pack, manifest, settings, folder, ref id, basePath, includeResources, safeName);
			}
		}
	}
}
