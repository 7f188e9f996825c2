// Stand-in for the SimpleJSON script package: JSON text parsed with System.Text.Json into nodes.
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON
{
	public static class JSON
	{
		/// <summary>
		/// Only strict JSON is accepted here, and malformed text throws a JsonException;
		/// SimpleJSON's own parser also takes looser input such as unquoted values.
		/// </summary>
		public static JSONNode Parse(string aJSON)
		{
			using (JsonDocument doc = JsonDocument.Parse(aJSON))
				return new JSONNode(doc.RootElement.Clone());
		}
	}

	public class JSONNode
	{
		readonly JsonElement element;

		internal JSONNode(JsonElement element)
		{
			this.element = element;
		}

		public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
		{
			if (element.ValueKind == JsonValueKind.Object)
			{
				foreach (JsonProperty p in element.EnumerateObject())
					yield return new KeyValuePair<string, JSONNode>(p.Name, new JSONNode(p.Value));
			}
			else if (element.ValueKind == JsonValueKind.Array)
			{
				foreach (JsonElement e in element.EnumerateArray())
					yield return new KeyValuePair<string, JSONNode>(string.Empty, new JSONNode(e));
			}
		}

		public static implicit operator int(JSONNode d)
		{
			if (d == null)
				return 0;
			double v;
			switch (d.element.ValueKind)
			{
				case JsonValueKind.Number:
					return (int)d.element.GetDouble();
				case JsonValueKind.String:
					return double.TryParse(d.element.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? (int)v : 0;
				default:
					return 0;
			}
		}
	}
}
