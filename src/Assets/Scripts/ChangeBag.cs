/*
 * Dresses a set of Spine character skeletons from values stored in PlayerPrefs and lets the player
 * pick a bag or glove from one scrolling row of buttons. On Start it restores face, skin tone and
 * face-part attachments, loads hair skeletons for the stored hair type, and applies hair colour,
 * dress, shoes and wing skins. It then builds 25 bag and 25 glove buttons under the same content
 * parent. A click takes the number from the button's name, sets the matching skin, saves it to
 * PlayerPrefs and moves the heart marker onto that button; bag picks also play a random animation
 * that returns to idle. ChangeBtnType switches which group of buttons is visible.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using UnityEngine.EventSystems;
using Spine.Unity.Modules.AttachmentTools;
using Spine.Unity.Modules;
using Spine;

public class ChangeBag : MonoBehaviour
{

    /// <summary>
    /// Each of these objects carries its own Spine skeleton. Face and hand hold slots tinted by
    /// skin tone, and hair, hairBack and hairPanel get new skeleton data for each hair type.
    /// </summary>
    [SerializeField]
    GameObject face;
    [SerializeField]
    GameObject hand;
    [SerializeField]
    GameObject hair;
    [SerializeField]
    GameObject hairBack;
    [SerializeField]
    GameObject hairPanel;
    /// <summary>
    /// Cloned for every bag and glove button, so it must carry Image, Button and RectTransform
    /// components.
    /// </summary>
    [SerializeField]
    GameObject btnPrefab;
    /// <summary>
    /// Shared parent of all 50 buttons; it needs a HorizontalLayoutGroup, whose spacing sizes the
    /// row.
    /// </summary>
    [SerializeField]
    Transform content;
    /// <summary>
    /// Marker that is reparented onto whichever button was clicked last.
    /// </summary>
    [SerializeField]
    Transform heart;
    [SerializeField]
    GameObject dress;
    [SerializeField]
    GameObject wing;
    [SerializeField]
    GameObject bag;
    [SerializeField]
    GameObject bagBelt;
    /// <summary>
    /// Animation list from this object's skeleton data, filled at the end of Start. The bag setter
    /// draws a random entry from it, so it stays null until Start has finished.
    /// </summary>
    ExposedList<Spine.Animation> anis;

    string _nowBagType = "0";
    string _nowGloveType = "";
    /// <summary>
    /// True means the bag buttons are showing, which matches CreateBtns leaving the glove buttons
    /// inactive.
    /// </summary>
    bool _nowBagBtn = true;
    List<GameObject> bagBtns = new List<GameObject>();
    List<GameObject> gloveBtns = new List<GameObject>();

    [SerializeField]
    GameObject glove;

    // Start is called before the first frame update
    void Start()
    {
        // Face and skin tone go first. ChangeHairType rebuilds every child skeleton and calls
        // InitLastScene again, so these settings survive that reset.
        InitLastScene();
        ChangeHairType();
        // Runs after the hair type because the skeletons loaded there start on colour skin 0.
        ChangeHairColor();
        // An empty stored id counts as missing and leaves the dress skin untouched.
        if (PlayerPrefs.HasKey("dressId") && PlayerPrefs.GetString("dressId") != "")
        {
            dress.GetComponent<SkeletonAnimation>().Skeleton.SetSkin("dress" + PlayerPrefs.GetString("dressId"));
            dress.GetComponent<SkeletonAnimation>().Skeleton.SetSlotsToSetupPose();
        }
        if (PlayerPrefs.HasKey("shoesId") && PlayerPrefs.GetString("shoesId") != "")
        {
            GetComponent<SkeletonAnimation>().Skeleton.SetSkin("s" + PlayerPrefs.GetString("shoesId"));
            GetComponent<SkeletonAnimation>().Skeleton.SetSlotsToSetupPose();
            // SetSlotsToSetupPose on the root skeleton resets its slot colours and attachments, so
            // skin tone and face parts are applied again.
            InitLastScene();
        }
        // The wing skin needs an isFairy key, whatever its value, plus a non-empty wingId.
        if (PlayerPrefs.HasKey("isFairy") && PlayerPrefs.HasKey("wingId") && PlayerPrefs.GetString("wingId") != "")
        {
            wing.GetComponent<SkeletonAnimation>().Skeleton.SetSkin("wing" + PlayerPrefs.GetString("wingId"));
            wing.GetComponent<SkeletonAnimation>().Skeleton.SetSlotsToSetupPose();
        }

        CreateBtns();

        // Clears the last session's picks, so nothing is stored until the player clicks a bag or
        // glove.
        PlayerPrefs.DeleteKey("nowBagType");
        PlayerPrefs.DeleteKey("nowGloveType");

        anis = GetComponent<SkeletonAnimation>().skeletonDataAsset.GetSkeletonData(true).Animations;
    }
    /// <summary>
    /// Reapplies everything from PlayerPrefs on each call instead of tracking changes, so it can
    /// run repeatedly after skeletons are rebuilt.
    /// </summary>
    void InitLastScene()
    {

        SkeletonRenderer faceRenderer = face.GetComponent<SkeletonRenderer>();
        // GetInt returns 0 for a missing key, so atlas face0 loads by default; only a stored -1
        // skips the swap.
        int faceIndex = PlayerPrefs.GetInt("faceIndex");
        if (faceIndex != -1)
        {
            Spine.Atlas atlas = Resources.Load<SpineAtlasAsset>("Sprites/ReplaceImage/face" + faceIndex + "_Atlas").GetAtlas();
            float scale = faceRenderer.skeletonDataAsset.scale;
            Slot slot = faceRenderer.skeleton.FindSlot("face");
            Attachment attachment = slot.Attachment;
            var region = atlas.FindRegion("face");
            bool createClonedAttachments = true;
            // With an existing attachment, a remapped clone of it is placed on the new atlas
            // region; with none, a fresh region attachment is built. createClonedAttachments is
            // always true, so only the attachment decides the branch.
            if (region != null)
            {
                if (createClonedAttachments && attachment != null)
                {
                    slot.Attachment = attachment.GetRemappedClone(region, true, true, scale);
                }
                else
                {
                    RegionAttachment regionAttachment = region.ToRegionAttachment(region.name, scale);
                    slot.Attachment = regionAttachment;
                }
            }
            else
            {
                // When the atlas has no "face" region, the slot is left empty.
                slot.Attachment = null;
                Debug.Log("获取不到想要的插槽");
            }
        }

        // A missing raceIndex reads as 0, which gives the white tint.
        int raceIndex = PlayerPrefs.GetInt("raceIndex");
        Slot handL = hand.GetComponent<SkeletonRenderer>().skeleton.FindSlot("handL");
        Slot handL1 = hand.GetComponent<SkeletonRenderer>().skeleton.FindSlot("handL1");
        Slot handR = hand.GetComponent<SkeletonRenderer>().skeleton.FindSlot("handR");
        Slot handR1 = hand.GetComponent<SkeletonRenderer>().skeleton.FindSlot("handR1");
        Slot legR1 = GetComponent<SkeletonRenderer>().skeleton.FindSlot("legR1");
        Slot legR2 = GetComponent<SkeletonRenderer>().skeleton.FindSlot("legR2");
        Slot legL1 = GetComponent<SkeletonRenderer>().skeleton.FindSlot("legL1");
        Slot legL2 = GetComponent<SkeletonRenderer>().skeleton.FindSlot("legL2");
        Slot body2 = GetComponent<SkeletonRenderer>().skeleton.FindSlot("body2");
        Slot armR = GetComponent<SkeletonRenderer>().skeleton.FindSlot("armR");
        Slot armL = GetComponent<SkeletonRenderer>().skeleton.FindSlot("armL");
        Slot armRU = GetComponent<SkeletonRenderer>().skeleton.FindSlot("armRU");
        Slot armLU = GetComponent<SkeletonRenderer>().skeleton.FindSlot("armLU");
        Slot faceS = faceRenderer.Skeleton.FindSlot("face");
        Slot nS = faceRenderer.Skeleton.FindSlot("n");
        Slot xoalipupS = faceRenderer.Skeleton.FindSlot("xoa_lip_up");
        Slot xoalipdownS = faceRenderer.Skeleton.FindSlot("xoa_lip_down");
        Slot earL = faceRenderer.Skeleton.FindSlot("earL");
        Slot earR = faceRenderer.Skeleton.FindSlot("earR");
        Slot xoaeyelashRdown = faceRenderer.Skeleton.FindSlot("xoa_eyelashR_down");
        Slot xoaeyelashRup = faceRenderer.Skeleton.FindSlot("xoa_eyelashR_up");
        Slot xoaeyelashLdown = faceRenderer.Skeleton.FindSlot("xoa_eyelashL_down");
        Slot xoaeyelashLup = faceRenderer.Skeleton.FindSlot("xoa_eyelashL_up");
        Slot xoaeyelashL = faceRenderer.Skeleton.FindSlot("xoa_eyelashL");
        Slot xoaeyelashR = faceRenderer.Skeleton.FindSlot("xoa_eyelashR");
        Slot xoaeyeL = faceRenderer.Skeleton.FindSlot("xoa_eye_lineL");
        Slot xoaeyeR = faceRenderer.Skeleton.FindSlot("xoa_eye_lineR");
        // Slots from the hand, root and face skeletons all get one skin-tone colour below.
        Slot[] slots = { armRU, armLU, legR1, legR2, legL1, legL2, body2, armR, armL, handL, handL1, handR, handR1, faceS, nS, xoalipupS, xoalipdownS, earL, earR, xoaeyelashRdown, xoaeyelashRup, xoaeyelashLdown, xoaeyelashLup, xoaeyelashL, xoaeyelashR, xoaeyeL, xoaeyeR };
        // Each case also picks an eyebrow pair, and cases 1 and 3 share ebR6/ebL6. Any other index
        // logs a message and leaves colours and eyebrows unchanged.
        switch (raceIndex)
        {
            case 0:
                foreach (Slot item in slots)
                {
                    item.SetColor(Color.white);
                }
                faceRenderer.Skeleton.SetAttachment("xoa_ebR", "ebR0");
                faceRenderer.Skeleton.SetAttachment("xoa_ebL", "ebL0");
                break;
            case 1:
                foreach (Slot item in slots)
                {
                    item.SetColor(Init.HexToColor(0x513228));
                }
                faceRenderer.Skeleton.SetAttachment("xoa_ebR", "ebR6");
                faceRenderer.Skeleton.SetAttachment("xoa_ebL", "ebL6");
                break;
            case 2:
                foreach (Slot item in slots)
                {
                    item.SetColor(Init.HexToColor(0xFDC7BE));
                }
                faceRenderer.Skeleton.SetAttachment("xoa_ebR", "ebR7");
                faceRenderer.Skeleton.SetAttachment("xoa_ebL", "ebL7");
                break;
            case 3:
                foreach (Slot item in slots)
                {
                    item.SetColor(Init.HexToColor(0xD78E6D));
                }
                faceRenderer.Skeleton.SetAttachment("xoa_ebR", "ebR6");
                faceRenderer.Skeleton.SetAttachment("xoa_ebL", "ebL6");
                break;
            default:
                Debug.Log("设置的肤色id不对");
                break;
        }


        //face
        string[][] attas = {
            new string[] { "xoa_lenL", "xoa_lenR" },
            new string[] { "xoa_ebL", "xoa_ebR" },
            new string[] { "xoa_eyelashL_down", "xoa_eyelashL_up", "xoa_eyelashR_down", "xoa_eyelashR_up" },
            new string[] { "xoa_lip_up", "xoa_lip_down" },
            new string[] { "xoa_eye_blushR", "xoa_eye_blushL" },
        };
        // Any face slot whose name is also a PlayerPrefs key gets the attachment name stored
        // there. Because this runs after the race switch, stored xoa_ebL/xoa_ebR values replace
        // the eyebrows chosen above.
        foreach (var item in attas)
        {
            foreach (var item1 in item)
            {
                Slot slot1 = faceRenderer.Skeleton.FindSlot(item1);
                List<Attachment> attachments1 = new List<Attachment>();
                faceRenderer.skeleton.data.defaultSkin.FindAttachmentsForSlot(slot1.Data.Index, attachments1);
                if (PlayerPrefs.HasKey(item1))
            {
                    // The lip slots are reset to white only when an upper-lip value is stored,
                    // which undoes the skin tint applied above.
                    if ("xoa_lip_up" == item1)
                {
                    faceRenderer.Skeleton.FindSlot("xoa_lip_up").SetColor(Color.white);
                    faceRenderer.Skeleton.FindSlot("xoa_lip_down").SetColor(Color.white);
                }
                faceRenderer.Skeleton.SetAttachment(item1, PlayerPrefs.GetString(item1));
            }
        }
        }
    }

    /// <summary>
    /// A stored type of 2 loads assets U2, B2 and D2 into the front, back and panel hair. An empty
    /// value means type 0.
    /// </summary>
    public void ChangeHairType()
    {

        string hairTypeId = PlayerPrefs.GetString("hairType");
        if (hairTypeId == "")
        {
            hairTypeId = "0";
        }
        LoadSkeletonData(hair, "U" + hairTypeId);
        LoadSkeletonData(hairBack, "B" + hairTypeId);
        LoadSkeletonData(hairPanel, "D" + hairTypeId);
    }
    public void ChangeHairColor()
    {
        if (PlayerPrefs.HasKey("hairColor") && PlayerPrefs.GetString("hairColor") != "")
        {
            SetHairSkins(PlayerPrefs.GetString("hairColor"));
        }
    }
    /// <summary>
    /// The skin name joins type and colour; for example, type 1 and colour 3 give hair1_3. Objects
    /// whose data failed to load have no skeleton and are skipped.
    /// </summary>
    void SetHairSkins(string id)
    {
        string hairTypeId = PlayerPrefs.GetString("hairType");
        if (hairTypeId == "")
        {
            hairTypeId = "0";
        }
        if (id == "")
        {
            id = "0";
        }
        if (hair.GetComponent<SkeletonRenderer>().skeleton != null)
        {
            hair.GetComponent<SkeletonRenderer>().skeleton.SetSkin("hair" + hairTypeId + "_" + id);
        }
        if (hairBack.GetComponent<SkeletonRenderer>().skeleton != null)
        {
            hairBack.GetComponent<SkeletonRenderer>().skeleton.SetSkin("hair" + hairTypeId + "_" + id);
        }
        if (hairPanel.GetComponent<SkeletonRenderer>().skeleton != null)
        {
            hairPanel.GetComponent<SkeletonRenderer>().skeleton.SetSkin("hair" + hairTypeId + "_" + id);
        }
    }
    /// <summary>
    /// For example, st "U0" gives the path Sprites/Spine/HairDress/03_hairU0_SkeletonData. The
    /// asset is assigned even when the load returns null.
    /// </summary>
    void LoadSkeletonData(GameObject obj, string st)
    {
        SkeletonDataAsset sda = Resources.Load<SkeletonDataAsset>("Sprites/Spine/HairDress/03_hair" + st + "_SkeletonData");
        if (obj.GetComponent<SkeletonAnimation>() != null)
        {
            obj.GetComponent<SkeletonAnimation>().skeletonDataAsset = sda;
            if (sda != null)
            {
                string hairTypeId = PlayerPrefs.GetString("hairType");
                if (hairTypeId == "")
                {
                    hairTypeId = "0";
                }
                // New data starts on colour 0 of the current type, and ChangeHairColor applies the
                // chosen colour afterwards.
                obj.GetComponent<SkeletonRenderer>().initialSkinName = "hair" + hairTypeId + "_" + 0;
            }
            // Every active child SkeletonAnimation, including one on this object, is rebuilt from
            // its data. That is why Start sets dress, shoes and wing only after ChangeHairType.
            // InitLastScene runs after each rebuild, so it runs once per child.
            foreach (var item in GetComponentsInChildren<SkeletonAnimation>())
            {
                item.GetComponent<SkeletonAnimation>().Initialize(true);
                InitLastScene();
            }
        }
    }

    void CreateBtns()
    {
        #region bag
        // Odd indices get an ItemLock, so 12 of the 25 bags (i = 1, 3 … 23) carry one. Sprites are
        // numbered from 0 while names run from 1: i = 0 loads Bag/0 and is named bag_1.
        for (int i = 0; i < 25; i++)
        {
            GameObject obj = Instantiate(btnPrefab, content);
            if (i % 2 != 0)
                obj.AddComponent<ItemLock>();
            obj.name = "bag_" + (i + 1);
            bagBtns.Add(obj);
            Sprite sprite = Resources.Load<Sprite>("NewImage/Bag/" + i);
            obj.GetComponent<Image>().sprite = sprite;
            // Height is fixed at 150 and width keeps the sprite's aspect ratio; a 300x200 sprite
            // gives 225x150.
            obj.GetComponent<RectTransform>().sizeDelta = new Vector2(150 / sprite.rect.height * sprite.rect.width, 150);
            obj.GetComponent<Button>().onClick.AddListener(ChangeBagType);
        }
        // The width allows 200 per button plus spacing for 25 buttons, so a spacing of 20 gives
        // 5500. Only one group shows at a time, so the glove buttons need no extra room.
        content.GetComponent<RectTransform>().sizeDelta = new Vector2((200 + content.GetComponent<HorizontalLayoutGroup>().spacing) * 25, 200);
        #endregion
        #region glove
        for (int i = 0; i < 25; i++)
        {
            GameObject obj = Instantiate(btnPrefab, content);
            if (i % 2 != 0)
                obj.AddComponent<ItemLock>();
            obj.name = "glove_" + (i + 1);
            gloveBtns.Add(obj);
            Sprite sprite = Resources.Load<Sprite>("NewImage/Glove/" + i);
            obj.GetComponent<Image>().sprite = sprite;
            obj.GetComponent<RectTransform>().sizeDelta = new Vector2(150 / sprite.rect.height * sprite.rect.width, 150);
            obj.GetComponent<Button>().onClick.AddListener(ChangeGloveType);
            // Gloves start hidden because the bag group is the default tab.
            obj.SetActive(false);
        }
        #endregion
    }
    #region bag

    /// <summary>
    /// Setting this applies skin "bagL" plus the value to the bag and its belt, saves it, and plays
    /// one random animation on the character.
    /// </summary>
    string nowBagType
    {
        get
        {
            return _nowBagType;
        }
        set
        {
            _nowBagType = value;
            bag.GetComponent<SkeletonRenderer>().skeleton.SetSkin("bagL" + value);
            bag.GetComponent<SkeletonRenderer>().skeleton.SetSlotsToSetupPose();
            bagBelt.GetComponent<SkeletonRenderer>().skeleton.SetSkin("bagL" + value);
            bagBelt.GetComponent<SkeletonRenderer>().skeleton.SetSlotsToSetupPose();
            PlayerPrefs.SetString("nowBagType", nowBagType);
            // Random.Range with ints excludes the upper bound, so any index from 0 to Count-1 can
            // be drawn. The name comes from this object's animations but is played on every child
            // that has data.
            string aniStr = anis.Items[Random.Range(0, anis.Count)].name;
            foreach (var item in GetComponentsInChildren<SkeletonAnimation>())
            {
                if (item.skeletonDataAsset != null)
                {
                    // Each child's track entry adds its own Complete handler, so SetIdle can run
                    // once per child, and each run sets all of them to a looping 0_idle.
                    item.AnimationState.SetAnimation(0, aniStr, false).Complete += SetIdle;
                }
            }
        }
    }
    void SetIdle(TrackEntry trackEntry)
    {
        foreach (var item in GetComponentsInChildren<SkeletonAnimation>())
        {
            if (item.skeletonDataAsset != null)
            {
                item.AnimationState.SetAnimation(0, "0_idle", true);
            }
        }
    }
    void ChangeBagType()
    {
        GameObject item = EventSystem.current.currentSelectedGameObject;
        // The clicked button's name gives the id: bag_7 yields "7" and skin bagL7.
        nowBagType = item.name.Split('_')[1];
        AudioManager.instance.PlayShortClip("click");
        // Parenting the heart to the button makes it follow that button and hide with it when its
        // group is deactivated.
        heart.SetParent(item.transform);
        heart.position = item.transform.position;
    }
    #endregion
    #region glove
    /// <summary>
    /// Unlike bags, gloves only swap skin and save; no animation plays.
    /// </summary>
    string nowGloveType
    {
        get
        {
            return _nowGloveType;
        }
        set
        {
            _nowGloveType = value;
            glove.GetComponent<SkeletonRenderer>().skeleton.SetSkin("glove" + value);
            glove.GetComponent<SkeletonRenderer>().skeleton.SetSlotsToSetupPose();
            PlayerPrefs.SetString("nowGloveType", nowGloveType);
        }
    }
    void ChangeGloveType()
    {
        GameObject item = EventSystem.current.currentSelectedGameObject;
        nowGloveType = item.name.Split('_')[1];
        AudioManager.instance.PlayShortClip("click");
        heart.SetParent(item.transform);
        heart.position = item.transform.position;
    }
    #endregion

    /// <summary>
    /// True shows the bag buttons and hides the gloves; false does the reverse.
    /// </summary>
    bool nowBagBtn
    {
        get
        {
            return _nowBagBtn;
        }
        set
        {
            _nowBagBtn = value;
            foreach (var item in bagBtns)
            {
                item.SetActive(value);
            }
            foreach (var item in gloveBtns)
            {
                item.SetActive(!value);
            }
        }
    }
    /// <summary>
    /// Only a real tab change moves the heart to world point (100,100,100). The setter still runs
    /// on every call.
    /// </summary>
    public void ChangeBtnType(bool value)
    {
        if (nowBagBtn != value)
        {
            heart.position = Vector3.one * 100;
        }
        nowBagBtn = value;
    }
}
