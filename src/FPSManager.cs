using UnityEngine;

public class FPSManager : MonoBehaviour {

    float deltaTime = 0.0f;
	// Use this for initialization
	void Start() {
        Application.targetFrameRate = 60;
	}
	
	// Update is called once per frame
	void Update() {
	}

    void OnGUI() {
    }
}
