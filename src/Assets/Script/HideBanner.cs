/*
 * Moves the banner ad to the top when this scene starts, if AdManager exists.
 */
using UnityEngine;

public class HideBanner : MonoBehaviour {

	// Use this for initialization
	void Start () {
        if (AdManager.instance != null)
        {
            AdManager.instance.setBannerTop();
        }
    }
}
