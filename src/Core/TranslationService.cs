using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace NovusLauncher.Core
{
    /// <summary>
    /// Gives the texts of the pages from the English strings that ship inside the program.
    /// </summary>
    public class TranslationService
    {
        public static TranslationService Instance { get; } = new TranslationService();

        private readonly Dictionary<string, string> _texts;

        /// <summary>
        /// Only English ships, so nothing raises this yet.
        /// </summary>
        public event Action LanguageChanged;

        private TranslationService()
        {
            using Stream stream = typeof(TranslationService).Assembly.GetManifestResourceStream("en.json");
            _texts = JsonSerializer.Deserialize<Dictionary<string, string>>(stream);
        }

        /// <summary>
        /// The key's text with {0}, {1}… filled from args; a key with no text gives "no_trans_" and the key.
        /// </summary>
        public string GetTranslatedText(string key, params string[] args)
        {
            return _texts.TryGetValue(key, out string text) ? string.Format(text, args) : "no_trans_" + key;
        }
    }
}
