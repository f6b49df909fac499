/*
 * A meteor that spins, respawns at a random side edge aimed near the player, and kills the player
 * on contact. CameraController also calls MovePos after a revive.
 */
using UnityEngine;

public class MeteorController : MonoBehaviour {

	private Rigidbody2D thisRB;
	private CameraController mainCont;
	private Transform player;

	void Start () {
		thisRB = GetComponent<Rigidbody2D> ();
		thisRB.AddTorque (20);
		mainCont = Camera.main.GetComponent<CameraController> ();
		player = mainCont.PlayerRB.transform;
		MovePos ();
	}


	void OnTriggerEnter2D(Collider2D col){
		if (col.tag == "MetBorder") {
			MovePos ();
		}
		if (col.tag == "Player") {
			mainCont.PlayerDie ();
		}
	}

	public void MovePos(){
		Vector2 Pos = new Vector2 (5.5f, Random.Range (-5.5f, 6f));

		if(Random.Range(0,2) == 0){
			Pos.x *= -1;
		}

		transform.position = Pos;


		// The aim point is the player's position jittered by up to 3 in y and 2.5 in x, so meteors
		// head roughly, not exactly, at the ship.
		float AngleRad = Mathf.Atan2 ((player.position.y + Random.Range(-3f, 3f)) - transform.position.y, (player.position.x + Random.Range(-2.5f, 2.5f)) - transform.position.x);
		float AngleDeg = (180 / Mathf.PI) * AngleRad;
		transform.rotation = Quaternion.Euler (0, 0, AngleDeg);

		// Speed grows with time since the scene loaded: it is 2 at the start and 5 after 60
		// seconds.
		thisRB.velocity = transform.right * (2f + Time.timeSinceLevelLoad / 20);
	}
}
