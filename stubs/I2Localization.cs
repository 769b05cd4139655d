// Stand-in for I2 Localization: not the plug-in, only the members the game's scripts call. As the
// plug-in does, it loads the game's global language source, Resources/I2Languages (here a CSV file:
// a header "Key" then one column a language, then one row a term).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static List<LanguageSource> sources;
        static string currentLanguage;

        public static List<LanguageSource> Sources
        {
            get
            {
                if (sources == null)
                {
                    sources = new List<LanguageSource> { new LanguageSource(File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "I2Languages.csv"))) };
                }
                return sources;
            }
        }

        public static string CurrentLanguage
        {
            get { return currentLanguage ?? (currentLanguage = GetAllLanguages().First()); }
            set { currentLanguage = value; }
        }

        public static List<string> GetAllLanguages()
        {
            return Sources.SelectMany(source => source.languages).Distinct().ToList();
        }
    }

    public class LanguageSource
    {
        internal readonly List<string> languages;
        readonly Dictionary<string, string[]> terms;

        public LanguageSource(string[] csvLines)
        {
            List<string[]> rows = csvLines.Where(line => line.Length > 0)
                .Select(line => Regex.Split(line, ",(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)").Select(cell => cell.Trim('"')).ToArray()).ToList();
            languages = rows[0].Skip(1).ToList();
            terms = rows.Skip(1).ToDictionary(row => row[0], row => row.Skip(1).ToArray());
        }

        /// <summary>The term in the current language, or null where the source lacks it.</summary>
        public string GetTermTranslation(string term)
        {
            int language = languages.IndexOf(LocalizationManager.CurrentLanguage);
            return terms.TryGetValue(term, out string[] translations) && language >= 0 ? translations[language] : null;
        }
    }
}
