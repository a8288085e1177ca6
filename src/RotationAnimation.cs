/*
 * Spins myTrans about its Z axis every frame at speed degrees per second. The -1 factor means the
 * default -60 turns it by +60 degrees per second.
 */
using UnityEngine;

public class RotationAnimation : MonoBehaviour
{
	public Transform myTrans;
	public float speed = -60f;

	void Update ()
	{
		myTrans.Rotate (0f, 0f, -1 * speed * Time.deltaTime);
	}
}
