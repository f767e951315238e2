/*
 * Shows or hides one sprite light by setting its SpriteRenderer alpha: fully on, fully off, or a
 * one-second fade from on to off. AnimationRun starts the fade and Update advances it each frame
 * until it ends; TurnON and TurnOFF stop any fade in progress.
 */
using UnityEngine;

public class Led : MonoBehaviour {
	public enum ItemTag
	{
		tag_Small_Bell,
		tag_Big_Orange,
		tag_Big_Bell,
		tag_Small_Bar,
		tag_Big_Bar,
		tag_Big_Apple,
		tag_Small_Apple,
		tag_Big_Coconut,
		tag_Big_Watermelon,
		tag_Small_Watermelon,
		tag_Change,
		tag_Big_Apple2,
		tag_Small_Orange,
		tag_Big_Orange2,
		tag_Big_Bell2,
		tag_Small_77,
		tag_Big_77,
		tag_Big_Apple3,
		tag_Small_Coconut,
		tag_Big_Coconut2,
		tag_Big_Star,
		tag_Small_Star,
		tag_Change2,
		tag_Big_Apple4,
		tag_Bar,
		tag_77,
		tag_Star,
		tag_Watermelon,
		tag_Bell,
		tag_Coconut,
		tag_Orange,
		tag_Apple
	};
	
	public ItemTag currentTag;
	
	private bool isRunning = false;
	private float timeRunning = 0;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if (isRunning)
		{
			// Alpha is one minus the seconds since AnimationRun: after 0.25 s it is 0.75, and past
			// one second it clamps to 0 and the fade stops.
			float dt = Time.time - timeRunning;
			if (dt > 1)
			{
				isRunning = false;
				dt = 1;
			}
			var clr = this.gameObject.GetComponent<SpriteRenderer>().color;
			clr.a = 1-dt;
			this.gameObject.GetComponent<SpriteRenderer>().color = clr;
		}
	}
	
	public void TurnON()
	{
		// Clearing the flag keeps Update from overwriting this alpha on the next frame.
		isRunning = false;
		var clr = this.gameObject.GetComponent<SpriteRenderer>().color;
		clr.a = 1;
		this.gameObject.GetComponent<SpriteRenderer>().color = clr;
	}
	
	public void TurnOFF()
	{
		isRunning = false;
		var clr = this.gameObject.GetComponent<SpriteRenderer>().color;
		clr.a = 0;
		this.gameObject.GetComponent<SpriteRenderer>().color = clr;
	}
	
	public void AnimationRun()
	{
		TurnON();
		timeRunning = Time.time;
		isRunning = true;
	}
}
