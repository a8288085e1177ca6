// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB, not the real SDK): the account is the setting PARCHISI_FB_ACCOUNT (`id:FirstName`); sign-in and the Graph API are not rebuilt.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity {
	public delegate void InitDelegate ();
	public delegate void HideUnityDelegate (bool isUnityShown);
	public delegate void FacebookDelegate<T> (T result) where T : IResult;

	public enum HttpMethod { GET, POST, DELETE }

	public sealed class AccessToken {
		public static AccessToken CurrentAccessToken { get; private set; }
		public string UserId { get; private set; }

		internal static void Set (string userId) {
			CurrentAccessToken = userId == null ? null : new AccessToken { UserId = userId };
		}
	}

	public static class FB {
		static string firstName;
		static int starts;

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		// As on a device, initialisation completes asynchronously: at the start of the next frame.
		public static void Init (InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null) {
			Action done = null;
			int start = starts;
			done = () => {
				Engine.BeforeFrame -= done;
				if (start != starts) {
					return;
				}
				IsInitialized = true;
				try {
					if (onInitComplete != null) {
						onInitComplete ();
					}
				} catch (Exception e) {
					Engine.LogException (e);
				}
			};
			Engine.BeforeFrame += done;
		}

		// The SDK lives as long as the app: a new start (Engine.Reset) is not initialised or signed in, and an Init still pending is dropped.
		internal static void Forget () {
			starts++;
			IsInitialized = false;
			AccessToken.Set (null);
			firstName = null;
		}

		/// <summary>
		/// The body is empty here, unlike the SDK, where ActivateApp logs an app activation event.
		/// </summary>
		public static void ActivateApp () {
		}

		// Signs in the account named by PARCHISI_FB_ACCOUNT (`id:FirstName`); without it the login is cancelled.
		public static void LogInWithReadPermissions (IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) {
			// This login never checks IsInitialized and calls back before it returns, unlike the
			// SDK, which throws when FB.Init has not run and reports the result only after its
			// login flow ends.
			string account = Environment.GetEnvironmentVariable ("PARCHISI_FB_ACCOUNT");
			AccessToken.Set (null);
			firstName = null;
			Result result;
			if (string.IsNullOrEmpty (account)) {
				Engine.Output ("Facebook login cancelled (no PARCHISI_FB_ACCOUNT)");
				result = new Result (new Dictionary<string, object> { { "cancelled", true } }) { Cancelled = true };
			} else {
				int colon = account.IndexOf (':');
				if (colon <= 0 || colon == account.Length - 1) {
					result = new Result ("PARCHISI_FB_ACCOUNT must be `id:FirstName`, got `" + account + "`");
					Engine.Output ("Facebook login failed: " + result.Error);
				} else {
					string id = account.Substring (0, colon);
					firstName = account.Substring (colon + 1);
					AccessToken.Set (id);
					Engine.Output ("Facebook login: " + firstName + " (" + id + ")");
					string granted = permissions == null ? "" : string.Join (",", permissions);
					result = new Result (new Dictionary<string, object> { { "user_id", id }, { "granted_permissions", granted } });
				}
			}
			if (callback != null) {
				callback (result);
			}
		}

		// Graph API: the signed-in account's own fields (`?fields=first_name,id,name`, path empty, `me` or its id) and `/me/friends` (none).
		public static void API (string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null) {
			// The query is answered at once, with no HTTP request and no IsInitialized check,
			// unlike the SDK, which sends it to the Graph API and calls back when the response
			// arrives.
			Result result;
			string path = query ?? "";
			string fields = null;
			int q = path.IndexOf ('?');
			if (q >= 0) {
				foreach (string pair in path.Substring (q + 1).Split ('&')) {
					if (pair.StartsWith ("fields=")) {
						fields = Uri.UnescapeDataString (pair.Substring (7));
					}
				}
				path = path.Substring (0, q);
			}
			path = path.Trim ('/');
			if (!IsLoggedIn) {
				result = new Result ("An active access token must be used to query information about the current user.");
			} else if (method != HttpMethod.GET) {
				result = new Result ("Unsupported method " + method + " for " + query);
			} else if (path == "me/friends" || path == AccessToken.CurrentAccessToken.UserId + "/friends") {
				result = new Result (new Dictionary<string, object> { { "data", new List<object> () } });
			} else if (path == "" || path == "me" || path == AccessToken.CurrentAccessToken.UserId) {
				var answer = new Dictionary<string, object> ();
				foreach (string field in (fields ?? "name,id").Split (',')) {
					if (field == "first_name" || field == "name") {
						answer [field] = firstName;
					}
				}
				answer ["id"] = AccessToken.CurrentAccessToken.UserId;
				result = new Result (answer);
			} else {
				result = new Result ("Unsupported Graph API query: " + query);
			}
			if (callback != null) {
				callback (result);
			}
		}

		// The share dialog is not rebuilt: prints what is shared.
		public static void ShareLink (Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null) {
			Engine.Output ("Facebook share: " + contentTitle + " " + contentURL + " - " + contentDescription + (photoURL != null ? " (picture " + photoURL + ")" : ""));
			if (callback != null) {
				callback (new Result (new Dictionary<string, object> { { "posted", true } }));
			}
		}

		sealed class Result : ILoginResult, IGraphResult, IShareResult {
			public Result (Dictionary<string, object> answer) {
				ResultDictionary = answer;
				RawResult = JsonSerializer.Serialize (answer);
			}

			public Result (string error) {
				Error = error;
				RawResult = JsonSerializer.Serialize (new Dictionary<string, object> { { "error", new Dictionary<string, object> { { "message", error } } } });
			}

			public string Error { get; private set; }
			public IDictionary<string, object> ResultDictionary { get; private set; }
			public string RawResult { get; private set; }
			public bool Cancelled { get; set; }
		}
	}
}
