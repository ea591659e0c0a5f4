/*
 * Builds the fixed list of seven supported languages, with descriptions taken from the language
 * resources. While doing so it points SelectedLanguage at the entry whose tag equals the saved
 * Settings.Default.Language, falling back to English.
 */
using System.Collections.Generic;
using ConfigurationManagementApp.Properties;
using CMA.LanguageResources;

namespace ConfigurationManagementApp.BaseClasses
{
    public class Languages
    {
        public static string TagenUs = "en-US";
        public static string TagdeDe = "de-DE";
        public static string TagruRu = "ru-RU";
        public static string TagzhCn = "zh-CN";
        public static string TagesEs = "es-ES";
        public static string TagjaJp = "ja-JP";
        public static string TagfrFr = "fr-FR";

        /// <summary>
        /// Stays null until GetLanguages runs, and each call creates new Language objects.
        /// </summary>
        public Language SelectedLanguage { get; set; }

        public List<Language> GetLanguages()
        {
            var english = new Language { Tag = TagenUs, Description = CMA_LanguageResource.LanguageTextEN };
            var german = new Language { Tag = TagdeDe, Description = CMA_LanguageResource.LanguageTextDE };
            var russian = new Language { Tag = TagruRu, Description = CMA_LanguageResource.LanguageTextRU };
            var china = new Language { Tag = TagzhCn, Description = CMA_LanguageResource.LanguageTextCN };
            var spanish = new Language { Tag = TagesEs, Description = CMA_LanguageResource.LanguageTextES };
            var japan = new Language { Tag = TagjaJp, Description = CMA_LanguageResource.LanguageTextJA };
            var french = new Language { Tag = TagfrFr, Description = CMA_LanguageResource.LanguageTextFR };

            var languageList = new List<Language> { english, china, german, russian, spanish, japan, french };
            
            foreach (var language in languageList)
            {
                // The comparison is exact and case-sensitive, so a saved value of "en-us" matches
                // nothing and leads to the English fallback.
                if (language.Tag == Settings.Default.Language)
                {
                    SelectedLanguage = language;
                }
            }

            // The fallback applies only while SelectedLanguage is null. A value set by the caller
            // or by an earlier call survives when the saved tag matches no entry.
            if (SelectedLanguage == null)
            {
                SelectedLanguage = english;
            }

            return languageList;
        }
    }
}
