/*
 * Drives the game through Host.Do, as the typed lines would, and checks the status line, the
 * scripts' fields, stored settings and printed output. Each test starts from a fresh boot into the
 * menu with the stored name ABCD. Leaderboard tests also start the in-memory Dreamlo server on a
 * free local port, which the game's web requests reach through http_proxy. Frame counts in the
 * asserts are 60ths of a second, scaled by Time.timeScale.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

// One class: the engine's state is static and not shared between parallel tests.
public class GameTests : IDisposable {
	const string Board = "http://dreamlo.com/lb/code/";
	/// <summary>
	/// The static initializer runs before any constructor, so http_proxy is set before the first
	/// web request.
	/// </summary>
	static readonly int Port = ProxyPort ();
	readonly StringWriter output = new StringWriter ();
	Process server;

	static int ProxyPort(){
		// Binding to port 0 lets the system pick a free port, which is then released for the
		// server.
		var listener = new TcpListener (IPAddress.Loopback, 0);
		listener.Start ();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop ();
		Environment.SetEnvironmentVariable ("http_proxy", "http://127.0.0.1:" + port);
		return port;
	}

	public GameTests(){
		// Removing the stored settings keeps a high score or name from one test out of the next.
		File.Delete (AppContext.BaseDirectory + "PlayerPrefs.txt");
		PlayerPrefs.SetString ("UserName", "ABCD");
		// Console output is captured so tests can look for messages such as "Upload Success".
		Console.SetOut (output);
		Host.Boot ();
	}

	public void Dispose() => server?.Kill ();

	void StartBoard(){
		server = Process.Start (new ProcessStartInfo ("dotnet", "Dreamlo.dll --urls http://127.0.0.1:" + Port) { RedirectStandardOutput = true });
		// Polls up to 100 times, 100 ms apart, until the board answers without an error.
		for (int i = 0; i < 100 && new WWW (Board + "pipe/").error != null; i++)
			Thread.Sleep (100);
	}

	/// <summary>
	/// Only the status after the last line is returned; the running value is ignored.
	/// </summary>
	static string Play(params string[] lines) => lines.Aggregate ("", (status, line) => Host.Do (line));
	static CameraController Cam => Host.Find<CameraController> ();
	static Transform Ship => Cam.PlayerRB.transform;
	static List<GameObject> Spawned => Host.Find<TimeManager> ().SpawnedAsteroids;

	static string Die(){
		// By frame 130 the first asteroid is out (tests below see none at 115 frames and one at
		// 125), so Crash has one to move.
		Play ("press StartGame", "wait 130");
		return Crash ();
	}

	static string Crash(){
		Spawned [0].transform.position = Ship.position;
		return Play ("wait 1");
	}

	[Fact]
	public void NameMenuTakesFourLettersAndConfirmsNewNames(){
		Assert.Contains ("field: ABCD |", Host.Status ());
		Assert.Contains ("panel: hidden", Play ("type ABC", "press ConfirmUser"));
		Assert.Contains ("panel: shows", Play ("type WXYZ", "press ConfirmUser"));
		Assert.StartsWith ("game", Play ("type ABCD", "press ConfirmUser"));
	}

	[Fact]
	public void ChangeNameDeletesTheOldNameAndStoresTheNewOneUpperCased(){
		StartBoard ();
		new WWW (Board + "add/ABCD/5");
		new WWW (Board + "add/OTHR/7");
		Assert.Contains ("stored name: WXYZ", Play ("type wxyz", "press ChangeName"));
		Assert.Equal ("OTHR|7\n", new WWW (Board + "pipe/").text);
	}

	[Fact]
	public void StartGameLoadsTheGame(){
		Assert.StartsWith ("game | time: 0 |", Play ("press StartGame"));
	}

	[Fact]
	public void HeldFingerSteersUntilTheTankIsEmpty(){
		// Touching (540, 1920) maps to world point (0, 8), straight above the ship, so the heading
		// is 90; one frame uses 2.6 units of fuel, giving 650 - 2.6 = 647.4.
		Assert.Contains ("bar: 647.4 | ship at (0.0, 0.0) heading 90", Play ("press StartGame", "touch 540 1920 1"));
		Assert.Equal (25 + 8, Cam.PlayerTrail.emission.rateOverTime + Cam.line.points [1].y, 3);
		// Thirty more frames use 30 * 2.6 = 78, giving 569.4.
		Assert.Contains ("bar: 569.4 | ship at (0.1, 1.4) heading 91", Play ("touch 540 1920 30"));
		Assert.Equal (0, Cam.PlayerTrail.emission.rateOverTime + Cam.line.points [1].y);
		// With the fuel cell hidden, 230 frames burn the remaining 569.4 / 2.6 = 219 frames of
		// fuel, so later touches change neither the bar nor the heading.
		Host.Find<CollectScript> ().gameObject.SetActive (false);
		string bar = Play ("touch 540 1920 230").Split ('|') [2];
		float heading = Ship.rotation.z;
		Assert.Equal (bar, Play ("touch 540 0 10").Split ('|') [2]);
		Assert.Equal (heading, Ship.rotation.z);
	}

	[Fact]
	public void FuelCellsBounceInsideAndGiveAQuarterTankAtMostFull(){
		Play ("press StartGame");
		Transform cell = Host.Find<CollectScript> ().transform;
		cell.position = Ship.position;
		// A full tank stays at 650.
		Assert.Contains ("bar: 650 |", Play ("wait 1"));
		Play ("touch 540 1920 100");
		Ship.position = new Vector3 (0, 50, 0);
		Play ("wait 1200");
		Assert.True (Math.Abs (cell.position.x) < 4.8 && Math.Abs (cell.position.y) < 8.3);
		cell.position = Ship.position;
		// 100 frames of thrust leave 650 - 260 = 390, and a quarter tank of 162.5 brings the bar
		// to 552.5.
		Assert.Contains ("bar: 552.5", Play ("wait 1"));
		Assert.Equal (4.5, Math.Abs (cell.position.x), 1);
	}

	[Fact]
	public void AsteroidsComeFromThePoolAndReenterAtTheBorders(){
		Play ("press StartGame");
		// Moving the ship far outside the walls keeps asteroids from hitting it.
		Ship.position = new Vector3 (0, 50, 0);
		Assert.Contains ("asteroids out: 0", Play ("wait 115"));
		Assert.Contains ("asteroids out: 1", Play ("wait 10"));
		Transform a = Spawned [0].transform;
		Assert.Equal (5.5, Math.Abs (a.position.x), 1);
		Assert.Equal (2.1, a.GetComponent<Rigidbody2D> ().velocity.x / a.right.x, 2);
		Assert.Contains ("asteroids out: 2", Play ("wait 600"));
		Assert.True (Math.Abs (a.position.x) < 7 && Math.Abs (a.position.y) < 11);
		Assert.Contains ("asteroids out: 3", Play ("wait 600"));
	}

	[Fact]
	public void TimerShowsWholeSecondsSinceTheSceneLoaded(){
		// 200 frames are 3.33 seconds, shown as 3.
		Assert.Contains ("time: 3 |", Play ("press StartGame", "wait 200"));
	}

	[Fact]
	public void AsteroidOnTheShipEndsTheGameAndKeepsTheBest(){
		Assert.Contains ("time: 2 | fuel bar: 650 | ship gone", Die ());
		Assert.True (Cam.PlayerDeath.playing);
		Assert.Equal (0.5f, UnityEngine.Time.timeScale);
		Assert.Contains ("end screen: shows | high-score screen: hidden | HIGHSCORE: 2 | new best: shows", Play ("wait 60"));
		Assert.Equal (0, UnityEngine.Time.timeScale);
		Assert.Equal (2, PlayerPrefs.GetInt ("HighScore"));
	}

	[Fact]
	public void HighScoreButtonUploadsOnlyANewBestAndListsTheBoard(){
		StartBoard ();
		new WWW (Board + "add/OTHR/7");
		Die ();
		// The extra frame resumes the started coroutine, because a routine is resumed only on a
		// frame after the one it started in.
		Assert.Contains ("screen: shows | HIGHSCORE: 2 | new best: shows | board: OTHR : 7; ABCD : 2 |", Play ("press DisplayHighScores", "wait 1"));
		Assert.Contains ("Upload Success", output.ToString ());
		Assert.Contains ("board: OTHR : 7; ABCD : 2 |", Play ("press DisplayHighScores", "wait 1"));
		output.GetStringBuilder ().Clear ();
		// With the name deleted from the board, the next run's score of 2 is not a new best, so
		// nothing is uploaded and only OTHR is listed.
		new WWW (Board + "delete/ABCD");
		Play ("press Restart", "wait 130");
		Assert.Contains ("HIGHSCORE: 2 | new best: hidden", Crash ());
		Assert.Contains ("board: OTHR : 7 |", Play ("press DisplayHighScores", "wait 1"));
		Assert.DoesNotContain ("Upload", output.ToString ());
	}

	[Fact]
	public void BoardOutOfReachPrintsDownloadFailed(){
		Die ();
		// No server was started, so requests through the proxy port fail.
		Assert.Contains ("board:  |", Play ("press DisplayHighScores", "wait 1"));
		Assert.Contains ("Download Failed", output.ToString ());
	}

	[Fact]
	public void FinishedAdRevivesTheShipAndAFailedOneDoesNot(){
		// Touching (1080, 960) points the ship at world (4.5, 0), heading 0.
		Play ("press StartGame", "touch 1080 960 5", "wait 125");
		Crash ();
		Advertisement.NextResult = ShowResult.Failed;
		Assert.Matches ("ship gone.*end screen: shows.*ad button: on", Play ("wait 600", "press PlayAd"));
		Assert.Matches (@"bar: 650 \| ship at \(0.0, 0.0\) heading 0 \| asteroids out: 1 .*end screen: hidden", Play ("press PlayAd"));
		Assert.InRange (Math.Abs (Spawned [0].transform.position.x), 5.4, 5.5);
		Assert.Contains ("bar: 647.4", Play ("touch 540 0 1"));
		Ship.position = new Vector3 (0, 50, 0);
		Play ("wait 300");
		// 300 frames alone make 5 seconds, so a score of 8 also counts the time before the crash.
		Assert.Contains ("HIGHSCORE: 8 |", Crash ());
	}

	[Fact]
	public void RestartLoadsTheGameAgainFromZero(){
		Die ();
		Assert.Matches (@"time: 0 \| fuel bar: 650 \| ship at \(0.0, 0.0\) heading 0 \| asteroids out: 0 .*end screen: hidden", Play ("wait 600", "press Restart"));
	}
}
