// Stand-in for JSONObject (the Unity JSON helper class): a JToken tree on Newtonsoft.Json.
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	JToken tok;

	JSONObject(JToken t) { tok = t ?? JValue.CreateNull(); }

	public JSONObject(Type t) : this(t switch
	{
		Type.OBJECT => new JObject(),
		Type.ARRAY => new JArray(),
		Type.STRING => new JValue(""),
		Type.NUMBER => new JValue(0),
		Type.BOOL => new JValue(false),
		_ => null,
	}) { }

	/// Invalid text gives a NULL object.
	public JSONObject(string str, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false) : this(Parse(str)) { }

	/// <summary>
	/// maxDepth, storeExcessLevels and strict never reach this parser, so nesting depth is
	/// unlimited. JSONObject, by contrast, stops parsing at maxDepth.
	/// </summary>
	static JToken Parse(string s)
	{
		try
		{
			var r = new JsonTextReader(new StringReader(s)) { DateParseHandling = DateParseHandling.None };
			var t = JToken.ReadFrom(r);
			return r.Read() ? null : t;
		}
		catch (System.Exception) { return null; }
	}

	public Type type => tok.Type switch
	{
		JTokenType.Object => Type.OBJECT,
		JTokenType.Array => Type.ARRAY,
		JTokenType.String => Type.STRING,
		JTokenType.Integer or JTokenType.Float => Type.NUMBER,
		JTokenType.Boolean => Type.BOOL,
		_ => Type.NULL,
	};

	public bool IsArray => type == Type.ARRAY;
	public bool IsNumber => type == Type.NUMBER;
	public float n => IsNumber ? tok.Value<float>() : 0;
	public int Count => tok is JContainer c ? c.Count : 0;

	public bool HasField(string name) => tok is JObject o && o.ContainsKey(name);
	public JSONObject this[string name] => tok is JObject o && o.TryGetValue(name, out var v) ? new JSONObject(v) : null;
	public JSONObject this[int i] => new JSONObject(tok is JObject o ? o.PropertyValues().ElementAt(i) : tok[i]);

	public void AddField(string name, string value) => Add(name, value);
	public void AddField(string name, int value) => Add(name, value);
	public void AddField(string name, bool value) => Add(name, value);
	public void AddField(string name, float value) => Add(name, value);

	void Add(string name, JToken v)
	{
		if (!(tok is JObject)) tok = new JObject();
		((JObject)tok)[name] = v;
	}

	public string Print(bool pretty = false) => tok.ToString(pretty ? Formatting.Indented : Formatting.None);
	public override string ToString() => Print();
}
