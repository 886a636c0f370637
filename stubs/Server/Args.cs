// Stand-in of the ZendeTix backend and of the display devices it commands (not the real server):
// reads what the app sent (query string, JSON body or multipart parts) into one bag of fields,
// looked up case-insensitively and under the several names different callers use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Net.Http.Headers;

namespace ZendeTix.Server
{
    internal sealed class Args
    {
        readonly JsonObject _o;
        public byte[] FileBytes { get; private set; }
        public string FileName { get; private set; } = "";

        public Args(JsonObject o) { _o = o ?? new JsonObject(); }

        public static async Task<Args> ReadAsync(HttpRequest req)
        {
            var o = new JsonObject();
            foreach (var q in req.Query) o[q.Key] = JsonValue.Create(q.Value.ToString());
            var args = new Args(o);
            string ct = req.ContentType ?? "";
            if (ct.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase))
            {
                // ServiceClient sends one form-data part per property (JSON value) and the file as
                // an "attachment" part with only a filename, which ASP.NET's form reader skips.
                string boundary = HeaderUtilities.RemoveQuotes(MediaTypeHeaderValue.Parse(ct).Boundary).Value;
                var reader = new MultipartReader(boundary, req.Body);
                MultipartSection s;
                while ((s = await reader.ReadNextSectionAsync()) != null)
                {
                    ContentDispositionHeaderValue.TryParse(s.ContentDisposition, out var cd);
                    string fileName = HeaderUtilities.RemoveQuotes(cd?.FileName ?? "").Value;
                    using var ms = new MemoryStream();
                    await s.Body.CopyToAsync(ms);
                    if (!string.IsNullOrEmpty(fileName) || cd?.Name.HasValue != true)
                    {
                        args.FileBytes = ms.ToArray();
                        args.FileName = fileName;
                    }
                    else
                    {
                        string text = Encoding.UTF8.GetString(ms.ToArray());
                        o[HeaderUtilities.RemoveQuotes(cd.Name).Value] = ParseOrString(text);
                    }
                }
            }
            else
            {
                using var sr = new StreamReader(req.Body, Encoding.UTF8);
                string body = await sr.ReadToEndAsync();
                if (body.TrimStart().StartsWith("{"))
                {
                    if (JsonNode.Parse(body) is JsonObject b)
                        foreach (var kv in b.ToList()) { b.Remove(kv.Key); o[kv.Key] = kv.Value; }
                }
                else if (body.Contains('='))
                {
                    foreach (var kv in QueryHelpers.ParseQuery(body)) o[kv.Key] = JsonValue.Create(kv.Value.ToString());
                }
            }
            return args;
        }

        static JsonNode ParseOrString(string text)
        {
            try { return JsonNode.Parse(text); } catch { return JsonValue.Create(text); }
        }

        public static JsonNode Find(JsonObject o, string name)
        {
            if (o == null) return null;
            foreach (var kv in o) if (string.Equals(kv.Key, name, StringComparison.OrdinalIgnoreCase)) return kv.Value;
            return null;
        }

        public JsonNode Node(params string[] names)
        {
            foreach (var n in names) { var v = Find(_o, n); if (v != null) return v; }
            return null;
        }

        public static string AsString(JsonNode v) => v == null ? "" : v is JsonValue jv && jv.TryGetValue(out string s) ? s : v.ToJsonString();
        public static int AsInt(JsonNode v)
        {
            string s = AsString(v).Trim();
            if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) return i;
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? (int)d : 0;
        }
        public static double AsDouble(JsonNode v) => double.TryParse(AsString(v).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0;
        public static bool AsBool(JsonNode v) { string s = AsString(v).Trim(); return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase); }

        public string Str(params string[] names) => AsString(Node(names)).Trim();
        public int Int(params string[] names) => AsInt(Node(names));
        public double Dbl(params string[] names) => AsDouble(Node(names));
        public bool Bool(params string[] names) => AsBool(Node(names));
        public bool Has(params string[] names) => Node(names) != null;
        public JsonArray Array(params string[] names) => Node(names) as JsonArray ?? new JsonArray();
        public JsonObject Obj(params string[] names) => Node(names) as JsonObject;

        /// <summary>Paging: 1-based page and page size under any of the names callers use.</summary>
        public IEnumerable<T> Page<T>(IEnumerable<T> all)
        {
            int page = Int("iPageIndex", "pageIndex", "page"), size = Int("iPageSize", "pageSize", "size");
            if (page < 1 || size < 1) return all;
            return all.Skip((page - 1) * size).Take(size);
        }
    }
}
