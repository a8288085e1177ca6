/*
 * Sends HTTP GET and POST requests as coroutines started on this component, so each waits for its
 * reply without blocking the frame; failures only reach the log.
 */
using UnityEngine;
using System;
using System.Collections;

public class WebClient : MonoBehaviour
{
	public void GET (string url, Action<string> callback)
	{
		StartCoroutine (GetRequest (url, callback));
	}

	public void POST (string url, WWWForm form)
	{
		StartCoroutine (PostRequest (url, form));
	}

	IEnumerator GetRequest (string url, Action<string> callback)
	{
		WWW www = new WWW (url);
		yield return www;
		// The callback runs only when there is no error, so a caller waiting on it gets no answer
		// after a failed request.
		if (www.error == null) {
			callback (www.text);
		} else {
			Debug.Log ("www : " + www.error);
		}
	}

	IEnumerator PostRequest (string url, WWWForm form)
	{
		WWW www = new WWW (url, form);
		yield return www;
		if (www.error == null) {
			Debug.Log ("Posted : " + www.text);
		} else {
			Debug.Log ("www : " + www.error);
		}
	}
}
