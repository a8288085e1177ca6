/*
 * Plays the entrance animation of a reward dialog and counts up the coin amount. Awake hides every
 * part by scaling it to zero, parks the dialog above the screen and starts AnimateReward. That
 * coroutine drops the dialog in with a small bounce, then pops the glow, gold icon, label, coins
 * text and button in turn using GoKit tweens. WaitForSeconds paces each step. Partway through it
 * launches CountUpReward, which reads either the daily gift or the video reward from the game
 * stats, depending on isDailyReward.
 */
using UnityEngine;
using System.Collections;

public class RewardAnimation : MonoBehaviour
{
    public gartaren.eleven.ludo.GameManager _gameManager;
	public GameObject dialogBox;
	public Transform dialogBoxTrans;
	public UILabel rewardLabel;
	public GameObject glowGroup;
	public GameObject getItButton;
	public GameObject goldIcon;
	public GameObject coinsTextObject;
	public GameObject backButton;
    public bool isDailyReward = false;

	/// <summary>
	/// Awake sets animTimerHalf equal to animTimer, so every step here lasts 0.2 seconds.
	/// </summary>
	private float animTimerHalf;
	private float animTimer = 0.2f;

	private Vector3 vectorZero = Vector3.zero;
	/// <summary>
	/// The dialog starts 1500 units up, overshoots to -30 and then settles at zero.
	/// </summary>
	private Vector3 vectorTop = new Vector3 (0, 1500, 0);
	private Vector3 vectorInter = new Vector3 (0, -30, 0);
	private Vector3 vectorOne = new Vector3 (1, 1, 1);
	private Vector3 vectorMidScale = new Vector3 (1.2f, 1.2f, 1.2f);
	/// <summary>
	/// The button's final scale is 0.6 in x and y, not full size.
	/// </summary>
	private Vector3 vector06 = new Vector3 (0.6f, 0.6f, 1);
	void Awake ()
	{
		// animTimerHalf must be set before the animation starts, because AnimateReward reads it.
		animTimerHalf = animTimer;
		PlayerRewardAnimation ();
	}

	public void PlayerRewardAnimation ()
	{
		
		dialogBoxTrans.localPosition = vectorTop;
		rewardLabel.transform.localScale = vectorZero;
		glowGroup.transform.localScale = vectorZero;
		getItButton.transform.localScale = vectorZero;
		goldIcon.transform.localScale = vectorZero;
		coinsTextObject.transform.localScale = vectorZero;
		backButton.SetActive (false);
		StartCoroutine (AnimateReward ());

	}

	IEnumerator AnimateReward ()
	{
		
		Transform trans = dialogBox.transform;
		// Moving to -30 first and then to zero (after the wait) produces the drop-and-settle
		// bounce.
		trans.localPositionTo(animTimer, vectorInter);

		yield return new WaitForSeconds (animTimer);

		trans.localPositionTo(animTimerHalf, vectorZero);

		yield return new WaitForSeconds (animTimerHalf);

		trans = glowGroup.transform;
        ScaleTweenProperty scaleProperty = new ScaleTweenProperty (vectorOne);
        GoTweenConfig config = new GoTweenConfig(); 
            config.addTweenProperty(scaleProperty);
        GoTween tween = new GoTween(trans, animTimer, config); 
            Go.addTween(tween);
		yield return new WaitForSeconds (animTimerHalf);

		trans = goldIcon.transform;
		// The gold icon grows to 1.2 and then shrinks back to 1, giving a brief pop.
		scaleProperty = new ScaleTweenProperty (vectorMidScale);
        config = new GoTweenConfig(); 
            config.addTweenProperty(scaleProperty);
        tween = new GoTween(trans, animTimerHalf, config); 
            Go.addTween(tween);
		yield return new WaitForSeconds (animTimerHalf);

		scaleProperty = new ScaleTweenProperty (vectorOne);
        config = new GoTweenConfig(); 
            config.addTweenProperty(scaleProperty);
        tween = new GoTween(trans, animTimerHalf, config); 
            Go.addTween(tween);
		yield return new WaitForSeconds (animTimerHalf);

		trans = rewardLabel.transform;
		scaleProperty = new ScaleTweenProperty (vectorOne);
        config = new GoTweenConfig(); 
            config.addTweenProperty(scaleProperty);
        tween = new GoTween(trans, animTimer, config); 
            Go.addTween(tween);

		// The count-up runs as a separate coroutine, in parallel with the label's scale tween and
		// the later steps.
		StartCoroutine (CountUpReward ());
		yield return new WaitForSeconds (animTimer);

		trans = coinsTextObject.transform;
		scaleProperty = new ScaleTweenProperty (vectorOne);
        config = new GoTweenConfig(); 
            config.addTweenProperty(scaleProperty);
        tween = new GoTween(trans, animTimer, config); 
            Go.addTween(tween);
		yield return new WaitForSeconds (animTimerHalf);

		trans = getItButton.transform;
		scaleProperty = new ScaleTweenProperty (vector06);
        config = new GoTweenConfig(); 
            config.addTweenProperty(scaleProperty);
        tween = new GoTween(trans, animTimer, config); 
            Go.addTween(tween);
		yield return new WaitForSeconds (animTimerHalf);

	}

	IEnumerator CountUpReward ()
	{
        int reward = 0;
        // isDailyReward chooses which stats amount is counted: dailyGift or videoReward.
        if(isDailyReward)
        {
            reward = _gameManager._stats.dailyGift;
        }
        else
        {
            reward = _gameManager._stats.videoReward;
        }
        
		int count = 0;
		// Counts in steps of 10, capped at the reward, so 25 shows 10, 20 and then 25. A reward of
		// zero or less leaves the label untouched. Each step waits at least a frame.
		while (count < reward) {
			count = System.Math.Min (count + 10, reward);
			rewardLabel.text = "" + count;
			yield return new WaitForSeconds (0.01f);
		}
	}
}
