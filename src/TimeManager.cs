/*
 * Shows the whole seconds survived as the score while the player is active. It activates one more
 * meteor from the Asteroids pool every ten seconds and passes the final score to HighScores once
 * after death. StartSpawn releases the first meteor two seconds after start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TimeManager : MonoBehaviour {

	public Text TimeText;

	public List<GameObject> Asteroids;
	public List<GameObject> SpawnedAsteroids;

	private HighScores ScoreManager;

	private string FormattedScore;
	public int Score;
	public bool SetScore;

	private bool CanSpawn;

	private GameObject player;

	void Start () {
		player = GameObject.FindGameObjectWithTag ("Player");
		ScoreManager = GetComponent<HighScores> ();
		Score = 0;
		SetScore = true;
		CanSpawn = false;
		StartCoroutine ("StartSpawn");
		
	}

	void Update () {

		if (player.activeSelf) {
			FormattedScore = Time.timeSinceLevelLoad.ToString ("F0");
			TimeText.text = string.Format ("<b>{0}</b>", FormattedScore);

			// CanSpawn works as a latch: it is set when the rounded time reaches 5 mod 10 and
			// cleared at the next 0 mod 10. This way each such second spawns only once, even
			// though it lasts many frames.
			if (Mathf.RoundToInt (Time.time) % 10 == 0 && CanSpawn) {
				if (Asteroids.Count > 0) {
					Asteroids [0].SetActive (true);
					SpawnedAsteroids.Add (Asteroids [0]);
					Asteroids.Remove (Asteroids [0]);
				}
				CanSpawn = false;
			}

			if (Mathf.RoundToInt (Time.time) % 10 == 5 && !CanSpawn) {
				CanSpawn = true;
			}
		} else if(SetScore) {
			// The score is parsed from the last whole-second text shown, for example "37".
			int.TryParse (FormattedScore, out Score);
						
			ScoreManager.CheckNewScore (Score);

			// Cleared so the score is submitted only once per death, and CameraController sets it
			// again on revive.
			SetScore = false;
		}

	}

	IEnumerator StartSpawn(){

		yield return new WaitForSeconds (2f);
		Asteroids [0].SetActive (true);
		SpawnedAsteroids.Add (Asteroids [0]);
		Asteroids.Remove (Asteroids [0]);

	}

}
