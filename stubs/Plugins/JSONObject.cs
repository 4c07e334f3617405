using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

// A working replacement for the JSONObject plug-in: a JSON tree. Parsing is handed to System.Text.Json;
// an object keeps its values in list and their names in keys, as the plug-in does.
public class JSONObject
{
	enum Kind { Null, String, Number, Bool, Object, Array }

	Kind kind;
	string str;
	double n;
	bool b;
	public List<JSONObject> list = new List<JSONObject>();
	public List<string> keys = new List<string>();

	public JSONObject() { kind = Kind.Object; }

	public JSONObject(string json)
	{
		try {
			// the first value is read and any text after it is ignored, as the original plug-in did
			var reader = new Utf8JsonReader(System.Text.Encoding.UTF8.GetBytes(json ?? ""), new JsonReaderOptions { AllowTrailingCommas = true });
			using (JsonDocument doc = JsonDocument.ParseValue(ref reader)) { Build(doc.RootElement); }
		} catch (JsonException) {
			kind = Kind.Null;
		}
	}

	JSONObject(JsonElement e) { Build(e); }

	void Build(JsonElement e)
	{
		switch (e.ValueKind) {
		case JsonValueKind.Object:
			kind = Kind.Object;
			foreach (JsonProperty p in e.EnumerateObject()) { keys.Add(p.Name); list.Add(new JSONObject(p.Value)); }
			break;
		case JsonValueKind.Array:
			kind = Kind.Array;
			foreach (JsonElement c in e.EnumerateArray()) list.Add(new JSONObject(c));
			break;
		case JsonValueKind.String: kind = Kind.String; str = e.GetString(); break;
		case JsonValueKind.Number: kind = Kind.Number; n = e.GetDouble(); break;
		case JsonValueKind.True: case JsonValueKind.False: kind = Kind.Bool; b = e.GetBoolean(); break;
		default: kind = Kind.Null; break;
		}
	}

	public int Count { get { return list.Count; } }

	public JSONObject this[int index] { get { return list[index]; } }

	public bool HasField(string name) { return keys.Contains(name); }

	public JSONObject GetField(string name)
	{
		int index = keys.IndexOf(name);
		return index < 0 ? null : list[index];
	}

	public int GetFieldAsInt(string name)
	{
		JSONObject f = GetField(name);
		return f.kind == Kind.Number ? (int)f.n : int.Parse(f.str, CultureInfo.InvariantCulture);
	}

	public void AddField(string name, JSONObject value) { kind = Kind.Object; keys.Add(name); list.Add(value); }
	public void AddField(string name, string value) { AddField(name, new JSONObject { kind = Kind.String, str = value }); }
	public void AddField(string name, int value) { AddField(name, new JSONObject { kind = Kind.Number, n = value }); }
	// a float is kept at its own precision (1.1f prints 1.1)
	public void AddField(string name, float value) { AddField(name, new JSONObject { kind = Kind.Number, n = (double)(decimal)value }); }

	public string print()
	{
		StringBuilder sb = new StringBuilder();
		Print(sb);
		return sb.ToString();
	}

	public override string ToString() { return print(); }

	void Print(StringBuilder sb)
	{
		switch (kind) {
		case Kind.String: PrintString(sb, str); break;
		case Kind.Number:
			// an integer prints without ".0" so that int.Parse reads it
			if (n == System.Math.Floor(n) && System.Math.Abs(n) < 1e15) sb.Append(((long)n).ToString(CultureInfo.InvariantCulture));
			else sb.Append(n.ToString("R", CultureInfo.InvariantCulture));
			break;
		case Kind.Bool: sb.Append(b ? "true" : "false"); break;
		case Kind.Object:
			sb.Append('{');
			for (int i = 0; i < list.Count; i++) {
				if (i > 0) sb.Append(',');
				PrintString(sb, keys[i]);
				sb.Append(':');
				list[i].Print(sb);
			}
			sb.Append('}');
			break;
		case Kind.Array:
			sb.Append('[');
			for (int i = 0; i < list.Count; i++) {
				if (i > 0) sb.Append(',');
				list[i].Print(sb);
			}
			sb.Append(']');
			break;
		default: sb.Append("null"); break;
		}
	}

	// escapes as JSON does ("\n" stays two characters, as the game's parsers expect); other text is kept as it is
	static void PrintString(StringBuilder sb, string s)
	{
		sb.Append('"');
		foreach (char c in s) {
			switch (c) {
			case '"': sb.Append("\\\""); break;
			case '\\': sb.Append("\\\\"); break;
			case '\n': sb.Append("\\n"); break;
			case '\r': sb.Append("\\r"); break;
			case '\t': sb.Append("\\t"); break;
			default:
				if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
				else sb.Append(c);
				break;
			}
		}
		sb.Append('"');
	}
}

public static class JSONObjectExtensions
{
	// the game calls both json.Count and json.Count()
	public static int Count(this JSONObject json) { return json.Count; }
}
