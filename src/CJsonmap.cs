/*
 * Turns JSON text into nested Hashtable and ArrayList values by walking the parsed document
 * recursively; every value is copied out before the document is disposed.
 */
using System.Collections;
using System.Text.Json;

/// <summary>
/// JSON text to Hashtable (arrays as ArrayList, whole numbers as int).
/// </summary>
public class CJsonmap
{
	public static Hashtable getData(string json)
	{
		using (JsonDocument document = JsonDocument.Parse(json))
		{
			// A root array, string, number or bool makes this cast throw InvalidCastException.
			return (Hashtable)Convert(document.RootElement);
		}
	}

	private static object Convert(JsonElement element)
	{
		switch (element.ValueKind)
		{
			case JsonValueKind.Object:
				Hashtable table = new Hashtable();
				foreach (JsonProperty property in element.EnumerateObject())
				{
					table[property.Name] = Convert(property.Value);
				}
				return table;
			case JsonValueKind.Array:
				ArrayList list = new ArrayList();
				foreach (JsonElement item in element.EnumerateArray())
				{
					list.Add(Convert(item));
				}
				return list;
			case JsonValueKind.String:
				return element.GetString();
			case JsonValueKind.Number:
				int number;
				// For example, 3 gives int 3, while 3.5 or 3000000000 gives a double.
				return element.TryGetInt32(out number) ? (object)number : element.GetDouble();
			case JsonValueKind.True:
			case JsonValueKind.False:
				return element.GetBoolean();
		}
		// JSON null gives null.
		return null;
	}
}
