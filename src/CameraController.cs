/*
 * Drives the player ship from touch input, spends and refills fuel, and handles death, the end
 * screen, a rewarded-ad revive and the high score panel. In Update, while a touch is held, fuel
 * remains and the player object is active, the ship is pushed along its facing, turned toward the
 * touch point and linked to it by a line. Otherwise StopTouch clears the line and the trail.
 * Pickups call AddFuel and meteors call PlayerDie, which hides the player and runs DisplayEnd.
 * HandleShowResult undoes a death after a finished ad, using TimeManager's SetScore flag and
 * spawned meteor list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;

public class CameraController : MonoBehaviour {

	public Rigidbody2D PlayerRB;

	public ParticleSystem PlayerTrail;
	public ParticleSystem PlayerDeath;

	public LineRenderer line;

	public RectTransform FuelImage;
	public GameObject EndScreen;
	public GameObject HighScoreSceen;
	public Button AdButton;

	public Transform StarField;

	private TimeManager tManager;
	private HighScores highscores;

	/// <summary>
	/// A copy of the trail's emission module is kept so that rateOverTime can be switched between 0
	/// and 25 as touches start and stop.
	/// </summary>
	private ParticleSystem.EmissionModule PTEmmision;

	private Vector2 MovedPos;

	private float Fuel;

	void Start(){
		StarField.localPosition = new Vector3 (Random.Range (10f, -10f), Random.Range (8f, -8f), 20f);
		Time.timeScale = 1;
		tManager = GetComponent<TimeManager> ();
		highscores = GetComponent<HighScores> ();

		line.SetPosition (0, Vector3.zero);
		PTEmmision = PlayerTrail.emission;
		PTEmmision.rateOverTime = 0;

		Fuel = 10;
	}

	void Update(){

		if (Input.touchCount > 0 && Fuel > 0 && PlayerRB.gameObject.activeSelf) {

			if (Input.touches [0].phase == TouchPhase.Began) {
				PlayerRB.angularVelocity = 0;
				PTEmmision.rateOverTime = 25f;
			}

			line.SetPosition (0, PlayerRB.transform.position);

			PlayerRB.velocity += (Vector2)PlayerRB.transform.right * 0.2f;

			// Fuel starts at 10, is capped at 10 and drops by 0.04 on each thrusting frame, so a
			// full tank lasts 250 frames. The bar width is Fuel * 65, which is 650 when full.
			Fuel -= 0.04f;
			FuelImage.sizeDelta = new Vector2 (Fuel * 65, FuelImage.sizeDelta.y);

			MovedPos = Camera.main.ScreenToWorldPoint (Input.touches [0].position);

			float AngleRad = Mathf.Atan2 (MovedPos.y - PlayerRB.transform.position.y, MovedPos.x - PlayerRB.transform.position.x);
			// Atan2 gives radians, and converting them to degrees makes the ship's local right
			// axis point at the touch.
			float AngleDeg = (180 / Mathf.PI) * AngleRad;
			PlayerRB.transform.rotation = Quaternion.Euler (0, 0, AngleDeg);

			line.SetPosition(1, MovedPos);

			if (Input.touches [0].phase == TouchPhase.Ended) {
				StopTouch ();
			}

		} else if (PlayerRB.gameObject.activeSelf) {
			StopTouch ();
		}

	}

	private void StopTouch(){
		line.SetPosition (0, Vector3.zero);
		line.SetPosition (1, Vector3.zero);
		PlayerRB.angularVelocity = 0;
		PTEmmision.rateOverTime = 0f;
	}

	public void PlayerDie(){
		PlayerDeath.transform.position = PlayerRB.transform.position;
		PlayerRB.gameObject.SetActive (false);
		PlayerDeath.Play ();
		StartCoroutine ("DisplayEnd");
	}

	public void AddFuel(){
		// Each pickup adds 2.5 and the total is clamped to 10. For example, 8.7 becomes 11.2 and
		// is then set to 10.
		Fuel += 2.5f;
		if (Fuel > 10) {
			Fuel = 10;
		}
		FuelImage.sizeDelta = new Vector2 (Fuel * 65, FuelImage.sizeDelta.y);
	}

	public void Restart(){
		SceneManager.LoadScene(1);
	}

	public void PlayAd(){
		AdButton.interactable = false;
		// Time is frozen while the ad plays, and HandleShowResult restores it only on Finished.
		Time.timeScale = 0;
		Advertisement.Show ("rewardedVideo", new ShowOptions{ resultCallback = HandleShowResult });
	}

	void HandleShowResult(ShowResult result)
	{
		
		switch (result)
		{
		case ShowResult.Finished:
			Time.timeScale = 1;

			EndScreen.SetActive (false);
			Fuel = 10;
			FuelImage.sizeDelta = new Vector2 (Fuel * 65, FuelImage.sizeDelta.y);

			PlayerRB.transform.position = Vector2.zero;
			PlayerRB.gameObject.SetActive (true);

			// Setting SetScore again lets TimeManager record a score at the next death.
			tManager.SetScore = true;

			foreach (GameObject met in tManager.SpawnedAsteroids) {
				met.GetComponent<MeteorController> ().MovePos ();
			}

			break;
		case ShowResult.Failed:
			AdButton.interactable = true;
			break;
		}

	}

	public void DisplayHighScores(){

		//UploadHighScore
		highscores.AddOnlineHighScore (PlayerPrefs.GetString("UserName"), PlayerPrefs.GetInt ("HighScore"));

		HighScoreSceen.SetActive (true);
	}

	IEnumerator DisplayEnd(){
		// Half-speed slow motion runs for 0.5 scaled seconds, about one real second, and then time
		// freezes under the end screen.
		Time.timeScale = 0.5f;

		yield return new WaitForSeconds (0.5f);

		Time.timeScale = 0;
		EndScreen.SetActive (true);
	}
}
