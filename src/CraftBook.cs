/*
 * Runs the craft book menu. It shows one page at a time: the page image, plus up to four required
 * items, each with an icon found by name in the inventory's SpawnObjects and the needed count. The
 * panel is visible only while the inventory's CurMenu is "CraftBook", and each section button is
 * bold while the current page lies in its range. Paging wraps around at both ends. Create returns
 * to the game menu and sends StartCreate with the current page index to the other components on
 * this GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
public class CraftBook : MonoBehaviour {
	public PageType[] Pages;
	PageType Page;
	public Image MainImage;
	public Sprite NullSprite;
	public PageItem[] PageItems = new PageItem[4];
	int curPage;
	public Inventory3D inv;
	public GameObject AllHere;

	public Buttons[] SuncButton;
	
	
	NetworkView View;
	
	bool InNetwork;

	// Use this for initialization
	void Start () {
		InNetwork = Virtual.InNetwork();
	
		View = GetComponent<NetworkView>();
		// On remote copies Update never runs, but UpdatePage below still fills the page once.
		if(InNetwork && !View.isMine){
			enabled = false;
		}
	
		UpdatePage();
	}
	
	void UpdatePage(){
		Page = Pages[curPage];
		if(Pages[curPage].Image)
			MainImage.sprite = Pages[curPage].Image;
		else
			MainImage.sprite = NullSprite;
	
		for(int NeedItem = 0; NeedItem < PageItems.Length; NeedItem++){
			
			string NI = Page.NeedItem[NeedItem];
			PageItem PI = PageItems[NeedItem];
			// When no SpawnObjects entry matches, the slot keeps its previous sprite.
			if(NI != string.Empty)
			foreach(SpawnBase item in inv.SpawnObjects){
				if(item.Name == NI){
					PI.Image.sprite = item.mySprite;
					break;
				}
			}
			
			// An empty name clears both the count and the icon for that slot.
			if(NI != string.Empty){
				PI.HowMuch.text = string.Empty + Page.NeedHowmuch[NeedItem];
			}else{
				PI.HowMuch.text = string.Empty;
				PI.Image.sprite = NullSprite;
			}
			
		}
	}
	
	void Update(){
		if(inv.CurMenu == "CraftBook"){
			AllHere.SetActive(true);	

			foreach(Buttons button in SuncButton){
				// StartPage is inclusive and EndPage exclusive: 2 and 5 make pages 2, 3 and 4
				// bold.
				if(button.StartPage <= curPage && button.EndPage > curPage)
					button.text.fontStyle = FontStyle.Bold;
				else button.text.fontStyle = FontStyle.Normal;
			}
		}else{
			AllHere.SetActive(false);
		}
	}
	
	public void FastJump(int myButton){
		curPage = SuncButton[myButton].StartPage;
		UpdatePage();
	}
	
	public void PlusPage(){
		// With three pages, page 2 wraps to 0.
		if(curPage < Pages.Length-1)
			curPage += 1;
		else curPage = 0;
		UpdatePage();
	}
	public void MinusPage(){
		// From page 0 it wraps to the last page.
		if(curPage > 0)
			curPage -= 1;
		else curPage = Pages.Length - 1;
		UpdatePage();
	}
	
	public void Create(){
		inv.CurMenu = "Game";
		SendMessage("StartCreate", curPage);
	}
	
	public void Close (){
		inv.CurMenu = "Game";
	}
}
[System.Serializable]
public class PageType{
	[Header("Название (для удобства)")]
	public string P;
	public Sprite Image;
	public string[] Name;
	[Header( "Если нету пустота" )]
	public string[] NeedItem = new string[4];
	public int[] NeedHowmuch = new int[4];
	
}

[System.Serializable]
public class PageItem{
	public Image Image;
	public Text HowMuch;
	[Header( "Для показа в постройке" )]
	public GameObject AllHere;
}

[System.Serializable]
public class Buttons{
	[Header( "Название не обязвательно" )]
	public string Name;
	public Text text;
	public int StartPage;
	public int EndPage;
}
