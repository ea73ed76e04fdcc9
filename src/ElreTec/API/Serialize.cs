/*
 * Turns an object's public properties into a URL query string. ToDictionary reflects over the
 * properties, skips those marked JsonIgnore, keys each by its JsonProperty name or else its own
 * name, and renders each value as text; ToQueryString encodes the values and joins the pairs with
 * &.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;
using Newtonsoft.Json;

namespace elretec.API
{
    public static partial class Serialize
    {
        public static string ToQueryString(object request)
        {
            var pairs = ToDictionary(request).Select(ToQueryPair);
            var result = string.Join("&", pairs);

            return result;
        }

        public static Dictionary<string, string> ToDictionary(object request)
        {
            return request.GetType().GetProperties()
                .Where(IsNotIgnored)
                .ToDictionary(GetName, property => request.GetValue(property));
        }

        private static bool IsNotIgnored(MemberInfo member)
        {
            var attributeType = typeof(JsonIgnoreAttribute);
            return member.GetCustomAttribute(attributeType) == null;
        }

        private static string ToQueryPair(KeyValuePair<string, string> pair)
        {
            // Only the value is encoded: a value of "a b" becomes "a+b", giving Name=a+b, while
            // keys are sent unchanged.
            var value = HttpUtility.UrlEncode(pair.Value);
            var query = pair.Key + "=" + value;
            return query;
        }

        private static string GetName(MemberInfo member)
        {
            var attribute = member
                .GetCustomAttribute<JsonPropertyAttribute>();

            return attribute?.PropertyName ?? member.Name;
        }

        /// <summary>
        /// Null becomes the literal text null and an enum becomes its number, so a member defined
        /// as 2 yields "2", not its name.
        /// </summary>
        private static string GetValue(this object request, PropertyInfo property) =>
            property.GetValue(request) switch
            {
                null => "null",
                Enum enumType => enumType.ToString("D"),
                var value => value.ToString()
            };
    }
}
