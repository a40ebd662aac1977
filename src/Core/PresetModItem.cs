/*
 * One load-order entry in a preset: module id, required version and a URL.
 */
namespace NovusLauncher.Core
{
    public class PresetModItem
    {
        public string Id { get; set; }
        public string RequiredVersion { get; set; }
        public string URL { get; set; }

        /// <summary>
        /// Every field is a string, so this field-by-field copy is fully independent.
        /// </summary>
        public PresetModItem Clone()
        {
            return new PresetModItem
            {
                Id = Id,
                RequiredVersion = RequiredVersion,
                URL = URL
            };
        }
    }
}
