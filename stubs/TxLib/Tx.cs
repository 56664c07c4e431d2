// Stand-in for Unclassified.TxLib: the static Tx class with the members this project calls
// (T, DictionaryChanged, AvailableCultures, CurrentThreadLanguage, SetCulture) and one loader,
// LoadFromStream, for the project's own plain text dictionary format:
//
//   # a comment line; blank lines are ignored too
//   [en-US]
//   SRF.Diagnostic.WPF:Views.MainWindow.Title=SRF diagnostic
//   SRF.Diagnostic.WPF:Some.Key with spaces=Line one\nLine two, {name} is a placeholder
//   [de-DE]
//   SRF.Diagnostic.WPF:Views.MainWindow.Title=SRF-Diagnose
//
// - "[culture]" (e.g. "[de-DE]") opens the section of that language; every key line belongs to
//   the last section opened. A key line before any section is an error.
// - A key line is split at its first '='. The key (trimmed) may hold spaces, dots and colons but
//   no '='; the text is everything after the '=' as written. A line without '=' is an error.
// - In a text, "\n" stands for a newline and "\\" for one backslash.
// - "{name}" in a text is filled by T's name/value pairs or dictionary; unknown names stay as is.
// - en-US is the base language: a key missing in the current language falls back to en-US;
//   a key missing everywhere gives "[key]".
// Files are read as UTF-8 (a byte order mark selects another Unicode encoding).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Unclassified.TxLib
{
    /// <summary>
    /// Looks up translated texts by key in the loaded dictionary for the current UI culture.
    /// </summary>
    public static class Tx
    {
        /// <summary>The base language; keys missing in another language are taken from it.</summary>
        private const string BaseCultureName = "en-US";

        private static readonly Regex PlaceholderRegex = new Regex(@"\{([^{}]+)\}", RegexOptions.Compiled);

        /// <summary>Culture name → (key → text). Replaced as a whole on load, so reads need no lock.</summary>
        private static volatile Dictionary<string, Dictionary<string, string>> _dictionary =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Raised after a dictionary has been loaded or the culture has been changed.</summary>
        public static event EventHandler DictionaryChanged;

        /// <summary>The dictionary's languages other than the base language en-US, sorted by name.</summary>
        public static IEnumerable<CultureInfo> AvailableCultures =>
            _dictionary.Keys
                       .Where(name => !string.Equals(name, BaseCultureName, StringComparison.OrdinalIgnoreCase))
                       .Select(CultureInfo.GetCultureInfo)
                       .OrderBy(culture => culture.Name, StringComparer.Ordinal)
                       .ToArray();

        /// <summary>The name of the current thread's UI culture (e.g. "de-DE"); en-US if it has none.</summary>
        public static string CurrentThreadLanguage
        {
            get
            {
                string name = CultureInfo.CurrentUICulture.Name;
                return string.IsNullOrEmpty(name) ? BaseCultureName : name;
            }
        }

        /// <summary>
        /// Sets the current thread's UI culture and the default UI culture of new threads, then
        /// raises <see cref="DictionaryChanged"/>.
        /// </summary>
        public static void SetCulture(string cultureName)
        {
            CultureInfo culture = CultureInfo.GetCultureInfo(cultureName ?? throw new ArgumentNullException(nameof(cultureName)));
            Thread.CurrentThread.CurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            OnDictionaryChanged();
        }

        /// <summary>
        /// Replaces the dictionary with the one read from <paramref name="stream"/> (format: see the
        /// file header), then raises <see cref="DictionaryChanged"/>. The stream is left open.
        /// </summary>
        /// <exception cref="InvalidDataException">A line is not a comment, section or key line.</exception>
        public static void LoadFromStream(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));

            var dictionary = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, string> section = null;
            int lineNumber = 0;

            using (var reader = new StreamReader(stream, Encoding.UTF8, true, 4096, true))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    lineNumber++;
                    string trimmed = line.Trim();
                    if (trimmed.Length == 0 || trimmed.StartsWith("#", StringComparison.Ordinal))
                        continue;

                    if (trimmed.StartsWith("[", StringComparison.Ordinal) && trimmed.EndsWith("]", StringComparison.Ordinal) && trimmed.IndexOf('=') < 0)
                    {
                        string cultureName = CultureInfo.GetCultureInfo(trimmed.Substring(1, trimmed.Length - 2).Trim()).Name;
                        if (!dictionary.TryGetValue(cultureName, out section))
                        {
                            section = new Dictionary<string, string>(StringComparer.Ordinal);
                            dictionary.Add(cultureName, section);
                        }
                        continue;
                    }

                    int separator = line.IndexOf('=');
                    if (separator < 0)
                        throw new InvalidDataException($"Tx dictionary line {lineNumber}: no '=' in \"{line}\".");
                    if (section == null)
                        throw new InvalidDataException($"Tx dictionary line {lineNumber}: key before the first [culture] line.");

                    section[line.Substring(0, separator).Trim()] = Unescape(line.Substring(separator + 1));
                }
            }

            _dictionary = dictionary;
            OnDictionaryChanged();
        }

        /// <summary>The text for <paramref name="key"/> in the current UI culture.</summary>
        public static string T(string key) => Lookup(key);

        /// <summary>
        /// The text for <paramref name="key"/> with its placeholders filled: the pairs are
        /// "name", "value", ... and each value replaces "{name}".
        /// </summary>
        public static string T(string key, params string[] nameValuePairs)
        {
            if (nameValuePairs == null || nameValuePairs.Length == 0)
                return Lookup(key);
            if (nameValuePairs.Length % 2 != 0)
                throw new ArgumentException("Names and values must come in pairs.", nameof(nameValuePairs));

            var data = new Dictionary<string, string>(StringComparer.Ordinal);
            for (int i = 0; i < nameValuePairs.Length; i += 2)
                data[nameValuePairs[i]] = nameValuePairs[i + 1];

            return Fill(Lookup(key), data);
        }

        /// <summary>The text for <paramref name="key"/>; each entry of <paramref name="data"/> replaces "{name}".</summary>
        public static string T(string key, Dictionary<string, string> data)
        {
            string text = Lookup(key);
            return data == null || data.Count == 0 ? text : Fill(text, data);
        }

        /// <summary>
        /// Looks in the current UI culture, then in a language of the same two-letter code
        /// (de-AT finds de-DE), then in en-US; gives "[key]" if none has the key.
        /// </summary>
        private static string Lookup(string key)
        {
            if (key == null)
                throw new ArgumentNullException(nameof(key));

            var dictionary = _dictionary;
            CultureInfo culture = CultureInfo.CurrentUICulture;
            Dictionary<string, string> section;
            string text;

            if (dictionary.TryGetValue(culture.Name, out section) && section.TryGetValue(key, out text))
                return text;

            foreach (var pair in dictionary)
            {
                if (pair.Key.StartsWith(culture.TwoLetterISOLanguageName + "-", StringComparison.OrdinalIgnoreCase)
                    && pair.Value.TryGetValue(key, out text))
                    return text;
            }

            if (dictionary.TryGetValue(BaseCultureName, out section) && section.TryGetValue(key, out text))
                return text;

            return "[" + key + "]";
        }

        private static string Fill(string text, IDictionary<string, string> data) =>
            PlaceholderRegex.Replace(text, match =>
            {
                string value;
                return data.TryGetValue(match.Groups[1].Value, out value) ? value ?? string.Empty : match.Value;
            });

        /// <summary>Turns "\n" into a newline and "\\" into a backslash; other backslashes stay.</summary>
        private static string Unescape(string text)
        {
            if (text.IndexOf('\\') < 0)
                return text;

            var builder = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\\' && i + 1 < text.Length && (text[i + 1] == 'n' || text[i + 1] == '\\'))
                {
                    builder.Append(text[i + 1] == 'n' ? '\n' : '\\');
                    i++;
                }
                else
                {
                    builder.Append(text[i]);
                }
            }
            return builder.ToString();
        }

        private static void OnDictionaryChanged() => DictionaryChanged?.Invoke(null, EventArgs.Empty);
    }
}
