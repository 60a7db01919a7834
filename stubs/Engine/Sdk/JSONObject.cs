// Stand-in for the JSONObject library (global JSONObject class) over Newtonsoft.Json: a node of parsed or
// built JSON; text that is not JSON gives an empty node.
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JSONObject
{
    /// <summary>
    /// Only OBJECT exists here, while the library's Type also has NULL, STRING, NUMBER, ARRAY, BOOL
    /// and BAKED.
    /// </summary>
    public enum Type { OBJECT }

    static readonly JsonSerializerSettings settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
    JToken token;
    public float n;
    public string str;

    public JSONObject(Type t) { token = new JObject(); }

    public JSONObject(string json)
    {
        try { token = JsonConvert.DeserializeObject<JToken>(json, settings); }
        catch (Exception) { token = null; }
        Read();
    }

    JSONObject(JToken token)
    {
        this.token = token;
        Read();
    }

    void Read()
    {
        if (token != null && (token.Type == JTokenType.Integer || token.Type == JTokenType.Float)) n = (float)token;
        if (IsString) str = (string)token;
    }

    public bool IsNull { get { return token == null || token.Type == JTokenType.Null; } }
    public bool IsArray { get { return token is JArray; } }
    public bool IsString { get { return token != null && token.Type == JTokenType.String; } }
    public int Count { get { return token is JContainer c ? c.Count : 0; } }

    public JSONObject this[string index] { get { return token is JObject o && o.TryGetValue(index, out var t) ? new JSONObject(t) : null; } }
    public JSONObject this[int index] { get { return new JSONObject(token[index]); } }

    public bool HasField(string name) { return token is JObject o && o.ContainsKey(name); }

    public void AddField(string name, string val) { Add(name, val); }
    public void AddField(string name, int val) { Add(name, val); }
    public void AddField(string name, bool val) { Add(name, val); }

    void Add(string name, JToken value)
    {
        if (!(token is JObject)) token = new JObject();
        token[name] = value;
    }

    public string Print(bool pretty = false) { return token == null ? "null" : token.ToString(pretty ? Formatting.Indented : Formatting.None); }

    public override string ToString() { return Print(); }
}
