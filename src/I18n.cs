/*
 * Builds a key-to-text table from the English JSON resource. For any other Account.Language, it
 * overwrites those entries with the entries from that language's file. GetString looks keys up in
 * this table.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using OnePF;

public static class I18n
{
	private static Dictionary<string, string> defaultTextDict;
	private static Dictionary<string, string> textDict;

	public enum Language
	{
		eng=0,
		rus=1
	}

	static I18n()
	{
		LoadText();
	}

	public static void LoadText()
	{
		// This array is indexed by the Language enum value, so the enum order must match the array
		// order.
		string[] data ={ "i18n/en", "i18n/rus" };
		defaultTextDict = new Dictionary<string,string>();
		// textDict and defaultTextDict refer to the same dictionary, so the Remove and Add below
		// replace the English entries in place.
		textDict = defaultTextDict;

		TextAsset textAsset = (TextAsset)Resources.Load("i18n/en", typeof(TextAsset));

		if (textAsset != null)
		{
			StringReader reader = new StringReader(textAsset.text);
			if (reader != null)
			{
				string dataAsJson = reader.ReadToEnd();
				JSON json = new JSON();
				json.serialized = dataAsJson;

				foreach (var item in json.fields)
				{
					defaultTextDict.Add(item.Key, item.Value.ToString());
				}
				textDict = defaultTextDict;
			}
		}

		// Account.Language is read only here, so a language change takes effect only after another
		// LoadText call.
		if(Account.Language != Language.eng)
		{
			textAsset = (TextAsset)Resources.Load(data[(int)Account.Language], typeof(TextAsset));

			if (textAsset != null)
			{
				StringReader reader = new StringReader(textAsset.text);
				if (reader != null)
				{
					string dataAsJson = reader.ReadToEnd();
					JSON json = new JSON();
					json.serialized = dataAsJson;

					foreach (var item in json.fields)
					{
						textDict.Remove(item.Key);
						textDict.Add(item.Key, item.Value.ToString());
					}
				}
			}
		}
	}

	public static string GetString(string key)
	{
		string result = string.Empty;
		textDict.TryGetValue(key, out result);
		// TryGetValue leaves result null when the key is absent, and the key itself is returned as
		// the last resort.
		if (result == null)
		{
			defaultTextDict.TryGetValue(key, out result);
		}
		if (result == null)
			result = key;
		return result;
	}
}
