/*
 * Initialises ads on scene start, caps the frame rate at 60, shows the bottom banner only when ads
 * are open, and forwards Escape presses to AdManager.exit.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainScript : MonoBehaviour {

	// Use this for initialization
	void Awake () {
    	// AdManager.instance must already exist here, since it is used without a null check.
    	AdManager.instance.init();
        Application.targetFrameRate = 60;
        AdManager.instance.setBannerVisibility(AdManager.instance.isAdOpen());
        AdManager.instance.setBannerBottom();
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown (KeyCode.Escape)) {
            if (AdManager.instance != null)
            {
                AdManager.instance.exit();
            }
		}
	}
}
