/*
 * Gives every launcher test a shared base that points HOME at a temp folder named per process and,
 * in its constructor, resets that folder and the game folder's Modules, .egstore and launch files
 * before each test. Static paths build the Documents, Configs and launcher data folders from that
 * home. Two helpers write module manifests and other files into them. Parallel test runs are
 * turned off for the assembly because every test shares these static folders and the process-wide
 * HOME variable.
 */
using System;
using System.IO;
using NovusLauncher.Core;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NovusLauncher.Tests
{
    /// <summary>
    /// Each test starts with an empty Documents under a temp HOME, and the test output folder,
    /// the launcher's own folder, as the game folder without Modules or game executables.
    /// </summary>
    public abstract class LauncherTest
    {
        /// <summary>
        /// The process id in the name keeps separate test processes from sharing one home.
        /// </summary>
        protected static readonly string Home = Path.Combine(Path.GetTempPath(), "NovusLauncherTests" + Environment.ProcessId);
        protected static readonly string Documents = Path.Combine(Home, "Documents");
        protected static readonly string Configs = Path.Combine(Documents, "Mount and Blade II Bannerlord", "Configs");
        protected static readonly string Data = Path.Combine(Configs, "NovusLauncher");
        protected static readonly string Game = ModuleHelper.GetBasePath();
        protected static readonly string Modules = Path.Combine(Game, "Modules");

        protected LauncherTest()
        {
            // The tests read launcher output under Home, so each constructor run sets this
            // variable.
            Environment.SetEnvironmentVariable("HOME", Home);
            foreach (string folder in new[] { Home, Modules, Path.Combine(Game, ".egstore") })
            {
                if (Directory.Exists(folder))
                {
                    // Home itself is removed, which is why Documents is recreated at the end.
                    Directory.Delete(folder, true);
                }
            }
            // Removing these leaves each test with a game folder that has no game executables or
            // started marker.
            foreach (string file in new[] { "gamelaunchhelper.exe", "bin\\Win64_Shipping_Client\\Bannerlord.exe", "started.txt" })
            {
                File.Delete(Path.Combine(Game, file));
            }
            Directory.CreateDirectory(Documents);
        }

        /// <summary>
        /// The dependencies string is written into DependedModules as raw XML, so callers pass
        /// element markup. For example, folder F with id A and version v1 gives
        /// Modules/F/SubModule.xml with Name "A Name".
        /// </summary>
        protected static void WriteModule(string folder, string id, string version, string dependencies = "")
        {
            Directory.CreateDirectory(Path.Combine(Modules, folder));
            File.WriteAllText(Path.Combine(Modules, folder, "SubModule.xml"),
                $"<Module><Id value=\"{id}\"/><Name value=\"{id} Name\"/><Version value=\"{version}\"/>" +
                $"<SingleplayerModule value=\"true\"/><DependedModules>{dependencies}</DependedModules></Module>");
        }

        /// <summary>
        /// Parent folders are created first, so a test can write a deep path in one call.
        /// </summary>
        protected static void WriteFile(string path, string content)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
        }
    }
}
