// Plain stand-in for the Unity engine's services (stored settings, web requests, scene loading, UI)
// and for Unity Ads, the ads service.
namespace UnityEngine {

	public class PlayerPrefs {
		static string path = Path.Combine (AppContext.BaseDirectory, "PlayerPrefs.txt");

		static Dictionary<string, string> Load() => File.Exists (path) ? File.ReadAllLines (path).Select (l => l.Split ('\t')).ToDictionary (p => p [0], p => p [1]) : new Dictionary<string, string> ();

		public static void SetString(string key, string value){
			var prefs = Load ();
			prefs [key] = value;
			File.WriteAllLines (path, prefs.Select (p => p.Key + "\t" + p.Value));
		}

		public static string GetString(string key) => Load ().GetValueOrDefault (key, "");
		public static void SetInt(string key, int value) => SetString (key, value.ToString ());
		public static int GetInt(string key) => int.TryParse (GetString (key), out int i) ? i : 0;
	}

	/// <summary>A GET made in the constructor, through http_proxy where it is set.</summary>
	public class WWW {
		static HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds (10) };
		public string text, error;

		public WWW(string url){
			try {
				HttpResponseMessage response = client.GetAsync (url).Result;
				text = response.Content.ReadAsStringAsync ().Result;
				if (!response.IsSuccessStatusCode)
					error = response.StatusCode.ToString ();
			} catch (Exception e) {
				error = e.GetBaseException ().Message;
			}
		}

		public static string EscapeURL(string s) => Uri.EscapeDataString (s);
	}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		public static Action[] Scenes;
		internal static int next = -1;
		public static void LoadScene(int sceneBuildIndex){ next = sceneBuildIndex; }
	}
}

namespace UnityEngine.UI {
	public class Text : Component {
		public string text = "";
		public bool enabled = true;
	}

	public class Button : Component {
		public bool interactable = true;
	}

	public class InputField : Component {
		public string text = "";
	}
}

namespace UnityEngine.Advertisements {
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions {
		public Action<ShowResult> resultCallback;
	}

	/// <summary>Every video is watched to the end; a test may set another result for its own next call.</summary>
	public static class Advertisement {
		public static ShowResult NextResult = ShowResult.Finished;

		public static void Show(string placementId, ShowOptions options){
			options.resultCallback (NextResult);
			NextResult = ShowResult.Finished;
		}
	}
}
