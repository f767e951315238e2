/*
 * Downloads a games list as XML at start-up and turns each game element into a dictionary of its
 * known child values, appended to the public games list. Start launches the GetGames coroutine,
 * which waits for the download and passes the text to parseXMLFromString only when there is no
 * error. Games whose invalid field contains this app's package are left out, and the rest get a
 * running index.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System.Collections.Generic;

public class XMLParse : MonoBehaviour
{
	public static string GAME_KEY = "game";
	public static string GAME_DES_KEY = "des";
	public static string GAME_IMAGE_KEY = "image";
	public static string GAME_INVALID_KEY = "invalid";
	public static string GAME_NAME_KEY = "name";
	public static string GAME_PACKAGE_KEY = "package";
	public static string APPSTORE_ID = "appstore";
	public static string GAME_INDEX_KEY = "index";

	public List<Dictionary<string, string>> games = new List<Dictionary<string, string>>();

	private Dictionary<string, string> obj;
		
	public bool isLoadMore;

	private string currentGamePackage = "com.example.fruitslotarcade";
	
	void Start ()
	{
		StartCoroutine(GetGames());
	}
	void parseXMLFromString(string xmlString)
	{
		var doc = new XmlDocument();
		// A null resolver keeps the document from fetching external DTDs or entities.
		doc.XmlResolver = null;
		doc.LoadXml(xmlString);
		
		var xList = doc.GetElementsByTagName(GAME_KEY);
		int index = 0;
		foreach (XmlNode xNode in xList)
		{
			var yList = xNode.ChildNodes;
			// If a game has two children with the same name, Add throws on the repeated key.
			obj = new Dictionary<string, string>();
			string invalidValue = string.Empty;
			foreach (XmlNode yNode in yList)
			{
				if (yNode.Name == GAME_DES_KEY)
				{
					obj.Add(GAME_DES_KEY, yNode.InnerText);
				}
				if (yNode.Name == GAME_IMAGE_KEY)
				{
					obj.Add(GAME_IMAGE_KEY, "http://moregames.example/moregames/"+yNode.InnerText);
				}
				if (yNode.Name == GAME_INVALID_KEY)
				{
					invalidValue = yNode.InnerText;
					obj.Add(GAME_INVALID_KEY, invalidValue);
				}
				if (yNode.Name == GAME_NAME_KEY)
				{
					obj.Add(GAME_NAME_KEY, yNode.InnerText);
				}
				if (yNode.Name == GAME_PACKAGE_KEY)
				{
					obj.Add(GAME_PACKAGE_KEY, yNode.InnerText);
				}
				if (yNode.Name == APPSTORE_ID)
				{
					obj.Add(APPSTORE_ID, yNode.InnerText);
				}
			}
			// Kept games are numbered in order, skipping dropped ones: if the second of three is
			// dropped, the others get indices 0 and 1.
			if (!invalidValue.Contains(currentGamePackage))
			{
				obj.Add(GAME_INDEX_KEY, string.Empty + index);
				index++;
				games.Add(obj);
			}
		}
	}

	IEnumerator GetGames()
	{
		WWW www = new WWW("http://moregames.example/moregames/games.xml");
		yield return www;
		// On a download error nothing is parsed and games stays as it was.
		if (string.IsNullOrEmpty(www.error))
			parseXMLFromString(www.text);
	}
}
