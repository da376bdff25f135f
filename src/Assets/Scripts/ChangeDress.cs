/*
 * Builds the princess dress-up screen from choices saved in PlayerPrefs and lets the player pick a
 * dress. On Start the saved dress id is reset to "0" and InitLastScene reapplies the saved face
 * shape, skin tone and facial features to the Spine skeletons. The hair skeletons are then
 * reloaded for the saved hair type and skinned for the saved colour, and forty dress buttons are
 * created. LoadSkeletonData reinitializes every child SkeletonAnimation, which discards runtime
 * slot changes, so it calls InitLastScene again afterwards. Clicking a dress button sets the dress
 * skin, saves its id and moves the heart onto that button.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Spine;
using Spine.Unity;
using Spine.Unity.Modules.AttachmentTools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 公主换衣服script
/// </summary>
public class ChangeDress : MonoBehaviour
{
    /// <summary>
    /// face, hand, hair, hairBack and hairPanel each carry their own SkeletonRenderer; body slots
    /// are read from the renderer on this object.
    /// </summary>
    [SerializeField] private GameObject face, hand, hair, hairBack, hairPanel;

    [SerializeField] private GameObject btnPrefab;

    [SerializeField] private Transform content, heart;
    [SerializeField] private GameObject dress;
    private string _dressId;

    private void Start()
    {
        // The saved dress is reset to "0" each time this screen starts. The dressId property
        // itself stays null until a dress button is clicked.
        PlayerPrefs.SetString("dressId", "0");
        InitLastScene();
        this.ChangeHairType();
        this.ChangeHairColor();
        CreateChangeDressBtns();
    }

    private void InitLastScene()
    {
        SkeletonRenderer faceAnim = face.GetComponent<SkeletonRenderer>();
        //脸型
        int faceIndex = PlayerPrefs.GetInt("faceIndex");
        // PlayerPrefs.GetInt returns 0 for a missing key, so without a saved faceIndex the face0
        // atlas is still loaded. Only a stored -1 skips the swap.
        if (faceIndex != -1)
        {
            Atlas atlas = Resources.Load<SpineAtlasAsset>("Sprites/ReplaceImage/face" + faceIndex + "_Atlas").GetAtlas();
            float scale = faceAnim.skeletonDataAsset.scale;
            Slot sl = faceAnim.Skeleton.FindSlot("face");
            Attachment originalAttachment = sl.Attachment;
            AtlasRegion atlasRegion = atlas.FindRegion("face");
            // Always true, so the region-attachment branch below runs only when the face slot has
            // no attachment to clone.
            bool createClonedAttachments = true;
            if (atlasRegion == null)
            {
                // When the atlas has no "face" region, the slot is cleared rather than keeping the
                // old image.
                sl.Attachment = null;
                Debug.Log("获取不到想要的插槽");
            }
            else if (createClonedAttachments && originalAttachment != null)
            {
                // Clones the current attachment onto the region from the new atlas, using the
                // skeleton data's scale.
                sl.Attachment = originalAttachment.GetRemappedClone(atlasRegion, true, true, scale);
            }
            else
            {
                RegionAttachment atlasRegionAttachment = atlasRegion.ToRegionAttachment(atlasRegion.name, scale);
                sl.Attachment = atlasRegionAttachment;
            }
        }
        
        //肌肤
        int raceIndex = PlayerPrefs.GetInt("raceIndex");
        // Hand slots come from the hand object, legs, body and arms from this object, and facial
        // slots from the face object.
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
        Slot faceSlot = face.GetComponent<SkeletonRenderer>().skeleton.FindSlot("face");
        Slot n = face.GetComponent<SkeletonRenderer>().skeleton.FindSlot("n");
        Slot xoa_lip_up = face.GetComponent<SkeletonRenderer>().skeleton.FindSlot("xoa_lip_up");
        Slot xoa_lip_down = face.GetComponent<SkeletonRenderer>().skeleton.FindSlot("xoa_lip_down");
        Slot earL = face.GetComponent<SkeletonRenderer>().skeleton.FindSlot("earL");
        Slot earR = face.GetComponent<SkeletonRenderer>().skeleton.FindSlot("earR");
        Slot xoa_eyelashR_down = face.GetComponent<SkeletonRenderer>().skeleton.FindSlot("xoa_eyelashR_down");
        Slot xoa_eyelashR_up = face.GetComponent<SkeletonRenderer>().skeleton.FindSlot("xoa_eyelashR_up");
        Slot xoa_eyelashL_down = face.GetComponent<SkeletonRenderer>().skeleton.FindSlot("xoa_eyelashL_down");
        Slot xoa_eyelashL_up = face.GetComponent<SkeletonRenderer>().skeleton.FindSlot("xoa_eyelashL_up");
        Slot xoa_eyelashL = face.GetComponent<SkeletonRenderer>().skeleton.FindSlot("xoa_eyelashL");
        Slot xoa_eyelashR = face.GetComponent<SkeletonRenderer>().skeleton.FindSlot("xoa_eyelashR");
        Slot xoa_eye_lineL = face.GetComponent<SkeletonRenderer>().skeleton.FindSlot("xoa_eye_lineL");
        Slot xoa_eye_lineR = face.GetComponent<SkeletonRenderer>().skeleton.FindSlot("xoa_eye_lineR");

        // Every slot in this array gets the same skin tint below, so a slot added here follows the
        // skin tone. SetColor is called on every entry, so each name must exist in its skeleton.
        Slot[] slots = new Slot[]
        {
            armRU, armLU, //手臂
            legR1, legR2, legL1, legL2, body2, armR, armL, //衣服
            handL, handL1, handR, handR1, faceSlot, n, xoa_lip_up, xoa_lip_down, earL, earR, xoa_eyelashR_down,
            xoa_eyelashR_up, xoa_eyelashL_down, xoa_eyelashL_up, xoa_eyelashL, xoa_eyelashR, xoa_eye_lineL,
            xoa_eye_lineR
        };
        // A missing raceIndex reads as 0, the white tint. Each case also picks an eyebrow pair;
        // for example, case 1 sets ebR6 and ebL6.
        switch (raceIndex)
        {
            //依次给身体肤色赋值
            case 0:
                foreach (var v in slots)
                {
                    v.SetColor(Color.white);
                }

                face.GetComponent<SkeletonRenderer>().skeleton.SetAttachment("xoa_ebR", "ebR0");
                face.GetComponent<SkeletonRenderer>().skeleton.SetAttachment("xoa_ebL", "ebL0");

                break;
            case 1:
                foreach (var v in slots)
                {
                    v.SetColor(Init.HexToColor(0x513228));
                }

                face.GetComponent<SkeletonRenderer>().skeleton.SetAttachment("xoa_ebR", "ebR6");
                face.GetComponent<SkeletonRenderer>().skeleton.SetAttachment("xoa_ebL", "ebL6");
                break;
            case 2:
                foreach (var v in slots)
                {
                    v.SetColor(Init.HexToColor(0xFDC7BE));
                }

                face.GetComponent<SkeletonRenderer>().skeleton.SetAttachment("xoa_ebR", "ebR7");
                face.GetComponent<SkeletonRenderer>().skeleton.SetAttachment("xoa_ebL", "ebL7");
                break;
            case 3:
                foreach (var v in slots)
                {
                    v.SetColor(Init.HexToColor(0xD78E6D));
                }

                face.GetComponent<SkeletonRenderer>().skeleton.SetAttachment("xoa_ebR", "ebR6");
                face.GetComponent<SkeletonRenderer>().skeleton.SetAttachment("xoa_ebL", "ebL6");
                break;
            default:
                // Any other index leaves slot colours and eyebrows unchanged and only logs.
                Debug.Log("设置的肤色id不对");
                break;
        }

        //游戏开始依次给眼睛,眉毛，眼睫毛，嘴巴，脸红添加物体
        string[][] st = new string[][]
        {
            new string[] { "xoa_lenL", "xoa_lenR" },
            new string[] { "xoa_ebL", "xoa_ebR" },
            new string[]
                { "xoa_eyelashL_down", "xoa_eyelashL_up", "xoa_eyelashR_down", "xoa_eyelashR_up" },
            new string[] { "xoa_lip_up", "xoa_lip_down" },
            new string[] { "xoa_eye_blushR", "xoa_eye_blushL" },
        };
        // A saved value under a slot's name, such as key "xoa_lenL", names the attachment to show
        // in that slot. Slots with no saved key keep their current attachment, and eyebrows saved
        // here override the pair the skin switch chose.
        foreach (var strings in st)
        {
            foreach (var s in strings)
            {
                Slot sl = faceAnim.Skeleton.FindSlot(s);
                List<Attachment> at = new List<Attachment>();
                faceAnim.skeleton.data.defaultSkin.FindAttachmentsForSlot(sl.data.index, at);
                if (PlayerPrefs.HasKey(s))
                {
                    if ("xoa_lip_up" == s)
                    {
                        // Removes the skin tint the switch gave both lip slots, so a saved lip
                        // attachment draws in its own colours.
                        faceAnim.Skeleton.FindSlot("xoa_lip_up").SetColor(Color.white);
                        faceAnim.Skeleton.FindSlot("xoa_lip_down").SetColor(Color.white);
                    }

                    faceAnim.Skeleton.SetAttachment(s, PlayerPrefs.GetString(s));
                }
            }
        }
    }

    /// <summary>
    /// 设置头发动画数据
    /// </summary>
    public void ChangeHairType()
    {
        string str = PlayerPrefs.GetString("hairType");
        // GetString returns an empty string for a missing key, which falls back to hair type 0.
        if (str == "") str = "0";
        // Hair type "2" loads 03_hairU2, 03_hairB2 and 03_hairD2 for the front, back and panel
        // hair objects.
        LoadSkeletonData(this.hair, "U" + str);
        LoadSkeletonData(this.hairBack, "B" + str);
        LoadSkeletonData(this.hairPanel, "D" + str);
    }

    /// <summary>
    /// 设置发色
    /// </summary>
    public void ChangeHairColor()
    {
        this.SetHairSkins((PlayerPrefs.GetString("hairColor") == null ? "0" : PlayerPrefs.GetString("hairColor")));
    }

    /// <summary>
    /// 设置发色
    /// <param name="id">发色id</param>
    /// </summary>
    private void SetHairSkins(string id)
    {
        // The skin name joins hair type and colour, so type 2 with colour 3 gives "hair2_3". An
        // empty colour falls back to 0.
        string str = PlayerPrefs.GetString("hairType");
        if (str == "") str = "0";
        if (id == "") id = "0";
        // Each hair object is skinned only if its renderer currently has a skeleton.
        if (this.hair.GetComponent<SkeletonRenderer>().skeleton != null)
        {
            this.hair.GetComponent<SkeletonRenderer>().skeleton.SetSkin("hair" + str + "_" + id);
        }

        if (this.hairBack.GetComponent<SkeletonRenderer>().skeleton != null)
        {
            this.hairBack.GetComponent<SkeletonRenderer>().skeleton.SetSkin("hair" + str + "_" + id);
        }

        if (this.hairPanel.GetComponent<SkeletonRenderer>().skeleton != null)
        {
            this.hairPanel.GetComponent<SkeletonRenderer>().skeleton.SetSkin("hair" + str + "_" + id);
        }
    }

    /// <summary>
    /// 加载对应的头发Spine文件
    /// </summary>
    /// <param name="obj">要更换动画数据的头发物体</param>
    /// <param name="st">头发类型</param>
    private void LoadSkeletonData(GameObject obj, string st)
    {
        SkeletonDataAsset skeletonData =
            Resources.Load<SkeletonDataAsset>("Sprites/Spine/HairDress/03_hair" + st + "_SkeletonData");
        // Only objects with a SkeletonAnimation are reloaded. A null asset is still assigned, and
        // then the initial skin is left as it was.
        if (obj.GetComponent<SkeletonAnimation>() != null)
        {
            obj.GetComponent<SkeletonAnimation>().skeletonDataAsset = skeletonData;
            if (skeletonData != null)
            {
                string str = PlayerPrefs.GetString("hairType");
                if (str == "") str = "0";

                // The new hair starts on colour 0 of its type; ChangeHairColor applies the saved
                // colour after this.
                obj.GetComponent<SkeletonRenderer>().initialSkinName = "hair" + str + "_0";
            }

            // Initialize(true) rebuilds each child skeleton from its data, which wipes the face,
            // skin and feature changes, so InitLastScene runs again after each one.
            foreach (var v in this.GetComponentsInChildren<SkeletonAnimation>())
            {
                v.GetComponent<SkeletonAnimation>().Initialize(true);
                this.InitLastScene();
            }
        }
    }

    private void CreateChangeDressBtns()
    {
        for (int i = 0; i < 40; i++)
        {
            var obj = Instantiate(this.btnPrefab, content);
            // Odd-indexed dress buttons get an ItemLock component; even ones stay plain.
            if (i % 2 != 0)
            {
                obj.AddComponent<ItemLock>();
            }

            Sprite sprite = Resources.Load<Sprite>("NewImage/Dress/dress" + i);
            obj.GetComponent<Image>().sprite = sprite;
            // ChangeDressType reads the index after the underscore, so the name must keep the form
            // "dressBtn_<index>".
            obj.name = "dressBtn_" + i;
            // Fixes the height at 150 and keeps the sprite's aspect ratio, so a 300x200 sprite
            // becomes 225 wide.
            obj.GetComponent<RectTransform>().sizeDelta = new Vector2(150 / sprite.rect.height * sprite.rect.width, 150);
            obj.GetComponent<Button>().onClick.AddListener(ChangeDressType);
        }

        float space = 277 - content.GetChild(0).GetComponent<RectTransform>().rect.width;
        content.GetComponent<HorizontalLayoutGroup>().spacing = space;
        // Each button is counted as 166 wide here. A 100-wide first button gives spacing 177 and a
        // content width of (166 + 177) * 40 + 166 = 13886.
        content.GetComponent<RectTransform>().sizeDelta = new Vector2((166 + space) * 40 + 166, 200);
    }

    /// <summary>
    /// 当前穿的衣服类型
    /// </summary>
    private string dressId
    {
        get { return _dressId; }
        set
        {
            this._dressId = value;
            // A null value skips both the skin change and the save.
            if (value != null)
            {
                this.dress.GetComponent<SkeletonAnimation>().Skeleton.SetSkin("dress" + value);
                // Resetting slots to the setup pose makes the new dress skin's attachments show in
                // place of those from the previous skin.
                dress.GetComponent<SkeletonAnimation>().Skeleton.SetSlotsToSetupPose();
                PlayerPrefs.SetString("dressId", dressId);
            }
        }
    }

    private void ChangeDressType()
    {
        AudioManager.instance.PlayShortClip("click");
        var obj = EventSystem.current.currentSelectedGameObject;
        // "dressBtn_12" yields "12", which selects skin "dress12".
        this.dressId = obj.name.Split('_')[1];
        this.heart.transform.position = obj.transform.position;
        this.heart.transform.SetParent(obj.transform);
    }

    public void NextScene()
    {
        // Only whether the key exists matters, not its stored value.
        if (PlayerPrefs.HasKey("isFairy"))
        {
            SceneManager.LoadScene("Princess_3_Fairy");
        }
        else
        {
            SceneManager.LoadScene("Princess_4");
        }
    }
}
