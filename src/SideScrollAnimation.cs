/*
 * Stores go's local position at Awake as start, alongside side, a leftward unit vector.
 */
using UnityEngine;

public class SideScrollAnimation : MonoBehaviour
{
	public GameObject go;
	Vector3 start;
	Vector3 side = new Vector3 (-1, 0, 0);
	// Use this for initialization
	void Awake ()
	{
		start = go.transform.localPosition;
	}



	void CallAnimation ()
	{
		
	              
	}
}
