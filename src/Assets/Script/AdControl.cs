/*
 * Fetches remote settings once at startup and exposes them as public fields for other scripts.
 * Awake claims the static instance and starts a coroutine that downloads a JSON file and reads
 * four values keyed by the package identifier plus a version suffix. If that JSON maps the bare
 * identifier to a second URL, the coroutine downloads that reply, decodes it with decrypt, and
 * fills three ad unit ids and rates. Until the requests finish, every field keeps its default, so
 * readers such as AdManager see false, empty strings or zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using LitJson;
using System;

public class AdControl : MonoBehaviour {
    [SerializeField]
    private string default_url = "http://203.0.113.10/app/unity_url.json";
    private string PackageName = "";
    /// <summary>
    /// Evaluates to the string "1". It is appended to every per-package key, so an identifier "pkg"
    /// gives keys such as "pkg1", "param.pkg1" and "child.pkg1".
    /// </summary>
    private string PackageVersion = ""+1;

    public bool isCommentOpen = false;
    public bool isChildMode = false;
    public bool isShowMode = false;
    public string onlineParam = "";

    /// <summary>
    /// Key names used in the second, decoded reply. Each id is read as a string and each rate is
    /// parsed by getFloat.
    /// </summary>
    private const string otherAdmobFullIdTag = "param6";
    private const string otherAdmobFullRateTag = "param8";
    private const string otherAdmobBannerIdTag = "param7";
    private const string otherAdmobBannerRateTag = "param9";
    private const string otherAdmobRewardIdTag = "rewardid";
    private const string otherAdmobRewardRateTag = "rewardrate";

    public static AdControl instance;
    public string otherBannerId = "";
    public string otherInterId = "";
    public string otherRewardId = "";

    public float otherBannerRate;
    public float otherInterRate;
    public float otherRewardRate;

    void Awake()
    {
        // Only the first AdControl to wake runs the request; later copies stay in the scene but do
        // nothing.
        if (instance != null)
            return;
        instance = this;
        PackageName = Application.identifier;
        Debug.Log(PackageName + ":version:" + Application.version + ":current language:" + Application.systemLanguage);
        StartCoroutine(RequestServer());
    }

    IEnumerator RequestServer()
    {
        using UnityWebRequest req = UnityWebRequest.Get(default_url);

        yield return req.SendWebRequest();

        // A transport error is only logged, and the fields keep their defaults.
        if(req.error==null)
        {
            // A reply with any code other than 200 is dropped without a log entry.
            if(req.responseCode == 200)
            {
                JsonData jsonData = JsonMapper.ToObject(req.downloadHandler.text);
                // A flag is true only when its value is exactly "1"; a missing key yields "" and
                // so false.
                isCommentOpen = getValue(jsonData, PackageName + PackageVersion).Equals("1");
                onlineParam = getValue(jsonData, "param." + PackageName + PackageVersion);
                isChildMode = getValue(jsonData, "child." + PackageName + PackageVersion).Equals("1");
                isShowMode = getValue(jsonData, "show." + PackageName + PackageVersion).Equals("1");

                Debug.Log("===ico:" + isCommentOpen + ",icm:" + isChildMode + ",ism:" + isShowMode + ",olp:" + onlineParam);
                // The bare identifier key holds the URL of the second request. Without it, the
                // coroutine ends after setting the flags.
                if (getValue(jsonData,PackageName).Equals(""))
                {
                    yield break;
                }

                using UnityWebRequest adReq = UnityWebRequest.Get((string)jsonData[PackageName]);
                yield return adReq.SendWebRequest();

                if (adReq.error == null)
                {
                    if (adReq.responseCode == 200)
                    {
                        // The reply is not plain JSON: decrypt must turn it into JSON text before
                        // JsonMapper parses it.
                        string jsonStr = decrypt(adReq.downloadHandler.text);
                        JsonData adJsonData = JsonMapper.ToObject(jsonStr);
                        Debug.Log(jsonStr);
                        otherBannerId = getValue (adJsonData, otherAdmobBannerIdTag);
                        otherBannerRate = getFloat (adJsonData, otherAdmobBannerRateTag);
                        otherInterId = getValue (adJsonData, otherAdmobFullIdTag);
                        otherInterRate = getFloat (adJsonData, otherAdmobFullRateTag);
                        otherRewardId = getValue (adJsonData, otherAdmobRewardIdTag);
                        otherRewardRate = getFloat (adJsonData, otherAdmobRewardRateTag);
                    }
                }
                else
                {
                    Debug.Log(adReq.error);
                }
            }
        }
        else
        {
            Debug.Log(req.error);
        }
    }

    /// <summary>
    /// Returns the string at key, or "" when the lookup throws KeyNotFoundException, so callers
    /// compare with "" instead of catching.
    /// </summary>
    string getValue(JsonData data, string key)
    {
        string value = "";
        try
        {
            value = (string)data[key];
        }catch(KeyNotFoundException)
        {
            Debug.LogWarning("key:" + key + " was not found!");
        }
        return value;
    }

    /// <summary>
    /// Parses with the invariant culture, so "0.25" reads as 0.25 whatever the device locale. A
    /// missing key returns 0, and text that is not a number throws FormatException.
    /// </summary>
    float getFloat(JsonData data,string key)
    {
        string value = getValue (data, key);
        if (!value.Equals ("")) {
            return float.Parse (value, System.Globalization.CultureInfo.InvariantCulture);
        }
        return 0;
    }

    /// <summary>
    /// Reads the input as decimal numbers, each followed by '%', subtracts 27 from each and appends
    /// the result as a character. Example: "100%101%" splits to ["100","101",""], the loop skips
    /// the last piece, and the result holds char codes 73 and 74. Text not ending in '%' loses its
    /// final number.
    /// </summary>
    string decrypt(string encrypted){
        string[] arr = encrypted.Split('%');
        string result = "";
        for(int i=0;i<arr.Length-1;i++){
            result += (char)((int.Parse(arr[i]))-27);
        }
        return result;
    }
}
