/*
 * Drives a pony dress-up screen in two stages: choosing parts, then choosing a background and
 * taking a screenshot. Start looks up the Spine part objects by child name and builds one list of
 * item buttons per part category; only the active category's buttons are shown. Each item click
 * swaps the skin on the matching skeletons and moves the heart marker onto that button. NextScene
 * destroys the part buttons and fills the same content container with background buttons, whose
 * clicks cross-fade the backdrop. The heart marker is shared by both stages and is reparented onto
 * whichever button was last chosen.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PonyControl : MonoBehaviour
{
    [SerializeField]
    private Transform content;

    [SerializeField]
    private GameObject btnPrefab;

    [SerializeField]
    private Transform heart;

    private Transform boots_down;    
    private Transform boots_up;    
    private Transform hair_down;    
    private Transform hair_up;    
    private Transform horn;    
    private Transform leg_down;    
    private Transform leg_up;    
    private Transform tail;    
    private Transform wing_down;    
    private Transform wing_up;    
    
    [SerializeField]
    private GameObject printScreenBtn;

    [SerializeField]
    private Transform typeBtns;

    // Start is called before the first frame update
    void Start()
    {
        // Each lookup finds only a direct child with that exact name; a missing child leaves the
        // field null and breaks ChangeSpine for that category.
        boots_down = transform.Find("boots_down");
        boots_up = transform.Find("boots_up");
        hair_down = transform.Find("hair_down");
        hair_up = transform.Find("hair_up");
        horn = transform.Find("horn");
        leg_down = transform.Find("leg_down");
        leg_up = transform.Find("leg_up");
        tail = transform.Find("tail");
        wing_down = transform.Find("wing_down");
        wing_up = transform.Find("wing_up");

        CreateBtns();
    }

    /// <summary>
    /// Outer index is the category (0 hair, 1 wing, 2 horn, 3 boot, 4 tail, matching the arrays in
    /// CreateBtns and the switch in ChangeSpine); the inner list holds that category's item buttons
    /// in index order.
    /// </summary>
    List<List<GameObject>> btns = new List<List<GameObject>>();

    /// <summary>
    /// Category index kept as a string because it is compared against name suffixes split from
    /// button names.
    /// </summary>
    private string _btnType = "0";
    private string btnType{
        get{
            return _btnType;
        }
        set{
            _btnType = value;

            // The value is also used as a child index, so typeBtns' children must be ordered the
            // same way as the categories.
            for(int i = 0; i < typeBtns.childCount; i++)
            {
                typeBtns.GetChild(i).localScale = Vector3.one;
                typeBtns.GetChild(i).GetComponent<Image>().color = new Color(1, 1, 1, 0.7f);
            }

            typeBtns.GetChild(int.Parse(value)).localScale = Vector3.one * 1.3f;
            typeBtns.GetChild(int.Parse(value)).GetComponent<Image>().color = new Color(1, 1, 1, 1);


            for(int i = 0; i < btns.Count;i++) 
            {
                foreach(var item in btns[i])
                {
                    item.SetActive(i.ToString() == value);
                }
            }

            float spacing = 100;
            float btnWidth = 180;
            // Width fits the visible buttons plus one extra button width, e.g. wing with 30 items
            // gives (180 + 100) * 30 + 180 = 8580.
            content.GetComponent<RectTransform>().sizeDelta = new Vector2((btnWidth + spacing)* btns[int.Parse(value)].Count + btnWidth, 200);
        }
    }
    private void CreateBtns()
    {
        string[] reses = {
            "Sprites/PonyRes/hair/Hair_",
            "Sprites/PonyRes/wing/Wing_",
            "Sprites/PonyRes/horn/Horn_",
            "Sprites/PonyRes/boot/boot",
            "Sprites/PonyRes/tail/Tail_",
        };

        string[] reName = {
            "hair_",
            "wing_",
            "horn_",
            "boot_",
            "tail_",
        };

        int[] nums = {
            22,
            30,
            33,
            24,
            24
        };

        // Runs once per category; each category's buttons all go into the same content container
        // and are told apart only by visibility.
        for(int j = 0; j < 5; j++)
        {
            btns.Add(new List<GameObject>());
            for(int i = 0; i < nums[j]; i++)
            {
                GameObject tempBtn = Instantiate(btnPrefab, content);

                // Every odd-indexed item gets an ItemLock component, so items 1, 3, 5 and so on
                // are locked.
                if(i % 2 != 0)
                {
                    tempBtn.AddComponent<ItemLock>();
                }

                btns[j].Add(tempBtn);
                var temp = Resources.Load<Sprite>(reses[j] + i.ToString());
                tempBtn.GetComponent<Image>().sprite = temp;
                // The number after the underscore is what ChangeSpine puts into the skin name,
                // e.g. "boot_5" selects skin "Boots_5".
                tempBtn.name = reName[j] + i.ToString();

                tempBtn.GetComponent<RectTransform>().sizeDelta = new Vector2(180, 180);
                tempBtn.GetComponent<Button>().onClick.AddListener(ChangeSpine);

                // This compares against the field's initial "0", so only hair buttons start
                // visible.
                tempBtn.SetActive(j.ToString() == btnType);
            }
        }
        float spacing = 100;
        float btnWidth = 180;
        content.GetComponent<HorizontalLayoutGroup>().spacing = spacing;
        // Starts sized for the hair category: (180 + 100) * 22 + 180 = 6340.
        content.GetComponent<RectTransform>().sizeDelta = new Vector2((btnWidth + spacing)* nums[0] + btnWidth, 200);
    }

    public void ChangeBtnType()
    {
        var thisButton = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
        string str = thisButton.name;
        // Type buttons must be named with the category index after the first underscore, such as
        // "type_2".
        if(str.Split('_')[1] == btnType) return;

        btnType = str.Split('_')[1];

        // Moves the heart marker to a fixed far position so that it does not stay on a button from
        // the category being left.
        heart.transform.position = Vector3.one * 100;
    }

    private void ChangeSpine()
    {

        var thisButton = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;

        AudioManager.instance.PlayShortClip("click");

        // Parenting keeps the marker with the chosen button while the content scrolls.
        heart.transform.SetParent(thisButton.transform);
        heart.transform.position = thisButton.transform.position;

        switch (int.Parse(btnType)) {
            case 0:
                hair_down.GetComponent<SkeletonRenderer>().skeleton.SetSkin("Hair_" + thisButton.name.Split('_')[1]);
                // Called after every SetSkin so that the slots show the new skin's attachments
                // instead of the previous skin's.
                hair_down.GetComponent<SkeletonRenderer>().skeleton.SetSlotsToSetupPose();
                hair_up.GetComponent<SkeletonRenderer>().skeleton.SetSkin("Hair_" + thisButton.name.Split('_')[1]);
                hair_up.GetComponent<SkeletonRenderer>().skeleton.SetSlotsToSetupPose();
                break;
            case 1:
                wing_down.GetComponent<SkeletonRenderer>().skeleton.SetSkin("Wing_" + thisButton.name.Split('_')[1]);
                wing_down.GetComponent<SkeletonRenderer>().skeleton.SetSlotsToSetupPose();
                wing_up.GetComponent<SkeletonRenderer>().skeleton.SetSkin("Wing_" + thisButton.name.Split('_')[1]);
                wing_up.GetComponent<SkeletonRenderer>().skeleton.SetSlotsToSetupPose();
                break;
            case 2:
                horn.GetComponent<SkeletonRenderer>().skeleton.SetSkin("Horn_" + thisButton.name.Split('_')[1]);
                horn.GetComponent<SkeletonRenderer>().skeleton.SetSlotsToSetupPose();
                break;
            case 3:
                boots_down.GetComponent<SkeletonRenderer>().skeleton.SetSkin("Boots_" + thisButton.name.Split('_')[1]);
                boots_down.GetComponent<SkeletonRenderer>().skeleton.SetSlotsToSetupPose();
                boots_up.GetComponent<SkeletonRenderer>().skeleton.SetSkin("Boots_" + thisButton.name.Split('_')[1]);
                boots_up.GetComponent<SkeletonRenderer>().skeleton.SetSlotsToSetupPose();
                break;
            case 4:
                tail.GetComponent<SkeletonRenderer>().skeleton.SetSkin("Tail_" + thisButton.name.Split('_')[1]);
                tail.GetComponent<SkeletonRenderer>().skeleton.SetSlotsToSetupPose();
                break;
            default:
                Debug.Log("wrong btnType");
                break;
        }
    }

    public void NextScene()
    {
        var thisButton = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
        thisButton.SetActive(false);
        printScreenBtn.SetActive(true);

        heart.transform.position = Vector3.one * 100;
        // The heart is moved out first because it may be a child of a part button, and destroying
        // that button would destroy the heart as well.
        heart.SetParent(content.parent);
        foreach(var item in btns)
        {
            foreach(var item2 in item)
            {
                Destroy(item2);
            }
        }
        Destroy(typeBtns.gameObject);

        for(int i = 0; i < 31; i++)
        {
            // Fills the bgs cache that nowBgType reads from; the sprites must exist as bg0 to
            // bg30.
            bgs[i] = Resources.Load<Sprite>("NewImage/BgChoose/bg" + i.ToString());
        }

        for(int i = 0; i < 31; i++)
        {
            GameObject tempBtn = Instantiate(btnPrefab, content);

            if(i % 2 != 0)
            {
                tempBtn.AddComponent<ItemLock>();
            }

            tempBtn.name = "bg_" + i.ToString();
            var temp = Resources.Load<Sprite>("NewImage/BgChoose/bg" + i.ToString());
            tempBtn.GetComponent<Image>().sprite = temp;

            // Height is fixed at 150 and width keeps the sprite's aspect ratio, e.g. a 300x200
            // sprite gives 150 / 200 * 300 = 225.
            tempBtn.GetComponent<RectTransform>().sizeDelta = new Vector2(150 / temp.rect.height * temp.rect.width, 150);
            tempBtn.GetComponent<Button>().onClick.AddListener(ChangeBG);
        }

        // Uses the spacing set in CreateBtns: 31 * (200 + 100) = 9300.
        content.GetComponent<RectTransform>().sizeDelta = new Vector2(31 * (200 + content.GetComponent<HorizontalLayoutGroup>().spacing), 200);
    }

    Sprite[] bgs = new Sprite[31];
    [SerializeField]
    private Image bg;

    [SerializeField]
    private Image bgTemp;

    /// <summary>
    /// Kept so that a new selection can stop a cross-fade that is still running.
    /// </summary>
    Tween bgChange;
    private string _nowBgType = "";

    private string nowBgType{
        get{
            return _nowBgType;
        }
        set{
            _nowBgType = value;

            // Killing the running fade runs its OnKill, which snaps bgTemp to the sprite chosen
            // before, so the next fade starts from an opaque image.
            bgChange.Kill();

            // bg shows the new image at once; bgTemp is the layer that still shows the previous
            // image and fades out over 2 seconds to reveal it.
            bg.sprite = bgs[int.Parse(value)];


            // OnKill also runs when the fade completes, copying the new sprite onto bgTemp and
            // restoring full opacity, so both layers then match.
            bgChange = bgTemp.DOColor(new Color(1, 1, 1, 0), 2).OnKill(() => {
                bgTemp.sprite = bgs[int.Parse(value)];
                bgTemp.color = Color.white;
            });
        }
    }

    private void ChangeBG(){
        var thisButton = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
        string str = thisButton.name;
        // Clicking the background that is already selected does nothing: no sound and no new fade.
        if(nowBgType == str.Split('_')[1]) return;

        nowBgType = str.Split('_')[1];

        AudioManager.instance.PlayShortClip("click");

        heart.transform.SetParent(thisButton.transform);
        heart.transform.position = thisButton.transform.position;
    }

    [SerializeField]
    GameObject printScreenDialog;

    public void PrintSceen(){
        printScreenDialog.SetActive(true);
        var sp = GetComponent<PrintScreen>().PrintScreenAndShow();
        printScreenDialog.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = sp;
        // Scales the 675 width by the ratio of the current canvas width to Init.preWidth, with the
        // height fixed at 1100.
        printScreenDialog.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(675 / Init.preWidth * Init.GetCanvasWidth(), 1100);

        // Every Image in the dialog fades out over 2 seconds after a 1-second delay. When any fade
        // ends, all the images are restored to opaque white and the dialog is hidden, so it
        // appears fully visible the next time it opens.
        foreach(var img in printScreenDialog.GetComponentsInChildren<Image>())
            img.DOColor(new Color(1, 1, 1, 0), 2).SetDelay(1).OnKill(() => {
                foreach(var img2 in printScreenDialog.GetComponentsInChildren<Image>())
                    img2.color = Color.white;
                printScreenDialog.SetActive(false);
            });
    }
}
