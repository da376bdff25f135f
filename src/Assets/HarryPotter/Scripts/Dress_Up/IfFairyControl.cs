/*
 * Writes the "isFairy" PlayerPrefs key with value 0, or deletes it.
 */
using UnityEngine;

public class IfFairyControl : MonoBehaviour
{
    public void SetFairyKey()
    {
        PlayerPrefs.SetInt("isFairy", 0);
    }
    public void DeleteFairyKey()
    {
        PlayerPrefs.DeleteKey("isFairy");
    }
}
