/*
 * Runs a fruit-machine round on a ring of 24 lamps. Start builds the ring, the bet buttons and the
 * result lamps, and loads the saved credit. btnPlayTouch charges the bets, picks a weighted target
 * with GetNextTag and starts a stepping walk, which Update advances each frame through
 * UpdateLedOn. Change, bar and big-apple landings chain into coroutines that keep isRunning true
 * while GetResult pays each lamp landed on; the round ends when one of them clears isRunning and
 * calls GetResult again, which plays a win loop and shows the Big/Small buttons. Winnings stay in
 * userBonusWin until Play or ResetBetValue banks them or a Big/Small gamble doubles or zeroes
 * them, and ShowScore saves credit plus winnings to PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class GameScript : AdScript
{
	/// <summary>
	/// True from Play until a round's final GetResult; while it is set, Update advances the walk
	/// and Play, the gamble buttons and More Games are ignored.
	/// </summary>
	public bool isRunning = false;
	/// <summary>
	/// True while a Big/Small gamble animates; Play and both gamble buttons do nothing until
	/// BigSmall clears it.
	/// </summary>
	public bool isBigSmall = false;
	public int userPoint = 0;
	/// <summary>
	/// Winnings of the current round, kept apart from userPoint until banked; GetResult adds to it,
	/// BigSmall doubles or zeroes it.
	/// </summary>
	public int userBonusWin = 0;
	/// <summary>
	/// Set by ResetBetValue; while set, the next Play skips deducting the bet total, and Play
	/// clears it once a round starts.
	/// </summary>
	public bool isUserBet = false;

	private List<GameObject> ledCenterItems = new List<GameObject>();
	private GameObject ledCenter;

	/// <summary>
	/// Tag of the lit ring lamp; its int value is also its index into ledCenterItems.
	/// </summary>
	private Led.ItemTag currentTag;
	/// <summary>
	/// Walk direction, +1 or -1; Play flips it before every round, so rounds alternate direction.
	/// </summary>
	private int rotationVec = 1;
	private int bestValue = 0;
	public Canvas hud_Canvas;

	private AudioSource audioSource;

	private int isHelpShow = 0;
	public Text txtBonusWin;
	public Text txtResult;
	public Text txtCredit;

	/// <summary>
	/// Steps taken and steps needed in the current walk; once the walk lands, ledCount is doubled
	/// past totalLedRun so UpdateLedOn goes idle.
	/// </summary>
	private int ledCount = 0;
	private int totalLedRun = 0;
	private Led.ItemTag nextTag;

	public AudioClip changeSound;
	public AudioClip barAnimationSound;
	/// <summary>
	/// Seconds accumulated since the last step, reset to zero at each step.
	/// </summary>
	private float ledTimeON = 0;
	private int barAnimationCount = 0;
	public AudioClip runMidSound;
	public AudioClip runStartSound;
	public AudioClip runEndSound;
	private int shotCount = 0;
	public AudioClip shotSound;
	public AudioClip huSound;
	public AudioClip xiSound;
	private int huCount = 0;

	public AudioClip winSound1;
	public AudioClip winSound2;
	public AudioClip winSound3;
	public AudioClip winSound4;

	/// <summary>
	/// Only ever raised, to the highest credit plus winnings seen at the end of a round.
	/// </summary>
	private int currentScore;

	private List<Button> arrayBetButtons = new List<Button>();

	private bool isBigSelected;
	public AudioClip bigSmallSound;
	/// <summary>
	/// Ticks left in a Big/Small animation; BigSmallStart resets it to 20.
	/// </summary>
	private int bigSmallCount = 20;
	/// <summary>
	/// 0 or 1, drawn before the animation starts; 0 pays a Big choice and 1 a Small choice.
	/// </summary>
	private int bigSmallResult;
	private List<GameObject> ledResultItems= new List<GameObject>();

	public Button btnSmall;
	public Button btnBig;
	public Button btnPlay;
	public Button btnInsert;

	public Canvas more_Canvas;

	/// <summary>
	/// Set when credit plus winnings reach zero and Insert is swapped into Play's place;
	/// ResetBetValue does nothing until ButtonInsertTouch clears it.
	/// </summary>
	private bool isInsertShow;

	void Update ()
	{
		// During the follow-up coroutines isRunning stays set, but UpdateLedOn finds ledCount past
		// totalLedRun and does nothing.
		if (isRunning) {
			UpdateLedOn ();
		}

		if (isBigSmall) {
			
		}
	}
	// Use this for initialization
	void Start ()
	{
		audioSource = GetComponent<AudioSource> ();

		// Center lamp, turned off during the walk and relit by every GetResult.
		ledCenter = (GameObject)Instantiate (Resources.Load ("Prefabs/LEDItem", typeof(GameObject)), new Vector2 (0, 0.78f), Quaternion.identity);
		ledCenter.GetComponent<Led> ().TurnON ();

		// The ring is added in order around the board: top row left to right, right column
		// downward, bottom row right to left, left column upward, 24 lamps in all. Lamps are
		// looked up by (int)tag, so each lamp's list position must equal its tag's numeric value,
		// and the tag + i arithmetic needs those tags to be consecutive.
		GameObject bell = (GameObject)Instantiate (Resources.Load ("Prefabs/LEDItem", typeof(GameObject)), new Vector2 (-4.23f, 2.12f), Quaternion.identity);
		bell.GetComponent<Led> ().currentTag = Led.ItemTag.tag_Small_Bell;
		ledCenterItems.Add (bell);

		for (int i = 0; i < 7; i++) {
			GameObject ledItem = (GameObject)Instantiate (Resources.Load ("Prefabs/LEDItem", typeof(GameObject)), new Vector2 (-3.75f + i * 1.25f, 2.12f), Quaternion.identity);
			ledItem.GetComponent<Led> ().currentTag = Led.ItemTag.tag_Small_Apple + i;
			ledCenterItems.Add (ledItem);
		}

		GameObject watermelon = (GameObject)Instantiate (Resources.Load ("Prefabs/LEDItem", typeof(GameObject)), new Vector2 (4.23f, 2.12f), Quaternion.identity);
		watermelon.GetComponent<Led> ().currentTag = Led.ItemTag.tag_Big_Watermelon;
		ledCenterItems.Add (watermelon);

		for (int i = 0; i < 3; i++) {
			GameObject ledItem = (GameObject)Instantiate (Resources.Load ("Prefabs/LEDItem", typeof(GameObject)), new Vector2 (4.23f, 1.78f - i), Quaternion.identity);	
			ledItem.GetComponent<Led> ().currentTag = Led.ItemTag.tag_Big_77 + i;	
			ledCenterItems.Add (ledItem);	
		} 	

		GameObject orange = (GameObject)Instantiate (Resources.Load ("Prefabs/LEDItem", typeof(GameObject)), new Vector2 (4.23f, -0.58f), Quaternion.identity);
		orange.GetComponent<Led> ().currentTag = Led.ItemTag.tag_Small_Orange;
		ledCenterItems.Add (orange);

		for (int i = 0; i < 7; i++) {
			GameObject ledItem = (GameObject)Instantiate (Resources.Load ("Prefabs/LEDItem", typeof(GameObject)), new Vector2 (3.75f - i * 1.25f, -0.58f), Quaternion.identity);
			ledItem.GetComponent<Led> ().currentTag = Led.ItemTag.tag_Small_Coconut + i;
			ledCenterItems.Add (ledItem);
		}

		GameObject star = (GameObject)Instantiate (Resources.Load ("Prefabs/LEDItem", typeof(GameObject)), new Vector2 (-4.23f, -0.58f), Quaternion.identity);
		star.GetComponent<Led> ().currentTag = Led.ItemTag.tag_Big_Star;
		ledCenterItems.Add (star);

		for (int i = 0; i < 3; i++) {
			GameObject ledItem = (GameObject)Instantiate (Resources.Load ("Prefabs/LEDItem", typeof(GameObject)), new Vector2 (-4.23f, -0.22f + i), Quaternion.identity);
			ledItem.GetComponent<Led> ().currentTag = Led.ItemTag.tag_Small_Star + i;
			ledCenterItems.Add (ledItem);
		} 

		// Every lamp starts off; only the bell lamp at index 0 is relit as the first walk's
		// starting point.
		for (int i = 0; i < ledCenterItems.Count; i++) {
			GameObject ledItem = ledCenterItems [i];
			ledItem.GetComponent<Led> ().TurnOFF ();
		}

		bell.GetComponent<Led> ().TurnON ();
		currentTag = Led.ItemTag.tag_Small_Bell;


		// Bet button i and result lamp i share the tag tag_Bar + i, so GetResult's buttonIndex
		// selects both the stake and the lamp to light.
		for (int i = 0; i < 8; i++) {
			Button aButton = (Button)Instantiate (Resources.Load ("Prefabs/ButtonNewBet", typeof(Button)), new Vector2 (-3.5f + i, -3.3f), Quaternion.identity);
			aButton.transform.SetParent (hud_Canvas.transform);
			aButton.GetComponent<ButtonBetScript>().currentTag = Led.ItemTag.tag_Bar + i;
			arrayBetButtons.Add (aButton);

			GameObject newLed = (GameObject)Instantiate (Resources.Load ("Prefabs/LEDItem", typeof(GameObject)), new Vector2 (-3.5f + i, -2.1f), Quaternion.identity);
			newLed.GetComponent<Led>().currentTag = Led.ItemTag.tag_Bar + i;
			ledResultItems.Add (newLed);
			newLed.GetComponent<Led> ().TurnOFF ();
		}

		// Credit defaults to 500 on first launch; the saved value includes any unbanked winnings,
		// since ShowScore stores the sum.
		userPoint = PlayerPrefs.GetInt ("userPoint", 500);
		bestValue = PlayerPrefs.GetInt ("bestValue");
		ShowScore ();
		UpdateValue ();

		// Set to -1 so that the flip in the first Play makes the first walk run forward.
		rotationVec = -1;
		StartPlayGameServices ();

		RequestBanner ();
		RequestInterstitial ();
	}

	/// <summary>
	/// Stops a looping win sound, then banks pending winnings into credit and resets the win and
	/// multiplier displays to zero.
	/// </summary>
	public void UpdateValue ()
	{
		if (audioSource.loop) {
			audioSource.loop = false;
			audioSource.Stop ();
		}

		txtCredit.text = "" + userPoint;

		if (userBonusWin > 0) {
			userPoint += userBonusWin;
			userBonusWin = 0;
			txtBonusWin.text = "" + userBonusWin;
			txtCredit.text = "" + userPoint;
			txtResult.text = "0";
		}
	}

	public void btnPlayTouch ()
	{
		if (audioSource.loop) {
			audioSource.loop = false;
			audioSource.Stop ();
		}

		// A press during a walk or gamble only silences the win loop.
		if (isRunning || isBigSmall) {
			return;
		}

		// With a win pending, Play banks it instead of starting a round, so one press collects and
		// the next one plays.
		if (userBonusWin > 0) {
			UpdateValue ();
			return;
		}
		int totalBetValue = 0;
		for (int i = 0; i < arrayBetButtons.Count; i++) {
			Button aButton = arrayBetButtons [i];
			totalBetValue += aButton.GetComponent<ButtonBetScript> ().moneyValue;
		}

		// Bets marked by ResetBetValue are not charged here; otherwise credit must cover the whole
		// total, or the press is ignored with nothing changed.
		if (!isUserBet) {
			if (userPoint >= totalBetValue) {
				userPoint -= totalBetValue;
				txtCredit.text = "" + userPoint;
			} else {
				return;
			}
		} else {
		}

		// A zero bet total starts nothing and leaves isUserBet as it was.
		if (totalBetValue > 0) {
			ledCenter.GetComponent<Led> ().TurnOFF ();
			txtBonusWin.text = "0";

			for (int i = 0; i < ledCenterItems.Count; i++) {
				GameObject ledItem = ledCenterItems [i];
				ledItem.GetComponent<Led> ().TurnOFF ();
			}

			for (int i = 0; i < ledResultItems.Count; i++) {
				GameObject newLed = ledResultItems [i];
				newLed.GetComponent<Led> ().TurnOFF ();
			}


			isRunning = true;
			ShowSmallBig (false);
			txtResult.text = "0";


			GetNextTag ();


			// Alternates the walk direction every round.
			rotationVec = -rotationVec;
			ledCount = 0;
			// Four full laps of 24 plus the signed distance to the target. Example: forward from
			// tag value 0 to value 10 gives 96 + 10 = 106 steps, and 106 mod 24 = 10; backward
			// gives 96 - 10 = 86 steps, and 0 - 86 also wraps to 10.
			totalLedRun = 96 + rotationVec * ((int)nextTag - (int)currentTag);
			// Called once so the first step is taken on this frame; Update continues the walk.
			UpdateLedOn ();

			isUserBet = false;
		}
	}

	private void UpdateLedOn ()
	{
		if (ledCount < totalLedRun) {
			float speedLed = 0;
			// Step delay in milliseconds: the first nine steps slow from 200 to 120 (minus 10 per
			// step), the middle steps take 15, and the last five take 80 more each, e.g. 50 with
			// five steps left and 370 with one left, so the walk eases in and out.
			if (ledCount >= 9 && ledCount < totalLedRun - 5) {
				speedLed = 15f;
			} else if (ledCount < 9) {
				speedLed = 200 - ledCount * 10f;
			} else {
				speedLed = 450f - (totalLedRun - ledCount) * 80f;
			}

			speedLed /= 1000f;	
		
			// A step happens only once enough frame time has piled up, so there is at most one
			// step per frame.
			if (ledTimeON >= speedLed) {
				ledTimeON = 0;
				
				// The mid-run sound restarts only when nothing is playing; the start sound plays
				// on step 0, and six steps before the end the audio is cut for the end sound.
				if (ledCount >= 5 && ledCount < totalLedRun - 6 && !audioSource.isPlaying) {
					audioSource.PlayOneShot (runMidSound);
				} else if (ledCount == 0) {
					audioSource.PlayOneShot (runStartSound);
				} else if (ledCount == totalLedRun - 6) {
					audioSource.Stop ();
					audioSource.PlayOneShot (runEndSound);
				}

				++ledCount;

				// Steps wrap around the ring between tag_Small_Bell and tag_Big_Apple4, the lowest
				// and highest tags on it.
				currentTag = currentTag + rotationVec;
				if (currentTag > Led.ItemTag.tag_Big_Apple4) {
					currentTag = Led.ItemTag.tag_Small_Bell;
				} else if (currentTag < Led.ItemTag.tag_Small_Bell) {
					currentTag = Led.ItemTag.tag_Big_Apple4;
				}
				
				GameObject ledItem = ledCenterItems [(int)currentTag];
				ledItem.GetComponent<Led> ().AnimationRun ();
			} else {
				ledTimeON += Time.deltaTime;
			}
		}

		// Doubling ledCount makes this landing block run only once per round.
		if (ledCount == totalLedRun) {
			ledCount *= 2;

			// The walk lands exactly on nextTag, whatever the stepping arithmetic left in
			// currentTag.
			currentTag = nextTag;
			GameObject ledItem = ledCenterItems [(int)currentTag];
			ledItem.GetComponent<Led> ().TurnON ();


			// Change, bar and big-apple landings leave isRunning set, so the GetResult below pays
			// this lamp without ending the round, and their coroutines end it later; any other
			// lamp ends the round here.
			if (currentTag == Led.ItemTag.tag_Change || currentTag == Led.ItemTag.tag_Change2) {
				audioSource.PlayOneShot (changeSound);
				StartCoroutine (ChangeHuXiShot (1.0f));
			} else if (currentTag == Led.ItemTag.tag_Big_Bar || currentTag == Led.ItemTag.tag_Small_Bar) {
				audioSource.PlayOneShot (barAnimationSound);
				barAnimationCount = 0;
				StartCoroutine (AnimationBarRun (0.2f));
			} else if (currentTag == Led.ItemTag.tag_Big_Apple) {
				audioSource.PlayOneShot (barAnimationSound);
				StartCoroutine (AnimationAppleRun (0.5f));
			} else {
				isRunning = false;
			}
			GetResult ();
		}
	}

	/// <summary>
	/// With barAnimationCount reset to 0, calls one to three flash the whole ring at 1 s intervals;
	/// the fourth relights the bar lamp and starts 3 or 4 shots.
	/// </summary>
	private IEnumerator AnimationBarRun (float delayTime)
	{
		yield return new WaitForSeconds (delayTime);

		barAnimationCount++;
		if (barAnimationCount == 4) {
			GameObject ledItem = ledCenterItems [(int)currentTag];
			ledItem.GetComponent<Led> ().TurnON ();

			shotCount = UnityEngine.Random.Range (3, 5);

			// Each shot must land on a different lamp from the one currently lit.
			while (currentTag == nextTag)
				GetNextTag ();

			audioSource.PlayOneShot (shotSound);

			StartCoroutine (Shot (1.5f));
		} else {
			for (int i = 0; i < ledCenterItems.Count; i++) {
				GameObject ledItem = ledCenterItems [i];
				ledItem.GetComponent<Led> ().AnimationRun ();
			}

			StartCoroutine (AnimationBarRun (1.0f));
		}
	}

	/// <summary>
	/// currentTag already equals nextTag at the start, so this lights one more lamp every 0.1 s in
	/// the walk direction until it comes back round, a full lap of 24 steps.
	/// </summary>
	private IEnumerator AnimationAppleRun (float delayTime)
	{
		yield return new WaitForSeconds (delayTime);

		currentTag = currentTag + rotationVec;
		if (currentTag > Led.ItemTag.tag_Big_Apple4) {
			currentTag = Led.ItemTag.tag_Small_Bell;
		} else if (currentTag < Led.ItemTag.tag_Small_Bell) {
			currentTag = Led.ItemTag.tag_Big_Apple4;
		}

		GameObject ledApple = ledCenterItems [(int)currentTag];
		ledApple.GetComponent<Led> ().TurnON ();

		if (currentTag == nextTag) {
			// Turns off the lap's lamps except index 5, then starts 3 or 4 shots.
			for (int i = 0; i < ledCenterItems.Count; i++) {
				if (i != 5) {
					GameObject ledItem = ledCenterItems [i];
					ledItem.GetComponent<Led> ().TurnOFF ();
				}
			}

			shotCount = UnityEngine.Random.Range (3, 5);

			while (currentTag == nextTag)
				GetNextTag ();

			audioSource.PlayOneShot (shotSound);
			StartCoroutine (Shot (1.5f));
		} else {
			StartCoroutine (AnimationAppleRun (0.1f));
		}
	}

	/// <summary>
	/// Draws 0 to 3: 0 or 1 (half the time) ends the round through Xi, 2 fires exactly three shots,
	/// and 3 runs the Hu flash sequence.
	/// </summary>
	private IEnumerator ChangeHuXiShot (float time)
	{
		yield return new WaitForSeconds (time);

		int shotValue = Random.Range (0, 4);
		if (shotValue < 2) {
			audioSource.PlayOneShot (xiSound);
			StartCoroutine (Xi (1.0f));
		} else if (shotValue == 2) {
			while (currentTag == nextTag)
				GetNextTag ();
			shotCount = 3;
			audioSource.PlayOneShot (shotSound);
			StartCoroutine (Shot (1.5f));
		} else {
			// Hu
			audioSource.PlayOneShot (huSound);
			huCount = 6;
			StartCoroutine (Hu (0.35f));
		}
	}

	/// <summary>
	/// Ends the round on the Change lamp, which GetResult maps to multiplier 0 and no bet button,
	/// so nothing is added.
	/// </summary>
	private IEnumerator Xi (float delayTime)
	{
		yield return new WaitForSeconds (delayTime);
		isRunning = false;
		GetResult ();
	}

	private IEnumerator LastShot (float delayTime)
	{
		yield return new WaitForSeconds (delayTime);
		isRunning = false;
		GetResult ();
	}

	private IEnumerator Shot (float delayTime)
	{
		yield return new WaitForSeconds (delayTime);
		// Lamps lit by earlier shots are not turned off, so every shot target stays lit.
		shotCount--;

		currentTag = nextTag;
		// On the last shot, LastShot clears isRunning after 1.9 s and pays this lamp in its
		// GetResult call, with the end-of-round effects. Earlier shots are paid here.
		if (shotCount == 0) { // if last shot->turn off
			StartCoroutine (LastShot (1.9f));
		}
		GameObject ledNext = ledCenterItems [(int)currentTag];
		ledNext.GetComponent<Led> ().TurnON ();

		if (shotCount > 0) {
			GetResult ();

			while (currentTag == nextTag)
				GetNextTag ();
			
			audioSource.PlayOneShot (shotSound);
			// Later shots are spaced 1.9 s apart, the same delay that LastShot waits.
			StartCoroutine (Shot (1.9f));
		}
	}

	/// <summary>
	/// Flashes six random ring lamps 0.35 s apart while huCount counts down from 6, then lands on
	/// Big 77, Big Star or Big Watermelon with equal chance and ends the round there.
	/// </summary>
	private IEnumerator Hu (float delayTime)
	{
		yield return new WaitForSeconds (delayTime);
		if (huCount == 0) {
			int huValue = UnityEngine.Random.Range (0, 3);
			if (huValue == 0) {
				nextTag = Led.ItemTag.tag_Big_77;
			} else if (huValue == 1) {
				nextTag = Led.ItemTag.tag_Big_Star;
			} else {
				nextTag = Led.ItemTag.tag_Big_Watermelon;
			}
			currentTag = nextTag;
			isRunning = false;
			GameObject ledNext = ledCenterItems [(int)currentTag];
			ledNext.GetComponent<Led> ().TurnON ();
			GetResult ();
		} else {
			huCount--;
			int centerTag = UnityEngine.Random.Range (0, 24);
			GameObject ledItem = ledCenterItems [centerTag];
			ledItem.GetComponent<Led> ().AnimationRun ();
			StartCoroutine (Hu (0.35f));
		}
	}

	private void GetResult ()
	{
		ledCenter.GetComponent<Led> ().TurnON ();

		// The multiplier is 2 for any tag not listed below. randomMul is 0 with chance 3/5, 1 with
		// 1/5 and 2 with 1/5, so the big watermelon, 77 and star tags pay 20, 30 or 40, and the
		// big orange, coconut and bell tags pay 10, 15 or 20.
		int moneyMulValue = 2;
		int randomMul = UnityEngine.Random.Range (0, 5);
		if (randomMul < 3)
			randomMul = 0;
		else if (randomMul < 4)
			randomMul = 1;
		else
			randomMul = 2;
		if (currentTag == Led.ItemTag.tag_Big_Apple ||
		    currentTag == Led.ItemTag.tag_Big_Apple2 ||
		    currentTag == Led.ItemTag.tag_Big_Apple3 ||
		    currentTag == Led.ItemTag.tag_Big_Apple4) {
			moneyMulValue = 5;
		} else if (currentTag == Led.ItemTag.tag_Big_Bar) {
			moneyMulValue = 100;
		} else if (currentTag == Led.ItemTag.tag_Small_Bar) {
			moneyMulValue = 50;
		} else if (currentTag == Led.ItemTag.tag_Big_Watermelon || 
			currentTag == Led.ItemTag.tag_Big_77 ||
			currentTag == Led.ItemTag.tag_Big_Star) {
			moneyMulValue = (int)(20 * (1 + randomMul / 2.0f));
		} else if (currentTag == Led.ItemTag.tag_Big_Orange || 
			currentTag == Led.ItemTag.tag_Big_Orange2 ||
			currentTag == Led.ItemTag.tag_Big_Coconut || 
			currentTag == Led.ItemTag.tag_Big_Coconut2 ||
			currentTag == Led.ItemTag.tag_Big_Bell ||
			currentTag == Led.ItemTag.tag_Big_Bell2) {
			moneyMulValue = (int)(10 * (1 + randomMul / 2.0f));
		} else if (currentTag == Led.ItemTag.tag_Change || currentTag == Led.ItemTag.tag_Change2) {
			moneyMulValue = 0;
		} else {
		}

		int moneyBonusValue = 0;
		// Maps the lamp's symbol to the bet button for that symbol; a tag with no case here, such
		// as Change, adds nothing. Example: Big 77 with randomMul 1 and a stake of 3 on button 1
		// adds 30 × 3 = 90.
		int buttonIndex = -1;
		if (currentTag == Led.ItemTag.tag_Big_Bar || currentTag == Led.ItemTag.tag_Small_Bar) {
			buttonIndex = 0;
		} else if (currentTag == Led.ItemTag.tag_Big_77 || currentTag == Led.ItemTag.tag_Small_77) {
			buttonIndex = 1;
		} else if (currentTag == Led.ItemTag.tag_Big_Star || currentTag == Led.ItemTag.tag_Small_Star) {
			buttonIndex = 2;
		} else if (currentTag == Led.ItemTag.tag_Big_Watermelon || currentTag == Led.ItemTag.tag_Small_Watermelon) {
			buttonIndex = 3;
		} else if (currentTag == Led.ItemTag.tag_Big_Bell || currentTag == Led.ItemTag.tag_Big_Bell2 || currentTag == Led.ItemTag.tag_Small_Bell) {
			buttonIndex = 4;
		} else if (currentTag == Led.ItemTag.tag_Big_Coconut || currentTag == Led.ItemTag.tag_Big_Coconut2 || currentTag == Led.ItemTag.tag_Small_Coconut) {
			buttonIndex = 5;
		} else if (currentTag == Led.ItemTag.tag_Big_Orange || currentTag == Led.ItemTag.tag_Big_Orange2 || currentTag == Led.ItemTag.tag_Small_Orange) {
			buttonIndex = 6;
		} else if (currentTag == Led.ItemTag.tag_Big_Apple || currentTag == Led.ItemTag.tag_Big_Apple2 || currentTag == Led.ItemTag.tag_Big_Apple3 || currentTag == Led.ItemTag.tag_Big_Apple4 || currentTag == Led.ItemTag.tag_Small_Apple) {
			buttonIndex = 7;
		}
		if (buttonIndex >= 0) {
			Button aButton = arrayBetButtons [buttonIndex];
			moneyBonusValue = aButton.GetComponent<ButtonBetScript> ().moneyValue;

			GameObject newLed = ledResultItems [buttonIndex];
			newLed.GetComponent<Led> ().TurnON ();
		}

		// Adds to whatever was already won this round, so a chain of shots accumulates.
		userBonusWin += moneyMulValue * moneyBonusValue;
		txtBonusWin.text = "" + userBonusWin;
		txtResult.text = "" + moneyMulValue;

		// End-of-round work runs only once isRunning is cleared: a one-in-six chance of an
		// interstitial, a looping random win sound and the Big/Small buttons when anything was
		// won, then the score is saved.
		if (!isRunning) {
			if (UnityEngine.Random.Range (0, 6) == 1) {
				ShowInterstitialAds();
			}

			if (userBonusWin > 0) {
				audioSource.loop = true;

				int randomAudio = UnityEngine.Random.Range (0, 4);
				if (randomAudio == 0) {
					audioSource.clip = winSound1;
				} else if (randomAudio == 1) {
					audioSource.clip = winSound2;
				} else if (randomAudio == 2) {
					audioSource.clip = winSound3;
				} else {
					audioSource.clip = winSound4;
				}
				audioSource.Play ();
				ShowSmallBig(true);
			} else {
			}

			if (currentScore < userPoint + userBonusWin) {
				currentScore = userPoint + userBonusWin;
			}

			ShowScore ();
		}
	}

	/// <summary>
	/// Stores credit plus unbanked winnings as the saved credit, so a restart banks them, and
	/// raises the saved best. At a zero total, Insert and Play swap places and isInsertShow blocks
	/// ResetBetValue until ButtonInsertTouch swaps them back.
	/// </summary>
	private void ShowScore ()
	{
		txtBonusWin.text = "" + userBonusWin;
		txtCredit.text = "" + userPoint;
		
		
		PlayerPrefs.SetInt ("userPoint", userBonusWin + userPoint);
		if (userBonusWin + userPoint > bestValue) {
			bestValue = userBonusWin + userPoint;
			PlayerPrefs.SetInt ("bestValue", bestValue);
		}


		if (userBonusWin + userPoint == 0) {
      Vector3 pos = btnInsert.transform.localPosition;
      btnInsert.transform.localPosition = btnPlay.transform.localPosition;
      btnPlay.transform.localPosition = pos;

			isInsertShow = true;
		}
	}

	/// <summary>
	/// Draws one of 188 equally likely rows. Weights out of 188: Big Bar and Small Bar 1 each; Big
	/// 77, Big Star and Big Watermelon 4 each; each big bell, coconut, orange and apple variant 6
	/// (five low rows plus one from 148 to 157); each small symbol 12; rows 158 to 172 give Change
	/// and rows 173 to 187 give Change2, 15 each.
	/// </summary>
	public void GetNextTag ()
	{
		int randomRow = UnityEngine.Random.Range (0, 188);
		switch (randomRow) {
		case 0:
			nextTag = Led.ItemTag.tag_Big_Bar;
			break;
		case 1:
			nextTag = Led.ItemTag.tag_Small_Bar;
			break;
		case 2:
		case 3:
		case 4:
		case 5:
			nextTag = Led.ItemTag.tag_Big_77;
			break;
		case 6:
		case 7:
		case 8:
		case 9:
			nextTag = Led.ItemTag.tag_Big_Star;
			break;
		case 10:
		case 11:
		case 12:
		case 13:
			nextTag = Led.ItemTag.tag_Big_Watermelon;
			break;
		case 14:
		case 15:
		case 16:
		case 17:
		case 18:
		case 148:
			nextTag = Led.ItemTag.tag_Big_Bell;
			break;
		case 19:
		case 20:
		case 21:
		case 22:
		case 23:
		case 149:
			nextTag = Led.ItemTag.tag_Big_Bell2;
			break;
		case 24:
		case 25:
		case 26:
		case 27:
		case 28:
		case 150:
			nextTag = Led.ItemTag.tag_Big_Coconut;
			break;
		case 29:
		case 30:
		case 31:
		case 32:
		case 33:
		case 151:
			nextTag = Led.ItemTag.tag_Big_Coconut2;
			break;
		case 34:
		case 35:
		case 36:
		case 37:
		case 38:
		case 152:
			nextTag = Led.ItemTag.tag_Big_Orange;
			break;
		case 39:
		case 40:
		case 41:
		case 42:
		case 43:
		case 153:
			nextTag = Led.ItemTag.tag_Big_Orange2;
			break;
		case 44:
		case 45:
		case 46:
		case 47:
		case 48:
		case 154:
			nextTag = Led.ItemTag.tag_Big_Apple;
			break;
		case 49:
		case 50:
		case 51:
		case 52:
		case 53:
		case 155:
			nextTag = Led.ItemTag.tag_Big_Apple2;
			break;
		case 54:
		case 55:
		case 56:
		case 57:
		case 58:
		case 156:
			nextTag = Led.ItemTag.tag_Big_Apple3;
			break;
		case 59:
		case 60:
		case 61:
		case 62:
		case 63:
		case 157:
			nextTag = Led.ItemTag.tag_Big_Apple4;
			break;
		case 64:
		case 65:
		case 66:
		case 67:
		case 68:
		case 69:
		case 70:
		case 71:
		case 72:
		case 73:
		case 74:
		case 75:
			nextTag = Led.ItemTag.tag_Small_Apple;
			break;
		case 76:
		case 77:
		case 78:
		case 79:
		case 80:
		case 81:
		case 82:
		case 83:
		case 84:
		case 85:
		case 86:
		case 87:
			nextTag = Led.ItemTag.tag_Small_Orange;
			break;
		case 88:
		case 89:
		case 90:
		case 91:
		case 92:
		case 93:
		case 94:
		case 95:
		case 96:
		case 97:
		case 98:
		case 99:
			nextTag = Led.ItemTag.tag_Small_Coconut;
			break;
		case 100:
		case 101:
		case 102:
		case 103:
		case 104:
		case 105:
		case 106:
		case 107:
		case 108:
		case 109:
		case 110:
		case 111:
			nextTag = Led.ItemTag.tag_Small_Bell;
			break;
		case 112:
		case 113:
		case 114:
		case 115:
		case 116:
		case 117:
		case 118:
		case 119:
		case 120:
		case 121:
		case 122:
		case 123:
			nextTag = Led.ItemTag.tag_Small_Watermelon;
			break;
		case 124:
		case 125:
		case 126:
		case 127:
		case 128:
		case 129:
		case 130:
		case 131:
		case 132:
		case 133:
		case 134:
		case 135:
			nextTag = Led.ItemTag.tag_Small_Star;
			break;
		case 136:
		case 137:
		case 138:
		case 139:
		case 140:
		case 141:
		case 142:
		case 143:
		case 144:
		case 145:
		case 146:
		case 147:
			nextTag = Led.ItemTag.tag_Small_77;
			break;	
		default:
			if (randomRow < 173) {
				nextTag = Led.ItemTag.tag_Change;
			} else {
				nextTag = Led.ItemTag.tag_Change2;
			}
			break;
		}
	}

	/// <summary>
	/// Shows the Big and Small buttons by moving them to local y 0.1, or hides them at y -6.1,
	/// keeping their x and z.
	/// </summary>
	private void ShowSmallBig(bool isVal) {
		Vector3 vecBig = btnBig.transform.localPosition;
		Vector3 vecSmall = btnSmall.transform.localPosition;
		if (isVal) {
			vecBig.y = vecSmall.y = 0.1f;
		}
		else {
			vecBig.y = vecSmall.y = -6.1f;
		}
		btnBig.transform.localPosition = vecBig;
		btnSmall.transform.localPosition = vecSmall;
	}

	/// <summary>
	/// Banks pending winnings, hides the gamble buttons, resets every bet button and marks the bets
	/// as user-placed, so the next Play does not deduct the total.
	/// </summary>
	public void ResetBetValue ()
	{
		if (isInsertShow) {
			return;
		}

		userPoint += userBonusWin;
		userBonusWin = 0;
		ShowScore ();

		ShowSmallBig (false);

		isUserBet = true;

		for (int i = 0; i < arrayBetButtons.Count; i++) {
			Button aButton = arrayBetButtons [i];
			aButton.GetComponent<ButtonBetScript> ().ResetValue ();
		}
	}

	public void ButtonSmallTouch() {
		if (audioSource.loop) {
			audioSource.loop = false;
			audioSource.Stop ();
		}

		// Gambling needs pending winnings and nothing animating; any press also silences the win
		// loop.
		if (userBonusWin > 0 && !isRunning && !isBigSmall) {
			isBigSelected = false;
			BigSmallStart();		
		}
	}

	public void ButtonBigTouch() {
		if (audioSource.loop) {
			audioSource.loop = false;
			audioSource.Stop ();
		}
		if (userBonusWin > 0 && !isRunning && !isBigSmall) {
			isBigSelected = true;
			BigSmallStart();
		}
	}

	/// <summary>
	/// Clears the result lamps and draws the outcome up front; the animation only plays it out.
	/// </summary>
	private void BigSmallStart() {
		for (int i = 0; i < ledResultItems.Count; i++) {
			GameObject newLed = ledResultItems[i];
			newLed.GetComponent<Led> ().TurnOFF ();
		}

		audioSource.PlayOneShot (bigSmallSound);
		bigSmallCount = 20;
		bigSmallResult = UnityEngine.Random.Range (0, 2);
		StartCoroutine (BigSmall (0.12f));
		isBigSmall = true;
	}

	/// <summary>
	/// Each tick decrements bigSmallCount and lights lamps 1 and 2 on odd counts, or lamps 5 and 6
	/// on even counts. The next delay grows from 0.112 s up to 0.148 s, so the flashing slows down.
	/// </summary>
	private IEnumerator BigSmall (float delayTime) {
		yield return new WaitForSeconds (delayTime);
		bigSmallCount --;
		// With result 0 it runs 20 ticks and stops after count 1, leaving lamps 1 and 2 lit; with
		// result 1 it stops after count 2, leaving lamps 5 and 6 lit.
		if (bigSmallCount - bigSmallResult > 0) {
			if (bigSmallCount % 2 == 1) {
				GameObject led1 = ledResultItems[1];
				led1.GetComponent<Led> ().TurnON ();
				GameObject led2 = ledResultItems[2];
				led2.GetComponent<Led> ().TurnON ();
				GameObject led3 = ledResultItems[5];
				led3.GetComponent<Led> ().TurnOFF ();
				GameObject led4 = ledResultItems[6];
				led4.GetComponent<Led> ().TurnOFF ();
			}
			else {
				GameObject led1 = ledResultItems[1];
				led1.GetComponent<Led> ().TurnOFF ();
				GameObject led2 = ledResultItems[2];
				led2.GetComponent<Led> ().TurnOFF ();
				GameObject led3 = ledResultItems[5];
				led3.GetComponent<Led> ().TurnON ();
				GameObject led4 = ledResultItems[6];
				led4.GetComponent<Led> ().TurnON ();
			}
			StartCoroutine (BigSmall (0.15f - bigSmallCount * 0.002f));
		}
		else {
			// A correct guess doubles the win and keeps the gamble buttons up for another try; a
			// wrong guess loses it all and hides them.
			if (bigSmallResult == 0 && isBigSelected) {
				userBonusWin *= 2;
			}
			else if (bigSmallResult == 1 && !isBigSelected) {
				userBonusWin *= 2;
			}
			else {
				userBonusWin = 0;
				ShowSmallBig (false);
			}
			txtBonusWin.text = "" + userBonusWin;
			ShowScore();
			isBigSmall = false;
			
		}
	}

	/// <summary>
	/// Refills credit to 500, saves it and swaps Insert and Play back, undoing the swap ShowScore
	/// made at a zero total.
	/// </summary>
	public void ButtonInsertTouch() {
    isInsertShow = false;
    ShowInterstitialAds();

		userPoint = 500;
		PlayerPrefs.SetInt ("userPoint", userPoint);
		txtCredit.text = ""+userPoint;
		Vector3 pos = btnInsert.transform.localPosition;
		btnInsert.transform.localPosition = btnPlay.transform.localPosition;
		btnPlay.transform.localPosition = pos;
	}

	/// <summary>
	/// Opens the more-games panel only when XMLParse has games, and disables HUD clicks underneath.
	/// isLoadMore makes the buttons get built once: one per game, stacked 1.075 apart upward from y
	/// -2.42, plus a header button above the last one.
	/// </summary>
	public void ButtonMoreGameTouch() {
		if (isRunning)
			return;
		bool isLoadMore = GetComponent<XMLParse> ().isLoadMore;
		if (GetComponent<XMLParse> ().games.Count > 0) {
			hud_Canvas.GetComponent<GraphicRaycaster>().enabled = false;

			Vector3 newPos = more_Canvas.transform.localPosition;
			newPos.y = 0;
			more_Canvas.transform.localPosition = newPos;

			if (!isLoadMore) {
				GetComponent<XMLParse> ().isLoadMore = true;

				int count = GetComponent<XMLParse> ().games.Count;
				for (int i = 0; i <= count; i++) {
					Button aNode = (Button)Instantiate (Resources.Load ("Prefabs/ButtonMore", typeof(Button)), new Vector3 (0, -2.42f + 1.075f * i, -1f), Quaternion.identity);
					aNode.transform.SetParent (more_Canvas.transform);
					if (i < count) {
						Dictionary <string, string> XMLData = GetComponent<XMLParse> ().games [i];

						aNode.GetComponent<ButtonMoreScript>().ShowData (XMLData);
					} 
					else {
						aNode.GetComponent<ButtonMoreScript>().ShowHeader();
					}
				}
			}
		}
	}

	/// <summary>
	/// Moves the panel back down to y -8.6 and re-enables HUD clicks.
	/// </summary>
	public void CancelMoreTouch() {
		hud_Canvas.GetComponent<GraphicRaycaster>().enabled = true;

		Vector3 newPos = more_Canvas.transform.localPosition;
		newPos.y = -8.6f;
		more_Canvas.transform.localPosition = newPos;
	}
}
