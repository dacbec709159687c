/*
 * On Awake, treats the text of the sibling Text component as a locale key, replaces it with the
 * localized literal and applies the chosen case format. The parsed flag makes the replacement run
 * once per instance.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;

public class LocaleTextReplacer : MonoBehaviour {

	private bool parsed;
	
	public enum TextFormat {
		Normal,
		UpperCase,
		LowerCase,
		Capitalize,
		UpperCaseFirst
	}
	
	public TextFormat format;

	void Awake () {
		if(parsed) {
			return;
		}

		parsed = true;

		Text text = gameObject.GetComponent<Text>();

		if(text != null)
		{
			text.text = LocaleManager.getLiteral(text.text);



			switch(format)
			{
			case TextFormat.UpperCase:
				text.text = text.text.ToUpperInvariant();
				break;
			case TextFormat.LowerCase:
				text.text = text.text.ToLowerInvariant();
				break;
			case TextFormat.Capitalize:
				text.text = text.text.ToLowerInvariant();
				// Lowercasing first matters because ToTitleCase leaves all-capital words
				// unchanged: "HELLO WORLD" becomes "Hello World".
				text.text = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(text.text);
				break;
			case TextFormat.UpperCaseFirst:
				// "hELLO wORLD" becomes "Hello world". An empty string is left as it is.
				if(text.text.Length > 0)
				{
					text.text = text.text.ToLowerInvariant();
					string firstLetter = text.text.Substring(0,1).ToUpperInvariant();
					text.text = firstLetter + text.text.Substring(1);

				}
				break;
			default:
				// Do nothing
				break;
			}
		}
	}
}
