// Stand-in for the billing plugin's JSON helper: parses an object with System.Text.Json into fields (text values as plain strings).
using System.Collections.Generic;
using System.Text.Json;

namespace OnePF
{
	public class JSON
	{
		public Dictionary<string, object> fields = new Dictionary<string, object>();

		public string serialized
		{
			set
			{
				fields = new Dictionary<string, object>();
				using (JsonDocument doc = JsonDocument.Parse(value))
					foreach (JsonProperty p in doc.RootElement.EnumerateObject())
						fields[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : (object)p.Value.Clone();
			}
		}
	}
}
