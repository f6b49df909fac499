/*
 * Lets the player enter a four-character name. A name that matches the saved one loads scene 1 at
 * once, and a different name opens ConfirmPanel. ChangeName starts a leaderboard delete request
 * for the old name and then saves the field text in upper case as UserName.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuManager : MonoBehaviour {

	const string privateCode = "YOUR_DREAMLO_PRIVATE_CODE";
	const string publicCode = "YOUR_DREAMLO_PUBLIC_CODE";
	const string webURL = "http://dreamlo.com/lb/";

	private string User;
	private PlayerPrefs UserName;

	public InputField Input;
	public GameObject ConfirmPanel;

	public void Start(){

		if (PlayerPrefs.GetString ("UserName") != null) {
			Input.text = PlayerPrefs.GetString ("UserName");
		}

	}

	public void ConfirmUser(){

		User = Input.text;

		// Names of any other length are ignored and nothing is shown to the player.
		if (User.Length == 4) {
			if (User != PlayerPrefs.GetString ("UserName")) {
				ConfirmPanel.SetActive (true);
			} else {
				SceneManager.LoadScene (1);
			}
		}
	}

	public void ChangeName(){
		WWW www = new WWW (webURL + privateCode + "/delete/" + WWW.EscapeURL (PlayerPrefs.GetString("UserName")));
		PlayerPrefs.SetString ("UserName", Input.text.ToUpper ());
	}

}
