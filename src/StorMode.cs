/*
 * Shows the Put or Take label in the saved language. Start maps the "Lang" preference to an index
 * in Langs, and a name not in Langs leaves index 0. Both mode arrays need an entry at that index.
 */
using UnityEngine;
using UnityEngine.UI;

public class StorMode : MonoBehaviour
{
	[Header("Put")]
	public string[] Mode1;
	[Header("Take")]
	public string[] Mode2;
	public Mobile mobile;
	public Text txt;
	public string[] Langs = new string[]
	{
		"Russian",
		"English",
		"China"
	};
	private int lang;

	private void Start ()
	{
		string savedLang = PlayerPrefs.GetString ("Lang");
		for (int i = 0; i < this.Langs.Length; i++) {
			if (savedLang == this.Langs [i]) {
				this.lang = i;
			}
		}
	}

	private void Update ()
	{
		// When Get is 0, Mode2 (Take) is shown; any other value shows Mode1 (Put).
		if (this.mobile.Get == 0) {
			this.txt.text = this.Mode2 [this.lang];
		} else {
			this.txt.text = this.Mode1 [this.lang];
		}
	}
}
