/*
 * A named setting value with an optional numeric id.
 */
namespace elretec.Models
{
    public class AppSetting
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
