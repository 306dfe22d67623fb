/*
 * Localizes the attached Text or TextMesh from the "Lang" preference. AutoUpdate runs after 1 s
 * and then every 3 s; when the preference changes, it finds the name's index in Langs and shows
 * the Text entry at the same index. Text has one slot for each of the 23 languages. LastText keeps
 * the chosen string for other scripts even when Show is false.
 */
using UnityEngine;
using UnityEngine.UI;

public class Translator : MonoBehaviour
{
	private string LastLang;
	public string LastText;
	private string OldLang;
	public string[] Langs = new string[]
	{
		"English",
		"Russian",
		"Deutsch",
		"French",
		"Spanish",
		"China",
		"Czech",
		"Danish",
		"Dutch",
		"Finnish",
		"Hungarian",
		"Italian",
		"Japanese",
		"Korean",
		"Polish",
		"Romanian",
		"Swedish",
		"Thai",
		"Portuguese",
		"Bulgarian",
		"Greek",
		"Turkish",
		"Norwegian"
	};
	public string[] Text = new string[23];
	private Text Txt;
	private TextMesh Txt2;
	public bool Show = true;

	private void Start ()
	{
		this.Txt = base.GetComponent<Text> ();
		this.Txt2 = base.GetComponent<TextMesh> ();
		base.Invoke ("AutoUpdate", 1f);
	}

	private void AutoUpdate ()
	{
		// If the new name is not in Langs, nothing changes, and it is not retried until the
		// preference changes again.
		this.OldLang = this.LastLang;
		this.LastLang = PlayerPrefs.GetString ("Lang");
		if (this.LastLang != this.OldLang) {
			for (int i = 0; i < this.Langs.Length; i++) {
				if (this.Langs [i] == this.LastLang) {
					if (this.Show) {
						// When both components exist, Text is used and TextMesh is left as it is.
						if (this.Txt) {
							this.Txt.text = string.Empty + this.Text [i];
						} else if (this.Txt2) {
							this.Txt2.text = string.Empty + this.Text [i];
						}
					}
					this.LastText = this.Text [i];
					this.OldLang = this.LastLang;
					break;
				}
			}
		}
		base.Invoke ("AutoUpdate", 3f);
	}
}
