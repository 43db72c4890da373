// Stand-in for the JSON script asset that the game carried (no registry serves it): the parsing is
// handed to System.Text.Json.
using System.Linq;
using System.Text.Json;

public class JSONObject
{
	JsonElement[] items = new JsonElement[0];
	string texto = "";

	/// <summary>Text that does not parse gives an empty one.</summary>
	public JSONObject (string text)
	{
		try {
			Leer (JsonDocument.Parse (text).RootElement);
		} catch (JsonException) {
		}
	}

	JSONObject (JsonElement e)
	{
		Leer (e);
	}

	void Leer (JsonElement e)
	{
		texto = e.GetRawText ();
		if (e.ValueKind == JsonValueKind.Array)
			items = e.EnumerateArray ().ToArray ();
		else if (e.ValueKind == JsonValueKind.Object)
			items = e.EnumerateObject ().Select (p => p.Value).ToArray ();
	}

	public int Count => items.Length;

	/// <summary>An array's item or an object's i-th value; past the end, an empty one.</summary>
	public JSONObject this [int i] => i < items.Length ? new JSONObject (items [i]) : new JSONObject ("");

	/// <summary>JSON text, so a string keeps its quotes.</summary>
	public override string ToString () => texto;
}
