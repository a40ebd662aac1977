/*
 * Checks how BannerlordHelper starts the game and handles the game's config files, using the
 * folders LauncherTest provides. Start tests copy game.sh under an executable's name, then read
 * back what that program records in started.txt: its argument line, then its working folder. The
 * store is chosen by markers in the game folder: none, a .egstore folder, or gamelaunchhelper.exe.
 * Config tests check that backups are taken once and that saved text reads back unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using NovusLauncher.Core;
using Xunit;

namespace NovusLauncher.Tests
{
    public class BannerlordHelperTests : LauncherTest
    {
        private static readonly List<ModuleItem> Mods = new List<ModuleItem> { new ModuleItem { Id = "A", Version = "v1" }, new ModuleItem { Id = "B", Version = "v2" } };
        private static readonly string Started = Path.Combine(Game, "started.txt");

        /// <summary>
        /// The config files as BannerlordHelper names them: on Linux the backslashes stay in the file name.
        /// </summary>
        private static string GameConfig(string name) => Documents + @"\Mount and Blade II Bannerlord\Configs\" + name;

        /// <summary>
        /// Copies the test's game.sh over any earlier file of that name, so whatever
        /// BannerlordHelper launches there runs that script.
        /// </summary>
        private static void PlaceGameStandIn(string name)
        {
            File.Copy(Path.Combine(Game, "game.sh"), Path.Combine(Game, name), true);
        }

        /// <summary>
        /// The arguments and the folder the stand-in recorded, once it has run.
        /// </summary>
        private static string[] WaitForStart()
        {
            string[] recorded = Array.Empty<string>();
            // Up to 100 polls 100 ms apart, about ten seconds, stopping once both lines are
            // present. On timeout it returns whatever was read, possibly nothing.
            for (int i = 0; i < 100 && recorded.Length < 2; i++)
            {
                Thread.Sleep(100);
                recorded = File.Exists(Started) ? File.ReadAllLines(Started) : recorded;
            }
            // Clears the record so a second start in the same test is awaited fresh. File.Delete
            // does not throw for a missing file.
            File.Delete(Started);
            return recorded;
        }

        [Fact]
        public void SteamStartsGameWithModulesAndCheatModeOnlyForTrue()
        {
            PlaceGameStandIn("bin\\Win64_Shipping_Client\\Bannerlord.exe");

            Assert.True(BannerlordHelper.StartGameWithModules(Mods));
            // Each Id goes between asterisks in list order, inside the _MODULES_ markers. The
            // working folder is Game without its trailing '/'.
            Assert.Equal(new[] { "/singleplayer _MODULES_*A*B*_MODULES_", Game.TrimEnd('/') }, WaitForStart());

            WriteFile(Path.Combine(Data, "settings.txt"), "EnableCheats=true");
            Assert.True(BannerlordHelper.StartGameWithModules(Mods));
            Assert.Equal("/singleplayer _MODULES_*A*B*_MODULES_ /cheat_mode", WaitForStart()[0]);

            // Only the exact lowercase value enables cheat mode; "True" adds no flag.
            WriteFile(Path.Combine(Data, "settings.txt"), "EnableCheats=True");
            Assert.True(BannerlordHelper.StartGameWithModules(Mods));
            Assert.Equal("/singleplayer _MODULES_*A*B*_MODULES_", WaitForStart()[0]);
        }

        /// <summary>
        /// (Id, IsSelected) pairs of every UserModData in the written LauncherData.xml, in document
        /// order.
        /// </summary>
        private static IEnumerable<(string, string)> SelectedMods() =>
            XDocument.Load(Path.Combine(Configs, "LauncherData.xml")).Descendants("UserModData").Select(mod => (mod.Element("Id").Value, mod.Element("IsSelected").Value));

        [Fact]
        public void EpicWritesLauncherDataAndStartsNothing()
        {
            Directory.CreateDirectory(Path.Combine(Game, ".egstore"));
            PlaceGameStandIn("bin\\Win64_Shipping_Client\\Bannerlord.exe");

            // With a .egstore folder the call returns false even though LauncherData.xml was
            // written.
            Assert.False(BannerlordHelper.StartGameWithModules(Mods));
            Assert.Equal(new[] { ("A", "true"), ("B", "true") }, SelectedMods());
            // Gives any started program time to write its record before checking that none ran.
            Thread.Sleep(500);
            Assert.False(File.Exists(Started));
        }

        [Fact]
        public void GamePassWritesLauncherDataThenStartsHelper()
        {
            PlaceGameStandIn("gamelaunchhelper.exe");

            Assert.True(BannerlordHelper.StartGameWithModules(Mods));
            // The helper gets an empty argument line, so the mod list reaches the game only
            // through LauncherData.xml.
            Assert.Equal(new[] { "", Game.TrimEnd('/') }, WaitForStart());
            Assert.Equal(new[] { ("A", "true"), ("B", "true") }, SelectedMods());
        }

        [Fact]
        public void MissingExecutableFailsAndIsLogged()
        {
            // Nothing was placed in the game folder, so the start fails and the reason must be in
            // the launcher's log.
            Assert.False(BannerlordHelper.StartGameWithModules(Mods));
            Assert.Contains("Failed to start game", File.ReadAllText(Path.Combine(Data, "log.txt")));
        }

        [Fact]
        public void BackupsAreMadeOnceAndKeepTheFirstCopy()
        {
            File.WriteAllText(GameConfig("engine_config.txt"), "engine 1");
            File.WriteAllText(GameConfig("BannerlordConfig.txt"), "bannerlord 1");
            BannerlordHelper.CreateBackupsIfNotExist();
            File.WriteAllText(GameConfig("engine_config.txt"), "engine 2");
            File.WriteAllText(GameConfig("BannerlordConfig.txt"), "bannerlord 2");

            // The second call, after the originals changed, must leave the first backups
            // untouched.
            BannerlordHelper.CreateBackupsIfNotExist();

            Assert.Equal("engine 1", File.ReadAllText(GameConfig("NovusBackup_engine_config.txt")));
            Assert.Equal("bannerlord 1", File.ReadAllText(GameConfig("NovusBackup_BannerlordConfig.txt")));
        }

        [Fact]
        public void ConfigsSaveAndReadBackAndMissingReadsEmpty()
        {
            // Missing config files read as empty strings rather than throwing.
            Assert.Equal("", BannerlordHelper.GetEngineConfig());
            Assert.Equal("", BannerlordHelper.GetBannerlordConfig());

            Assert.True(BannerlordHelper.SaveEngineConfig("a = 1\n"));
            Assert.True(BannerlordHelper.SaveBannerlordConfig("b = 2\n"));

            // The text returns exactly as saved, trailing newline included.
            Assert.Equal("a = 1\n", BannerlordHelper.GetEngineConfig());
            Assert.Equal("b = 2\n", BannerlordHelper.GetBannerlordConfig());
        }
    }
}
