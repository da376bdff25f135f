/*
 * Drives the hair screen. Start clears saved hair choices, rebuilds the character from PlayerPrefs
 * and creates 36 hair-style buttons. InitLastScene reapplies the saved face texture, tints body,
 * hand and face slots by skin tone, and restores face parts saved by FaceOthers. A style button
 * loads front, back and panel skeleton data for its number and reinitializes skeletons, which runs
 * InitLastScene again. A pointer-driven wheel picks the colour: on release its angle snaps to 40°
 * steps and becomes a skin suffix, which SetHairSkins applies to the three hair skeletons.
 */
using System.Collections.Generic;
using DG.Tweening;
using Spine;
using Spine.Unity;
using Spine.Unity.Modules.AttachmentTools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HairTypeAndColor : MonoBehaviour
{
  
    /// <summary>
    /// Face skeleton; it receives the face texture, tint and face-part attachments.
    /// </summary>
    [SerializeField] private GameObject face;
    [SerializeField] private GameObject hand;
    /// <summary>
    /// hair, hairBack and hairPanel share the skin name "hair&lt;type&gt;_&lt;colour&gt;" and are
    /// reloaded together.
    /// </summary>
    [SerializeField] private GameObject hair;
    [SerializeField] private GameObject hairBack;
    [SerializeField] private GameObject hairPanel;

    [SerializeField] private RectTransform wheel;
    private Vector3 oldMousePos = Vector3.zero;
    private Tween setWheelRotate;
    
    /// <summary>
    /// Shown when a wheel colour is applied and hidden by ColorWhite.
    /// </summary>
    [SerializeField] private GameObject whiteBtn;
    /// <summary>
    /// Set by ChangeHairType and 0 until then; it forms both skin names and the initial skin name.
    /// </summary>
    private int hairType;


    // Start is called before the first frame update
    void Start()
    {
        //清除
        PlayerPrefs.DeleteKey("hairColor");
        // Hair choices from earlier visits are dropped before anything is restored.
        PlayerPrefs.DeleteKey("hairType");

        InitLastScene();
        CreateHairTypeBtns();
    }
    
    /// <summary>
    /// 加载上次进入时保存的状态
    /// </summary>
    private void InitLastScene()
    {
        SkeletonRenderer faceRenderer = face.GetComponent<SkeletonRenderer>();
        // GetInt returns 0 when the key is missing, so the face0 atlas loads by default; only a
        // stored -1 skips the swap.
        int faceIndex = PlayerPrefs.GetInt("faceIndex");
        if (faceIndex!=-1)
        {
            float scale = faceRenderer.skeletonDataAsset.scale;
            var atlasMain = Resources.Load<SpineAtlasAsset>("Sprites/ReplaceImage/face" + faceIndex + "_Atlas").GetAtlas();
            var slot = faceRenderer.Skeleton.FindSlot("face");
            Attachment attachment = slot.Attachment;
            var region = atlasMain.FindRegion("face");
            // Always true, so a new region attachment is built only if the slot has no attachment.
            bool createClonedAttachments = true;
            if (region == null)
            {
                slot.Attachment = null;
                Debug.Log("获取不到想要的插槽");
            }
            else if (createClonedAttachments && attachment != null)
            {
                slot.Attachment = attachment.GetRemappedClone(region, true, true, scale);
            }
            else
            {
                RegionAttachment newAttachment = region.ToRegionAttachment(region.name, scale);
                slot.Attachment = newAttachment;
            }
        }

        // A missing key also reads as 0, which selects the first skin tone.
        int index = PlayerPrefs.GetInt("raceIndex");

        SkeletonRenderer handRenderer = hand.GetComponent<SkeletonRenderer>();

        var handL = handRenderer.skeleton.FindSlot("handL");
        var handL1 = handRenderer.skeleton.FindSlot("handL1");
        var handR = handRenderer.skeleton.FindSlot("handR");
        var handR1 = handRenderer.skeleton.FindSlot("handR1");

        SkeletonRenderer bodyRenderer = GetComponent<SkeletonRenderer>();

        Slot body2 = bodyRenderer.skeleton.FindSlot("body2");
        Slot armR = bodyRenderer.skeleton.FindSlot("armR");
        Slot armL = bodyRenderer.skeleton.FindSlot("armL");
        Slot armRU = bodyRenderer.skeleton.FindSlot("armRU");
        Slot armLU = bodyRenderer.skeleton.FindSlot("armLU");

        Slot faceSlot = faceRenderer.Skeleton.FindSlot("face");
        var neck = faceRenderer.Skeleton.FindSlot("n");
        var xoa_lip_up = faceRenderer.Skeleton.FindSlot("xoa_lip_up");
        var xoa_lip_down = faceRenderer.Skeleton.FindSlot("xoa_lip_down");
        var earL = faceRenderer.Skeleton.FindSlot("earL");
        var earR = faceRenderer.Skeleton.FindSlot("earR");
        var xoa_eyelashR_down = faceRenderer.Skeleton.FindSlot("xoa_eyelashR_down");
        var xoa_eyelashR_up = faceRenderer.Skeleton.FindSlot("xoa_eyelashR_up");
        var xoa_eyelashL_down = faceRenderer.Skeleton.FindSlot("xoa_eyelashL_down");
        var xoa_eyelashL_up = faceRenderer.Skeleton.FindSlot("xoa_eyelashL_up");
        var xoa_eyelashL = faceRenderer.Skeleton.FindSlot("xoa_eyelashL");
        var xoa_eyelashR = faceRenderer.Skeleton.FindSlot("xoa_eyelashR");
        var xoa_eye_lineL = faceRenderer.Skeleton.FindSlot("xoa_eye_lineL");
        var xoa_eye_lineR = faceRenderer.Skeleton.FindSlot("xoa_eye_lineR");
        // Body and arm slots from this renderer and hand slots from the hand renderer share the
        // face's tint; hair is not tinted here.
        Slot[] colorSlots = new[] { armLU, armRU, body2, armR, armL, handL, handL1, handR, handR1,
            faceSlot, neck,xoa_lip_up,xoa_lip_down,earL,earR,
               xoa_eyelashR_down,xoa_eyelashR_up,xoa_eyelashL_down,xoa_eyelashL_up,xoa_eyelashL,xoa_eyelashR
              ,xoa_eye_lineL,xoa_eye_lineR
        };
        // Same tone cases as FaceOthers, without headband changes.
        switch (index)
        {
            case 0:
                //白
                foreach (var s in colorSlots)
                {
                    s.SetColor(Color.white);
                }

                faceRenderer.Skeleton.SetAttachment("xoa_ebR", "ebR0");
                faceRenderer.Skeleton.SetAttachment("xoa_ebL", "ebL0");
                break;
            case 1:
                //黑
                foreach (var s in colorSlots)
                {
                    s.SetColor(Init.HexToColor(5321256));
                }
                faceRenderer.Skeleton.SetAttachment("xoa_ebR", "ebR6");
                faceRenderer.Skeleton.SetAttachment("xoa_ebL", "ebL6");
                break;
            case 2:
                foreach (var s in colorSlots)
                {
                    s.SetColor(Init.HexToColor(16631742));
                }
                faceRenderer.Skeleton.SetAttachment("xoa_ebR", "ebR7");
                faceRenderer.Skeleton.SetAttachment("xoa_ebL", "ebL7");
                break;
            case 3:
                foreach (var s in colorSlots)
                {
                    s.SetColor(Init.HexToColor(14126701));
                }
                faceRenderer.Skeleton.SetAttachment("xoa_ebR", "ebR6");
                faceRenderer.Skeleton.SetAttachment("xoa_ebL", "ebL6");

                break;
            default:
                Debug.Log("设置的肤色id不对");
                break;
        }

        // The five face-part groups whose chosen attachment names FaceOthers.ChangeDress saves
        // under each slot name.
        string[][] slotNames = new string[5][]
        {
            new[] { "xoa_lenL","xoa_lenR" },
            new[] { "xoa_ebL","xoa_ebR" },
            new[] { "xoa_eyelashL_down","xoa_eyelashL_up","xoa_eyelashR_down","xoa_eyelashR_up" },
            new[] { "xoa_lip_up", "xoa_lip_down" },
            new[] { "xoa_eye_blushR", "xoa_eye_blushL" },
        };
        foreach (var group in slotNames)
        {
            foreach (var slotName in group)
            {
                Slot slot = faceRenderer.Skeleton.FindSlot(slotName);
                List<Attachment> attachments = new List<Attachment>();
                faceRenderer.skeleton.data.defaultSkin.FindAttachmentsForSlot(slot.data.index, attachments);

                // Slots without a saved key keep their current attachment.
                if (PlayerPrefs.HasKey(slotName))
                {
                    // Saved lips are shown untinted, as ChangeDress showed them.
                    if ("xoa_lip_up" == slotName)
                    {
                        faceRenderer.Skeleton.FindSlot("xoa_lip_up").SetColor(Color.white);
                        faceRenderer.Skeleton.FindSlot("xoa_lip_down").SetColor(Color.white);
                    }
                    faceRenderer.Skeleton.SetAttachment(slotName, PlayerPrefs.GetString(slotName));
                }
            }
        }

    }
   
    
    
    
    /// <summary>
    /// Snaps to the nearest multiple of 40 without wrapping, so the value runs 0–360 and index/40+2
    /// picks entries 2–11 of skinIds; entries 0 and 1 are never reached from the wheel. For 100°,
    /// 2.5 − 2 is not above 0.5, so the result is 80, 80/40+2 = 4, "G". For 350°, 320+40 = 360
    /// gives entry 11.
    /// </summary>
    public void ChangeHairColor()
    {
        float rota = wheel.eulerAngles.z;
        int index =  (int)rota / 40 * 40 + (rota / 40f - (int)rota / 40 > 0.5f ? 40 : 0);
        string[] skinIds = new[] { "default", "0", "BL", "B", "G", "O", "P", "R", "V", "Y", "BR", "BL" };
        SetHairSkins(skinIds[index / 40 + 2]);
    }
    /// <summary>
    /// Saves the colour id, then sets skin "hair"+hairType+"_"+id on each hair renderer that has a
    /// skeleton. For example, type 5 with "R" gives "hair5_R"; renderers with a null skeleton are
    /// skipped.
    /// </summary>
    private void SetHairSkins(string id)
    {
        PlayerPrefs.SetString("hairColor", id);
        if (hair.GetComponent<SkeletonRenderer>().skeleton != null)
        {
            hair.GetComponent<SkeletonRenderer>().skeleton.SetSkin("hair" + hairType + "_" + id);
        }
        if (hairBack.GetComponent<SkeletonRenderer>().skeleton != null)
        {
            hairBack.GetComponent<SkeletonRenderer>().skeleton.SetSkin("hair" + hairType + "_" + id);
        }
        if (hairPanel.GetComponent<SkeletonRenderer>().skeleton != null)
        {
            hairPanel.GetComponent<SkeletonRenderer>().skeleton.SetSkin("hair" + hairType + "_" + id);
        }
    }


    /// <summary>
    /// Records the press point and stops the snap tween so the drag starts from the wheel's current
    /// angle.
    /// </summary>
    public void OnPointDown()
    {
        oldMousePos = Input.mousePosition;
        if (setWheelRotate != null && setWheelRotate.IsPlaying())
        {
            setWheelRotate.Kill();
        }
    }
    public void OnDrag()
    {
        var oldPos = Camera.main.ScreenToWorldPoint(oldMousePos + new Vector3(0, 0, 100)) - wheel.position;
        var newPos = Camera.main.ScreenToWorldPoint(Input.mousePosition + new Vector3(0, 0, 100)) - wheel.position;
        // The cross-product sign of the old and new offsets from the wheel centre gives the
        // direction, since Vector3.Angle gives only magnitude.
        bool clockwise = newPos.y * oldPos.x < newPos.x * oldPos.y;
        wheel.localRotation = Quaternion.Euler(0f, 0f,
            wheel.eulerAngles.z + (clockwise ? -1 : 1) * Vector3.Angle(oldPos, newPos));
        oldMousePos = Input.mousePosition;
    }
    public void OnPointUp()
    {
        // Reshows the white option as soon as a wheel colour is chosen.
        whiteBtn.SetActive(true);
        // Uses the pre-snap angle; ChangeHairColor rounds it like the tween target below.
        ChangeHairColor();

        float rota = wheel.eulerAngles.z;
        // Tweens to the nearest multiple of 40. For 110°, 2*40 = 80, and 2.75 − 2 > 0.5 adds 40,
        // giving 120.
        setWheelRotate = wheel.DOLocalRotate(new Vector3(0, 0, (int)rota / 40 * 40 + (rota / 40f - (int)rota / 40 > 0.5f ? 40 : 0)), 0.5f);

        for (int i = 0; i < wheel.childCount; i++)
        {
            var item = wheel.GetChild(i);
            // Children tween back to world rotation zero so the swatches stay upright.
            item.DORotate(Vector3.zero, 0.5f);
        }
    }
    /// <summary>
    /// Immediate form of the children's upright tween in OnPointUp.
    /// </summary>
    public void RecoverRotate()
    {
        for (int i = 0; i < wheel.childCount; i++)
        {
            var item = wheel.GetChild(i);
            item.rotation = Quaternion.Euler(Vector3.zero);
        }
    }
    /// <summary>
    /// Applies id "0", which no wheel position yields, and hides its own button until the wheel is
    /// used again.
    /// </summary>
    public void ColorWhite()
    {
        whiteBtn.SetActive(false);
        SetHairSkins("0");
    }


    

    [SerializeField] private GameObject btnPrefab;
    [SerializeField] private Transform content;
    /// <summary>
    /// Builds 36 buttons named "hairBtn_&lt;i&gt;" from sprites "03_hairU&lt;i&gt;", each 150 high
    /// with its aspect ratio kept, so a 100×200 sprite gives 75×150. Odd-numbered buttons get an
    /// ItemLock.
    /// </summary>
    void CreateHairTypeBtns()
    {
        for (int i = 0; i < 36; i++)
        {
            GameObject obj = Instantiate(btnPrefab, content);
            if (i%2!=0)
            {
                obj.AddComponent<ItemLock>();
            }
            Sprite sprite = Resources.Load<Sprite>("Sprites/Spine/HairDress/03_hairU" + i);
            obj.GetComponent<Image>().sprite = sprite;
            obj.name = "hairBtn_" + i;
            obj.GetComponent<RectTransform>().sizeDelta
                = new Vector2(150 / sprite.rect.height * sprite.rect.width, 150);
            obj.GetComponent<Button>().onClick.AddListener(ChangeHairType);
        }
        // These buttons are turned −90° and given width 150, with height scaled by the sprite's
        // y/x ratio; this relies on content child i being button i.
        foreach (var i in new[] { 2,3,6,9,11,21,22,35})
        {
            content.GetChild(i).Rotate(0,0,-90);
            Vector2 tpPicSize = content.GetChild(i).GetComponent<Image>().sprite.rect.size;
            content.GetChild(i).GetComponent<RectTransform>().sizeDelta
                = new Vector2(150, tpPicSize.y / tpPicSize.x * 150);
        }
        //设置item间距
        float newSpacing = 277 - content.GetChild(0).GetComponent<RectTransform>().rect.width;
        // Spacing makes the pitch 277 from button 0's width, while the content width assumes
        // 80-wide buttons: (80+spacing)*35+80 for 36 items.
        content.GetComponent<HorizontalLayoutGroup>().spacing = newSpacing;
        content.GetComponent<RectTransform>().sizeDelta = new Vector2(
            (80 + newSpacing) * 35 + 80, 200);
    }
     /// <summary>
     /// Selection marker, re-parented to the clicked hair button.
     /// </summary>
     [SerializeField] private Transform heart;

    /// <summary>
    /// Reads the number after the first '_' of the selected object's name, e.g. "hairBtn_12" gives
    /// 12. It stores that number as a string under "hairType" and loads the U, B and D skeleton
    /// data for it.
    /// </summary>
    public void ChangeHairType()
    {
        var slt = EventSystem.current.currentSelectedGameObject;
        heart.position = slt.transform.position;
        heart.SetParent(slt.transform);
        string index = slt.name.Split('_')[1];
        hairType = int.Parse(index);
        //保存发型类型
        PlayerPrefs.SetString("hairType", hairType.ToString());

        // hairType is set before these calls because LoadSkeletonData builds the initial skin name
        // from it.
        LoadSkeletonData(hair, "U" + index);
        LoadSkeletonData(hairBack, "B" + index);
        LoadSkeletonData(hairPanel, "D" + index);
    }
    /// <summary>
    /// Assigns the asset "Sprites/Spine/HairDress/03_hair"+st+"_SkeletonData", e.g. "U12" gives
    /// "03_hairU12_SkeletonData"; objects without a SkeletonAnimation are left unchanged.
    /// </summary>
    void LoadSkeletonData(GameObject obj,string st)
    {
        var data = Resources.Load<SkeletonDataAsset>("Sprites/Spine/HairDress/03_hair" + st + "_SkeletonData");
        if (obj.GetComponent<SkeletonAnimation>() != null)
        {
            obj.GetComponent<SkeletonAnimation>().skeletonDataAsset = data;
            // A null asset is still assigned; only setting the initial skin "hair<type>_0" is
            // skipped.
            if (data != null)
            {
                obj.GetComponent<SkeletonRenderer>().initialSkinName = "hair" + hairType + "_0";
            }
            // Every SkeletonAnimation under this object is reinitialized, not only obj.
            // Initialize(true) rebuilds those skeletons, so InitLastScene runs afterwards to
            // reapply saved state. This happens once per call, so three times per hair change.
            var skeletons = GetComponentsInChildren<SkeletonAnimation>();
            foreach (var skeletonAnimation in skeletons)
            {
                skeletonAnimation.GetComponent<SkeletonAnimation>().Initialize(true);
            }
            InitLastScene();
        }
    }

}
