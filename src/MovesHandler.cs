/*
 * Loads four integer lists, one per team colour, from the Resources text assets blueMoves,
 * redMoves, greenMoves and yellowMoves. Each asset holds one integer per line. Init runs from
 * Start and rebuilds every list from scratch, so earlier contents are dropped.
 */
using UnityEngine;
using System.Collections.Generic;

public class MovesHandler : MonoBehaviour
{
	public List<int> blueMoves;
	public List<int> redMoves;
	public List<int> greenMoves;
	public List<int> yellowMoves;

	void Start ()
	{
		Init ();
	}

	private void Init ()
	{

		blueMoves = new List<int> ();
		redMoves = new List<int> ();
		greenMoves = new List<int> ();
		yellowMoves = new List<int> ();


		TextAsset txt = Resources.Load ("blueMoves") as TextAsset;
		string text = txt.text;
		// Splitting on both '\r' and '\n' with RemoveEmptyEntries copes with either line ending
		// and with blank lines, so "1\r\n2\r\n" gives ["1", "2"]. int.Parse throws on any line
		// that is not an integer.
		string[] strArray = text.Split (new char[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);   
		int size = strArray.Length;

		for (int i = 0; i < size; i++) {
			blueMoves.Add (int.Parse (strArray [i]));
		}

		txt = Resources.Load ("redMoves") as TextAsset;
		text = txt.text;
		strArray = text.Split (new char[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);   
		size = strArray.Length;

		for (int i = 0; i < size; i++) {
			redMoves.Add (int.Parse (strArray [i]));
		}

		txt = Resources.Load ("greenMoves") as TextAsset;
		text = txt.text;
		strArray = text.Split (new char[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);   
		size = strArray.Length;

		for (int i = 0; i < size; i++) {
			greenMoves.Add (int.Parse (strArray [i]));
		}

		txt = Resources.Load ("yellowMoves") as TextAsset;
		text = txt.text;
		strArray = text.Split (new char[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);   
		size = strArray.Length;

		for (int i = 0; i < size; i++) {
			yellowMoves.Add (int.Parse (strArray [i]));
		}

	}
}
