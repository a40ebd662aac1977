/*
 * A named load order of modules saved as a preset, with its file name, author and last-update
 * text.
 */
using System.Collections.Generic;

namespace NovusLauncher.Core
{
    public class Preset
    {
        public List<PresetModItem> LoadOrder { get; set; }
        public string PresetName { get; set; }
        public string FileName { get; set; }
        public string CreatedBy { get; set; }
        public string LastUpdated { get; set; }

        /// <summary>
        /// Clones each item through PresetModItem.Clone, so edits to the copy's list or items leave
        /// the original unchanged. It throws if LoadOrder is null.
        /// </summary>
        public Preset Clone()
        {
            List<PresetModItem> list = new List<PresetModItem>();
            foreach (PresetModItem loadOrder in LoadOrder)
            {
                list.Add(loadOrder.Clone());
            }
            return new Preset
            {
                PresetName = PresetName,
                CreatedBy = CreatedBy,
                LastUpdated = LastUpdated,
                FileName = FileName,
                LoadOrder = list
            };
        }
    }
}
