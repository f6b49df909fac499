/*
 * StartGame loads scene index 1, the same scene that CameraController.Restart reloads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuManager : MonoBehaviour {

	public void StartGame(){
		SceneManager.LoadScene(1);
	}

}
