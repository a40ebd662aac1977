/*
 * Launches the game with a chosen module list, and reads, writes and backs up two text config
 * files in the user's Documents folder. A launch takes one of three routes. On Epic it only
 * updates the launcher data XML and returns false. On Game Pass it updates the XML and starts a
 * helper executable. Otherwise it builds a command line of module ids and starts the game
 * executable directly. The config methods rebuild their path from MyDocuments on each call and
 * catch every exception, logging it and returning false or an empty string instead of throwing.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System;

namespace NovusLauncher.Core
{
    public static class BannerlordHelper
    {
        /// <summary>
        /// Returns true only when a process was started; the Epic route and any exception both give
        /// false. Modules reach the game in list order.
        /// </summary>
        public static bool StartGameWithModules(List<ModuleItem> mods)
        {
            try
            {
                // The Epic route writes the load order and starts nothing, so false here means the
                // game still has to be started elsewhere.
                if (ModuleHelper.IsEpic())
                {
                    ModuleHelper.UpdateLauncherDataXml(mods);
                    return false;
                }

                // The Game Pass route writes the same XML, then starts gamelaunchhelper.exe with
                // the base path as working directory.
                if (ModuleHelper.IsGamePass())
                {
                    ModuleHelper.UpdateLauncherDataXml(mods);
                    string basePath = ModuleHelper.GetBasePath();
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(System.IO.Path.Combine(basePath, "gamelaunchhelper.exe")) { WorkingDirectory = basePath });
                    return true;
                }

                string strExecutable = BannerlordHelper.GetExecutable();
                string strAdditionalArguments = "";
                // Each id is followed by "*": ids A and B give "A*B*", so the arguments become
                // "/singleplayer _MODULES_*A*B*_MODULES_". An empty list gives "/singleplayer
                // _MODULES_*_MODULES_".
                foreach (ModuleItem module in mods)
                {
                    strAdditionalArguments += module.Id + "*";
                }
                string arguments = String.Format("/singleplayer _MODULES_*{0}_MODULES_", strAdditionalArguments);
                Dictionary<string, string> configs = ModuleHelper.ReadSystemConfig();
                // The cheat flag is added only when the key exists and its value is exactly
                // "true", compared case-sensitively.
                if (configs.ContainsKey("EnableCheats") && configs["EnableCheats"] == "true")
                {
                    arguments += " /cheat_mode";
                }
                // The working directory is set to the executable's own folder rather than the
                // launcher's.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(strExecutable, arguments) { WorkingDirectory = Path.GetDirectoryName(strExecutable) });
                return true;
            }
            catch (Exception e)
            {
                Logger.Instance.Error(e, new string[] { "Failed to start game" });
                return false;
            }
        }


        /// <summary>
        /// Shuts down the running WPF application.
        /// </summary>
        private static void CloseThisApp()
        {
            System.Windows.Application.Current.Shutdown();
        }


        /// <summary>
        /// Plain string concatenation, so the base path must already end with a separator.
        /// </summary>
        private static string GetExecutable()
        {
            return ModuleHelper.GetBasePath() + "bin\\Win64_Shipping_Client\\Bannerlord.exe";
        }


        /// <summary>
        /// On the first successful run, copies engine_config.txt and BannerlordConfig.txt to
        /// NovusBackup_ files. Later calls leave existing backups untouched, so the earliest copy
        /// is kept. Both copies share one try block, so if the first throws, for example because
        /// its source is missing, the second is skipped on that call.
        /// </summary>
        public static void CreateBackupsIfNotExist()
        {
            try
            {
                string documentsFolderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
                string filePath = documentsFolderPath + @"\Mount and Blade II Bannerlord\Configs\NovusBackup_engine_config.txt";

                if (!File.Exists(filePath))
                {
                    string oldPath = documentsFolderPath + @"\Mount and Blade II Bannerlord\Configs\engine_config.txt";
                    File.Copy(oldPath, filePath);
                }

                documentsFolderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
                filePath = documentsFolderPath + @"\Mount and Blade II Bannerlord\Configs\NovusBackup_BannerlordConfig.txt";

                if (!File.Exists(filePath))
                {
                    string oldPath = documentsFolderPath + @"\Mount and Blade II Bannerlord\Configs\BannerlordConfig.txt";
                    File.Copy(oldPath, filePath);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex, new string[] { "Cannot find config files" });
            }
        }

        /// <summary>
        /// Overwrites engine_config.txt with the given text. Encoding.UTF8 writes a byte-order mark
        /// at the start.
        /// </summary>
        public static bool SaveEngineConfig(string content)
        {
            try
            {
                string documentsFolderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
                string filePath = documentsFolderPath + @"\Mount and Blade II Bannerlord\Configs\engine_config.txt";
                File.WriteAllText(filePath, content, Encoding.UTF8);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex, new string[] { "Cannot save engine config files" });
                return false;
            }
        }

        public static bool SaveBannerlordConfig(string content)
        {
            try
            {
                string documentsFolderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
                string filePath = documentsFolderPath + @"\Mount and Blade II Bannerlord\Configs\BannerlordConfig.txt";
                File.WriteAllText(filePath, content, Encoding.UTF8);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex, new string[] { "Cannot save bannerlord config files" });
                return false;
            }
        }

        /// <summary>
        /// An empty result can mean a read failure or an empty file; the caller cannot tell them
        /// apart.
        /// </summary>
        public static string GetEngineConfig()
        {
            try
            {
                string documentsFolderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
                string filePath = documentsFolderPath + @"\Mount and Blade II Bannerlord\Configs\engine_config.txt";
                return File.ReadAllText(filePath, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex, new string[] { "Cannot get engine config files" });
                return "";
            }
        }

        /// <summary>
        /// Same contract as GetEngineConfig: returns "" on any failure.
        /// </summary>
        public static string GetBannerlordConfig()
        {
            try
            {
                string documentsFolderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
                string filePath = documentsFolderPath + @"\Mount and Blade II Bannerlord\Configs\BannerlordConfig.txt";
                return File.ReadAllText(filePath, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex, new string[] { "Cannot get bannerlord config files" });
                return "";
            }
        }
    }
}
