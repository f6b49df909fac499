// The start: does the engine's part. It builds the two scenes as the engine would load them, reads
// the player's touches and button presses as typed lines, and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the game without a window: Boot starts the engine with Menu as scene 0 and Game as scene 1,
/// Do turns one typed line into text input, a button call or a run of frames, and Status reads the
/// visible UI back as one line. Menu and Game fill in the scripts' public fields the way a scene
/// file would, and the engine then calls their Start and Update. Do and Status look up scripts with
/// Find, which searches whichever scene Engine.Objects holds at that moment, so they follow scene
/// loads. Boot must run before Do or Status, because both need a loaded scene.
/// </summary>
public static class Host {

	/// <summary>
	/// These are the only method names a "press" line may call.
	/// </summary>
	static readonly string[] Buttons = { "ConfirmUser", "ChangeName", "StartGame", "PlayAd", "DisplayHighScores", "Restart" };

	static void Main(){
		Boot ();
		Console.WriteLine (Status ());
		string line;
		// Reads until end of input, so piped input runs to its end and then stops.
		while ((line = Console.ReadLine ()) != null)
			Console.WriteLine (Do (line));
	}

	public static void Boot(){
		Engine.Start (Menu, Game);
		// One frame runs the menu scripts' Start, so the first status already shows their setup.
		Engine.Frame ();
	}

	static T Make<T>() where T : Component, new() => new GameObject ().AddComponent<T> ();

	static GameObject Hidden(){
		GameObject o = new GameObject ();
		o.SetActive (false);
		return o;
	}

	/// <summary>
	/// Position is the box centre and the size is its full width and height, so Box("WallX", 4.5,
	/// 0, 0.2, 16) spans x 4.4 to 4.6.
	/// </summary>
	static GameObject Box(string tag, float x, float y, float w, float h){
		GameObject o = new GameObject { tag = tag };
		o.transform.position = new Vector3 (x, y, 0);
		o.AddComponent<BoxCollider2D> ().size = new Vector2 (w, h);
		return o;
	}

	static void Menu(){
		GameObject canvas = new GameObject ();
		MenuManager menu = canvas.AddComponent<MenuManager> ();
		menu.Input = Make<InputField> ();
		menu.ConfirmPanel = Hidden ();
		canvas.AddComponent<MainMenuManager> ();
	}

	static void Game(){
		GameObject cam = new GameObject { tag = "MainCamera" };
		// With size 8 on the 1080x1920 stub screen, the view reaches ±8 in y and ±8*1080/1920 =
		// ±4.5 in x, which are the positions of the WallY and WallX boxes below.
		cam.AddComponent<Camera> ().orthographicSize = 8;
		CameraController c = cam.AddComponent<CameraController> ();
		TimeManager t = cam.AddComponent<TimeManager> ();
		HighScores h = cam.AddComponent<HighScores> ();
		c.PlayerRB = Box ("Player", 0, 0, 0.6f, 0.6f).AddComponent<Rigidbody2D> ();
		c.PlayerTrail = Make<ParticleSystem> ();
		c.PlayerDeath = Make<ParticleSystem> ();
		c.line = Make<LineRenderer> ();
		c.FuelImage = Make<RectTransform> ();
		// A width of 650 is a full tank; Status prints this width as the fuel bar.
		c.FuelImage.sizeDelta = new Vector2 (650, 60);
		c.EndScreen = Hidden ();
		c.HighScoreSceen = Hidden ();
		c.AdButton = Make<Button> ();
		c.StarField = new GameObject ().transform;
		t.TimeText = Make<Text> ();
		h.HSText = Make<Text> ();
		h.NewHSText = Make<Text> ();
		h.NewHSText.enabled = false;
		h.AllHighScores = Make<Text> ();
		t.Asteroids = new List<GameObject> ();
		t.SpawnedAsteroids = new List<GameObject> ();
		// Ten inactive asteroids parked at y 30, outside every wall and border box, are the pool
		// that TimeManager draws from.
		for (int i = 0; i < 10; i++) {
			GameObject a = Box ("Untagged", 0, 30, 1, 1);
			a.AddComponent<Rigidbody2D> ();
			a.AddComponent<MeteorController> ();
			a.SetActive (false);
			t.Asteroids.Add (a);
		}
		GameObject cell = Box ("Untagged", 0, 30, 0.5f, 0.5f);
		cell.AddComponent<Rigidbody2D> ();
		cell.AddComponent<CollectScript> ();
		Box ("SetTrig", 0, 0, 7, 15);
		foreach (int side in new[] { -1, 1 }) {
			Box ("WallX", 4.5f * side, 0, 0.2f, 16);
			Box ("WallY", 0, 8 * side, 9, 0.2f);
			// The MetBorder boxes at x ±6.5 and y ±10 enclose a larger area than the walls.
			Box ("MetBorder", 6.5f * side, 0, 0.5f, 40);
			Box ("MetBorder", 0, 10 * side, 15, 0.5f);
		}
	}

	/// <summary>
	/// Returns the first matching component in object order, including components on inactive
	/// objects, or null.
	/// </summary>
	public static T Find<T>() where T : class => Engine.Objects.Select (o => o.GetComponent<T> ()).FirstOrDefault (c => c != null);

	public static string Do(string line){
		// Splits off the verb only, so for "touch 540 1920 3" w[1] is "540 1920 3"; a one-word
		// line has w[^1] equal to w[0].
		string[] w = line.Split (' ', 2);
		// Parts that are not numbers become 0, so "wait x" is a wait of 0 frames.
		int[] n = w [^1].Split (' ').Select (s => int.TryParse (s, out int i) ? i : 0).ToArray ();
		bool touch = w [0] == "touch" && n.Length == 3;
		// The script is the first MonoBehaviour whose type has a public method with that name.
		MonoBehaviour script = w [0] != "press" || !Buttons.Contains (w [^1]) ? null
			: Engine.Objects.SelectMany (o => o.components).OfType<MonoBehaviour> ().FirstOrDefault (s => s.GetType ().GetMethod (w [1]) != null);
		if (w [0] == "type")
			Find<MenuManager> ()?.Input.text = w [^1];
		else if (script != null) {
			// Engine.Loads changes when the call has asked for a scene load.
			int loads = Engine.Loads;
			script.GetType ().GetMethod (w [1]).Invoke (script, null);
			Engine.Frame ();
			// A scene loaded at the end of the frame shows from its first frame on.
			if (Engine.Loads != loads)
				Engine.Frame ();
		} else if (touch || w [0] == "wait") {
			for (int i = 0; i < n [^1]; i++) {
				// The first frame is Began and frame n[2]-1 is Ended; for N = 1 only Began is
				// sent, because the i == 0 test comes first.
				Input.touches = !touch ? new Touch[0] : new[] { new Touch { position = new Vector2 (n [0], n [1]), phase = i == 0 ? TouchPhase.Began : i == n [2] - 1 ? TouchPhase.Ended : TouchPhase.Stationary } };
				Engine.Frame ();
			}
			Input.touches = new Touch[0];
		} else
			return "lines: type TEXT, press METHOD, touch X Y N, wait N";
		return Status ();
	}

	static string Plain(string s) => s.Replace ("<b>", "").Replace ("</b>", "").Trim ().Replace ("\n", "; ");
	static string Shown(bool b) => b ? "shows" : "hidden";

	public static string Status(){
		MenuManager m = Find<MenuManager> ();
		// A MenuManager found means the menu scene is loaded; otherwise the game scene is assumed.
		if (m != null)
			return $"menu | name field: {m.Input.text} | confirm panel: {Shown (m.ConfirmPanel.activeSelf)} | stored name: {PlayerPrefs.GetString ("UserName")}";
		CameraController c = Find<CameraController> ();
		TimeManager t = Find<TimeManager> ();
		HighScores h = Find<HighScores> ();
		Transform ship = c.PlayerRB.transform, cell = Find<CollectScript> ().transform;
		return $"game | time: {Plain (t.TimeText.text)} | fuel bar: {c.FuelImage.sizeDelta.x:0.#} | "
			+ (ship.gameObject.activeSelf ? $"ship at ({ship.position.x:0.0}, {ship.position.y:0.0}) heading {ship.rotation.z:0}" : "ship gone")
			+ $" | asteroids out: {t.SpawnedAsteroids.Count} | fuel cell at ({cell.position.x:0.0}, {cell.position.y:0.0})"
			+ $" | end screen: {Shown (c.EndScreen.activeSelf)} | high-score screen: {Shown (c.HighScoreSceen.activeSelf)}"
			+ $" | {Plain (h.HSText.text)} | new best: {Shown (h.NewHSText.enabled)} | board: {Plain (h.AllHighScores.text)}"
			+ $" | ad button: {(c.AdButton.interactable ? "on" : "off")}";
	}
}
