using System;
using System.IO;
using PriroTia.Common.Packs;

// Builds a signed effect pack from a folder of media files, loads it back verified and prints
// its items. Usage: example <media folder> [pack path]
if (args.Length < 1)
{
    Console.Error.WriteLine("usage: example <media folder> [pack path]");
    return 1;
}

var packPath = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "example.ccpak");
var (built, message) = FolderReader.BuildFromFolder(args[0], packPath, out _);
if (!built || !PackFile.TryLoad(packPath, out var pack, out message))
{
    Console.Error.WriteLine(message);
    return 1;
}

Console.WriteLine($"{packPath}: {pack.Items.Count} items, {pack.Resources.Count} resources, signature verified");
foreach (var item in pack.Items)
    Console.WriteLine($"  {item.ID,-3} {item.Kind,-7} {item.Name}{(item.Parent == null ? string.Empty : $" (in {item.Parent})")}");
foreach (var setting in pack.UISettings.Entries.Values)
    Console.WriteLine($"  setting {setting.name} = {setting.value}");
return 0;
