/*
 * One localization entry that holds a single key together with its English and Spanish text.
 */
namespace elretec.Models
{
    public class LocalizationRecord
    {
        public int id { get; set; }
        public string key { get; set; }
        public string type { get; set; }
        public string description { get; set; }
        public string englishText { get; set; }
        public string spanishText { get; set; }
    }
}
