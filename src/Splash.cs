/*
 * Shows the splash for 3 seconds, then loads the main menu.
 */
using UnityEngine;

public class Splash : MonoBehaviour {

	// Use this for initialization
	void Start () {
        Invoke("OpenMainMenu", 3);
	
	}
	
    void OpenMainMenu()
    {
        LoadingScreenManager.LoadScene("MainMenu", Color.white);
    }
}
