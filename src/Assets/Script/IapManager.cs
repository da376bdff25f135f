/*
 * Starts in-app purchases through a natively linked _purchase function and receives results as
 * strings sent back to this object, with status codes listed as constants.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class IapManager : MonoBehaviour {
	private const int SIAPPurchSuccess = 0;                    //交易成功
	private const int SIAPPurchFailed = 1;                     //交易失败
	private const int SIAPPurchCancle = 2;                     //交易取消
	private const int SIAPPurchVerFailed = 3;                  //订单校验失败
	private const int SIAPPurchVerSuccess = 4;   
	private const int SIAPPurchNotArrow = 5;   

	/// <summary>
	/// __Internal binds to code linked into the app binary itself, as in iOS builds.
	/// </summary>
	[DllImport ("__Internal")]
	private static extern void _purchase (string itemId);

	void iapCallBack(string result)
	{
        Debug.Log("iap result:" + result);
        // Expects at least one '#': "id#0" gives status 0 (SIAPPurchSuccess), while input without
        // '#' throws IndexOutOfRangeException.
        int status = int.Parse(result.Split(new char[] { '#' })[1]);
    }

    void iapRetoreCallBack(string result)
    {
    }
    public static void purchase(string itemId)
	{
	    _purchase (itemId);
	}
}
