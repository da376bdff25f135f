/*
 * Builds the avatar's dressed-up scene and its background picker from saved PlayerPrefs choices.
 * Start restores face, skin tint, hair, dress, shoes, wings, bag and gloves on several Spine
 * skeletons, then builds 31 background buttons and caches the root skeleton's animation list.
 * Clicking a button sets nowBgType, whose setter swaps the background with a two-second fade,
 * saves the choice and plays one random animation on every child skeleton. SetIdle then returns
 * each skeleton to a looping "0_idle". InitLastScene is rerun whenever a skeleton is reset,
 * because a reset drops the slot colors and face attachments it applied.
 */
using DG.Tweening;
using Spine;
using Spine.Unity;
using Spine.Unity.Modules.AttachmentTools;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class ChangeBG : MonoBehaviour
{
    /// <summary>
    /// 脸部组件
    /// </summary>
    [SerializeField]
    private GameObject face;
    /// <summary>
    /// 手臂组件
    /// </summary>
    [SerializeField]
    private GameObject hand;
    /// <summary>
    /// 头发组件
    /// </summary>
    [SerializeField]
    private GameObject hair;
    /// <summary>
    /// 头发背面对象
    /// </summary>
    [SerializeField]
    private GameObject hairBack;
    /// <summary>
    /// 头发面板预制体
    /// </summary>
    [SerializeField]
    private GameObject hairPanel;
    /// <summary>
    /// 部位容器预制体
    /// </summary>
    [SerializeField]
    private GameObject btnPrefab;
    /// <summary>
    /// 滑动框内容
    /// </summary>
    [SerializeField]
    private Transform content;
    /// <summary>
    /// Marker that is moved onto whichever background button was last picked.
    /// </summary>
    [SerializeField]
    private Transform heart;
    [SerializeField]
    private GameObject dress;
    [SerializeField]
    private GameObject wing;
    [SerializeField]
    private GameObject bag;
    [SerializeField]
    private GameObject bagBelt;
    [SerializeField]
    private GameObject glove;
    [SerializeField]
    private UnityEngine.UI.Image bg;
    [SerializeField]
    private UnityEngine.UI.Image bgTemp;
    [SerializeField]
    private ParticleSystem startVFX;

    /// <summary>
    /// Every generated background button, in index order.
    /// </summary>
    private List<GameObject> bgBtns = new List<GameObject>();

    /// <summary>
    /// The running background fade, kept so a new pick can kill it before starting another.
    /// </summary>
    private Tween bgChange;
    /// <summary>
    /// Animations of the root skeleton; filled at the end of Start, so nowBgType must not be set
    /// before Start has run.
    /// </summary>
    private ExposedList<Spine.Animation> anis;
    /// <summary>
    /// Background sprites indexed by the number in a button's name; filled by CreateBtns.
    /// </summary>
    private Sprite[] bgs = new Sprite[31];
    private string _nowBgType = "";
    /// <summary>
    /// Setting this expects a string that int.Parse accepts and that lies within 0..30; bg gets the
    /// new sprite at once, then bgTemp fades out.
    /// </summary>
    private string nowBgType { 
        get { 
            return _nowBgType; 
        } 
        set {
            _nowBgType = value;
            // Killing the old fade triggers its OnKill, so bgTemp takes the previous pick's sprite
            // and turns opaque before the next fade starts.
            bgChange?.Kill(false);
            startVFX.Play();
            PlayerPrefs.SetString("nowBgType", value);
            bg.sprite = bgs[int.Parse(value)];
            // OnKill also fires when the two-second fade ends on its own, so bgTemp always ends
            // holding the current sprite at full white.
            bgChange=bgTemp.DOColor(new Color(1,1,1,0),2f).OnKill(()=> {
                bgTemp.sprite = bgs[int.Parse(value)];
                bgTemp.color = Color.white;
            });
            //更换背景的时候，随机播放一个动作，结束后回到待机
            string name=anis.Items[Random.Range(0,anis.Count)].Name;
            SkeletonAnimation[] sks = GetComponentsInChildren<SkeletonAnimation>();
            foreach (SkeletonAnimation sk in sks)
            {
                if (sk.skeletonDataAsset != null)
                {
                    // Played once on track 0; each skeleton's Complete handler switches all
                    // skeletons to idle, so SetIdle may run once per skeleton.
                    sk.AnimationState.SetAnimation(0, name, false).Complete += SetIdle;
                }
            }
        }
    }
    /// <summary>
    /// 更改背景类型
    /// </summary>
    private void ChangeBgType() {
        // Relies on the clicked button being the selected object, and on its name having the form
        // "bg_N" from CreateBtns; "bg_7" gives "7".
        GameObject go=EventSystem.current.currentSelectedGameObject;
        // Compares the backing field so that picking the current background again causes no fade,
        // sound or animation.
        if (this._nowBgType == go.name.Split('_')[1]) {
            return;
        }
        nowBgType = go.name.Split('_')[1];
        AudioManager.instance.PlayShortClip("click");
        heart.transform.SetParent(go.transform);
        heart.transform.position = go.transform.position;

    }
    /// <summary>
    /// 更换待机动作
    /// </summary>
    private void SetIdle(TrackEntry trackEntry) {
        // Resets every child skeleton that has data, not just the one whose animation finished.
        SkeletonAnimation[] sks = GetComponentsInChildren<SkeletonAnimation>();
        foreach (SkeletonAnimation sk in sks)
        {
            if (sk.skeletonDataAsset != null)
            {
                sk.AnimationState.SetAnimation(0, "0_idle", true);
            }
        }
    }
    /// <summary>
    /// 初始化
    /// </summary>

    void Start()
    {
        //初始化妆造脖子以上
        InitLastScene();
        // Must come before ChangeHairColor, since loading hair data sets the skin to "hairN_0",
        // which ChangeHairColor then replaces with the saved color.
        ChangeHairType();
        ChangeHairColor();
        //初始化裙子
        if (PlayerPrefs.HasKey("dressId") && PlayerPrefs.GetString("dressId") != "")
        {
            // Skin names are built from the saved id, e.g. "dress" + "3" gives "dress3".
            dress.GetComponent<SkeletonAnimation>().Skeleton.SetSkin("dress" + PlayerPrefs.GetString("dressId"));
            // Resetting slots to setup pose makes them show the new skin's attachments.
            dress.GetComponent<SkeletonAnimation>().Skeleton.SetSlotsToSetupPose();
        }
        //初始化鞋子
        if (PlayerPrefs.HasKey("shoesId") && PlayerPrefs.GetString("shoesId") != "")
        {
            this.GetComponent<SkeletonAnimation>().Skeleton.SetSkin("s" + PlayerPrefs.GetString("shoesId"));
            this.GetComponent<SkeletonAnimation>().Skeleton.SetSlotsToSetupPose();
            // The setup-pose reset also clears the root skeleton's slot colors, which include the
            // tinted body, arm and leg slots, so the saved look is applied again.
            InitLastScene();
        }
        //初始化翅膀
        if (PlayerPrefs.HasKey("isFairy") && PlayerPrefs.HasKey("wingId") && PlayerPrefs.GetString("wingId") != "")
        {
            // Only the presence of "isFairy" is checked, not its value.
            wing.GetComponent<SkeletonAnimation>().Skeleton.SetSkin("wing" + PlayerPrefs.GetString("wingId"));
            wing.GetComponent<SkeletonAnimation>().Skeleton.SetSlotsToSetupPose();
        }
        //初始化手袋
        if (PlayerPrefs.HasKey("nowBagType") && PlayerPrefs.GetString("nowBagType") != "")
        {
            bag.GetComponent<SkeletonRenderer>().skeleton.SetSkin("bagL"+PlayerPrefs.GetString("nowBagType"));
            bag.GetComponent<SkeletonRenderer>().skeleton.SetSlotsToSetupPose();
            // The belt uses the same "bagL" skin name as the bag so that both parts match.
            bagBelt.GetComponent<SkeletonRenderer>().skeleton.SetSkin("bagL" + PlayerPrefs.GetString("nowBagType"));
            bagBelt.GetComponent<SkeletonRenderer>().skeleton.SetSlotsToSetupPose();
        }
        //初始化手套
        if (PlayerPrefs.HasKey("nowGloveType") && PlayerPrefs.GetString("nowGloveType") != "")
        {
            glove.GetComponent<SkeletonRenderer>().skeleton.SetSkin("glove" + PlayerPrefs.GetString("nowGloveType"));
            glove.GetComponent<SkeletonRenderer>().skeleton.SetSlotsToSetupPose();
        }
        //生成背景的按钮
        CreateBtns();
        // Saved as "0" while _nowBgType stays "", so the first click on any button, even "bg_0",
        // passes the equality check.
        PlayerPrefs.SetString("nowBgType", "0");
        // Read from the root's skeleton data; names chosen later are played on child skeletons as
        // well.
        anis = this.GetComponent<SkeletonAnimation>().skeletonDataAsset.GetSkeletonData(true).Animations;
    }


    /// <summary>
    /// Reapplies the saved face image, skin tint and face part attachments; it is safe to call
    /// repeatedly and runs after each skeleton reset.
    /// </summary>
    void InitLastScene() {
        //初始化表情
        SkeletonRenderer faceRenderer = face.GetComponent<SkeletonRenderer>();
        // GetInt returns 0 when the key is missing, so -1 is the only value that skips the face
        // swap.
        int faceIndex = PlayerPrefs.GetInt("faceIndex");
        if (faceIndex != -1)
        {
            // Loads "face" + index + "_Atlas"; an index of 2 gives "face2_Atlas".
            var atlasAsset = Resources.Load<SpineAtlasAsset>("Sprites/ReplaceImage/face"+faceIndex+"_Atlas");
            var atlas = atlasAsset.GetAtlas();
            float scale = faceRenderer.skeletonDataAsset.scale;
            var slot = faceRenderer.Skeleton.FindSlot("face");
            var attachment=slot.Attachment;
            var region = atlas.FindRegion("face");
            // Always true, so the last branch runs only when the face slot has no attachment.
            var createClonedAttachments = true;

            if (region == null)
            {
                // Slot should not have any attachment.
                slot.Attachment = null;
                Debug.Log("获取不到想要的插槽");
            }
            else if (createClonedAttachments && attachment != null)
            {
                // Keeps the current attachment's shape but maps it onto the new atlas region,
                // scaled like the skeleton data.
                slot.Attachment = attachment.GetRemappedClone(region, true, true, scale);
            }
            else
            {
                var regionAttachment = region.ToRegionAttachment(region.name, scale, 0f);
                slot.Attachment = regionAttachment;
            }
        }

        int raceIndex = PlayerPrefs.GetInt("raceIndex");
        Slot handL = hand.GetComponent<SkeletonRenderer>().skeleton.FindSlot("handL");
        Slot handL1 = hand.GetComponent<SkeletonRenderer>().skeleton.FindSlot("handL1");
        Slot handL2 = hand.GetComponent<SkeletonRenderer>().skeleton.FindSlot("handL2");
        Slot handL3 = hand.GetComponent<SkeletonRenderer>().skeleton.FindSlot("handL3");
        Slot handL4 = hand.GetComponent<SkeletonRenderer>().skeleton.FindSlot("handL4");
        Slot handR = hand.GetComponent<SkeletonRenderer>().skeleton.FindSlot("handR");
        Slot handR1 = hand.GetComponent<SkeletonRenderer>().skeleton.FindSlot("handR1");
        Slot handR2 = hand.GetComponent<SkeletonRenderer>().skeleton.FindSlot("handR2");
        Slot handR3 = hand.GetComponent<SkeletonRenderer>().skeleton.FindSlot("handR3");
        Slot handR4 = hand.GetComponent<SkeletonRenderer>().skeleton.FindSlot("handR4");
        Slot legR1 = this.GetComponent<SkeletonRenderer>().skeleton.FindSlot("legR1");
        Slot legR2 = this.GetComponent<SkeletonRenderer>().skeleton.FindSlot("legR2");
        Slot legL1 = this.GetComponent<SkeletonRenderer>().skeleton.FindSlot("legL1");
        Slot legL2 = this.GetComponent<SkeletonRenderer>().skeleton.FindSlot("legL2");
        Slot body2 = this.GetComponent<SkeletonRenderer>().skeleton.FindSlot("body2");
        Slot armR = this.GetComponent<SkeletonRenderer>().skeleton.FindSlot("armR");
        Slot armL = this.GetComponent<SkeletonRenderer>().skeleton.FindSlot("armL");
        Slot armRU = this.GetComponent<SkeletonRenderer>().skeleton.FindSlot("armRU");
        Slot armLU = this.GetComponent<SkeletonRenderer>().skeleton.FindSlot("armLU");
        Slot faceSlot = faceRenderer.Skeleton.FindSlot("face");
        Slot neck = faceRenderer.Skeleton.FindSlot("n");
        Slot xoa_lip_up = faceRenderer.Skeleton.FindSlot("xoa_lip_up");
        Slot xoa_lip_down = faceRenderer.Skeleton.FindSlot("xoa_lip_down");
        Slot earL = faceRenderer.Skeleton.FindSlot("earL");
        Slot earR = faceRenderer.Skeleton.FindSlot("earR");
        Slot xoa_eyelashR_down = faceRenderer.Skeleton.FindSlot("xoa_eyelashR_down");
        Slot xoa_eyelashR_up = faceRenderer.Skeleton.FindSlot("xoa_eyelashR_up");
        Slot xoa_eyelashL_down = faceRenderer.Skeleton.FindSlot("xoa_eyelashL_down");
        Slot xoa_eyelashL_up = faceRenderer.Skeleton.FindSlot("xoa_eyelashL_up");
        Slot xoa_eyelashL = faceRenderer.Skeleton.FindSlot("xoa_eyelashL");
        Slot xoa_eyelashR = faceRenderer.Skeleton.FindSlot("xoa_eyelashR");
        Slot xoa_eye_lineL = faceRenderer.Skeleton.FindSlot("xoa_eye_lineL");
        Slot xoa_eye_lineR = faceRenderer.Skeleton.FindSlot("xoa_eye_lineR");
        Slot[] slotArray = { armRU, armLU, legR1, legR2, legL1, legL2,body2,armR,armL, handL, handL1, handL2, handL3, handL4, handR, handR1, handR2, handR3, handR4,faceSlot, neck, xoa_lip_up, xoa_lip_down, earL, earR, xoa_eyelashR_down, xoa_eyelashR_up, xoa_eyelashL_down, xoa_eyelashL_up, xoa_eyelashL, xoa_eyelashR, xoa_eye_lineL, xoa_eye_lineR };

        // A missing "raceIndex" reads as 0 and gives white; values outside 0..3 only log a message
        // and leave colors as they were.
        switch (raceIndex)
        {
            case 0:
                foreach (var item in slotArray)
                {
                    item.SetColor(Color.white);
                }
                // Default eyebrows for each race; a saved "xoa_ebL"/"xoa_ebR" below replaces them.
                faceRenderer.Skeleton.SetAttachment("xoa_ebR", "ebR0");
                faceRenderer.Skeleton.SetAttachment("xoa_ebL", "ebL0");
                break;
            case 1:
                foreach (var item in slotArray)
                {
                    item.SetColor(Init.HexToColor(5321256));
                }
                faceRenderer.Skeleton.SetAttachment("xoa_ebR", "ebR6");
                faceRenderer.Skeleton.SetAttachment("xoa_ebL", "ebL6");
                break;
            case 2:
                foreach (var item in slotArray)
                {
                    item.SetColor(Init.HexToColor(16631742));
                }
                faceRenderer.Skeleton.SetAttachment("xoa_ebR", "ebR7");
                faceRenderer.Skeleton.SetAttachment("xoa_ebL", "ebL7");
                break;
            case 3:
                foreach (var item in slotArray)
                {
                    item.SetColor(Init.HexToColor(14126701));
                }
                faceRenderer.Skeleton.SetAttachment("xoa_ebR", "ebR6");
                faceRenderer.Skeleton.SetAttachment("xoa_ebL", "ebL6");
                break;
            default:
                Debug.Log("设置的肤色id不对");
                break;
        }

        // Face parts whose chosen attachment is stored in PlayerPrefs under the slot's own name.
        string[][] info = {
            new string[] { "xoa_lenL", "xoa_lenR" },
            new string[] { "xoa_ebL", "xoa_ebR" },
            new string[] { "xoa_eyelashL_down", "xoa_eyelashL_up", "xoa_eyelashR_down", "xoa_eyelashR_up" },
            new string[] { "xoa_lip_up", "xoa_lip_down" },
            new string[] { "xoa_eye_blushR", "xoa_eye_blushL" }
        };
        foreach (var part in info)
        {
            foreach (var child in part)
            {
                var slot = faceRenderer.Skeleton.FindSlot(child);
                var result = new List<Attachment>();
                faceRenderer.skeleton.Data.DefaultSkin.FindAttachmentsForSlot(slot.Data.index, result);
                if (PlayerPrefs.HasKey(child))
                {
                    // Lip slots are reset to white before a saved lip attachment is applied,
                    // overriding the race tint set above.
                    if ("xoa_lip_up" == child)
                    {
                        faceRenderer.Skeleton.FindSlot("xoa_lip_up").SetColor(Color.white);
                        faceRenderer.Skeleton.FindSlot("xoa_lip_down").SetColor(Color.white);
                    }
                    faceRenderer.Skeleton.SetAttachment(child, PlayerPrefs.GetString(child));
                }
            }
        }
    }

    /// <summary>
    /// 更换发型
    /// </summary>
    public void ChangeHairType()
    {
        // An empty or missing hair type falls back to "0".
        string type = PlayerPrefs.GetString("hairType");
        if (type == "")
        {
            type = "0";
        }
        // Front, back and panel hair share the type number and differ by prefix, e.g. type "2"
        // loads "U2", "B2" and "D2".
        LoadSkeletonData(hair, "U" + type);
        LoadSkeletonData(hairBack, "B" + type);
        LoadSkeletonData(hairPanel, "D" + type);
    }
    /// <summary>
    /// 更换发色
    /// </summary>
    public void ChangeHairColor()
    {
        if (PlayerPrefs.HasKey("hairColor") && PlayerPrefs.GetString("hairColor") != "")
        {
            SetHairSkins(PlayerPrefs.GetString("hairColor"));
        }

    }

    /// <summary>
    /// 更换头发的皮肤
    /// </summary>
    /// <param name="id"></param>
    private void SetHairSkins(string id)
    {
        // Falls back to type "0" like ChangeHairType, so both build matching skin names.
        string type = PlayerPrefs.GetString("hairType");
        if (type == "")
        {
            type = "0";
        }
        if (id == "")
        {
            id = "0";
        }
        if (hair.GetComponent<SkeletonRenderer>().skeleton != null)
        {
            // The skin name joins type and color, e.g. type "2" and id "3" give "hair2_3"; each
            // renderer is skipped if it has no skeleton yet.
            hair.GetComponent<SkeletonRenderer>().skeleton.SetSkin("hair" + type + "_" + id);
        }
        if (hairBack.GetComponent<SkeletonRenderer>().skeleton != null)
        {
            hairBack.GetComponent<SkeletonRenderer>().skeleton.SetSkin("hair" + type + "_" + id);
        }
        if (hairPanel.GetComponent<SkeletonRenderer>().skeleton != null)
        {
            hairPanel.GetComponent<SkeletonRenderer>().skeleton.SetSkin("hair" + type + "_" + id);
        }

    }
    /// <summary>
    /// 加载骨骼数据
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="st"></param>
    private void LoadSkeletonData(GameObject obj, string st)
    {
        // For st "U2" this loads "Sprites/Spine/HairDress/03_hairU2_SkeletonData".
        SkeletonDataAsset data = Resources.Load<SkeletonDataAsset>("Sprites/Spine/HairDress/03_hair" + st + "_SkeletonData");
        if (obj.GetComponent<SkeletonAnimation>() != null)
        {
            // Assigned even when the load returned null; the initial skin is only set when data
            // was found.
            obj.GetComponent<SkeletonAnimation>().skeletonDataAsset = data;
            if (data != null)
            {
                string type = PlayerPrefs.GetString("hairType");
                if (type == "")
                {
                    type = "0";
                }
                obj.GetComponent<SkeletonRenderer>().initialSkinName = "hair" + type + "_0";
            }
            SkeletonAnimation[] sks = GetComponentsInChildren<SkeletonAnimation>();
            foreach (SkeletonAnimation item in sks)
            {
                // Reinitializes every child skeleton, not just obj, and calls InitLastScene after
                // each one so the saved face and tint survive.
                item.GetComponent<SkeletonAnimation>().Initialize(true);
                InitLastScene();
            }
        }
    }

    private void CreateBtns() {
        // Indexes 0..30 must match the bg0..bg30 resources and the "bg_N" button names.
        for (int i = 0; i < 31; i++)
        {
            bgs[i] = Resources.Load<Sprite>("NewImage/BgChoose/bg" + i);
        }
        for (int i = 0; i < 31; i++)
        {
            GameObject go = Instantiate(btnPrefab, content);
            if (i % 2 != 0)
            {
                // Odd-indexed backgrounds get an ItemLock component.
                go.AddComponent<ItemLock>();
            }
            go.name = "bg_" + i;
            this.bgBtns.Add(go);
            Sprite sp = Resources.Load<Sprite>("NewImage/BgChoose/bg" + i);
            go.GetComponent<Image>().sprite = sp;
            // Height is fixed at 150 and width keeps the sprite's aspect ratio; a 300x200 sprite
            // gives 150/200*300 = 225.
            go.GetComponent<RectTransform>().sizeDelta = new Vector2(150f / sp.rect.height * sp.rect.width, 150f);
            go.GetComponent<Button>().onClick.AddListener(ChangeBgType);
        }
        // Width is 31 slots of 200 plus the layout spacing, so with spacing 10 the content is 6510
        // wide.
        content.GetComponent<RectTransform>().sizeDelta = new Vector2((200+ content.GetComponent<HorizontalLayoutGroup>().spacing) * 31, 200);
    }
}
