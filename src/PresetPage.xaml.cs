/*
 * Backs a WPF page that lists presets and shows the load order of the picked one, with controls to
 * edit, remove, import, save and delete. The presets are Clone() results of
 * DataService.Instance.AllPresets, kept in PresetOptionList. Picking one fills PresetLoadOrder
 * with Clone() results of its mods, so rows removed on the page stay out of the preset until save
 * copies PresetLoadOrder back into SelectedPreset and writes it through ModuleHelper.
 * SelectedPreset and SelectedModItem are the state the handlers share. Import, save and delete end
 * with DataService.Instance.RefreshPreset, and PopulateList is subscribed to PresetListChanged to
 * rebuild the list.
 */
using Microsoft.Win32;
using NovusLauncher.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Wpf.Ui.Common;
using Wpf.Ui.Controls;

namespace NovusLauncher
{
    /// <summary>
    /// Logica di interazione per PresetPage.xaml
    /// </summary>
    public partial class PresetPage : INotifyPropertyChanged
    {
        private bool _canDelete;

        /// <summary>
        /// Set true by each routed field edit and each row removal. It returns to false only in
        /// PresetOnSelected.
        /// </summary>
        public bool NeedSave
        {
            get => _needSave;
            set
            {
                _needSave = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Starts false, is recomputed on every preset selection change and is forced to false for
        /// the preset named Default.
        /// </summary>
        public bool CanDelete { 
            get => _canDelete; 
            set
            {
                _canDelete = value;
                OnPropertyChanged();
            }
        }

        private bool _needSave;
        private bool _isModSelected;
        private string _selectedLastUpdated;
        private string _selectedCreatedBy;
        private string _selectedRequiredVersion;
        private string _selectedModId;
        private string _selectedURL;
        /// <summary>
        /// Replaced only by UpdatePresetLoadOrderList when it gets a valid index. No code in this
        /// class sets it back to null.
        /// </summary>
        private Preset SelectedPreset;
        /// <summary>
        /// The row last picked in the mod list. The text box handlers write into it directly, and
        /// it is null until the first mod is picked.
        /// </summary>
        private PresetModItem SelectedModItem;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// UpdatePresetLoadOrderList indexes this with the preset list box's SelectedIndex, so the
        /// list box items must be in this collection's order.
        /// </summary>
        public ObservableCollection<Preset> PresetOptionList { get; set; } = new ObservableCollection<Preset>();
        /// <summary>
        /// PresetModListChanged indexes this with the mod list box's SelectedIndex, so the same
        /// order rule holds here.
        /// </summary>
        public ObservableCollection<PresetModItem> PresetLoadOrder { get; set; } = new ObservableCollection<PresetModItem>();


        /// <summary>
        /// Set true when a mod is picked and false on a preset change. Clearing only the mod
        /// selection leaves it as it was.
        /// </summary>
        public bool IsModSelected { 
                get => _isModSelected; 
                set
                {
                    _isModSelected = value;
                    OnPropertyChanged();
                }
            }

        /// <summary>
        /// The Selected* strings mirror the picked preset's CreatedBy and LastUpdated and the
        /// picked mod's Id, URL and RequiredVersion for display. Writing them changes neither the
        /// preset nor the mod.
        /// </summary>
        public string SelectedCreatedBy
        {
            get => _selectedCreatedBy;
            set
            {
                _selectedCreatedBy = value;
                OnPropertyChanged();
            }
        }

        public string SelectedLastUpdated
        {
            get => _selectedLastUpdated;
            set
            {
                _selectedLastUpdated = value;
                OnPropertyChanged();
            }
        }

        public string SelectedURL
        {
            get => _selectedURL;
            set
            {
                _selectedURL = value;
                OnPropertyChanged();
            }
        }

        public string SelectedModId
        {
            get => _selectedModId;
            set
            {
                _selectedModId = value;
                OnPropertyChanged();
            }
        }

        public string SelectedRequiredVersion
        {
            get => _selectedRequiredVersion;
            set
            {
                _selectedRequiredVersion = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Each label backing field below is named after the translation key that SetTranslations
        /// loads into it.
        /// </summary>
        private string preset_wrongfile;
        public string PresetWrongFileText
        {
            get => preset_wrongfile;
            set
            {
                preset_wrongfile = value;
                OnPropertyChanged();
            }
        }

        private string preset_alreadyexist;
        public string PresetExistsText
        {
            get => preset_alreadyexist;
            set
            {
                preset_alreadyexist = value;
                OnPropertyChanged();
            }
        }

        private string preset_great;
        public string PresetGreat
        {
            get => preset_great;
            set
            {
                preset_great = value;
                OnPropertyChanged();
            }
        }

        private string preset_greatinfo;
        public string PresetGreatInfoText
        {
            get => preset_greatinfo;
            set
            {
                preset_greatinfo = value;
                OnPropertyChanged();
            }
        }

        private string preset_deletepreset;
        public string PresetDeletePresetText
        {
            get => preset_deletepreset;
            set
            {
                preset_deletepreset = value;
                OnPropertyChanged();
            }
        }

        private string preset_deletepresetexplain;
        public string PresetDeleteExplainText
        {
            get => preset_deletepresetexplain;
            set
            {
                preset_deletepresetexplain = value;
                OnPropertyChanged();
            }
        }

        private string preset_deleted;
        public string PresetDeletedText
        {
            get => preset_deleted;
            set
            {
                preset_deleted = value;
                OnPropertyChanged();
            }
        }

        private string preset_deletedexp;
        public string PresetDeletedExpText
        {
            get => preset_deletedexp;
            set
            {
                preset_deletedexp = value;
                OnPropertyChanged();
            }
        }

        private string preset_deletedoops;
        public string PresetDeletedOoopsText
        {
            get => preset_deletedoops;
            set
            {
                preset_deletedoops = value;
                OnPropertyChanged();
            }
        }

        private string preset_title;
        public string PresetTitleText
        {
            get => preset_title;
            set
            {
                preset_title = value;
                OnPropertyChanged();
            }
        }

        private string preset_loadorder;
        public string PresetLoadOrderText
        {

            get => preset_loadorder;
            set
            {
                preset_loadorder = value;
                OnPropertyChanged();
            }
        }

        private string preset_createdby;

        public string PresetCreatedByText
        {
            get => preset_createdby;
            set
            {
                preset_createdby = value;
                OnPropertyChanged();
            }
        }

        private string preset_lastupdate;
        public string PresetLastUpdateText
        {
            get => preset_lastupdate;
            set
            {
                preset_lastupdate = value;
                OnPropertyChanged();
            }
        }

        private string preset_reqver;
        public string PresetRequiredVerText
        {
            get => preset_reqver;
            set
            {
                preset_reqver = value;
                OnPropertyChanged();
            }
        }

        private string preset_id;
        public string PresetIDText
        {
            get => preset_id;
            set
            {
                preset_id = value;
                OnPropertyChanged();
            }
        }

        private string preset_url;
        public string PresetURLText
        {
            get => preset_url;
            set
            {
                preset_url = value;
                OnPropertyChanged();
            }
        }

        private string preset_deleteselected;

        public string PresetDeleteSelectedText
        {
            get => preset_deleteselected;
            set
            {
                preset_deleteselected = value;
                OnPropertyChanged();
            }
        }

        private string preset_explain;
        public string PresetExplainText
        {
            get => preset_explain;
            set
            {
                preset_explain = value;
                OnPropertyChanged();
            }
        }

        private string preset_import;
        public string PresetImportText { get => preset_import;
            set 
            {
                preset_import = value;
                OnPropertyChanged();
            }
        }
        private string general_save;
        public string SaveText
        {
            get => general_save;
            set
            {
                general_save = value;
                OnPropertyChanged();
            }
        }

        private string general_delete;
        public string DeleteText
        {
            get => general_delete;
            set
            {
                general_delete = value;
                OnPropertyChanged();
            }
        }

        private string general_cancel;
        public string CancelText
        {

            get => general_cancel;
            set
            {
                general_cancel = value;
                OnPropertyChanged();
            }

        }

        private Visibility _isImportVisible;

        public Visibility IsImportVisible
        {
            get => _isImportVisible;
            set
            {
                _isImportVisible = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Reloads every label from TranslationService. It runs once in the constructor and again
        /// on each LanguageChanged, and each setter raises PropertyChanged, so bound texts update
        /// in place. Snackbar and dialog messages call GetTranslatedText again when they are shown
        /// and do not read these properties.
        /// </summary>
        private void SetTranslations()
        {
            CancelText = TranslationService.Instance.GetTranslatedText("general_cancel");
            SaveText = TranslationService.Instance.GetTranslatedText("general_save");
            DeleteText = TranslationService.Instance.GetTranslatedText("general_delete");

            PresetWrongFileText = TranslationService.Instance.GetTranslatedText("preset_wrongfile");
            PresetExistsText = TranslationService.Instance.GetTranslatedText("preset_alreadyexist");
            PresetGreat = TranslationService.Instance.GetTranslatedText("preset_great");
            PresetGreatInfoText = TranslationService.Instance.GetTranslatedText("preset_greatinfo");
            PresetDeletePresetText = TranslationService.Instance.GetTranslatedText("preset_deletepreset");
            PresetDeleteExplainText = TranslationService.Instance.GetTranslatedText("preset_deletepresetexplain");
            PresetDeletedText = TranslationService.Instance.GetTranslatedText("preset_deleted");
            PresetDeletedExpText = TranslationService.Instance.GetTranslatedText("preset_deletedexp");
            PresetDeletedOoopsText = TranslationService.Instance.GetTranslatedText("preset_deletedoops");
            PresetTitleText = TranslationService.Instance.GetTranslatedText("preset_title");
            PresetLoadOrderText = TranslationService.Instance.GetTranslatedText("preset_loadorder");
            PresetCreatedByText = TranslationService.Instance.GetTranslatedText("preset_createdby");
            PresetLastUpdateText = TranslationService.Instance.GetTranslatedText("preset_lastupdate");
            PresetRequiredVerText = TranslationService.Instance.GetTranslatedText("preset_reqver");
            PresetIDText = TranslationService.Instance.GetTranslatedText("preset_id");
            PresetURLText = TranslationService.Instance.GetTranslatedText("preset_url");
            PresetDeleteSelectedText = TranslationService.Instance.GetTranslatedText("preset_deleteselected");
            PresetExplainText = TranslationService.Instance.GetTranslatedText("preset_explain");
            PresetImportText = TranslationService.Instance.GetTranslatedText("preset_import");
        }

        /// <summary>
        /// DataContext is set to the page before InitializeComponent, so the XAML bindings resolve
        /// against this class's properties. The selection handlers are attached after the first
        /// PopulateList.
        /// </summary>
        public PresetPage()
        {
            this.DataContext = this;
            CanDelete = false;
            NeedSave = false;
            InitializeComponent();
            PopulateList();
            PresetListbox.SelectionChanged += PresetOnSelected;
            SelectedPresetModListbox.SelectionChanged += PresetModListChanged;
            DataService.Instance.PresetListChanged += PopulateList;

            // TextBox events for paste
            DataObject.AddPastingHandler(SelectedIdField, OnPaste);
            // A paste adds text, which OnTextRemovedFromInputBox ignores, so pastes into the three
            // mod fields are stored through OnPaste.
            DataObject.AddPastingHandler(SelectedVersionField, OnPaste);
            DataObject.AddPastingHandler(SelectedURLField, OnPaste);

            SetTranslations();
            TranslationService.Instance.LanguageChanged += SetTranslations;
        }

        /// <summary>
        /// Index -1 means no mod is picked. It blanks the three mod fields but leaves
        /// SelectedModItem and IsModSelected unchanged. Any other index is looked up in
        /// PresetLoadOrder.
        /// </summary>
        private void PresetModListChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox listBox = sender as ListBox;
            if (listBox.SelectedIndex == -1)
            {
                SelectedModId = "";
                SelectedURL = "";
                SelectedRequiredVersion = "";

                return;
            }
            PresetModItem item = PresetLoadOrder[listBox.SelectedIndex];
            SelectedModItem = item;
            IsModSelected = true;
            SelectedModId = item.Id;
            SelectedURL = item.URL;
            SelectedRequiredVersion = item.RequiredVersion;
        }

        /// <summary>
        /// Runs on every preset selection change. It reloads the load order, derives CanDelete,
        /// hides the mod editor and clears NeedSave.
        /// </summary>
        private void PresetOnSelected(object sender, SelectionChangedEventArgs e)
        {
            ListBox listBox = sender as ListBox;

            UpdatePresetLoadOrderList(listBox.SelectedIndex);
            // A cleared selection (the list is reloaded after import, save or delete) leaves
            // SelectedPreset stale, so nothing is deletable until a preset is picked again.
            CanDelete = listBox.SelectedIndex != -1;
            IsModSelected = false;

            // The name check is exact and case-sensitive, so only a preset named exactly "Default"
            // is protected. A null SelectedValue skips it.
            if ((listBox.SelectedValue as Preset)?.PresetName == "Default")
            {
                CanDelete = false;
            }

            NeedSave = false;
        }

        /// <summary>
        /// Index -1 or a null entry returns early, so SelectedPreset and PresetLoadOrder keep
        /// showing the previous preset. Removing a row from PresetLoadOrder later does not touch
        /// SelectedPreset.LoadOrder's list, because that list is replaced only on save.
        /// </summary>
        private void UpdatePresetLoadOrderList(int i)
        {
            if (i == -1)
            {
                return;
            }

            Preset preset = PresetOptionList[i];
            if (preset == null)
            {
                return;
            }
            SelectedPreset = preset;
            SelectedCreatedBy = SelectedPreset.CreatedBy;
            SelectedLastUpdated = SelectedPreset.LastUpdated;
            // Empties the rows of the previous preset before adding this one's, so the two load
            // orders never mix.
            ClearListObjects(PresetLoadOrder);
            foreach (PresetModItem mod in SelectedPreset.LoadOrder)
            {
                PresetLoadOrder.Add(mod.Clone());
            }
        }

        /// <summary>
        /// Refills the existing collection instead of assigning a new one, so bindings to it see a
        /// Clear followed by Adds. The null branch is reached only if the property was set to null,
        /// because its initializer already creates it.
        /// </summary>
        private void PopulateList()
        {

            if (PresetOptionList != null)
            {
                PresetOptionList.Clear();
            }
            else
            {
                PresetOptionList = new ObservableCollection<Preset>();
            }
            foreach (Preset opt in DataService.Instance.AllPresets)
            {
                PresetOptionList.Add(opt.Clone());
            }
        }

        /// <summary>
        /// Assigns default(T) to each slot through the indexer before Clear. For three items that
        /// raises three Replace notifications and then one Reset. A null collection is ignored.
        /// </summary>
        private void ClearListObjects<T>(ObservableCollection<T> genericList)
        {
            if (genericList == null)
            {
                return;
            }

            for (int i = 0; i < genericList.Count; ++i)
            {
                genericList[i] = default(T);
            }

            genericList.Clear();
        }
        /// <summary>
        /// Only the first of several dropped files is imported. Drops in other formats are ignored.
        /// </summary>
        private void Page_Drop(object sender, System.Windows.DragEventArgs e)
        {
            if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
            {
                string filename = ((string[])e.Data.GetData(System.Windows.DataFormats.FileDrop)).First();
                ImportPreset(filename);
            }
        }

        /// <summary>
        /// Picks a reader by the text of the path and shows a danger snackbar when no preset came
        /// back. A preset whose PresetName exactly matches one already in the page's list gets a
        /// caution instead. Otherwise it is saved and DataService is refreshed.
        /// </summary>
        private void ImportPreset(string filename)
        {
            Preset preset = null;
            // A case-insensitive substring test on the full path. "a.xml.bak" goes to the XML
            // reader, "A.XML" too, and a path containing both strings goes to XML.
            if (filename.Contains(".xml", StringComparison.OrdinalIgnoreCase))
            {
                preset = ModuleHelper.ReadPreset(filename, null);
            } 
            else if (filename.Contains(".csv", StringComparison.OrdinalIgnoreCase))
            {
                preset = ModuleHelper.ReadFromCSV(filename, null);
            }
            // preset is also still null when the path contains neither string, so unsupported
            // files get the same message as unreadable ones.
            if (preset == null)
            {
                InformationSnackbar.Timeout = 4000;
                InformationSnackbar.Show("Ooops", TranslationService.Instance.GetTranslatedText("preset_wrongfile"), SymbolRegular.ErrorCircle20, ControlAppearance.Danger);
                return;
            }
            // The comparison is case-sensitive. break stops after the first match, so at most one
            // caution is shown.
            bool already = false;
            foreach (Preset prs in PresetOptionList)
            {
                if (prs.PresetName == preset.PresetName)
                {
                    already = true;
                    InformationSnackbar.Timeout = 4000;
                    InformationSnackbar.Show("Hmmm", TranslationService.Instance.GetTranslatedText("preset_alreadyexist"), SymbolRegular.ErrorCircle20, ControlAppearance.Caution);
                    break;
                }
            }

            if (!already)
            {
                // Saved under its PresetName, the same value the duplicate check compared.
                ModuleHelper.SavePreset(preset.PresetName, preset);
                DataService.Instance.RefreshPreset();
                InformationSnackbar.Timeout = 4000;
                InformationSnackbar.Show(TranslationService.Instance.GetTranslatedText("preset_great"), TranslationService.Instance.GetTranslatedText("preset_greatinfo"), SymbolRegular.Checkmark20, ControlAppearance.Success);   
            }
        }

        /// <summary>
        /// The icon's DataContext is the row's PresetModItem. Only PresetLoadOrder loses it, and
        /// the preset drops it when save copies the list back.
        /// </summary>
        private void SymbolIcon_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            PresetModItem item = ((sender as SymbolIcon).DataContext as PresetModItem);
            PresetLoadOrder.Remove(item);
            NeedSave = true;
        }

        /// <summary>
        /// Both dialog buttons are subscribed for this one prompt, and each outcome unsubscribes
        /// them. The explanation text gets SelectedPreset.PresetName as its argument, so
        /// SelectedPreset must be set.
        /// </summary>
        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            ConfirmDialog.ButtonLeftClick += DeleteConfirmed;
            ConfirmDialog.ButtonRightClick += DeleteDismissed;
            ConfirmDialog.Show(TranslationService.Instance.GetTranslatedText("preset_deletepreset"), TranslationService.Instance.GetTranslatedText("preset_deletepresetexplain", new string[] { SelectedPreset.PresetName }));
        }
        private void DeleteDismissed(object sender, RoutedEventArgs e)
        {
            RemoveListeners();
            ConfirmDialog.Hide();
        }
        /// <summary>
        /// Must run on both outcomes. Without it, each Delete click would add another pair, and one
        /// confirmation would run DeleteConfirmed once for every earlier click.
        /// </summary>
        private void RemoveListeners()
        {
            ConfirmDialog.ButtonLeftClick -= DeleteConfirmed;
            ConfirmDialog.ButtonRightClick -= DeleteDismissed;
        }
        /// <summary>
        /// Listeners are removed and the dialog hidden before any check, so the dialog is reset
        /// even when nothing gets deleted.
        /// </summary>
        private void DeleteConfirmed(object sender, RoutedEventArgs e)
        {
            RemoveListeners();
            ConfirmDialog.Hide();
            if (SelectedPreset == null)
            {
                return;
            }
            // Deletion goes by FileName, while the dialog named the preset by PresetName. On
            // success the preset leaves the page list at once, before the refresh. On failure only
            // the message appears.
            if (ModuleHelper.DeletePreset(SelectedPreset.FileName))
            {
                InformationSnackbar.Timeout = 4000;
                InformationSnackbar.Show(TranslationService.Instance.GetTranslatedText("preset_deleted"), TranslationService.Instance.GetTranslatedText("preset_deletedexp"), SymbolRegular.Checkmark20, ControlAppearance.Success);
                PresetOptionList.Remove(SelectedPreset);
                DataService.Instance.RefreshPreset();
            } 
            else
            {
                InformationSnackbar.Timeout = 4000;
                InformationSnackbar.Show("Oopps", TranslationService.Instance.GetTranslatedText("preset_deletedoops"), SymbolRegular.ErrorCircle20, ControlAppearance.Danger);
            }
        }

        /// <summary>
        /// Proposes the file name "Preset" with .xml as the default extension, and the filter lists
        /// XML first. A cancelled or closed dialog returns false or null and imports nothing.
        /// </summary>
        private void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();

            // Set filter for file extension and default file extension
            openFileDialog.FileName = "Preset";
            openFileDialog.DefaultExt = ".xml";
            openFileDialog.Filter = "XML Files (*.xml)|*.xml|CSV Files (*.csv)|*.csv";

            // Display OpenFileDialog by calling ShowDialog method
            bool? result = openFileDialog.ShowDialog();

            // Get the selected file name and import it
            if (result == true)
            {
                string filename = openFileDialog.FileName;
                ImportPreset(filename);
            }
        }
        /// <summary>
        /// The paste handler runs before the TextBox changes, so the new value is built by
        /// putting the pasted text in place of the selection (or at the caret) and trimming it.
        /// </summary>
        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            // Non-text pastes are left to the TextBox. The true argument also accepts data that
            // can be converted to Unicode text.
            if (!e.SourceDataObject.GetDataPresent(System.Windows.DataFormats.UnicodeText, true))
                return;

            string text = e.SourceDataObject.GetData(System.Windows.DataFormats.UnicodeText) as string;
            Wpf.Ui.Controls.TextBox textBox = sender as Wpf.Ui.Controls.TextBox;
            // For example, an empty box with " 42 " pasted stores "42". The paste is not
            // cancelled, so the box itself still shows the untrimmed text.
            var full = (textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength).Insert(textBox.SelectionStart, text)).Trim();
            UpdateText(full, textBox);

        }

        /// <summary>
        /// PreviewTextInput fires before the character lands, so Text lacks e.Text and the new
        /// value is built here, with the input in place of the selection. For example, Text "1."
        /// with the caret at 2 and input "5" gives "1.5". The input is not marked handled, so the
        /// box still shows it.
        /// </summary>
        private void OnInputToInputBox(object sender, TextCompositionEventArgs e)
        {
            Wpf.Ui.Controls.TextBox textBox = sender as Wpf.Ui.Controls.TextBox;
            if (textBox == null)
            {
                return;
            }
            // Spaces typed at either end are trimmed from the stored value but still appear in the
            // box.
            var full = (textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength).Insert(textBox.SelectionStart, e.Text)).Trim();
            UpdateText(full, textBox);
        }

        /// <summary>
        /// Backspace, Delete and Cut raise no PreviewTextInput, so a change that only removes text
        /// is stored from the new Text. Only while the box has keyboard focus, so the bound value
        /// being blanked or replaced from code does not reach the mod item.
        /// </summary>
        private void OnTextRemovedFromInputBox(object sender, TextChangedEventArgs e)
        {
            Wpf.Ui.Controls.TextBox textBox = sender as Wpf.Ui.Controls.TextBox;
            // A change that adds any text is skipped, because OnInputToInputBox or OnPaste has
            // already stored it.
            if (textBox == null || !textBox.IsKeyboardFocused || e.Changes.Any(change => change.AddedLength > 0))
            {
                return;
            }
            UpdateText(textBox.Text.Trim(), textBox);
        }

        /// <summary>
        /// Routes the value by the box's Name to SelectedModItem's Id, RequiredVersion or URL, and
        /// ignores any other name. SelectedModItem is used without a null check, so a mod must have
        /// been picked first.
        /// </summary>
        private void UpdateText(string full, Wpf.Ui.Controls.TextBox tb)
        {
            if (tb.Name == "SelectedIdField")
            {
                SelectedModItem.Id = full;
                NeedSave = true;
                UpdateInCurrentPreset();
            }
            else if (tb.Name == "SelectedVersionField")
            {
                SelectedModItem.RequiredVersion = full;
                NeedSave = true;
                UpdateInCurrentPreset();
            }
            else if (tb.Name == "SelectedURLField")
            {
                SelectedModItem.URL = full;
                NeedSave = true;
                UpdateInCurrentPreset();
            }
        }
        /// <summary>
        /// Contains and IndexOf find the item through PresetModItem's equality. When it is found,
        /// that slot gets the page's item. Otherwise the preset stays as it was and only save
        /// carries the edit over.
        /// </summary>
        private void UpdateInCurrentPreset()
        {
            if (SelectedPreset.LoadOrder.Contains(SelectedModItem))
            {
                var i = SelectedPreset.LoadOrder.IndexOf(SelectedModItem);
                SelectedPreset.LoadOrder[i] = SelectedModItem;
            }
        }

        /// <summary>
        /// Replaces the preset's whole load order with a new list of the page's rows in their
        /// current order, then writes it under PresetName and refreshes DataService. NeedSave is
        /// not changed here.
        /// </summary>
        private void SavePresetButton_Click(object sender, RoutedEventArgs e)
        {
            SelectedPreset.LoadOrder = PresetLoadOrder.ToList();
            ModuleHelper.SavePreset(SelectedPreset.PresetName, SelectedPreset);
            DataService.Instance.RefreshPreset();
        }

        /// <summary>
        /// CallerMemberName fills name with the calling property, so each setter announces itself
        /// without passing a string.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
