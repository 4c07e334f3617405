using System.Collections;
using System.Text.Json;

// A working replacement for the MiniJSON plug-in: decodes JSON text into Hashtable / ArrayList / string / double / bool / null,
// as MiniJSON does. Parsing is handed to System.Text.Json; text that is not JSON gives null.
public static class MyMiniJSON
{
	public static object jsonDecode(string json)
	{
		try {
			using (JsonDocument doc = JsonDocument.Parse(json)) { return Decode(doc.RootElement); }
		} catch (JsonException) {
			return null;
		}
	}

	static object Decode(JsonElement e)
	{
		switch (e.ValueKind) {
		case JsonValueKind.Object:
			Hashtable table = new Hashtable();
			foreach (JsonProperty p in e.EnumerateObject()) table[p.Name] = Decode(p.Value);
			return table;
		case JsonValueKind.Array:
			ArrayList array = new ArrayList();
			foreach (JsonElement c in e.EnumerateArray()) array.Add(Decode(c));
			return array;
		case JsonValueKind.String: return e.GetString();
		case JsonValueKind.Number: return e.GetDouble();
		case JsonValueKind.True: return true;
		case JsonValueKind.False: return false;
		default: return null;
		}
	}
}
