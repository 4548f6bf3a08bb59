/*
 * At Start, sets the attached UILabel's text from I18n, falling back to the key itself.
 */
using UnityEngine;

/// <summary>
/// localized texts
/// </summary>
public class LabelI18n : MonoBehaviour
{
	public string key;

	private void Start()
	{
		UILabel label = GetComponent<UILabel>();
		if (label != null)
		{
			label.text = I18n.GetString(key);
		}
	}
}
