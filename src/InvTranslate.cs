using UnityEngine;
using UnityEngine.UI;

public class InvTranslate : MonoBehaviour {
	
	private string Lang;
	public string[] Langs= new string[]{"English","Russian", "China"};

	public int last;
	
	public string[] Change; //change the mode vo vsex jazukah

	public Mode[] Modes;

	public Text ChangeTheMode;
	public Text CurMode;

	public Inventory3D inv;


	// Use this for initialization
	void Start () {
		Lang = PlayerPrefs.GetString("Lang");
		
		
		// If the saved language matches none of Langs, last keeps its current value and the labels
		// set here stay unchanged.
		for(int i = 0; i < Langs.Length; i++)
		{
			if(Langs[i] == Lang)
			{
				last = i;
				ChangeTheMode.text = Change[i];
				CurMode.text = Modes[i].TheMode[(int)inv.CurDo];
				break;
			}
		}
	}
	// Update is called once per frame
	void Update () {
	
		// Modes is indexed by the saved language position and TheMode by the CurDo value, so every
		// Mode needs an entry for each mode.
		CurMode.text = Modes[last].TheMode[(int)inv.CurDo];
	}
}

[System.Serializable]
public class Mode 
{
	public string[] TheMode;
}
