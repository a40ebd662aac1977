/*
 * Backs the launcher's dashboard page, which is its own DataContext so the XAML reads these
 * properties and follows their PropertyChanged events. PopulateList fills ModItemList with mods
 * from DataService and PresetOptionList with its presets, then UpdatePlaythrough moves the
 * selected preset's mods, in load order, out of ModItemList into CurrentPlaythrough. Every change
 * to CurrentPlaythrough reruns VerifyIfCanStart, which sets CanStart and ExplainedDisable from the
 * required dependencies that are missing. The search filter parks non-matching mods in
 * HiddenItems, so code that refills ModItemList also has to empty or restore that list. Play saves
 * the playthrough as the "Last Used" preset before launching, and the save panel serves both
 * saving and exporting, told apart by isExportType.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using NovusLauncher.Core;
using Wpf.Ui.Common;
namespace NovusLauncher
{
    public partial class DashboardPage : Page, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for CanStart; the install-location check in the constructor sets it false
        /// and VerifyIfCanStart recomputes it whenever the playthrough changes.
        /// </summary>
        bool _canStart;
        /// <summary>
        /// Picks what ExportOrSaveButton_Click does with the named preset: true after
        /// ExportButton_Click, which saves through a file dialog; false after SaveAsButton_Click or
        /// the back button, which save directly through ModuleHelper.SavePreset.
        /// </summary>
        bool isExportType;

        /// <summary>
        /// The order of steps matters: HiddenItems must exist before any search handler can run,
        /// InitializeComponent must create PresetListComboBox and SearchBox before PopulateList and
        /// SetTranslations use them, and DataContext = this lets the bindings read the properties
        /// below.
        /// </summary>
        public DashboardPage()
        {
            HiddenItems = new List<ModuleItem>();
            InitializeComponent();
            DataContext = this;
            MissingModList = new List<MissingMod>();
            PopulateList();
            IsSavePresetPanelVisible = Visibility.Collapsed;
            IsModListVisible = Visibility.Visible;
            // Sets SearchText and may write it into SearchBox; SearchBox_TextChanged is not
            // attached yet, so this first write filters nothing.
            SetTranslations();
            // PopulateList is the handler itself, so every preset reload resets both mod lists and
            // reapplies the selected preset's load order.
            DataService.Instance.PresetListChanged += PopulateList;
            // Subscribed after the first PopulateList, so the initial fill does not run
            // VerifyIfCanStart once per mod; it runs once below for the first load order.
            CurrentPlaythrough.CollectionChanged += OnModlistChanged;
            SearchBox.TextChanged += SearchBox_TextChanged;
            // Refresh the texts when the language changes
            TranslationService.Instance.LanguageChanged += SetTranslations;
            IsImportVisible = Visibility.Visible;
            VerifyIfCanStart();

            // Disable the Start button if the launcher is not placed next to the Modules folder
            try
            {
                // Start is blocked when the base path contains ".dll" or has no Modules subfolder;
                // this runs after VerifyIfCanStart, so on first load it overrides that result.
                var basePath = ModuleHelper.GetBasePath();
                var modulesPath = Path.Combine(basePath, "Modules");
                if (basePath.Contains(".dll") || !Directory.Exists(modulesPath))
                {
                    CanStart = false;
                    ExplainedDisable = "It seems like Launcher didn't install properly.\nCheck the mod description and make sure that you installed the launcher in the correct location.";
                }
            }
            catch
            {
                // Any exception while resolving or combining the path counts the same as a wrong
                // install location.
                CanStart = false;
                ExplainedDisable = "It seems like Launcher didn't install properly.\nCheck the mod description and make sure that you installed the launcher in the correct location.";
            }
        }

        /// <summary>
        /// Fires on every add, remove and clear of CurrentPlaythrough, so one preset switch (a
        /// Clear plus one Add per mod) reruns the dependency check several times.
        /// </summary>
        private void OnModlistChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // If the box held a query, writing the placeholder raises TextChanged, whose handler
            // returns HiddenItems to ModItemList and then stops on the placeholder check, so any
            // active filter is dropped when the playthrough changes.
            SearchBox.Text = SearchText;
            VerifyIfCanStart();
        }

        /// <summary>
        /// Rebuilds ModItemList from AllMods and PresetOptionList from AllPresets, chooses which
        /// preset to select, applies it through UpdatePlaythrough and sorts the leftover mods by
        /// name.
        /// </summary>
        private void PopulateList()
        {
            // Captured before the rebuild so a reload keeps the user's preset when that index
            // still exists in the new list.
            var oldSelectedIndex = CurrentSelectedPresetIndex;
            // Detach the handler while the preset list is cleared and refilled. Otherwise the
            // index changes during the rebuild would run UpdatePlaythrough on a half-built list.
            PresetListComboBox.SelectionChanged -= Preset_SelectionChanged;

            if (ModItemList != null)
            {
                ModItemList.Clear();
            }
            else
            {
                ModItemList = new ObservableCollection<ModuleItem>();
            }

            if (PresetOptionList != null)
            {
                PresetOptionList.Clear();
            }
            else
            {
                PresetOptionList = new ObservableCollection<Preset>();
            }


            foreach (var item in DataService.Instance.AllMods)
            {
                // The Contains check stops the suffix from being appended a second time when the
                // same item object comes through a later reload.
                if (item.Id == "NavalDLC" && !item.Name.Contains("(War Sails)"))
                {
                    item.Name += " (War Sails)";
                }
                ModItemList.Add(item);
            }

            // Clear before UpdatePlaythrough runs. UpdatePlaythrough moves everything still in
            // CurrentPlaythrough back into ModItemList, which has just been refilled from AllMods,
            // so those mods would be listed twice.
            CurrentPlaythrough.Clear();

            foreach (var preset in DataService.Instance.AllPresets)
            {
                PresetOptionList.Add(preset);
            }

            //Finding Last Used/Default Preset
            int lastUsedIndex = -1;
            // The loop stops at the first "Last Used"; a "Default" is only recorded while no "Last
            // Used" has been seen, and a later "Default" replaces an earlier one.
            int defaultIndex = -1;
            for (int i = 0; i < PresetOptionList.Count; i++)
            {
                if (PresetOptionList[i].PresetName == "Last Used")
                {
                    lastUsedIndex = i;
                    break;
                }

                if (PresetOptionList[i].PresetName == "Default")
                {
                    defaultIndex = i;
                }
            }

            // Fallback chain is "Last Used", then "Default", then index 0. For presets [A,
            // Default, B] there is no "Last Used", so index 1 is chosen; for an empty list index 0
            // is chosen and UpdatePlaythrough takes its empty-list branch.
            if (lastUsedIndex == -1)
            {
                if (defaultIndex >= 0)
                {
                    lastUsedIndex = defaultIndex;
                }
                else
                {
                    lastUsedIndex = 0;
                }
            }
            //Finished finding Last Used/Default preset

            if (oldSelectedIndex >= 0 && oldSelectedIndex < PresetOptionList.Count)
            {
                // A previous selection wins over the fallback chain, so the chain only decides on
                // the first load (index -1) or when the list has shrunk below the old index.
                CurrentSelectedPresetIndex = oldSelectedIndex;
            }
            else
            {
                CurrentSelectedPresetIndex = lastUsedIndex;
            }

            // Reattached only once the index is settled, so the explicit UpdatePlaythrough call
            // below is what applies the preset.
            PresetListComboBox.SelectionChanged += Preset_SelectionChanged;

            // CurrentPlaythrough is already empty here, so this only pulls the selected preset's
            // mods out of the freshly filled ModItemList.
            UpdatePlaythrough(CurrentSelectedPresetIndex);
            BasicHelper.Sort(ModItemList, (a, b) => a.Name.CompareTo(b.Name));
        }

        /// <summary>
        /// Checks each mod's non-optional dependencies against the other mods in
        /// CurrentPlaythrough; only presence counts, not position in the load order. A missing
        /// dependency adds a "dashboard_require" line and disables start, while a version mismatch
        /// builds a warning text but leaves CanStart unchanged. Optional dependencies are skipped
        /// entirely.
        /// </summary>
        private void VerifyIfCanStart()
        {
            bool tempCanStart = true;
            List<string> missingItemTexts = new List<string>();
            List<string> warningItem = new List<string>();

            // An empty playthrough disables start and returns without touching ExplainedDisable.
            if (CurrentPlaythrough.Count == 0)
            {
                CanStart = false;
                return;
            }

            foreach (var item in CurrentPlaythrough)
            {
                foreach (var dependency in item.DependedModules)
                {
                    //is not optional
                    if (!dependency.IsOptional)
                    {
                        bool hasFound = false;
                        foreach (var item2 in CurrentPlaythrough)
                        {
                            // Self-matches are skipped, so a mod that lists its own Id as a
                            // required dependency is reported missing unless another playthrough
                            // entry has that Id.
                            if (item == item2) continue;

                            if (dependency.Id == item2.Id)
                            {
                                hasFound = true;

                                //check version
                                if (dependency.HasVersionRequirement)
                                {
                                    if (dependency.DependentVersion != item2.Version)
                                    {
                                        warningItem.Add(
                                            TranslationService.Instance.GetTranslatedText(
                                                "dashboard_warning",
                                                item.Name,
                                                dependency.Id,
                                                dependency.Id,
                                                item2.Version,
                                                dependency.DependentVersion
                                            )
                                        );

                                    }
                                }

                                // Only the first other playthrough entry with the dependency's Id
                                // is checked, for both presence and version.
                                break;
                            }
                        }

                        if (!hasFound)
                        {
                            missingItemTexts.Add(TranslationService.Instance.GetTranslatedText("dashboard_require", item.Name, dependency.Id, dependency.Id));
                        }
                    }
                }

            }

            // Each missing line ends with a newline, so two missing dependencies give
            // "line1\nline2\n"; with none the explanation is set to empty.
            if (missingItemTexts.Count > 0)
            {
                tempCanStart = false;
                ExplainedDisable = "";

                foreach (var item in missingItemTexts)
                {
                    ExplainedDisable += item + "\n";
                }
            }
            else
            {
                ExplainedDisable = "";
            }

            CanStart = tempCanStart;
        }

        /// <summary>
        /// The playthrough is saved as "Last Used" before launching, so it is stored even when the
        /// launch fails; a failure shows one of three error texts and leaves the window as it is.
        /// </summary>
        private void Play_Button_Click(object sender, RoutedEventArgs e)
        {
            SaveLastUsed();

            // StartGameWithModules gets a new list holding the playthrough in its current order.
            var result = BannerlordHelper.StartGameWithModules(CurrentPlaythrough.ToList());
            if (!result)
            {
                // The IsEpic case takes precedence; otherwise elevation picks the text: an
                // elevated process gets "failed_verify", a non-elevated one gets
                // "failed_ask_admin".
                if (ModuleHelper.IsEpic())
                {
                    InformationSnackbar.Timeout = 6000;
                    InformationSnackbar.Show("Error", TranslationService.Instance.GetTranslatedText("epic_notice_new"), SymbolRegular.ErrorCircle48, ControlAppearance.Danger);
                    return;
                }

                var errorMessage = BasicHelper.IsElevated() ? TranslationService.Instance.GetTranslatedText("failed_verify") : TranslationService.Instance.GetTranslatedText("failed_ask_admin");
                InformationSnackbar.Timeout = 6000;
                InformationSnackbar.Show("Error", errorMessage, SymbolRegular.ErrorCircle48, ControlAppearance.Danger);
                return;
            }

            //minimize launcher if option is checked
            try
            {
                // The window is minimized only when MinimizeDuringPlay is exactly the string
                // "true"; any error reading the config is swallowed, so a successful launch is
                // never followed by an error here.
                var config = ModuleHelper.ReadSystemConfig();
                if (config.ContainsKey("MinimizeDuringPlay") && config["MinimizeDuringPlay"] == "true")
                {
                    System.Windows.Application.Current.MainWindow.WindowState = WindowState.Minimized;
                }
            }
            catch
            {
            };
        }

        /// <summary>
        /// An index of -1 (no selection) or one past the end is clamped to 0; with an empty list 0
        /// is still usable because UpdatePlaythrough returns early.
        /// </summary>
        private void Preset_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = (sender as ComboBox).SelectedIndex;
            if (index >= PresetOptionList.Count || index == -1)
            {
                index = 0;
            }

            UpdatePlaythrough(index);
            // Stored after UpdatePlaythrough so the save handlers, which index PresetOptionList
            // with it, target the preset whose mods are now shown.
            CurrentSelectedPresetIndex = index;
        }

        /// <summary>
        /// Returns the current playthrough mods to ModItemList, then walks the preset's LoadOrder
        /// in order and moves each matching mod into CurrentPlaythrough, so the playthrough order
        /// follows the preset order. Entries with no match become MissingMod rows. With no presets
        /// there is nothing to apply, so it only empties the playthrough.
        /// </summary>
        private void UpdatePlaythrough(int index)
        {
            if (PresetOptionList == null || PresetOptionList.Count == 0)
            {
                CurrentPlaythrough.Clear();
                return;
            }

            //Move back previous to mod item list
            foreach (var prevPlaythrough in CurrentPlaythrough)
            {
                ModItemList.Add(prevPlaythrough);
            }

            CurrentPlaythrough.Clear();
            // A new list is assigned rather than the old one cleared, so the setter raises
            // PropertyChanged for MissingModList.
            MissingModList = new List<MissingMod>();

            Preset preset = PresetOptionList[index];
            // Snapshot, because matching removes items from ModItemList while the search is still
            // running.
            var curModList = ModItemList.ToArray();
            var afterAddedItems = new HashSet<string>(); //make sure a module is added once
            foreach (var item in preset.LoadOrder)
            {
                var isMissing = true;
                foreach (var modListItem in curModList)
                {
                    // An entry matches a mod by Id, or by its trimmed Id equal to the mod's
                    // trimmed Name, so load orders that store display names still resolve; the
                    // first match in the snapshot wins.
                    if (item.Id == modListItem.Id || item.Id.Trim() == modListItem.Name.Trim())
                    {
                        isMissing = false;

                        if (modListItem.Id == "NavalDLC" && !modListItem.Name.Contains("(War Sails)"))
                        {
                            modListItem.Name += " (War Sails)";
                        }

                        // The mod leaves ModItemList before the duplicate test, so a repeated
                        // entry still counts as found and is neither added again nor reported
                        // missing. Example: load order [A, B, A] gives a playthrough of [A, B].
                        // The set is keyed by the mod's Id, so an entry matched by Name and
                        // another matched by Id also collapse to one.
                        ModItemList.Remove(modListItem);

                        if (afterAddedItems.Add(modListItem.Id) == false) break;


                        CurrentPlaythrough.Add(modListItem);

                        break;
                    }
                }

                if (isMissing)
                {
                    MissingMod missingMod = new MissingMod();
                    missingMod.ExplainText = TranslationService.Instance.GetTranslatedText("dashboard_missing", item.Id);
                    // A null or blank URL falls back to a general mod search page; otherwise the
                    // entry's own URL is offered.
                    if (item.URL == null || item.URL.Trim() == "")
                    {
                        missingMod.NavigateText = TranslationService.Instance.GetTranslatedText("dashboard_missingnavigate");
                        missingMod.NavigateUri = "https://www.nexusmods.com/mountandblade2bannerlord/search/";
                    }
                    else
                    {
                        missingMod.NavigateText = TranslationService.Instance.GetTranslatedText("dashboard_missingnavigatedirect");
                        missingMod.NavigateUri = item.URL;
                    }
                    MissingModList.Add(missingMod);
                }
            }

            BasicHelper.Sort(ModItemList, (a, b) => a.Name.CompareTo(b.Name));
        }

        /// <summary>
        /// Writes the playthrough to the file name "LastUsed" with the display name "Last Used",
        /// the name PopulateList looks for first, taking each RequiredVersion from the installed
        /// Version. The "/" in the date format is the current culture's date separator.
        /// </summary>
        void SaveLastUsed()
        {
            Preset preset = new Preset
            {
                PresetName = "Last Used",
                CreatedBy = "User",
                LastUpdated = DateTime.Now.ToString("dd/MM/yyyy")
            };

            preset.LoadOrder = new List<PresetModItem>();
            foreach (var item in CurrentPlaythrough)
            {
                PresetModItem presetItem = new PresetModItem
                {
                    Id = item.Id,
                    RequiredVersion = item.Version
                };
                preset.LoadOrder.Add(presetItem);
            }

            ModuleHelper.SavePreset("LastUsed", preset);
        }

        /// <summary>
        /// Mods that the search filter took out of ModItemList; SearchBox_TextChanged puts them
        /// back before each new filter, and RefreshModsButton_Click empties it because it rebuilds
        /// ModItemList from AllMods.
        /// </summary>
        public List<ModuleItem> HiddenItems { get; set; }
        /// <summary>
        /// Installed mods that are not in the playthrough, kept sorted by name. Its setter raises
        /// no change notification, so this code clears and refills the existing collection instead
        /// of assigning a new one.
        /// </summary>
        public ObservableCollection<ModuleItem> ModItemList { get; set; } = new ObservableCollection<ModuleItem>();
        /// <summary>
        /// The ordered set of mods to launch; OnModlistChanged listens to it, and its order is what
        /// SaveLastUsed and both save handlers write out.
        /// </summary>
        public ObservableCollection<ModuleItem> CurrentPlaythrough { get; set; } = new ObservableCollection<ModuleItem>();
        public ObservableCollection<Preset> PresetOptionList { get; set; } = new ObservableCollection<Preset>();

        List<MissingMod> _missingModList;
        public List<MissingMod> MissingModList
        {
            get
            {
                return _missingModList;
            }
            set
            {
                _missingModList = value;
                OnPropertyChanged();
            }
        }

        Visibility _isSavePresetPanelVisible;
        /// <summary>
        /// This and IsModListVisible are set as a pair everywhere in this class, so the save panel
        /// and the mod list take turns on screen.
        /// </summary>
        public Visibility IsSavePresetPanelVisible
        {
            get
            {
                return _isSavePresetPanelVisible;
            }
            set
            {
                _isSavePresetPanelVisible = value;
                OnPropertyChanged();
            }
        }

        Visibility _isModListVisible;
        public Visibility IsModListVisible
        {
            get
            {
                return _isModListVisible;
            }
            set
            {
                _isModListVisible = value;
                OnPropertyChanged();
            }
        }

        Visibility _isImportVisible;
        public Visibility IsImportVisible
        {
            get
            {
                return _isImportVisible;
            }
            set
            {
                _isImportVisible = value;
                OnPropertyChanged();
            }
        }

        public bool CanStart
        {
            get
            {
                return _canStart;
            }
            set
            {
                _canStart = value;
                OnPropertyChanged();
            }
        }

        // -1 until the first PopulateList picks "Last Used", "Default" or the first preset.
        int _currentSelectedPresetIndex = -1;
        /// <summary>
        /// Index into PresetOptionList; both save handlers use it to pick the preset they
        /// overwrite.
        /// </summary>
        public int CurrentSelectedPresetIndex
        {
            get
            {
                return _currentSelectedPresetIndex;
            }
            set
            {
                _currentSelectedPresetIndex = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Newline-separated reasons why start is disabled; an empty string means there is nothing
        /// to show.
        /// </summary>
        string _explainDisable = "";
        public string ExplainedDisable
        {
            get
            {
                return _explainDisable;
            }
            set
            {
                _explainDisable = value;
                OnPropertyChanged();
            }
        }

        string _newPresetCreatedBy;
        /// <summary>
        /// Copied into the preset's CreatedBy as it is; nothing in this class checks or trims it.
        /// </summary>
        public string NewPresetCreatedBy
        {
            get
            {
                return _newPresetCreatedBy;
            }
            set
            {
                _newPresetCreatedBy = value;
                OnPropertyChanged();
            }
        }

        string _newPresetName;
        /// <summary>
        /// Must be non-blank for ExportOrSaveButton_Click to go on; its spaces are stripped to form
        /// both the preset name and the file name.
        /// </summary>
        public string NewPresetName
        {
            get
            {
                return _newPresetName;
            }
            set
            {
                _newPresetName = value;
                OnPropertyChanged();
            }
        }

        #region Translations

        /// <summary>
        /// Reloads every label from TranslationService and reruns on each LanguageChanged. For two
        /// keys, an empty result or one starting with "no_trans" counts as untranslated and is
        /// replaced by English text. The search box is reset only when it shows the English
        /// "Search" or nothing, so a typed query survives a language switch.
        /// </summary>
        public void SetTranslations()
        {
            ScanModulesText = TranslationService.Instance.GetTranslatedText("dashboard_scan");
            SaveText = TranslationService.Instance.GetTranslatedText("general_save");
            CreatedByText = TranslationService.Instance.GetTranslatedText("preset_createdby");
            ModsText = TranslationService.Instance.GetTranslatedText("dashboard_title");
            SavePresetText = TranslationService.Instance.GetTranslatedText("main_savepreset");
            SaveAsPresetText = TranslationService.Instance.GetTranslatedText("main_saveaspreset");
            ExportPresetText = TranslationService.Instance.GetTranslatedText("main_exportpreset");
            ExportPresetNameText = TranslationService.Instance.GetTranslatedText("main_exportpresetname");
            PresetText = TranslationService.Instance.GetTranslatedText("main_preset");
            LoadOrderText = TranslationService.Instance.GetTranslatedText("main_loadorder");
            RestOfModsText = TranslationService.Instance.GetTranslatedText("main_restofmods");
            PlayText = TranslationService.Instance.GetTranslatedText("general_play");
            ModImportText = TranslationService.Instance.GetTranslatedText("import_mod");
            if (string.IsNullOrEmpty(ModImportText) || ModImportText.StartsWith("no_trans"))
            {
                ModImportText = "Import Mod"; // Fallback
            }

            var searchPlaceholder = TranslationService.Instance.GetTranslatedText("search_placeholder");
            if (string.IsNullOrEmpty(searchPlaceholder) || searchPlaceholder.StartsWith("no_trans"))
            {
                searchPlaceholder = "Search"; // Fallback
            }
            // SearchText must change before SearchBox.Text does, because SearchBox_TextChanged
            // compares the box text with it to tell a placeholder from a query.
            SearchText = searchPlaceholder;

            if (SearchBox != null)
            {
                if (SearchBox.Text == "Search" || string.IsNullOrEmpty(SearchBox.Text))
                {
                    SearchBox.Text = SearchText;
                }
            }
        }

        /// <summary>
        /// Each label below pairs a field named after its translation key with a property that
        /// raises PropertyChanged, so bound text follows a language change.
        /// </summary>
        string main_savepreset;
        public string SavePresetText
        {
            get
            {
                return main_savepreset;
            }
            set
            {
                main_savepreset = value;
                OnPropertyChanged();
            }
        }
        string main_saveaspreset;
        public string SaveAsPresetText
        {
            get
            {
                return main_saveaspreset;
            }
            set
            {
                main_saveaspreset = value;
                OnPropertyChanged();
            }
        }
        string main_exportpreset;
        public string ExportPresetText
        {
            get
            {
                return main_exportpreset;
            }
            set
            {
                main_exportpreset = value;
                OnPropertyChanged();
            }
        }
        string main_exportpresetname;
        public string ExportPresetNameText
        {
            get
            {
                return main_exportpresetname;
            }
            set
            {
                main_exportpresetname = value;
                OnPropertyChanged();
            }
        }
        string main_preset;
        public string PresetText
        {
            get
            {
                return main_preset;
            }
            set
            {
                main_preset = value;
                OnPropertyChanged();
            }
        }
        string main_loadorder;
        public string LoadOrderText
        {
            get
            {
                return main_loadorder;
            }
            set
            {
                main_loadorder = value;
                OnPropertyChanged();
            }
        }
        string main_restofmods;
        public string RestOfModsText
        {
            get
            {
                return main_restofmods;
            }
            set
            {
                main_restofmods = value;
                OnPropertyChanged();
            }
        }
        string general_play;
        public string PlayText
        {
            get
            {
                return general_play;
            }
            set
            {
                general_play = value;
                OnPropertyChanged();
            }
        }

        string dashboard_title;
        public string ModsText
        {
            get
            {
                return dashboard_title;
            }
            set
            {
                dashboard_title = value;
                OnPropertyChanged();
            }
        }

        string preset_createdby;
        public string CreatedByText
        {
            get
            {
                return preset_createdby;
            }
            set
            {
                preset_createdby = value;
                OnPropertyChanged();
            }
        }

        string general_save;
        public string SaveText
        {
            get
            {
                return general_save;
            }
            set
            {
                general_save = value;
                OnPropertyChanged();
            }
        }

        string dashboard_scan;
        public string ScanModulesText
        {
            get
            {
                return dashboard_scan;
            }
            set
            {
                dashboard_scan = value;
                OnPropertyChanged();
            }
        }

        string import_mod;
        public string ModImportText
        {
            get
            {
                return import_mod;
            }
            set
            {
                import_mod = value;
                OnPropertyChanged();
            }
        }


        string search_placeholder;
        /// <summary>
        /// Also serves as the placeholder text; SearchBox_GotFocus, SearchBox_TextChanged and
        /// OnModlistChanged all compare against it or write it.
        /// </summary>
        public string SearchText
        {
            get
            {
                return search_placeholder;
            }
            set
            {
                search_placeholder = value;
                OnPropertyChanged();
            }
        }

        #endregion

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so each setter can call
        /// OnPropertyChanged() with no argument.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Builds a new load order from CurrentPlaythrough, reusing the selected preset's existing
        /// PresetModItem when its Id was already present, so saved fields such as RequiredVersion
        /// and URL are kept, while new mods get their installed Version. It then writes the load
        /// order, name, creator and date onto the selected preset and saves it, closes the panel
        /// and asks DataService to reload presets.
        /// </summary>
        private void ExportOrSaveButton_Click(object sender, RoutedEventArgs e)
        {
            // The name box starts empty (null). Without a name the panel stays open.
            if (string.IsNullOrWhiteSpace(NewPresetName))
            {
                return;
            }
            Preset preset = PresetOptionList[CurrentSelectedPresetIndex];
            var oldLoadOrder = preset.LoadOrder;
            List<PresetModItem> newLoadOrder = new List<PresetModItem>();

            foreach (var item in CurrentPlaythrough)
            {
                PresetModItem newModItem = new PresetModItem
                {
                    Id = item.Id,
                    RequiredVersion = item.Version
                };

                foreach (var itemOld in oldLoadOrder)
                {
                    if (itemOld.Id == newModItem.Id)
                    {
                        newModItem = itemOld;
                        break;
                    }
                }

                newLoadOrder.Add(newModItem);
            }

            preset.LoadOrder = newLoadOrder;

            // Example: "My Big Pack" becomes "MyBigPack" for both PresetName and FileName; only
            // the space character is removed, not tabs or other characters.
            string targetName = NewPresetName.Replace(" ", "");
            preset.PresetName = targetName;
            preset.FileName = targetName;
            preset.CreatedBy = NewPresetCreatedBy;
            preset.LastUpdated = DateTime.Now.ToString("dd/MM/yyyy");

            // Both branches pass the space-stripped name, so a save-as writes a file named after
            // the new preset rather than the one it was based on.
            if (isExportType)
            {
                ModuleHelper.SavePresetWithDialog(preset.FileName, preset);
            }
            else
            {
                ModuleHelper.SavePreset(preset.FileName, preset);
            }

            IsSavePresetPanelVisible = Visibility.Collapsed;
            IsModListVisible = Visibility.Visible;
            DataService.Instance.RefreshPreset();

            InformationSnackbar.Show(TranslationService.Instance.GetTranslatedText("main_exported"), TranslationService.Instance.GetTranslatedText("dashboard_exported", preset.PresetName), SymbolRegular.TextboxSettings24, ControlAppearance.Success);
        }

        /// <summary>
        /// Same load-order rebuild as ExportOrSaveButton_Click, but keeps the selected preset's
        /// name and file name and saves over it without opening the panel.
        /// </summary>
        private void SaveToCurrentPreset(object sender, RoutedEventArgs e)
        {
            Preset preset = PresetOptionList[CurrentSelectedPresetIndex];
            var oldLoadOrder = preset.LoadOrder;
            List<PresetModItem> newLoadOrder = new List<PresetModItem>();
            foreach (var item in CurrentPlaythrough)
            {
                PresetModItem newModItem = new PresetModItem
                {
                    Id = item.Id,
                    RequiredVersion = item.Version
                };

                // When an Id appears more than once in the old load order, the first entry is the
                // one reused.
                foreach (var itemOld in oldLoadOrder)
                {
                    if (itemOld.Id == newModItem.Id)
                    {
                        newModItem = itemOld;
                        break;
                    }
                }

                newLoadOrder.Add(newModItem);
            }

            preset.LoadOrder = newLoadOrder;

            ModuleHelper.SavePreset(preset.FileName, preset);
            DataService.Instance.RefreshPreset();

            InformationSnackbar.Show(TranslationService.Instance.GetTranslatedText("general_saved"), TranslationService.Instance.GetTranslatedText("dashboard_savedpreset", preset.PresetName), SymbolRegular.TextboxSettings24, ControlAppearance.Success);
        }


        #region Search

        /// <summary>
        /// Clears the box only when it shows the placeholder, in the current language or in
        /// English, so focusing a typed query keeps it; clearing raises TextChanged with empty
        /// text, which restores hidden mods and returns. A sender that is not a TextBox ends in the
        /// empty catch.
        /// </summary>
        private void SearchBox_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                var tb = sender as TextBox;
                if (tb.Text == SearchText || tb.Text == "Search")
                {
                    tb.Text = "";
                }
            }
            catch { }
        }

        /// <summary>
        /// Each call starts from the full list by moving HiddenItems back into ModItemList before
        /// the new filter runs. The query and each mod's Id and Name are lowercased with spaces
        /// removed, so "My Mod" becomes "mymod" and keeps a mod whose Id is "MyMod_Core". A
        /// placeholder or empty query leaves every mod shown.
        /// </summary>
        private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var tb = sender as TextBox;
            if (tb == null)
            {
                return;
            }

            string str = tb.Text.ToLower().Trim().Replace(" ", "");
            var searchDefault = SearchText.ToLower().Trim().Replace(" ", "");

            foreach (var item in HiddenItems)
            {
                ModItemList.Add(item);
            }

            BasicHelper.Sort(ModItemList, (a, b) => a.Name.CompareTo(b.Name));
            HiddenItems.Clear();

            //if value equals default, don't process
            if (str == searchDefault || str == "search") return;

            if (str == "" || str == null) { return; };


            // Iterates a snapshot because non-matching mods are removed from ModItemList inside
            // the loop.
            var modItems = ModItemList.ToArray();
            foreach (var item in modItems)
            {
                var id = item.Id.ToLower().Replace(" ", "");
                var name = item.Name.ToLower().Replace(" ", "");

                if (!id.Contains(str) && !name.Contains(str))
                {
                    HiddenItems.Add(item);
                    ModItemList.Remove(item);
                }
            }

            BasicHelper.Sort(ModItemList, (a, b) => a.Name.CompareTo(b.Name));
        }

        #endregion

        /// <summary>
        /// Rescans mods through DataService and rebuilds ModItemList from AllMods, leaving out any
        /// Id already in CurrentPlaythrough; unlike PopulateList, it keeps the playthrough and the
        /// selected preset as they are.
        /// </summary>
        private void RefreshModsButton_Click(object sender, RoutedEventArgs e)
        {
            HiddenItems.Clear();
            DataService.Instance.RefreshModList();
            ModItemList.Clear();

            foreach (var item in DataService.Instance.AllMods)
            {
                if (item.Id == "NavalDLC")
                {
                    item.Name += " (War Sails)";
                }

                bool isInCurrent = false;
                foreach (var item2 in CurrentPlaythrough)
                {
                    if (item2.Id == item.Id)
                    {
                        isInCurrent = true;
                        break;
                    }
                }

                if (!isInCurrent)
                {
                    ModItemList.Add(item);
                }
            }

            BasicHelper.Sort(ModItemList, (a, b) => a.Name.CompareTo(b.Name));

            // A query is reapplied by calling the handler directly with null event args, which it
            // never reads; a translated placeholder also passes this test and then stops at the
            // handler's own placeholder check.
            if (!String.IsNullOrEmpty(SearchBox.Text) && SearchBox.Text.ToLower() != "search")
            {
                SearchBox_TextChanged(SearchBox, null);
            }
        }

        /// <summary>
        /// Case-sensitive substring test on the whole string that returns true at the first listed
        /// string found; "pack.7z" matches ".7z", but "pack.ZIP" does not match ".zip".
        /// </summary>
        public bool ArchiveContainsAny(string main, params string[] searched)
        {
            foreach (var substring in searched)
            {
                if (main.Contains(substring))
                    return true;
            }

            return false;
        }

        private void Page_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Only the first dropped path is installed; any further paths in the drop are
                // ignored.
                var droppedPath = ((string[])e.Data.GetData(DataFormats.FileDrop)).First();
                var isFolder = (File.GetAttributes(droppedPath) & FileAttributes.Directory) == FileAttributes.Directory;

                TryToInstallMod(isFolder, droppedPath);
            }
        }

        void ListBox_DragOver(object sender, System.Windows.DragEventArgs e)
        {
            // Accept dropped files so they can be installed as mods
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.Copy;
                e.Handled = true;
            }
        }

        #region Mod installation
        /// <summary>
        /// Sends a file whose path contains an archive extension to CopyModFromArchive and a folder
        /// to CopyModFromFolder. On success it rescans mods and rebuilds the page through
        /// PopulateList, which keeps the selected preset index while it is still in range. Any
        /// other file, or an exception from either step, shows the wrong-file message.
        /// </summary>
        void TryToInstallMod(bool isFolder, string firstFile)
        {
            try
            {
                if (!isFolder && ArchiveContainsAny(firstFile, ".zip", ".gzip", ".tar", "tar.gzip", "tar.bzip2", "tar.lzip", ".xz", ".rar", ".7z"))
                {
                    //is archive
                    if (ModuleHelper.CopyModFromArchive(firstFile) == true)
                    {
                        //success
                        DataService.Instance.RefreshModList();
                        ModItemList.Clear();
                        PopulateList();
                        InformationSnackbar.Timeout = 4000;
                        InformationSnackbar.Show(TranslationService.Instance.GetTranslatedText("dashboard_modinstalltitle"), TranslationService.Instance.GetTranslatedText("dashboard_modinstalled"), SymbolRegular.TextboxSettings24, ControlAppearance.Success);
                    }
                    else
                    {
                        InformationSnackbar.Timeout = 4000;
                        InformationSnackbar.Show("Ooops", TranslationService.Instance.GetTranslatedText("dashboard_modinstallfailed"), SymbolRegular.ExclamationTriangle24, ControlAppearance.Danger);
                    }
                }
                else if (isFolder)
                {
                    //is folder
                    if (ModuleHelper.CopyModFromFolder(firstFile) == true)
                    {
                        //success
                        DataService.Instance.RefreshModList();
                        ModItemList.Clear();
                        PopulateList();
                        InformationSnackbar.Timeout = 4000;
                        InformationSnackbar.Show(TranslationService.Instance.GetTranslatedText("dashboard_modinstalltitle"), TranslationService.Instance.GetTranslatedText("dashboard_modinstalled"), SymbolRegular.TextboxSettings24, ControlAppearance.Success);
                    }
                    else
                    {
                        InformationSnackbar.Timeout = 4000;
                        InformationSnackbar.Show("Ooops", TranslationService.Instance.GetTranslatedText("dashboard_modinstallfailed"), SymbolRegular.ExclamationTriangle24, ControlAppearance.Danger);
                    }
                }
                else
                {
                    InformationSnackbar.Timeout = 4000;
                    InformationSnackbar.Show("Ooops", TranslationService.Instance.GetTranslatedText("dashboard_modwrongfile"), SymbolRegular.ExclamationTriangle24, ControlAppearance.Danger);
                }

            }
            catch
            {
                InformationSnackbar.Timeout = 4000;
                InformationSnackbar.Show("Ooops", TranslationService.Instance.GetTranslatedText("dashboard_modwrongfile"), SymbolRegular.ExclamationTriangle24, ControlAppearance.Danger);
            }
        }

        private void AddModButton_Click(object sender, RoutedEventArgs e)
        {
            OpenModFileDialog();
        }

        /// <summary>
        /// With existence and name checks off, the file dialog can also yield a folder: the user
        /// browses into it and accepts the placeholder name "Mod Archive". The "Folder" filter
        /// lists entries without an extension. When the returned path is not an existing file, its
        /// parent directory is taken as the chosen folder, so "...\MyMod\Mod Archive" resolves to
        /// "...\MyMod".
        /// </summary>
        void OpenModFileDialog()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.CheckPathExists = false;
            openFileDialog.ValidateNames = false;
            openFileDialog.CheckFileExists = false;
            openFileDialog.FileName = "Mod Archive";
            openFileDialog.DefaultExt = ".zip";
            openFileDialog.Filter = "Archive Files|*.zip;*.gzip;*.tar;*.tar.gzip;*.tar.bzip2;*.tar.lzip;*.xz;*.rar;*.7z|Folder|*.";

            var result = openFileDialog.ShowDialog();
            if (result == true)
            {
                //check if folder
                var targetPath = openFileDialog.FileName;
                if (File.Exists(targetPath))
                {
                    //it's a file
                    TryToInstallMod(false, targetPath);
                }
                else
                {
                    targetPath = Path.GetDirectoryName(targetPath);
                    TryToInstallMod(true, targetPath);
                }
            }
            else
            {
                return;
            }
        }
        #endregion

        /// <summary>
        /// Resets isExportType so the panel goes back to save mode, then hides it again.
        /// </summary>
        private void SavePresetBackButton_Click(object sender, RoutedEventArgs e)
        {
            isExportType = false;
            IsSavePresetPanelVisible = Visibility.Collapsed;
            IsModListVisible = Visibility.Visible;
        }

        /// <summary>
        /// Opens the save panel in save mode, where ExportOrSaveButton_Click writes straight
        /// through ModuleHelper.SavePreset.
        /// </summary>
        private void SaveAsButton_Click(object sender, RoutedEventArgs e)
        {
            isExportType = false;
            IsSavePresetPanelVisible = Visibility.Visible;
            IsModListVisible = Visibility.Collapsed;
        }

        /// <summary>
        /// Opens the same panel in export mode, where ExportOrSaveButton_Click saves through
        /// SavePresetWithDialog.
        /// </summary>
        private void ExportButton_Click(object sender, RoutedEventArgs e)
        {
            isExportType = true;
            IsSavePresetPanelVisible = Visibility.Visible;
            IsModListVisible = Visibility.Collapsed;
        }
    }
}
