// Does what the game's Unity scene and prefabs would: builds the objects, sets GameScript's fields,
// registers the prefabs and blank art under Resources, steps the frames and reads back what the
// screen shows. The player and the tests share it.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Wraps the single GameScript that Build wires up. The list properties below read its private
/// fields by reflection on every access, so each read reflects the current frame.
/// </summary>
public sealed class GameScene
{
	public const float FrameTime = 1 / 60f;
	public GameScript game;

	public static GameScene Build ()
	{
		// Clear empties the live objects and waiting coroutines and resets the clock. A second
		// Build therefore starts from an empty scene, and only the PlayerPrefs file carries over.
		Scene.Clear ();
		var led = new GameObject ("LEDItem");
		led.AddComponent<SpriteRenderer> ();
		led.AddComponent<Led> ();
		// Registering takes the prefab and its children out of the live scene, so only clones made
		// from it get Start and Update.
		Resources.Register ("Prefabs/LEDItem", led);

		var bet = new GameObject ("ButtonNewBet");
		bet.AddComponent<Button> ();
		bet.AddComponent<AudioSource> ();
		var money = Make<Text> ("Money", bet.transform);
		money.text = "0";
		bet.AddComponent<ButtonBetScript> ().txtMoney = money;
		Resources.Register ("Prefabs/ButtonNewBet", bet);

		var more = new GameObject ("ButtonMore");
		more.AddComponent<Image> ();
		more.AddComponent<Button> ();
		var row = more.AddComponent<ButtonMoreScript> ();
		row.txtTitle = Make<Text> ("Title", more.transform);
		row.txtDes = Make<Text> ("Description", more.transform);
		row.imgIcon = Make<Image> ("Icon", more.transform);
		Resources.Register ("Prefabs/ButtonMore", more);
		Resources.Register ("Images/ActionTop", new Sprite { name = "ActionTop" });
		Resources.Register ("Images/ActionBot", new Sprite { name = "ActionBot" });

		var main = new GameObject ("Game");
		main.AddComponent<AudioSource> ();
		var game = main.AddComponent<GameScript> ();
		main.AddComponent<XMLParse> ();
		game.hud_Canvas = Make<Canvas> ("HUD", null);
		game.hud_Canvas.gameObject.AddComponent<GraphicRaycaster> ();
		// The More canvas starts at y -8.6. MoreOpen reads that as closed, since only an exact 0
		// counts as open.
		game.more_Canvas = Make<Canvas> ("More", null, new Vector3 (0, -8.6f, 0));
		var hud = game.hud_Canvas.transform;
		game.txtCredit = Make<Text> ("Credit", hud);
		game.txtBonusWin = Make<Text> ("Win", hud);
		game.txtResult = Make<Text> ("Result", hud);
		game.txtResult.text = "0";
		// Shown treats a y above -5 as on screen. So Play at -4.3 starts shown, while Insert at
		// -9.3 and Big and Small at -6.1 start hidden.
		game.btnPlay = Make<Button> ("Play", hud, new Vector3 (3, -4.3f, 0));
		game.btnInsert = Make<Button> ("Insert", hud, new Vector3 (3, -9.3f, 0));
		game.btnBig = Make<Button> ("Big", hud, new Vector3 (-1, -6.1f, 0));
		game.btnSmall = Make<Button> ("Small", hud, new Vector3 (1, -6.1f, 0));
		return new GameScene { game = game };
	}

	static T Make<T> (string name, Transform parent, Vector3 position = default) where T : Component, new()
	{
		var gameObject = new GameObject (name);
		gameObject.transform.SetParent (parent);
		gameObject.transform.localPosition = position;
		return gameObject.AddComponent<T> ();
	}

	public void Run (float seconds)
	{
		// Time is summed in floats, so the step count is about seconds times 60; Run(0) takes no
		// step at all.
		for (float time = 0; time < seconds; time += FrameTime)
			Scene.Step (FrameTime);
	}

	public void RunUntilIdle ()
	{
		// At least one frame runs even when idle. The loop stops only when no coroutine waits and
		// the game is neither spinning nor in big/small.
		do
			Scene.Step (FrameTime);
		while (Scene.busy || game.isRunning || game.isBigSmall);
	}

	// A touch on bet button index, held for the given seconds.
	public void Bet (int index, float held = 0)
	{
		// With held 0 the touch goes down and up with no frame between them.
		var bet = Bets [index];
		bet.ButtonBetTouchDown ();
		Run (held);
		bet.ButtonBetTouchUp ();
	}

	static T Field<T> (object owner, string name)
	{
		// Only non-public instance fields are searched, so the names passed below must match
		// private fields of GameScript.
		return (T)owner.GetType ().GetField (name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue (owner);
	}

	public List<ButtonBetScript> Bets => Field<List<Button>> (game, "arrayBetButtons").Select (b => b.GetComponent<ButtonBetScript> ()).ToList ();

	public List<int> RingLit => Lit (Field<List<GameObject>> (game, "ledCenterItems"));

	public List<int> ResultLit => Lit (Field<List<GameObject>> (game, "ledResultItems"));

	static List<int> Lit (List<GameObject> lamps)
	{
		// A lamp counts as lit only at alpha 1 or more; for alphas 1, 0.3 and 1 the result is [0,
		// 2].
		return Enumerable.Range (0, lamps.Count).Where (i => lamps [i].GetComponent<SpriteRenderer> ().color.a >= 1).ToList ();
	}

	// Buttons moved below the screen's bottom edge are hidden.
	public static bool Shown (Button button) => button.transform.localPosition.y > -5;

	public bool MoreOpen => game.more_Canvas.transform.localPosition.y == 0;

	public int RowCount => game.more_Canvas.transform.childCount;

	public ButtonMoreScript Row (int index) => game.more_Canvas.transform.GetChild (index).GetComponent<ButtonMoreScript> ();

	static string Name (Led.ItemTag tag) => tag.ToString ().Substring (4);

	/// <summary>
	/// Bet index i names the tag i places after tag_Bar, and Name drops the first four characters,
	/// so bet 0 prints as Bar.
	/// </summary>
	public static string Symbol (int bet) => Name (Led.ItemTag.tag_Bar + bet);

	public string Screen ()
	{
		var text = new StringBuilder ();
		text.AppendLine ($"credit {game.txtCredit.text}   win {game.txtBonusWin.text}   result {game.txtResult.text}");
		text.AppendLine ("bets    " + string.Join ("  ", Bets.Select ((b, i) => $"{i} {Symbol (i)} {b.txtMoney.text}")));
		// A ring lamp's index is cast straight to ItemTag, so lamp i is named by the tag whose
		// value is i.
		text.AppendLine ("ring    lit " + string.Join (", ", RingLit.Select (i => $"{i} {Name ((Led.ItemTag)i)}")));
		text.AppendLine ("results lit " + string.Join (", ", ResultLit.Select (i => $"{i} {Symbol (i)}")));
		text.AppendLine ($"big/small {(Shown (game.btnBig) ? "shown" : "hidden")}   insert {(Shown (game.btnInsert) ? "shown" : "hidden")}");
		// Rows print from the last child down; with More closed the loop stops at once and prints
		// none.
		for (int i = RowCount - 1; i >= 0 && MoreOpen; i--) {
			var row = Row (i);
			var icon = row.imgIcon.sprite?.texture;
			text.AppendLine (row.isHeader ? $"more [{i}] (header)" : $"more [{i}] {row.txtTitle.text}: {row.txtDes.text} (icon {icon?.width}x{icon?.height})");
		}
		return text.ToString ();
	}
}
