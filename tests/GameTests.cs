/*
 * Drives the game through GameScene the way a player would, checking credit, stakes, lamps, wins,
 * ads and the more-games list after each step. Each test gets its own PlayerPrefs temp file from
 * the constructor, which Dispose deletes. Start saves the given prefs before Build so the game
 * starts with them. Touch seeds UnityEngine.Random just before a handler so the draw is known,
 * then runs frames until idle. Output captures console lines, which is how ads and opened URLs are
 * seen.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Random = UnityEngine.Random;

// What the game does, through the scene that the player builds and the game's scripts. Seeds give
// known draws: 7 lands on the small apple, 0 on the small 77, 3 on the big apple 3 (5x), 146 on the
// big bar, 1 on the big apple, 50 on a change with three shots, 8 on a change with xi. Seeded
// before big/small, 1 draws big and 0 small.
public class GameTests : IDisposable
{
	public GameTests ()
	{
		// GetTempFileName leaves an empty file, which PlayerPrefs reads as having no keys, so
		// every value starts at its default.
		PlayerPrefs.path = Path.GetTempFileName ();
	}

	public void Dispose ()
	{
		File.Delete (PlayerPrefs.path);
	}

	static GameScene Start (params (string key, int value)[] saved)
	{
		foreach (var (key, value) in saved)
			PlayerPrefs.SetInt (key, value);
		var scene = GameScene.Build ();
		scene.RunUntilIdle ();
		return scene;
	}

	// A new game with one tap on each given bet button, then a spin on the seeded draw.
	static GameScene SpinAfterBets (int seed, params int[] bets)
	{
		var scene = Start ();
		foreach (var bet in bets)
			scene.Bet (bet);
		Touch (scene, scene.game.btnPlayTouch, seed);
		return scene;
	}

	static void Touch (GameScene scene, Action handler, int seed = 0)
	{
		// InitState replaces the generator, so every draw made by the handler and the frames after
		// it follows the seed.
		Random.InitState (seed);
		handler ();
		scene.RunUntilIdle ();
	}

	static string Output (Action action)
	{
		var output = new StringWriter ();
		var console = Console.Out;
		Console.SetOut (output);
		try {
			action ();
		} finally {
			Console.SetOut (console);
		}
		return output.ToString ();
	}

	[Fact]
	public void StartBuildsTheBoardWithFirstCreditAndShowsTheBanner ()
	{
		GameScene scene = null;
		Assert.Contains ("ad: AdMob banner", Output (() => scene = Start ()));
		Assert.Equal ("500", scene.game.txtCredit.text);
		Assert.Equal (new[] { 0 }, scene.RingLit);
		Assert.Empty (scene.ResultLit);
		Assert.Equal (new int[8], scene.Bets.Select (b => b.moneyValue));
	}

	[Fact]
	public void BetTapAddsOneAndHoldingRepeatsAfterHalfASecond ()
	{
		var scene = Start ();
		scene.Bet (4);
		scene.Bet (7, 1);
		var apple = scene.Bets [7].moneyValue;
		Assert.Equal (1, scene.Bets [4].moneyValue);
		// Held for one second, bet 7 repeats after its delay; the range allows for how many frames
		// the repeat gets.
		Assert.InRange (apple, 25, 35);
		Assert.Equal (500 - 1 - apple, scene.game.userPoint);
	}

	[Fact]
	public void BetStopsAt99AndAtZeroCredit ()
	{
		var scene = Start (("userPoint", 120));
		// Holding bet 0 for three seconds stops at 99, leaving 120 - 99 = 21; bet 1 then takes
		// those 21 and stops at zero credit.
		scene.Bet (0, 3);
		scene.Bet (1, 1);
		Assert.Equal (99, scene.Bets [0].moneyValue);
		Assert.Equal (21, scene.Bets [1].moneyValue);
		Assert.Equal (0, scene.game.userPoint);
	}

	[Fact]
	public void SpinLandsOnTheDrawAndPaysTheMultiplierTimesThatSymbolsStake ()
	{
		// One on bet 1 and three on bet 7: seed 3 lands the big apple 3 at 5x, paying 5 x 3 = 15,
		// and credit is 500 - 4 = 496.
		var scene = SpinAfterBets (3, 1, 7, 7, 7);
		Assert.Equal (new[] { (int)Led.ItemTag.tag_Big_Apple3 }, scene.RingLit);
		Assert.Equal (new[] { 7 }, scene.ResultLit);
		Assert.Equal (5 * 3, scene.game.userBonusWin);
		Assert.Equal ("5", scene.game.txtResult.text);
		Assert.Equal (496, scene.game.userPoint);
		Assert.True (GameScene.Shown (scene.game.btnBig));
	}

	[Fact]
	public void SpinsGoEitherWayRoundAndTakeTheStakeAgainWithoutANewBet ()
	{
		var scene = Start ();
		scene.Bet (7);
		// The first spin steps forward from lamp 0, the next one back from lamp 6.
		int FirstStep (int seed)
		{
			Random.InitState (seed);
			scene.game.btnPlayTouch ();
			while (scene.RingLit.Count == 0)
				Scene.Step (GameScene.FrameTime);
			var lamp = scene.RingLit [0];
			scene.RunUntilIdle ();
			return lamp;
		}
		Assert.Equal (1, FirstStep (7));
		Assert.Equal (new[] { (int)Led.ItemTag.tag_Small_Apple }, scene.RingLit);
		Assert.Equal (2, scene.game.userBonusWin);
		// Seed 7 won 2 on the small apple and play banks it. The seed 0 spin then takes the stake
		// of 1 again, so credit is 500 - 1 + 2 - 1 = 500.
		Touch (scene, scene.game.btnPlayTouch);
		Assert.Equal (5, FirstStep (0));
		Assert.Equal (new[] { (int)Led.ItemTag.tag_Small_77 }, scene.RingLit);
		Assert.Equal (0, scene.game.userBonusWin);
		Assert.Equal (500, scene.game.userPoint);
	}

	[Fact]
	public void NoStakeOrTooLittleCreditSpinsNothing ()
	{
		var scene = Start (("userPoint", 15));
		// With no stake, play spins nothing and the ring stays on lamp 0.
		Touch (scene, scene.game.btnPlayTouch, 7);
		Assert.Equal (new[] { 0 }, scene.RingLit);
		for (int i = 0; i < 10; i++)
			scene.Bet (0);
		Touch (scene, scene.game.btnPlayTouch, 7);
		// Ten taps staked 10 and left credit at 5. This play needs 10 again, so the ring keeps the
		// seed 7 landing and credit stays at 5.
		Touch (scene, scene.game.btnPlayTouch, 0);
		Assert.Equal (new[] { (int)Led.ItemTag.tag_Small_Apple }, scene.RingLit);
		Assert.Equal (5, scene.game.userPoint);
	}

	[Fact]
	public void BonusRoundsPayEachExtraLampAndThenEnd ()
	{
		// Each case gives the seed, the lamp it lands on and that lamp's own pay; the bonus lamps
		// must add to that pay.
		foreach (var (seed, landing, landingPay) in new[] { (146, 4, 100), (1, 5, 5), (50, 10, 0) }) {
			var scene = SpinAfterBets (seed, 0, 1, 2, 3, 4, 5, 6, 7);
			Assert.False (scene.game.isRunning);
			Assert.Contains (landing, scene.RingLit);
			Assert.InRange (scene.RingLit.Count, 3, 5);
			Assert.True (scene.game.userBonusWin > landingPay);
		}
		// Stakes on the bar and the apple alone pay fixed multiples. Seed 230 lands on a change
		// and shoots the small bell, the small watermelon and last the big apple 2, paid once.
		var lastShot = SpinAfterBets (230, 0, 7);
		Assert.Equal (new[] { 0, 9, 10, 11 }, lastShot.RingLit);
		Assert.Equal (5, lastShot.game.userBonusWin);
	}

	[Fact]
	public void ChangeWithXiPaysNothing ()
	{
		var scene = SpinAfterBets (8, 0, 1, 2, 3, 4, 5, 6, 7);
		Assert.Equal (new[] { (int)Led.ItemTag.tag_Change }, scene.RingLit);
		Assert.Empty (scene.ResultLit);
		Assert.Equal (0, scene.game.userBonusWin);
	}

	[Fact]
	public void APendingWinIsBankedByPlayOrByABetTouchWithoutASpin ()
	{
		var scene = SpinAfterBets (7, 7);
		// Play with a win pending banks it without a spin: 500 - 1 + 2 = 501, and the ring stays
		// on the small apple.
		Touch (scene, scene.game.btnPlayTouch, 0);
		Assert.Equal (new[] { (int)Led.ItemTag.tag_Small_Apple }, scene.RingLit);
		Assert.Equal (501, scene.game.userPoint);
		Assert.Equal (0, scene.game.userBonusWin);
		Touch (scene, scene.game.btnPlayTouch, 7);
		// A bet tap banks the new win of 2 and starts fresh stakes, so only bet 1 holds its single
		// tap.
		scene.Bet (1);
		Assert.Equal (500 + 2 - 1, scene.game.userPoint);
		Assert.Equal (new[] { 0, 1, 0, 0, 0, 0, 0, 0 }, scene.Bets.Select (b => b.moneyValue));
	}

	[Fact]
	public void BigSmallDoublesARightGuessAndLosesAWrongOne ()
	{
		var scene = SpinAfterBets (7, 7);
		// Seed 1 draws big, so the guess doubles 2 to 4; seed 0 then draws small and the same
		// guess loses it all.
		Touch (scene, scene.game.ButtonBigTouch, 1);
		Assert.Equal (4, scene.game.userBonusWin);
		Assert.Equal (new[] { 1, 2 }, scene.ResultLit);
		Touch (scene, scene.game.ButtonBigTouch, 0);
		Assert.Equal (0, scene.game.userBonusWin);
		Assert.Equal (new[] { 5, 6 }, scene.ResultLit);
		Assert.False (GameScene.Shown (scene.game.btnBig) || GameScene.Shown (scene.game.btnSmall));
	}

	[Fact]
	public void ARestartKeepsCreditWithTheUnbankedWinAndTheBest ()
	{
		var scene = SpinAfterBets (7, 7);
		// The second Start rebuilds the scene without banking, yet the win of 2 still shows in
		// credit: 500 - 1 + 2 = 501.
		scene = Start ();
		Assert.Equal ("501", scene.game.txtCredit.text);
		Assert.Equal (501, PlayerPrefs.GetInt ("bestValue"));
	}

	[Fact]
	public void ZeroCreditSwapsPlayAndInsertUntilInsertRefills ()
	{
		var scene = Start (("userPoint", 1));
		// The one credit goes on bet 0, the seed 7 spin pays nothing on it, and the next tap finds
		// zero credit.
		scene.Bet (0);
		Touch (scene, scene.game.btnPlayTouch, 7);
		scene.Bet (1);
		Assert.True (GameScene.Shown (scene.game.btnInsert));
		Assert.False (GameScene.Shown (scene.game.btnPlay));
		Assert.Contains ("ad: ", Output (scene.game.ButtonInsertTouch));
		Assert.Equal ("500", scene.game.txtCredit.text);
		Assert.Equal (500, PlayerPrefs.GetInt ("userPoint"));
		Assert.True (GameScene.Shown (scene.game.btnPlay));
		Assert.False (GameScene.Shown (scene.game.btnInsert));
	}

	[Fact]
	public void InterstitialsRotateThroughTheSixSlotsAcrossARestart ()
	{
		// Four shows, a restart, then two more: the count saved in adsValue carries the rotation
		// on, and after six shows it is back at 0. The restart's own banner falls between them.
		var scene = Start (("adsValue", 0));
		var shown = Output (() => {
			for (int i = 0; i < 4; i++)
				scene.game.ShowInterstitialAds ();
			scene = Start ();
			scene.game.ShowInterstitialAds ();
			scene.game.ShowInterstitialAds ();
		});
		Assert.Equal ("Heyzap interstitial,AdMob interstitial,Leadbolt,AdMob interstitial,AdMob banner,Vungle,AdMob interstitial",
			string.Join (",", shown.Split ('\n', StringSplitOptions.RemoveEmptyEntries).Select (l => l.Substring (4))));
		Assert.Equal (0, PlayerPrefs.GetInt ("adsValue"));
	}

	[Fact]
	public void RateOpensTheAppsStorePage ()
	{
		var scene = Start ();
		Assert.Equal ("open market://details?id=com.cyvifen.fruitslotarcade\n", Output (scene.game.ButtonRateTouch));
	}

	static int FreePort ()
	{
		// Port 0 makes the system pick a free port; the listener is stopped so the feed server can
		// bind that port.
		var listener = new TcpListener (IPAddress.Loopback, 0);
		listener.Start ();
		var port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop ();
		return port;
	}

	// The stand-in feed server from stubs/feed, run in this process on a loopback port.
	static readonly Lazy<string> feed = new Lazy<string> (() => {
		var port = FreePort ();
		var url = "http://127.0.0.1:" + port;
		// The stub feed's top-level program is its entry point. Invoking it runs the server on
		// this background thread, which ends with the process.
		var main = Assembly.Load ("Feed").EntryPoint;
		new Thread (() => main.Invoke (null, new object[] { new[] { "--urls", url, "--Logging:LogLevel:Default=Warning" } })) { IsBackground = true }.Start ();
		// Polls once per 100 ms up to 100 times, about ten seconds, and returns the URL even if no
		// connection was made.
		for (int tries = 0; tries < 100; tries++, Thread.Sleep (100))
			try {
				new TcpClient ().Connect (IPAddress.Loopback, port);
				break;
			} catch (SocketException) {
			}
		return url;
	});

	[Fact]
	public void MoreGamesListsTheFeedsKeptGamesAndOpensTheirStorePages ()
	{
		// The HttpClient in WWW sends every request through this proxy, so the feed is served from
		// the stub's files.
		HttpClient.DefaultProxy = new WebProxy (feed.Value);
		var scene = Start ();
		var games = scene.game.GetComponent<XMLParse> ().games;
		Assert.Equal (new[] { "Lucky Reels:0", "Card Match:1" }, games.Select (g => g [XMLParse.GAME_NAME_KEY] + ":" + g [XMLParse.GAME_INDEX_KEY]));
		Touch (scene, scene.game.ButtonMoreGameTouch);
		Assert.True (scene.MoreOpen);
		Assert.False (scene.game.hud_Canvas.GetComponent<GraphicRaycaster> ().enabled);
		Assert.Equal (3, scene.RowCount);
		Assert.True (scene.Row (2).isHeader);
		Assert.Equal ("ActionBot", scene.Row (0).GetComponent<Image> ().sprite.name);
		Assert.Equal ("Lucky Reels,Card Match", scene.Row (0).txtTitle.text + "," + scene.Row (1).txtTitle.text);
		Assert.Equal ("Turn two cards and find the pairs", scene.Row (1).txtDes.text);
		Assert.Equal (64, scene.Row (1).imgIcon.sprite.texture.height);
		Assert.Equal ("open market://details?id=com.example.cardmatch\n", Output (scene.Row (1).ButtonMoreItemTouch));
		Assert.Empty (Output (scene.Row (2).ButtonMoreItemTouch));
		Touch (scene, scene.game.CancelMoreTouch);
		Assert.False (scene.MoreOpen);
		Assert.True (scene.game.hud_Canvas.GetComponent<GraphicRaycaster> ().enabled);
	}

	[Fact]
	public void WithNoFeedTheListDoesNotOpenAndTheGameGoesOn ()
	{
		// A free port has no listener, so the feed download fails and the list cannot open.
		HttpClient.DefaultProxy = new WebProxy ("http://127.0.0.1:" + FreePort ());
		var scene = Start ();
		Touch (scene, scene.game.ButtonMoreGameTouch);
		Assert.False (scene.MoreOpen);
		scene.Bet (7);
		Touch (scene, scene.game.btnPlayTouch, 7);
		Assert.Equal (2, scene.game.userBonusWin);
	}
}
