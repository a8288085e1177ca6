/*
 * Fills one log row with a team colour swatch and a text line, both set together by SetLogValues.
 */
using UnityEngine;

public class LogHandler : MonoBehaviour
{
	public UI2DSprite playerTeamColor;
	public UILabel playerRoll;

	public void SetLogValues (Color teamColor, string logValue)
	{
		playerTeamColor.color = teamColor;
		playerRoll.text = logValue;
	}

}
