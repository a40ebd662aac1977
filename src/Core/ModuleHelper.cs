/*
 * Locates three folders: the game root (the launcher's own folder), the game's Configs folder
 * under the user's Documents, and the launcher's data folder inside it. On top of these it edits
 * the game's LauncherData.xml, reads the launcher settings, and saves, reads, imports and deletes
 * presets. It also installs mods by copying folders that hold a SubModule.xml into Modules.
 * Presets are read and written through one shared XmlSerializer. Archive and folder installs both
 * end in InstallFolders. UpdateLauncherDataXml and ReadSystemConfig catch nothing, so their I/O
 * and XML errors reach the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Microsoft.Win32;
using SharpCompress.Archives;
using SharpCompress.Common;
using SharpCompress.Readers;

namespace NovusLauncher.Core
{
    /// <summary>
    /// The game folder, the game's launcher data, and the launcher's own settings, presets and mod
    /// installs. Failures are logged and answered with false or null.
    /// </summary>
    public static class ModuleHelper
    {
        /// <summary>
        /// Built once and shared by WritePreset and ReadPreset instead of constructing a serializer
        /// per call.
        /// </summary>
        private static readonly XmlSerializer PresetSerializer = new XmlSerializer(typeof(Preset));

        /// <summary>
        /// The game's own config folder under the current user's Documents folder; LauncherData.xml
        /// lives here.
        /// </summary>
        private static string ConfigsPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Mount and Blade II Bannerlord", "Configs");

        /// <summary>
        /// The launcher's own folder for its settings, presets and log.
        /// </summary>
        internal static string DataPath => Path.Combine(ConfigsPath, "NovusLauncher");

        /// <summary>
        /// Each preset is stored here as &lt;FileName&gt;.xml. The folder is created on the first
        /// write, not here.
        /// </summary>
        internal static string PresetsPath => Path.Combine(DataPath, "Presets");

        /// <summary>
        /// The launcher is installed in the game's root folder, beside Modules. Ends with a separator.
        /// </summary>
        public static string GetBasePath()
        {
            // AppContext.BaseDirectory is the folder holding the launcher's assembly.
            return AppContext.BaseDirectory;
        }

        public static bool IsGamePass()
        {
            // The store is told by markers in the game root: this helper executable here, or a
            // .egstore folder in IsEpic.
            return File.Exists(Path.Combine(GetBasePath(), "gamelaunchhelper.exe"));
        }

        public static bool IsEpic()
        {
            return Directory.Exists(Path.Combine(GetBasePath(), ".egstore"));
        }

        /// <summary>
        /// Writes the load order into the game's LauncherData.xml, keeping the rest of the file.
        /// </summary>
        public static void UpdateLauncherDataXml(List<ModuleItem> mods)
        {
            string path = Path.Combine(ConfigsPath, "LauncherData.xml");
            // An existing file is loaded with all its other elements kept. A missing one starts
            // from a bare UserData root, and a malformed one throws to the caller.
            XDocument document = File.Exists(path) ? XDocument.Load(path) : new XDocument(new XElement("UserData"));
            // Child adds missing elements, so a bare root ends up as UserData/GameType plus
            // UserData/SingleplayerData/ModDatas.
            Child(document.Root, "GameType").Value = "Singleplayer";
            // ReplaceNodes drops every earlier entry, so ModDatas lists exactly the given mods, in
            // list order, each with IsSelected true. A null Version gives an empty
            // LastKnownVersion.
            Child(Child(document.Root, "SingleplayerData"), "ModDatas").ReplaceNodes(mods.Select(mod => new XElement("UserModData",
                new XElement("Id", mod.Id),
                new XElement("LastKnownVersion", mod.Version),
                new XElement("IsSelected", "true"))));
            // The Configs folder may not exist yet when the document was created fresh above.
            Directory.CreateDirectory(ConfigsPath);
            document.Save(path);
        }

        /// <summary>
        /// Returns the first child with that name, appending an empty one at the end when there is
        /// none.
        /// </summary>
        private static XElement Child(XElement parent, string name)
        {
            XElement child = parent.Element(name);
            if (child == null)
            {
                child = new XElement(name);
                parent.Add(child);
            }
            return child;
        }

        /// <summary>
        /// The launcher's settings, Key=Value lines of settings.txt; no file gives no settings.
        /// </summary>
        public static Dictionary<string, string> ReadSystemConfig()
        {
            Dictionary<string, string> configs = new Dictionary<string, string>();
            string path = Path.Combine(DataPath, "settings.txt");
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    int split = line.IndexOf('=');
                    // A line with no '=', or one starting with '=' (split 0), is skipped.
                    if (split > 0)
                    {
                        // Splits at the first '=' only: "a = b=c" gives key "a" and value "b=c". A
                        // repeated key keeps its last value, and keys are case-sensitive.
                        configs[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
                    }
                }
            }
            return configs;
        }

        public static bool SavePreset(string name, Preset preset)
        {
            // The file is PresetsPath/<name>.xml, and an existing file of that name is replaced.
            return WritePreset(Path.Combine(PresetsPath, name + ".xml"), preset);
        }

        public static void SavePresetWithDialog(string name, Preset preset)
        {
            SaveFileDialog dialog = new SaveFileDialog
            {
                FileName = name + ".xml",
                DefaultExt = ".xml",
                Filter = "XML Files (*.xml)|*.xml"
            };
            // ShowDialog returns bool?, so a cancelled or closed dialog (false or null) writes
            // nothing. WritePreset's result is dropped here.
            if (dialog.ShowDialog() == true)
            {
                WritePreset(dialog.FileName, preset);
            }
        }

        private static bool WritePreset(string path, Preset preset)
        {
            try
            {
                // Creates the target folder first. File.Create then truncates any existing file.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using FileStream stream = File.Create(path);
                PresetSerializer.Serialize(stream, preset);
                return true;
            }
            catch (Exception e)
            {
                Logger.Instance.Error(e, new string[] { "Cannot save preset", path });
                return false;
            }
        }

        /// <summary>
        /// Null when the file can't be read or names no preset. FileName is set from fileName.
        /// </summary>
        public static Preset ReadPreset(string path, string fileName)
        {
            try
            {
                using FileStream stream = File.OpenRead(path);
                // Deserialize throws on malformed XML or a root other than Preset; the catch below
                // turns that into null.
                Preset preset = (Preset)PresetSerializer.Deserialize(stream);
                if (string.IsNullOrEmpty(preset.PresetName))
                {
                    return null;
                }
                // Whatever FileName the XML held is replaced by the caller's name for the file.
                preset.FileName = fileName;
                // A file without a LoadOrder element still gives an empty list, so callers can
                // enumerate without null checks.
                preset.LoadOrder ??= new List<PresetModItem>();
                return preset;
            }
            catch (Exception e)
            {
                Logger.Instance.Error(e, new string[] { "Cannot read preset", path });
                return null;
            }
        }

        /// <summary>
        /// One mod a line: Id[,RequiredVersion[,URL]]. The preset is named after the file; null
        /// when no line gives an Id.
        /// </summary>
        public static Preset ReadFromCSV(string path, string fileName)
        {
            try
            {
                List<PresetModItem> loadOrder = new List<PresetModItem>();
                foreach (string line in File.ReadAllLines(path))
                {
                    // A limit of 3 keeps later commas in the URL. "Mod,1.0,x,y" gives Id "Mod",
                    // RequiredVersion "1.0", URL "x,y"; "Mod" alone leaves both null.
                    string[] fields = line.Split(',', 3);
                    // Blank lines and lines whose first field trims to nothing, such as ",1.0",
                    // are skipped.
                    if (fields[0].Trim() != "")
                    {
                        loadOrder.Add(new PresetModItem
                        {
                            Id = fields[0].Trim(),
                            RequiredVersion = fields.ElementAtOrDefault(1)?.Trim(),
                            URL = fields.ElementAtOrDefault(2)?.Trim()
                        });
                    }
                }

                // Returns null without logging, unlike the read errors below.
                if (loadOrder.Count == 0)
                {
                    return null;
                }
                // PresetName comes from the path and FileName from the argument, and CreatedBy
                // stays unset. In the date format, '/' is the current culture's date separator, so
                // the text varies by culture.
                return new Preset
                {
                    PresetName = Path.GetFileNameWithoutExtension(path),
                    FileName = fileName,
                    LastUpdated = DateTime.Now.ToString("dd/MM/yyyy"),
                    LoadOrder = loadOrder
                };
            }
            catch (Exception e)
            {
                Logger.Instance.Error(e, new string[] { "Cannot read preset", path });
                return null;
            }
        }

        public static bool DeletePreset(string fileName)
        {
            try
            {
                string path = Path.Combine(PresetsPath, fileName + ".xml");
                // A missing file returns false without logging.
                if (!File.Exists(path))
                {
                    return false;
                }
                File.Delete(path);
                return true;
            }
            catch (Exception e)
            {
                Logger.Instance.Error(e, new string[] { "Cannot delete preset", fileName });
                return false;
            }
        }

        /// <summary>
        /// Extracts the archive, then installs each of its folders that holds a SubModule.xml.
        /// </summary>
        public static bool CopyModFromArchive(string path)
        {
            // Creates a new, uniquely named folder under the temp directory, so concurrent or
            // repeated installs don't share files.
            string extracted = Directory.CreateTempSubdirectory("NovusLauncher").FullName;
            try
            {
                // ExtractFullPath keeps the archive's folder layout, which the SubModule.xml
                // search and the install folder names depend on.
                ExtractionOptions options = new ExtractionOptions { ExtractFullPath = true, Overwrite = true };
                // 7z has no forward-only reader; every other format is read as a stream.
                if (path.EndsWith(".7z", StringComparison.OrdinalIgnoreCase))
                {
                    ArchiveFactory.WriteToDirectory(path, extracted, options);
                }
                else
                {
                    using IReader reader = ReaderFactory.Open(path);
                    // ReaderFactory picks the format from the file's content.
                    reader.WriteAllToDirectory(extracted, options);
                }

                // Matches SubModule.xml at any depth. A file at the archive root is excluded,
                // because its folder is the temp folder, whose name is random. An archive holding
                // MyMod/SubModule.xml installs Modules/MyMod; one with only a root-level
                // SubModule.xml installs nothing and returns false.
                string[] modFolders = Directory.GetFiles(extracted, "SubModule.xml", SearchOption.AllDirectories)
                    .Select(Path.GetDirectoryName).Where(folder => folder != extracted).ToArray();
                return InstallFolders(modFolders);
            }
            catch (Exception e)
            {
                Logger.Instance.Error(e, new string[] { "Cannot install mod from archive", path });
                return false;
            }
            finally
            {
                // Runs on success and on failure alike, removing the extracted copy.
                Directory.Delete(extracted, true);
            }
        }

        /// <summary>
        /// Installs the folder itself when it holds a SubModule.xml, else each subfolder that does.
        /// </summary>
        public static bool CopyModFromFolder(string path)
        {
            try
            {
                // Looks only one level down. A folder that holds SubModule.xml is installed alone,
                // even when its subfolders also hold one.
                string[] modFolders = File.Exists(Path.Combine(path, "SubModule.xml"))
                    ? new string[] { path }
                    : Directory.GetDirectories(path).Where(folder => File.Exists(Path.Combine(folder, "SubModule.xml"))).ToArray();
                // No matching folder gives false, without logging.
                return InstallFolders(modFolders);
            }
            catch (Exception e)
            {
                Logger.Instance.Error(e, new string[] { "Cannot install mod from folder", path });
                return false;
            }
        }

        /// <summary>
        /// Copies each folder, with its subfolders, into Modules under its own name.
        /// </summary>
        private static bool InstallFolders(string[] modFolders)
        {
            foreach (string folder in modFolders)
            {
                // The install folder takes the source folder's last name, e.g. C:\Downloads\MyMod
                // goes to Modules\MyMod.
                string target = Path.Combine(GetBasePath(), "Modules", Path.GetFileName(folder));
                foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                {
                    string destination = Path.Combine(target, Path.GetRelativePath(folder, file));
                    Directory.CreateDirectory(Path.GetDirectoryName(destination));
                    // Overwrites files of the same name but never deletes, so files already in the
                    // target that the source lacks stay in place.
                    File.Copy(file, destination, true);
                }
            }
            // A copy error throws out to the caller's catch, and folders already copied stay
            // installed.
            return modFolders.Length > 0;
        }
    }
}
