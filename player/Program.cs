// The start: a console player that builds the scene, runs simulated frames, takes one command a
// line, runs frames until the game is idle again and prints what the screen shows.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

const string Help = "commands: bet N [seconds held] (N 0-7), play, big, small, insert, more, open N, cancel, rate, quit";
var scene = GameScene.Build ();
scene.RunUntilIdle ();
Console.Write (scene.Screen ());
for (string line; (line = Console.ReadLine ()) != null && line.Trim () != "quit";) {
	var (touch, onScreen) = Parse (line.Split (' ', StringSplitOptions.RemoveEmptyEntries));
	if (touch == null) {
		Console.WriteLine (Help);
	} else if (!onScreen) {
		Console.WriteLine ("that button is not on the screen");
	} else {
		try {
			touch ();
		} catch (Exception e) {
			Scene.Log (e);
		}
		scene.RunUntilIdle ();
		Console.Write (scene.Screen ());
	}
}

// The handler that a command touches, and whether its button can be touched now; no handler for a
// wrong command or number.
(Action, bool) Parse (string[] words)
{
	var game = scene.game;
	var hud = game.hud_Canvas.GetComponent<GraphicRaycaster> ().enabled;
	int n = -1;
	float held = 0;
	if (words.Length == 0 || words.Length > 1 && !int.TryParse (words [1], out n) || words.Length > (words [0] == "bet" ? 3 : 2))
		return (null, false);
	var plain = words.Length == 1;
	switch (words [0]) {
	case "bet" when n >= 0 && n < 8 && (words.Length == 2 || float.TryParse (words [2], NumberStyles.Float, CultureInfo.InvariantCulture, out held) && held >= 0):
		return (() => scene.Bet (n, held), hud);
	case "play" when plain:
		return (game.btnPlayTouch, hud && GameScene.Shown (game.btnPlay));
	case "insert" when plain:
		return (game.ButtonInsertTouch, hud && GameScene.Shown (game.btnInsert));
	case "big" when plain:
		return (game.ButtonBigTouch, hud && GameScene.Shown (game.btnBig));
	case "small" when plain:
		return (game.ButtonSmallTouch, hud && GameScene.Shown (game.btnSmall));
	case "more" when plain:
		return (game.ButtonMoreGameTouch, hud);
	case "rate" when plain:
		return (game.ButtonRateTouch, hud);
	case "cancel" when plain:
		return (game.CancelMoreTouch, scene.MoreOpen);
	case "open" when n >= 0 && n < scene.RowCount:
		return (scene.Row (n).ButtonMoreItemTouch, scene.MoreOpen);
	}
	return (null, false);
}
