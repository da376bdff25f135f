/*
 * An empty MonoBehaviour; adding it to an object does nothing.
 */
using UnityEngine;

public class AdmobAds : MonoBehaviour {
}
