/*
 * Wraps Newtonsoft.Json. It provides serialize and deserialize calls, an overload that returns a
 * caller-supplied default on failure, and readers for an envelope whose payload sits under a "cd"
 * member. The envelope readers parse into a JObject once, bind the whole object to the header
 * type, and then bind the "cd" subtree to the body type.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;


namespace ZendeTix.Core.Helper
{
    public class JsonHelper
    {
        /// <summary>
        /// 序列化
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string Serialize<T>(T obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="json"></param>
        /// <returns></returns>
        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="json"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static T Deserialize<T>(string json, T defaultValue)
        {
            // Any exception, including malformed JSON, null input or a type mismatch, yields
            // defaultValue. Valid input such as "null" is still returned as parsed.
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        /// <param name="type"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        public static object Deserialize(System.Type type, string json)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings();
            // Unlike the generic overloads, this one passes DefaultValueHandling.Ignore.
            settings.DefaultValueHandling = DefaultValueHandling.Ignore;

            return JsonConvert.DeserializeObject(json, type, settings);
        }

        /// <summary>
        /// 截取部分Json
        /// </summary>
        /// <param name="jsonStr"></param>
        /// <param name="sectionName"></param>
        /// <returns></returns>
        public static string GetPartialJson(string jsonStr, string sectionName)
        {
            string value = string.Empty;

            if (!string.IsNullOrEmpty(sectionName) && sectionName.Trim().Length > 0)
            {
                // The section name is placed into the pattern unescaped and must directly follow
                // an opening brace. The greedy match runs to the last closing brace on the line.
                // For {"a":{"b":1}} and "a" the result is {"b":1}. For {"x":1,"a":2} nothing
                // matches.
                Match m =
                Regex.Match(jsonStr, "(?<=\\s*{\\s*\"" + sectionName.Trim() +
                    "\"\\s*:).*(?=\\}\\s*)");

                // The pattern has no capture groups, so Groups[0] is the whole match. A failed
                // match gives an empty string.
                if (m.Groups.Count == 1)
                {
                    value = m.Groups[0].ToString();
                }
            }

            return value;
        }

        /// <summary>
        /// 反序列化，得到Message对象
        /// </summary>
        /// <param name="headerType"></param>
        /// <param name="bodyType"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        public static object DeserializeMessage(System.Type headerType, System.Type bodyType, string json)
        {
            JObject o = JObject.Parse(json);
            JsonSerializer se = new JsonSerializer();
            // headerType needs a settable Body member for the dynamic assignment below. The JSON
            // must contain "cd", or o["cd"] is null and the call fails.
            dynamic obj = se.Deserialize(o.CreateReader(), headerType);

            obj.Body = se.Deserialize(o["cd"].CreateReader(), bodyType);

            return obj;
        }

        public static object DeserializeBody(System.Type type, string json)
        {
            JObject o = JObject.Parse(json);
            JsonSerializer se = new JsonSerializer();
            object obj = null;

            // Without a "cd" member the result is null rather than an error.
            if (o["cd"] != null)
            {
                obj = se.Deserialize(o["cd"].CreateReader(), type);
            }
            return obj;
        }

        /// <summary>
        /// 反序列化，得到Message对象
        /// </summary>
        /// <param name="headerType"></param>
        /// <param name="bodyType"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        public static object DeserializeForFund(System.Type headerType, System.Type bodyType, string json)
        {
            // Every backslash is removed, including those inside other string values, and then a
            // string-encoded cd object is turned into a nested object. For example,
            // {"h":1,"cd":"{\"a\":2}"} becomes {"h":1,"cd":{"a":2}}.
            json = json.Replace("\\", "").Replace("\"cd\":\"{", "\"cd\":{").Replace("}\"}", "}}");
            JObject o = JObject.Parse(json);
            JsonSerializer se = new JsonSerializer();
            dynamic obj = se.Deserialize(o.CreateReader(), headerType);

            obj.Body = se.Deserialize(o["cd"].CreateReader(), bodyType);

            return obj;
        }
    }
}
