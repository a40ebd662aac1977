/*
 * Checks ModuleHelper's preset storage, CSV import, mod install from archives and folders,
 * launcher data update and settings reading against the temp folders the base class resets. Each
 * test builds its input with the base helpers or System.IO.Compression, calls ModuleHelper and
 * checks the files or objects that result. Refusal cases are checked as well: those that must
 * return null or false and leave nothing behind.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using NovusLauncher.Core;
using Xunit;

namespace NovusLauncher.Tests
{
    public class ModuleHelperTests : LauncherTest
    {
        [Fact]
        public void SavedPresetReadsBackAndIsDeleted()
        {
            // One mod has every field set and one has only an Id, so the round trip covers both
            // filled and missing optional fields.
            Preset preset = new Preset
            {
                PresetName = "My Preset",
                CreatedBy = "Me",
                LastUpdated = "01/02/2026",
                LoadOrder = new List<PresetModItem> { new PresetModItem { Id = "A", RequiredVersion = "v1", URL = "https://a" }, new PresetModItem { Id = "B" } }
            };

            Assert.True(ModuleHelper.SavePreset("Mine", preset));
            // The file is named by SavePreset's first argument, not by PresetName, and
            // ReadPreset's second argument comes back as FileName.
            Preset read = ModuleHelper.ReadPreset(Path.Combine(Data, "Presets", "Mine.xml"), "Mine");

            Assert.Equal(("My Preset", "Mine", "Me", "01/02/2026"), (read.PresetName, read.FileName, read.CreatedBy, read.LastUpdated));
            // Unset RequiredVersion and URL must read back as null.
            Assert.Equal(new[] { ("A", "v1", "https://a"), ("B", null, null) }, read.LoadOrder.Select(mod => (mod.Id, mod.RequiredVersion, mod.URL)));
            Assert.True(ModuleHelper.DeletePreset("Mine"));
            Assert.False(File.Exists(Path.Combine(Data, "Presets", "Mine.xml")));
            // Once the file is gone, deleting again must report false.
            Assert.False(ModuleHelper.DeletePreset("Mine"));
        }

        [Fact]
        public void ReadPresetRefusesFilesThatAreNotPresets()
        {
            // The first file has the wrong root and the second is a Preset with no name; each,
            // like a missing file, must give null.
            WriteFile(Path.Combine(Home, "other.xml"), "<Other/>");
            WriteFile(Path.Combine(Home, "nameless.xml"), "<Preset><CreatedBy>Me</CreatedBy></Preset>");

            Assert.Null(ModuleHelper.ReadPreset(Path.Combine(Home, "other.xml"), null));
            Assert.Null(ModuleHelper.ReadPreset(Path.Combine(Home, "nameless.xml"), null));
            Assert.Null(ModuleHelper.ReadPreset(Path.Combine(Home, "missing.xml"), null));
        }

        [Fact]
        public void CsvImportsAsPresetNamedAfterTheFile()
        {
            WriteFile(Path.Combine(Home, "Friends.csv"), "A,v1.0,https://a/x,y\n\nB\n");
            // The only row has a blank Id, so the import has no mods and must return null.
            WriteFile(Path.Combine(Home, "Empty.csv"), " ,v1\n");

            Preset preset = ModuleHelper.ReadFromCSV(Path.Combine(Home, "Friends.csv"), null);

            // The preset takes its name from the file name without the extension.
            Assert.Equal("Friends", preset.PresetName);
            Assert.Equal(new[] { ("A", "v1.0", "https://a/x,y"), ("B", null, null) }, preset.LoadOrder.Select(mod => (mod.Id, mod.RequiredVersion, mod.URL)));
            Assert.Null(ModuleHelper.ReadFromCSV(Path.Combine(Home, "Empty.csv"), null));
        }

        [Fact]
        public void ZipWithModuleFolderInstallsIntoModules()
        {
            string zip = Path.Combine(Home, "mod.zip");
            using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Create))
            {
                // Opening and disposing the stream makes a zero-length entry, which is enough
                // because only the paths are checked.
                archive.CreateEntry("MyMod/SubModule.xml").Open().Dispose();
                archive.CreateEntry("MyMod/bin/x.dll").Open().Dispose();
            }
            string noModule = Path.Combine(Home, "none.zip");
            using (ZipArchive archive = ZipFile.Open(noModule, ZipArchiveMode.Create))
            {
                archive.CreateEntry("Readme/readme.txt").Open().Dispose();
            }

            Assert.True(ModuleHelper.CopyModFromArchive(zip));
            Assert.True(File.Exists(Path.Combine(Modules, "MyMod", "SubModule.xml")));
            Assert.True(File.Exists(Path.Combine(Modules, "MyMod", "bin", "x.dll")));
            // An archive with no SubModule.xml must install nothing and return false.
            Assert.False(ModuleHelper.CopyModFromArchive(noModule));
            Assert.False(Directory.Exists(Path.Combine(Modules, "Readme")));
        }

        [Fact]
        public void FolderHoldingModulesInstallsEachIntoModules()
        {
            // Only the subfolder holding SubModule.xml counts as a module; Docs must not be
            // copied.
            WriteFile(Path.Combine(Home, "Download", "MyMod", "SubModule.xml"), "<Module/>");
            WriteFile(Path.Combine(Home, "Download", "MyMod", "bin", "x.dll"), "x");
            WriteFile(Path.Combine(Home, "Download", "Docs", "readme.txt"), "x");

            Assert.True(ModuleHelper.CopyModFromFolder(Path.Combine(Home, "Download")));
            Assert.True(File.Exists(Path.Combine(Modules, "MyMod", "bin", "x.dll")));
            Assert.False(Directory.Exists(Path.Combine(Modules, "Docs")));
            Assert.False(ModuleHelper.CopyModFromFolder(Path.Combine(Home, "Download", "Docs")));
        }

        [Fact]
        public void LauncherDataListsModsInOrderAndKeepsTheRest()
        {
            string launcherData = Path.Combine(Configs, "LauncherData.xml");
            // The existing file says Multiplayer, has an extra MultiplayerData child and lists a
            // stale mod Old.
            WriteFile(launcherData, "<UserData><GameType>Multiplayer</GameType><MultiplayerData><Keep/></MultiplayerData>" +
                "<SingleplayerData><ModDatas><UserModData><Id>Old</Id></UserModData></ModDatas></SingleplayerData></UserData>");

            // B comes before A here, so the output must keep list order rather than sort by Id.
            ModuleHelper.UpdateLauncherDataXml(new List<ModuleItem> { new ModuleItem { Id = "B", Version = "v2" }, new ModuleItem { Id = "A", Version = "v1" } });

            XElement root = XDocument.Load(launcherData).Root;
            // GameType must switch to Singleplayer, MultiplayerData must survive untouched and Old
            // must be replaced by the given mods, each selected with its version as
            // LastKnownVersion.
            Assert.Equal("Singleplayer", root.Element("GameType").Value);
            Assert.NotNull(root.Element("MultiplayerData").Element("Keep"));
            Assert.Equal(new[] { ("B", "v2", "true"), ("A", "v1", "true") }, root.Element("SingleplayerData").Element("ModDatas").Elements("UserModData")
                .Select(mod => (mod.Element("Id").Value, mod.Element("LastKnownVersion").Value, mod.Element("IsSelected").Value)));
        }

        [Fact]
        public void SystemConfigReadsKeysAndMissingFileGivesNone()
        {
            // With no settings file the result is empty rather than an error.
            Assert.Empty(ModuleHelper.ReadSystemConfig());

            // A line without '=' is skipped, and spaces around key and value are trimmed, so
            // "MinimizeDuringPlay = false" gives that key the value false.
            WriteFile(Path.Combine(Data, "settings.txt"), "EnableCheats=true\nnot a setting\nMinimizeDuringPlay = false\n");

            Dictionary<string, string> configs = ModuleHelper.ReadSystemConfig();
            Assert.Equal(2, configs.Count);
            Assert.Equal(("true", "false"), (configs["EnableCheats"], configs["MinimizeDuringPlay"]));
        }
    }
}
