/*
 * Parses JSON text with Json.NET and rebuilds it as plain dictionaries and lists. Objects become
 * JSONObject, arrays become JSONArray, and every other token becomes its raw .NET value. ToValue
 * walks the token tree recursively, so objects and arrays nested at any depth come back as the
 * same two types.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ZYUtilTools
{
    /// <summary>
    /// JSON对象：名称到值（字符串、数字、布尔、null、JSONObject或JSONArray）
    /// </summary>
    public class JSONObject : Dictionary<string, object>
    {
    }

    /// <summary>
    /// JSON数组
    /// </summary>
    public class JSONArray : List<object>
    {
    }

    /// <summary>
    /// JSON文本转JSONObject、JSONArray
    /// </summary>
    public class JSONConvert
    {
        public static JSONObject DeserializeObject(string json)
        {
            // JObject.Parse throws on text whose top level is not an object, so the cast only ever
            // sees a JSONObject.
            return (JSONObject)ToValue(JObject.Parse(json));
        }

        public static JSONArray DeserializeArray(string json)
        {
            return (JSONArray)ToValue(JArray.Parse(json));
        }

        private static object ToValue(JToken token)
        {
            JObject obj = token as JObject;
            if (obj != null)
            {
                JSONObject result = new JSONObject();
                foreach (JProperty property in obj.Properties())
                {
                    result[property.Name] = ToValue(property.Value);
                }
                return result;
            }
            JArray array = token as JArray;
            if (array != null)
            {
                JSONArray result = new JSONArray();
                result.AddRange(array.Select(ToValue));
                return result;
            }
            // A scalar gives JValue.Value: for example 3 becomes a long, "a" a string, and JSON
            // null a null entry.
            return ((JValue)token).Value;
        }
    }
}
