/*
 * Builds the mod and preset lists once, on first access to Instance, and rebuilds them on request.
 * RefreshModList scans each folder under Modules beside the launcher for a SubModule.xml and
 * parses it into a ModuleItem. ReadPresets loads each preset XML through ModuleHelper and sorts
 * the result. Both methods build a new List and then swap it in, so a caller holding an older list
 * keeps stale contents. Only RefreshPreset raises PresetListChanged; a mod rescan notifies nobody.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace NovusLauncher.Core
{
    /// <summary>
    /// Holds the installed mods and the stored presets that both pages list. Both are read at
    /// first use of Instance.
    /// </summary>
    public class DataService
    {
        private static DataService _instance;
        /// <summary>
        /// The constructor does disk reads, so the first access to Instance pays for both scans.
        /// </summary>
        public static DataService Instance => _instance ??= new DataService();

        public List<ModuleItem> AllMods { get; private set; }
        public List<Preset> AllPresets { get; private set; }

        /// <summary>
        /// Raised by RefreshPreset once AllPresets has been reread.
        /// </summary>
        public event Action PresetListChanged;

        private DataService()
        {
            // Must run before ReadPresets: a missing Default preset is filled from AllMods, which
            // would still be null here otherwise.
            RefreshModList();
            ReadPresets();
        }

        /// <summary>
        /// Rereads every module folder that holds a SubModule.xml, as new objects. A file that
        /// can't be read is logged and left out.
        /// </summary>
        public void RefreshModList()
        {
            List<ModuleItem> mods = new List<ModuleItem>();
            // GetBasePath is the launcher's own folder, so Modules is looked for beside the
            // executable.
            string modulesPath = Path.Combine(ModuleHelper.GetBasePath(), "Modules");
            // A missing Modules folder gives an empty list, not null.
            if (Directory.Exists(modulesPath))
            {
                foreach (string folder in Directory.GetDirectories(modulesPath))
                {
                    string file = Path.Combine(folder, "SubModule.xml");
                    // A folder without SubModule.xml is skipped without logging; only files that
                    // fail to parse reach the log.
                    if (!File.Exists(file))
                    {
                        continue;
                    }

                    try
                    {
                        mods.Add(ReadModule(file));
                    }
                    catch (Exception e)
                    {
                        Logger.Instance.Error(e, new string[] { "Cannot read module", file });
                    }
                }
            }
            // Assigned only after the whole scan, so readers never see a half-filled list.
            AllMods = mods;
        }

        private static ModuleItem ReadModule(string file)
        {
            // XDocument.Load throws on malformed XML, and the caller logs and skips that file.
            XElement module = XDocument.Load(file).Root;
            string id = module.Element("Id")?.Attribute("value")?.Value;
            string name = module.Element("Name")?.Attribute("value")?.Value;
            // All three checks throw. For example, <Module><Id value="A"/></Module> has no Name,
            // so that module is left out of AllMods.
            if (module.Name != "Module" || id == null || name == null)
            {
                throw new InvalidDataException("No module Id or Name");
            }

            // Flags compare to the exact lowercase "true", so "True" reads as false. Version may
            // be null, and a module with no DependedModules element gets an empty list.
            // HasVersionRequirement only tests that the attribute is present, so
            // DependentVersion="" still counts as a requirement.
            return new ModuleItem
            {
                Id = id,
                Name = name,
                Version = module.Element("Version")?.Attribute("value")?.Value,
                IsSingleplayer = module.Element("SingleplayerModule")?.Attribute("value")?.Value == "true",
                DoesExist = true,
                DependedModules = module.Elements("DependedModules").Elements("DependedModule").Select(dependency => new DependedModule
                {
                    Id = dependency.Attribute("Id")?.Value,
                    DependentVersion = dependency.Attribute("DependentVersion")?.Value,
                    HasVersionRequirement = dependency.Attribute("DependentVersion") != null,
                    IsOptional = dependency.Attribute("Optional")?.Value == "true"
                }).ToList()
            };
        }

        public void RefreshPreset()
        {
            ReadPresets();
            // Raised after AllPresets has been replaced, so handlers read the new list.
            PresetListChanged?.Invoke();
        }

        /// <summary>
        /// Reads every preset file in file-name order. When no preset is named "Default", one is
        /// saved holding the installed modules, since the pages fall back to it.
        /// </summary>
        private void ReadPresets()
        {
            List<Preset> presets = new List<Preset>();
            if (Directory.Exists(ModuleHelper.PresetsPath))
            {
                foreach (string file in Directory.GetFiles(ModuleHelper.PresetsPath, "*.xml"))
                {
                    // The preset's FileName is the name without .xml, e.g. Presets/Alpha.xml gives
                    // "Alpha". A null result (unreadable file or no PresetName) is dropped.
                    Preset preset = ModuleHelper.ReadPreset(file, Path.GetFileNameWithoutExtension(file));
                    if (preset != null)
                    {
                        presets.Add(preset);
                    }
                }
            }

            // Matches PresetName exactly and case-sensitively, not the file name.
            if (!presets.Any(preset => preset.PresetName == "Default"))
            {
                Preset preset = new Preset
                {
                    PresetName = "Default",
                    FileName = "Default",
                    CreatedBy = "User",
                    LastUpdated = DateTime.Now.ToString("dd/MM/yyyy"),
                    LoadOrder = AllMods.Select(mod => new PresetModItem { Id = mod.Id, RequiredVersion = mod.Version }).ToList()
                };
                // The save result is ignored: Default is listed even when writing it failed and
                // was logged.
                ModuleHelper.SavePreset(preset.FileName, preset);
                presets.Add(preset);
            }

            // Directory.GetFiles promises no order, and Default may have been appended last.
            // Sorting by FileName, ignoring case, gives alpha, Default, Zed.
            presets.Sort((a, b) => string.Compare(a.FileName, b.FileName, StringComparison.OrdinalIgnoreCase));
            AllPresets = presets;
        }
    }
}
