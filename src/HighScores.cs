/*
 * Keeps the local best score in PlayerPrefs and exchanges scores with an online leaderboard over
 * HTTP. CheckNewScore stores a higher score and sets canUpload. AddOnlineHighScore runs
 * UploadHighScore, which sends the score only if canUpload is set and then always downloads the
 * board. The downloaded text goes through FormatHighScores into AllHighScores. Both transfers are
 * coroutines using the legacy WWW class, so results arrive frames later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HighScores : MonoBehaviour {

	const string privateCode = "YOUR_DREAMLO_PRIVATE_CODE";
	const string publicCode = "YOUR_DREAMLO_PUBLIC_CODE";
	const string webURL = "http://dreamlo.com/lb/";

	private PlayerPrefs HighScore;

	public Text HSText;
	public Text NewHSText;
	public Text AllHighScores;

	private bool canUpload;

	/// <summary>
	/// PlayerPrefs.GetInt returns 0 for a missing key, so the first positive score becomes the high
	/// score.
	/// </summary>
	public void CheckNewScore(int score){
		if(score > PlayerPrefs.GetInt("HighScore")){
			PlayerPrefs.SetInt ("HighScore", score);
			NewHSText.enabled = true;
			canUpload = true;
		}
		HSText.text = string.Format ("<b>HIGHSCORE: {0}</b>", PlayerPrefs.GetInt("HighScore"));
	}

	public void AddOnlineHighScore(string user, int score){
		StartCoroutine (UploadHighScore (user, score));
	}

	IEnumerator UploadHighScore(string user, int score){
		if (canUpload) {
		    // The private code in the path authorises the add request, and the user name is
		    // URL-escaped before it is placed in the path.
		    WWW www = new WWW (webURL + privateCode + "/add/" + WWW.EscapeURL (user) + "/" + score);
		    yield return www;
		            
		    if (string.IsNullOrEmpty (www.error)) {
			    print ("Upload Success");
		    } else {
			    print ("Upload Failed");
		    }
		}

		GetOnlineHighScores ();

	}

	public void GetOnlineHighScores(){
		StartCoroutine ("DownloadHighScores");
	}

	IEnumerator DownloadHighScores(){
		WWW www = new WWW (webURL + publicCode + "/pipe/");
		yield return www;

		if (string.IsNullOrEmpty (www.error)) {
			FormatHighScores (www.text);
		}else {
			print ("Download Failed");
		}
	}

	/// <summary>
	/// Each line of the pipe response is "name|score|...". The list replaces the one shown before.
	/// </summary>
	void FormatHighScores(string textStream){
		// Empty lines are dropped, such as the one a trailing newline would leave.
		string[] entries = textStream.Split (new char[] {'\n'}, System.StringSplitOptions.RemoveEmptyEntries);
		AllHighScores.text = "";

		for(int i = 0; i < entries.Length; i++){
			string[] entryInfo = entries[i].Split(new char[] {'|'});
			AllHighScores.text += string.Format("{0} : {1}\n", entryInfo[0], entryInfo[1]);
		}

	}
	
}
