/*
 * One control's text in a single language, made by splitting a LocalizationRecord by language.
 */
using System;

namespace elretec.Models
{
    public class LocalizationRecordLanguage
    {
        public string ControlKey { get; set; }
        public string Type { get; set; }
        public string Description { get; set; }
        public string LanguagePreference { get; set; }
        public string LanguageText { get; set; }
    }
}
