/*
 * Places a video-unlock overlay on a UI item and opens an ad dialog when the item is clicked.
 * Start removes the component when ads are off or when PlayerPrefs records the item as unlocked;
 * otherwise it builds a child lock image. The click is detected inside the raycast filter, which
 * then hands the overlay and the item to AdsDialogControl.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/**
 * 物体加锁插件
 * 备注：
 *		1. 在物体上挂载这个脚本即可
 *		2. 运行时加锁物体必须激活，不能隐藏。
 */
public class ItemLock : MonoBehaviour,ICanvasRaycastFilter {
    private static bool isAdsOpen = true;
    private GameObject lockBtn;
    [SerializeField]
    private int _spriteType = 0;
    public int spriteType
    {
        get { return _spriteType; }
        set { _spriteType = value; }
    }
	// Use this for initialization
	void Start () {
        isAdsOpen = AdManager.instance.isAdOpen();
        if (!isAdsOpen)
        {
            Destroy(this);
            return;
        }
		// The key is the GameObject's name plus "_lock", so items sharing a name share one lock
		// state. A stored 1 means locked, any other value means unlocked, and a missing key locks
		// the item on first run.
		if (PlayerPrefs.HasKey(transform.gameObject.name + "_lock"))
        {
			if (PlayerPrefs.GetInt(transform.gameObject.name + "_lock") == 1)
            {
				CreateLock();
			} else
            {
				Destroy(this);
			}

		} else
        {
			CreateLock();
			PlayerPrefs.SetInt(transform.gameObject.name + "_lock",1);
		}
	}
	
	void CreateLock(){
		GameObject lockBtn = new GameObject ("lock");
		lockBtn.transform.SetParent (transform);
		lockBtn.AddComponent<RectTransform> ();
		lockBtn.AddComponent<Image> ();
		Sprite sprite = Resources.Load<Sprite> ("Ads/watchVideo_"+spriteType);//加锁图资源
		lockBtn.GetComponent<Image> ().sprite = sprite;
		lockBtn.GetComponent<Image> ().raycastTarget = false;
		// The overlay is a square whose side is the item's height; for example, a 200×120 item
		// gets a 120×120 lock.
		lockBtn.GetComponent<RectTransform> ().sizeDelta = new Vector2 (GetComponent<RectTransform> ().sizeDelta.y, GetComponent<RectTransform> ().sizeDelta.y);//缩放成1：1
		lockBtn.transform.localPosition = Vector3.zero;
		lockBtn.transform.localScale = Vector3.one;//放置于物体中心

		this.lockBtn = lockBtn;//赋值
	}

	void ShowDialog(){
        //实例化弹窗物体
        GameObject adsDialog = Instantiate(Resources.Load<GameObject>("Ads/AdsDialog_" + spriteType));
        adsDialog.GetComponent<AdsDialogControl>().lockObj = lockBtn;//传值
        adsDialog.GetComponent<AdsDialogControl>().obj = transform.gameObject;//传值
	}

	bool isClickDown = false;

	//模仿image的raycastTarget属性
	public bool IsRaycastLocationValid (Vector2 screenPoint, Camera eventCamera)
	{ 
		// Returning false means this item never counts as hit, so UI under it still receives
		// clicks; the filter is used only to watch the mouse. A press followed by a release, both
		// seen while the filter is queried, opens the dialog once.
		if (Input.GetMouseButtonDown (0))
		{
			isClickDown = true;
		} else if (Input.GetMouseButtonUp (0))
		{
			if (isClickDown) {
				ShowDialog ();
			}
			isClickDown = false;
		}
		return false;
	}
}
