/*
 * A fuel pickup that respawns at a random side edge with a random drift and bounces off walls.
 * When the player touches it, it calls AddFuel on the camera's controller and respawns.
 */
using UnityEngine;

public class CollectScript : MonoBehaviour {

	private Rigidbody2D thisRB;
	private BoxCollider2D thisCol;
	private CameraController mainCont;

	/// <summary>
	/// Bouncing is cleared on each respawn, so WallX and WallY triggers flip its velocity only
	/// after a SetTrig trigger has been entered.
	/// </summary>
	private bool canBounce;

	private Vector2 lookPos;

	void Start(){
		thisRB = GetComponent<Rigidbody2D> ();
		thisCol = GetComponent<BoxCollider2D> ();
		mainCont = Camera.main.GetComponent<CameraController> ();
		MovePos ();
	}

	void OnTriggerEnter2D(Collider2D col){
		if (col.tag == "SetTrig") {
			canBounce = true;
		}
		if (col.tag == "WallX" && canBounce) {
			thisRB.velocity = new Vector2(thisRB.velocity.x * -1, thisRB.velocity.y);
		}
		if (col.tag == "WallY" && canBounce) {
			thisRB.velocity = new Vector2(thisRB.velocity.x, thisRB.velocity.y * -1);
		}
		if (col.tag == "Player") {
			mainCont.AddFuel ();
			MovePos ();
		}
	}

	private void MovePos(){
		canBounce = false;
		Vector2 Pos = new Vector2 (4.5f, Random.Range (-5.5f, 6f));
		// The base x speed is negative from x = 4.5, and the coin flip mirrors both together, so
		// the pickup always drifts toward the horizontal centre.
		Vector2 Speed = new Vector2 (Random.Range (-1f, -2f), Random.Range (-2f, 2f));

		if(Random.Range(0,2) == 0){
			Pos.x *= -1;
			Speed.x *= -1;
		}

		transform.position = Pos;
		thisRB.velocity = Speed;
	}
}
