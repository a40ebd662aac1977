/*
 * Checks DataService's mod scan and preset list, plus TranslationService's lookups.
 * DataService.Instance is created once per process, so each test calls RefreshModList or
 * RefreshPreset to see the files it just wrote. Preset files are written both through ModuleHelper
 * and as raw text, to cover names, order and unreadable files.
 */
using System.IO;
using System.Linq;
using NovusLauncher.Core;
using Xunit;

namespace NovusLauncher.Tests
{
    public class DataServiceTests : LauncherTest
    {
        [Fact]
        public void ModListReadsModulesAndLeavesOutUnreadableFolders()
        {
            WriteModule("A", "A", "v1.0");
            WriteModule("B", "B", "v2.0", "<DependedModule Id=\"A\" DependentVersion=\"v1.1\"/><DependedModule Id=\"C\" Optional=\"true\"/>");
            // Empty has no SubModule.xml and is skipped silently. Broken's XML is cut off, so
            // XDocument.Load throws and the folder shows up only in the log.
            Directory.CreateDirectory(Path.Combine(Modules, "Empty"));
            WriteFile(Path.Combine(Modules, "Broken", "SubModule.xml"), "<Module><Id value=");

            DataService.Instance.RefreshModList();

            // Sorted by Id because Directory.GetDirectories gives no guaranteed order.
            var mods = DataService.Instance.AllMods.OrderBy(mod => mod.Id).ToList();
            Assert.Equal(new[] { "A", "B" }, mods.Select(mod => mod.Id));
            Assert.Equal(("A Name", "v1.0", true, true), (mods[0].Name, mods[0].Version, mods[0].IsSingleplayer, mods[0].DoesExist));
            Assert.Empty(mods[0].DependedModules);
            var dependencies = mods[1].DependedModules;
            Assert.Equal(("A", "v1.1", true, false), (dependencies[0].Id, dependencies[0].DependentVersion, dependencies[0].HasVersionRequirement, dependencies[0].IsOptional));
            // C has no DependentVersion attribute, so HasVersionRequirement is false, and
            // Optional="true" sets IsOptional.
            Assert.Equal(("C", false, true), (dependencies[1].Id, dependencies[1].HasVersionRequirement, dependencies[1].IsOptional));
            Assert.Contains("Broken", File.ReadAllText(Path.Combine(Data, "log.txt")));
        }

        [Fact]
        public void EmptyStoreGetsDefaultWithInstalledModules()
        {
            WriteModule("A", "A", "v1.0");
            // The mod scan must come first, because RefreshPreset builds Default from AllMods.
            DataService.Instance.RefreshModList();

            DataService.Instance.RefreshPreset();

            // Single holds only if the presets folder starts with no other readable preset.
            Preset preset = Assert.Single(DataService.Instance.AllPresets);
            Assert.Equal(("Default", "Default"), (preset.PresetName, preset.FileName));
            Assert.Equal(("A", "v1.0"), (preset.LoadOrder[0].Id, preset.LoadOrder[0].RequiredVersion));
            Assert.True(File.Exists(Path.Combine(Data, "Presets", "Default.xml")));
        }

        [Fact]
        public void RefreshPresetListsNewPresetInFileOrderAndRaisesPresetListChanged()
        {
            int raised = 0;
            void OnChanged() => raised++;
            DataService.Instance.PresetListChanged += OnChanged;
            // Zed is saved before Alpha, showing the list follows file names, not write order.
            ModuleHelper.SavePreset("Zed", new Preset { PresetName = "Zed", LoadOrder = new() });
            ModuleHelper.SavePreset("Alpha", new Preset { PresetName = "Alpha", LoadOrder = new() });
            // The root is not Preset, so ReadPreset gets an exception, logs it and returns null,
            // and the file is left out.
            WriteFile(Path.Combine(Data, "Presets", "NotAPreset.xml"), "<Other/>");

            DataService.Instance.RefreshPreset();
            DataService.Instance.PresetListChanged -= OnChanged;

            // Default appears whether it was read from disk or created, sorted between the other
            // two ignoring case.
            Assert.Equal(new[] { "Alpha", "Default", "Zed" }, DataService.Instance.AllPresets.Select(preset => preset.FileName));
            // One event per RefreshPreset. The handler is removed first so later refreshes don't
            // count.
            Assert.Equal(1, raised);
        }

        [Fact]
        public void TranslatedTextFillsPlaceholdersAndMarksMissingKeys()
        {
            // string.Format ignores surplus arguments but throws if the text names an index beyond
            // the five given.
            string text = TranslationService.Instance.GetTranslatedText("dashboard_warning", "Mod", "Dep", "Dep", "1.0", "2.0");

            Assert.Contains("Mod", text);
            Assert.Contains("1.0", text);
            Assert.Contains("2.0", text);
            // An unknown key gives "no_trans_" plus the key instead of throwing.
            Assert.StartsWith("no_trans", TranslationService.Instance.GetTranslatedText("no_such_key"));
        }
    }
}
