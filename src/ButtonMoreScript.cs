/*
 * Fills one entry of a list of other games from a dictionary of fields keyed by XMLParse
 * constants, and opens that game's store page when tapped. ShowData sets the title and
 * description, gives the first entry a different background, and loads the icon from a URL in a
 * coroutine. ShowHeader turns the entry into a header that has no icon and ignores taps.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class ButtonMoreScript : MonoBehaviour
{
	public bool isHeader;
	public Text txtTitle;
	public Text txtDes;
	public Image imgIcon;

	string gamePackage = string.Empty;
	string appStoreId = string.Empty;

	void Start ()
	{	
	}

	void Update ()
	{	

	}

	public void ShowData (Dictionary<string,string> obj)
	{

		//Description
	
		string desScr=string.Empty;
		obj.TryGetValue (XMLParse.GAME_DES_KEY, out desScr);
	
		//Image
	
		string imgGameScr=string.Empty;
		obj.TryGetValue (XMLParse.GAME_IMAGE_KEY, out imgGameScr);
	
		//Is_Invalid
	
		string isInvalid=string.Empty;
		obj.TryGetValue (XMLParse.GAME_INVALID_KEY, out isInvalid);

		//Name
	
		string nameGame=string.Empty;
		obj.TryGetValue (XMLParse.GAME_NAME_KEY, out nameGame);
	
		//Package
	
		obj.TryGetValue (XMLParse.GAME_PACKAGE_KEY, out gamePackage);

		//AppStoreId

		obj.TryGetValue (XMLParse.APPSTORE_ID, out appStoreId);

		//Index

		string gameIndex = string.Empty;
		obj.TryGetValue (XMLParse.GAME_INDEX_KEY, out gameIndex);
		// gameIndex must be present and a valid integer; index 0 marks the first entry, which gets
		// the bottom background sprite.
		if (int.Parse (gameIndex) == 0) {
			ChangeBgr ();
		}

		txtTitle.text = nameGame;
		txtDes.text = desScr;
	
		StartCoroutine (LoadImageFromURL (imgGameScr));
	}

	void ChangeBgr ()
	{
		string str = "Images/ActionBot";
		Sprite spr = Resources.Load (str, typeof(Sprite)) as Sprite;
		GetComponent<Image>().sprite = spr;
	}

	public void ShowHeader ()
	{
		string str = "Images/ActionTop";
		Sprite spr = Resources.Load (str, typeof(Sprite)) as Sprite;
		GetComponent<Image>().sprite = spr;
		isHeader = true;
		imgIcon.enabled = false;
	}

	public void ButtonMoreItemTouch ()
	{
		if (!isHeader) {
			try {
				Application.OpenURL ("market://details?id=" + gamePackage);
			} catch {
				Application.OpenURL ("https://play.google.com/store/apps/details?id=" + gamePackage);
			}
		}
	}

	IEnumerator LoadImageFromURL (string url)
	{
		WWW www = new WWW (url);
		yield return www;
		// The sprite covers the whole downloaded texture and has its pivot at the bottom-left
		// corner.
		Sprite mySprite = Sprite.Create (www.texture, new Rect (0, 0, www.texture.width, www.texture.height), new Vector2 (0, 0));
		imgIcon.GetComponent<Image> ().sprite = mySprite;
		// The request is released only after the sprite has been built from its texture.
		www.Dispose ();
	}
}
