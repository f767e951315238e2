/*
 * A bet button for one item that moves points from the scene GameScript's userPoint into this
 * button's bet, one per step up to 99. Pressing clears earlier bets unless the player has already
 * bet this round. A tap adds one step on release, while holding longer than half a second adds a
 * step every frame. Presses are ignored while the game is running or in big/small mode.
 */
using UnityEngine;
using UnityEngine.UI;
using static Led;

public class ButtonBetScript : MonoBehaviour
{
	public ItemTag currentTag;
	public int moneyValue;
	public Text txtMoney;
	bool isTouchDown;
	bool isTouchUp;
	float timeHold;
	AudioSource audioSource;
	public AudioClip betSound1;

	void Start ()
	{
		audioSource = GetComponent<AudioSource> ();
	}

	void Update ()
	{
		if (isTouchUp)
			return;

		if (isTouchDown) {
			if (Time.time - timeHold < 0.5f)
				return;
			else {
				UpdateValue ();
			}
		}
	}

	public void ButtonBetTouchDown ()
	{
		if (FindObjectOfType<GameScript> ().isRunning || FindObjectOfType<GameScript> ().isBigSmall)
			return;
		
		timeHold = Time.time;

		isTouchUp = false;
		isTouchDown = true;

		FindObjectOfType<GameScript> ().UpdateValue ();
		if (!FindObjectOfType<GameScript> ().isUserBet)
			FindObjectOfType<GameScript> ().ResetBetValue ();
	}

	public void ButtonBetTouchUp ()
	{
		if (FindObjectOfType<GameScript> ().isRunning || FindObjectOfType<GameScript> ().isBigSmall)
			return;
		
		isTouchUp=true;

		if (isTouchDown) {
			UpdateValue ();
		}
		
		isTouchDown = false;
	}

	void UpdateValue ()
	{
		audioSource.PlayOneShot (betSound1);

		// If the pool is empty or the bet is already 99, nothing changes, but the sound still
		// plays.
		if (moneyValue < 99 && FindObjectOfType<GameScript> ().userPoint > 0) {
			moneyValue = moneyValue + 1;
			FindObjectOfType<GameScript> ().userPoint = FindObjectOfType<GameScript> ().userPoint - 1;
			FindObjectOfType<GameScript> ().UpdateValue();
			FindObjectOfType<GameScript> ().isUserBet = true;
			txtMoney.text = string.Empty + moneyValue;
		}
	}

	public void ResetValue ()
	{
		moneyValue = 0;
		txtMoney.text = string.Empty + moneyValue;
	}
}
