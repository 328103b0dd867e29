// Stand-in for the JSONObject parser (global namespace). It is a plain stand-in written from the
// app's callers: System.Text.Json parses, and an object's members are kept in keys/list (in
// order), an array's items in list, a number in n. Text that is not JSON gives an empty object.
using System.Collections.Generic;
using System.Text.Json;

public class JSONObject
{
	public List<JSONObject> list = new List<JSONObject>();
	public List<string> keys = new List<string>();
	public float n;

	public JSONObject(string text)
	{
		try {
			using (JsonDocument doc = JsonDocument.Parse(text ?? ""))
				Read(doc.RootElement);
		} catch (JsonException) {
		}
	}

	private JSONObject(JsonElement element)
	{
		Read(element);
	}

	private void Read(JsonElement element)
	{
		if (element.ValueKind == JsonValueKind.Object) {
			foreach (JsonProperty member in element.EnumerateObject()) {
				keys.Add(member.Name);
				list.Add(new JSONObject(member.Value));
			}
		} else if (element.ValueKind == JsonValueKind.Array) {
			foreach (JsonElement item in element.EnumerateArray())
				list.Add(new JSONObject(item));
		} else if (element.ValueKind == JsonValueKind.Number) {
			n = (float)element.GetDouble();
		}
	}
}
