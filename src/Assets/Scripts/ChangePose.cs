/*
 * Restores a dress-up character from choices saved in PlayerPrefs and lets the player switch poses
 * and take a screenshot. Start first rebuilds the face, skin tint and makeup, then loads the hair
 * skeletons and colour. It then reapplies the dress, shoe, wing, bag and glove skins, builds ten
 * pose buttons and sets the background. Changing hair swaps the SkeletonDataAsset of three hair
 * objects and reinitializes every child SkeletonAnimation, then reruns InitLastScene so the
 * rebuilt skeletons get their face and tint back. Pose buttons go through the nowPoseType setter,
 * which plays a particle effect and starts the pose animation on every child skeleton.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Spine.Unity;
using Spine;
using Spine.Unity.Modules.AttachmentTools;
using UnityEngine.EventSystems;
using DG.Tweening;

public class ChangePose : MonoBehaviour
{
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

    [SerializeField]
    GameObject btnPrefab;
    [SerializeField]
    Transform content;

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
    [SerializeField]
    GameObject glove;

    [SerializeField]
    Image bg;

    [SerializeField]
    ParticleSystem startVFX;

    [SerializeField]
    GameObject printScreenDialog;

    //开始
    void Start()
    {
        InitLastScene();
        // ChangeHairType must run before ChangeHairColor, because the colour skin is set on the
        // hair skeletons that ChangeHairType loads.
        ChangeHairType();
        ChangeHairColor();
        if (PlayerPrefs.HasKey("dressId") && PlayerPrefs.GetString("dressId") != "")
        {
            dress.GetComponent<SkeletonAnimation>().Skeleton.SetSkin("dress" + PlayerPrefs.GetString("dressId"));
            dress.GetComponent<SkeletonAnimation>().Skeleton.SetSlotsToSetupPose();
        }
        if (PlayerPrefs.HasKey("shoesId") && PlayerPrefs.GetString("shoesId") != "")
        {
            // Shoes are a skin on this object's own skeleton, keyed as "s" plus the saved id.
            GetComponent<SkeletonAnimation>().Skeleton.SetSkin("s" + PlayerPrefs.GetString("shoesId"));
            GetComponent<SkeletonAnimation>().Skeleton.SetSlotsToSetupPose();
            // SetSlotsToSetupPose resets slot colours and attachments on the body, so the face
            // swap and skin tint are applied again here.
            InitLastScene();
        }
        // The wing is applied only if an "isFairy" key exists, whatever its value, and a wing id
        // is saved.
        if (PlayerPrefs.HasKey("isFairy") && PlayerPrefs.HasKey("wingId") && PlayerPrefs.GetString("wingId") != "")
        {
            wing.GetComponent<SkeletonAnimation>().Skeleton.SetSkin("wing" + PlayerPrefs.GetString("wingId"));
            wing.GetComponent<SkeletonAnimation>().Skeleton.SetSlotsToSetupPose();
        }
        if (PlayerPrefs.HasKey("nowBagType") && PlayerPrefs.GetString("nowBagType") != "")
        {
            // The bag and its belt share one skin name, "bagL" plus the saved type, on two
            // separate renderers.
            bag.GetComponent<SkeletonRenderer>().skeleton.SetSkin("bagL" + PlayerPrefs.GetString("nowBagType"));
            bag.GetComponent<SkeletonRenderer>().skeleton.SetSlotsToSetupPose();
            bagBelt.GetComponent<SkeletonRenderer>().skeleton.SetSkin("bagL" + PlayerPrefs.GetString("nowBagType"));
            bagBelt.GetComponent<SkeletonRenderer>().skeleton.SetSlotsToSetupPose();
        }
        if (PlayerPrefs.HasKey("nowGloveType") && PlayerPrefs.GetString("nowGloveType") != "")
        {
            glove.GetComponent<SkeletonRenderer>().skeleton.SetSkin("glove" + PlayerPrefs.GetString("nowGloveType"));
            glove.GetComponent<SkeletonRenderer>().skeleton.SetSlotsToSetupPose();
        }
        // Buttons are built after all skins are restored; the background is set last.
        CreateBtns();
        if (PlayerPrefs.HasKey("nowBgType") && PlayerPrefs.GetString("nowBgType") != "")
        {
            // For a saved type "4" this loads "NewImage/BgChoose/bg4"; if no such sprite exists,
            // Resources.Load yields null.
            bg.sprite = Resources.Load<Sprite>("NewImage/BgChoose/bg" + PlayerPrefs.GetString("nowBgType"));
        }
    }

    void InitLastScene()
    {
        SkeletonRenderer face_skeletonRenderer = face.GetComponent<SkeletonRenderer>();
        // GetInt returns 0 when the key is missing, so a new player gets face 0; only an
        // explicitly saved -1 skips the face swap.
        int faceIndex = PlayerPrefs.GetInt("faceIndex");

        //替换脸
        if (faceIndex != -1)
        {
            // For faceIndex 2 the atlas path is "Sprites/ReplaceImage/face2_Atlas", and it must
            // contain a region named "face".
            var atlasAsset = Resources.Load<SpineAtlasAsset>("Sprites/ReplaceImage/face" + faceIndex + "_Atlas");
            var atlas = atlasAsset.GetAtlas();
            float reAttachmentScale = face_skeletonRenderer.skeletonDataAsset.scale;
            bool createClonedAttachments = true;
            Slot slot = face_skeletonRenderer.Skeleton.FindSlot("face");
            var oldAttachment = slot.Attachment;
            var reRegion = atlas.FindRegion("face");
            // With no matching region the face slot is left empty rather than keeping the old
            // image.
            if (reRegion == null)
            {
                slot.Attachment = null;
                Debug.Log("获取不到想要的插槽");
            }
            else if (createClonedAttachments && oldAttachment != null)
            {
                // The clone keeps the existing attachment's shape and offsets, remapped onto the
                // new region and scaled by the skeleton data scale.
                slot.Attachment = oldAttachment.GetRemappedClone(reRegion, true, true, reAttachmentScale);
            }
            else
            {
                // This branch is used only when the slot had no attachment to clone, since
                // createClonedAttachments is always true.
                var reAttachment = reRegion.ToRegionAttachment(reRegion.name, reAttachmentScale, 0f);   // new RegionAttachments every new face! Could get heavy in GC.
                slot.Attachment = reAttachment;
            }
        }

        //修改肤色
        int raceIndex = PlayerPrefs.GetInt("raceIndex");
        // Hand slots come from the hand object, while leg, body and arm slots come from this
        // object's own skeleton.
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

        Slot legR1 = GetComponent<SkeletonRenderer>().skeleton.FindSlot("legR1");
        Slot legR2 = GetComponent<SkeletonRenderer>().skeleton.FindSlot("legR2");

        Slot legL1 = GetComponent<SkeletonRenderer>().skeleton.FindSlot("legL1");
        Slot legL2 = GetComponent<SkeletonRenderer>().skeleton.FindSlot("legL2");
        Slot body2 = GetComponent<SkeletonRenderer>().skeleton.FindSlot("body2");
        Slot armR = GetComponent<SkeletonRenderer>().skeleton.FindSlot("armR");
        Slot armL = GetComponent<SkeletonRenderer>().skeleton.FindSlot("armL");
        Slot armRU = GetComponent<SkeletonRenderer>().skeleton.FindSlot("armRU");
        Slot armLU = GetComponent<SkeletonRenderer>().skeleton.FindSlot("armLU");

        //face
        Slot faceSlot = face_skeletonRenderer.Skeleton.FindSlot("face");
        // Face slots come from the face object; every name listed must exist there, because each
        // array entry is used without a null check in the tint loops.
        Slot neck = face_skeletonRenderer.Skeleton.FindSlot("n");
        Slot xoa_lip_up = face_skeletonRenderer.Skeleton.FindSlot("xoa_lip_up");
        Slot xoa_lip_down = face_skeletonRenderer.Skeleton.FindSlot("xoa_lip_down");
        Slot earL = face_skeletonRenderer.Skeleton.FindSlot("earL");
        Slot earR = face_skeletonRenderer.Skeleton.FindSlot("earR");
        Slot xoa_eyelashR_down = face_skeletonRenderer.Skeleton.FindSlot("xoa_eyelashR_down");
        Slot xoa_eyelashR_up = face_skeletonRenderer.Skeleton.FindSlot("xoa_eyelashR_up");
        Slot xoa_eyelashL_down = face_skeletonRenderer.Skeleton.FindSlot("xoa_eyelashL_down");
        Slot xoa_eyelashL_up = face_skeletonRenderer.Skeleton.FindSlot("xoa_eyelashL_up");
        Slot xoa_eyelashL = face_skeletonRenderer.Skeleton.FindSlot("xoa_eyelashL");
        Slot xoa_eyelashR = face_skeletonRenderer.Skeleton.FindSlot("xoa_eyelashR");
        Slot xoa_eye_lineL = face_skeletonRenderer.Skeleton.FindSlot("xoa_eye_lineL");
        Slot xoa_eye_lineR = face_skeletonRenderer.Skeleton.FindSlot("xoa_eye_lineR");

        //小身体
        Slot[] slots = {
            //小腿
            armRU,armLU,
            legR1,legR2,legL1,legL2,
            //小身体
            body2,
            armR,armL,
            //小手
            handL,handL1,handL2,handL3,handL4,
            handR,handR1,handR2,handR3,handR4,
            //脸
            faceSlot,neck,xoa_lip_up,xoa_lip_down,
            earL,earR,xoa_eyelashR_down,xoa_eyelashR_up,
            xoa_eyelashL_down,xoa_eyelashL_up,xoa_eyelashL,xoa_eyelashR,
            xoa_eye_lineL,xoa_eye_lineR
        };
        // A missing raceIndex reads as 0, so the default is the white tint with eyebrows
        // "ebR0"/"ebL0". An unknown index only logs and leaves slot colours and eyebrows as they
        // were.
        switch (raceIndex)
        {
            case 0://小白
                foreach (Slot slot in slots)
                {
                    slot.SetColor(UnityEngine.Color.white);
                }
                face_skeletonRenderer.Skeleton.SetAttachment("xoa_ebR", "ebR" + raceIndex);
                face_skeletonRenderer.Skeleton.SetAttachment("xoa_ebL", "ebL" + raceIndex);
                break;
            case 1://小棕
                foreach (Slot slot in slots)
                {
                    // Cases 1 and 3 tint with different colours but share the eyebrow attachments
                    // ebR6/ebL6; case 2 uses ebR7/ebL7.
                    slot.SetColor(Init.HexToColor(5321256));
                }
                face_skeletonRenderer.Skeleton.SetAttachment("xoa_ebR", "ebR6");
                face_skeletonRenderer.Skeleton.SetAttachment("xoa_ebL", "ebL6");
                break;
            case 2://小红
                foreach (Slot slot in slots)
                {
                    slot.SetColor(Init.HexToColor(16631742));
                }
                face_skeletonRenderer.Skeleton.SetAttachment("xoa_ebR", "ebR7");
                face_skeletonRenderer.Skeleton.SetAttachment("xoa_ebL", "ebL7");
                break;
            case 3://小粉
                foreach (Slot slot in slots)
                {
                    slot.SetColor(Init.HexToColor(14126701));
                }
                face_skeletonRenderer.Skeleton.SetAttachment("xoa_ebR", "ebR6");
                face_skeletonRenderer.Skeleton.SetAttachment("xoa_ebL", "ebL6");
                break;
            default:
                Debug.Log("设置的肤色id不对");
                break;
        }

        // Makeup slots, grouped by feature. Each slot that has a PlayerPrefs key of the same name
        // gets the attachment whose name is the saved string.
        var slotNames = new string[][] {
            new string[]{
                "xoa_lenL",
                "xoa_lenR"
            },
            new string[]{
                "xoa_ebL",
                "xoa_ebR"
            },
            new string[]{
                "xoa_eyelashL_down",
                "xoa_eyelashL_up",
                "xoa_eyelashR_down",
                "xoa_eyelashR_up"
            },
            new string[]{
                "xoa_lip_up",
                "xoa_lip_down"
            },
            new string[]{
                "xoa_eye_blushR",
                "xoa_eye_blushL"
            }
        };
        foreach (string[] group in slotNames)
        {
            foreach (string slotName in group)
            {
                Slot slot = face_skeletonRenderer.Skeleton.FindSlot(slotName);
                List<Attachment> attachments = new List<Attachment>();
                face_skeletonRenderer.skeleton.data.defaultSkin.FindAttachmentsForSlot(slot.data.index, attachments);
                if (PlayerPrefs.HasKey(slotName))
                {
                    // Saved lipstick resets both lip slots to white, overriding the race tint set
                    // above, so this loop must run after the switch.
                    if ("xoa_lip_up" == slotName)
                    {
                        face_skeletonRenderer.Skeleton.FindSlot("xoa_lip_up").SetColor(UnityEngine.Color.white);
                        face_skeletonRenderer.Skeleton.FindSlot("xoa_lip_down").SetColor(UnityEngine.Color.white);
                    }
                    face_skeletonRenderer.Skeleton.SetAttachment(slotName, PlayerPrefs.GetString(slotName));
                }
            }
        }
    }

    //换发型
    public void ChangeHairType()
    {
        // A missing or empty hair type falls back to "0". For "3", the front, back and panel
        // objects load U3, B3 and D3 data.
        string index = PlayerPrefs.GetString("hairType");
        if (index == "")
        {
            index = "0";
        }
        LoadSkeletonData(hair, "U" + index);
        LoadSkeletonData(hairBack, "B" + index);
        LoadSkeletonData(hairPanel, "D" + index);
    }

    //换颜色
    public void ChangeHairColor()
    {
        // With no saved colour, the hair keeps the initial skin "hair{type}_0" set in
        // LoadSkeletonData.
        if (PlayerPrefs.HasKey("hairColor") && PlayerPrefs.GetString("hairColor") != "")
        {
            SetHairSkins(PlayerPrefs.GetString("hairColor"));
        }
    }
    private void SetHairSkins(string id)
    {
        string hairType = PlayerPrefs.GetString("hairType");
        if (hairType == "")
        {
            hairType = "0";
        }
        if (id == "")
        {
            id = "0";
        }
        if (hair.GetComponent<SkeletonRenderer>().skeleton != null)
        {
            // For hair type 3 and colour 2, all three hair parts get the skin "hair3_2"; parts
            // with no built skeleton are skipped.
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

    private void LoadSkeletonData(GameObject obj, string st)
    {
        // For st "U3" the path is "Sprites/Spine/HairDress/03_hairU3_SkeletonData"; a failed load
        // still assigns null to the object.
        SkeletonDataAsset skeletonDataAsset = Resources.Load<SkeletonDataAsset>("Sprites/Spine/HairDress/03_hair" + st+"_SkeletonData");
        // Objects without a SkeletonAnimation are left entirely untouched, with no data swap and
        // no reinitialize.
        if (obj.GetComponent<SkeletonAnimation>() != null)
        {
            obj.GetComponent<SkeletonAnimation>().skeletonDataAsset = skeletonDataAsset;
            if (skeletonDataAsset != null)
            {
                string hairType = PlayerPrefs.GetString("hairType");
                if (hairType == "")
                {
                    hairType = "0";
                }
                // The starting skin is always colour 0 of the current type; ChangeHairColor picks
                // the saved colour afterwards.
                obj.GetComponent<SkeletonRenderer>().initialSkinName = "hair" + hairType + "_0";
            }
            // Initialize(true) rebuilds each child skeleton from its data, dropping runtime
            // changes, so InitLastScene reapplies face, tint and makeup after each rebuild.
            foreach (var body in GetComponentsInChildren<SkeletonAnimation>())
            {
                body.GetComponent<SkeletonAnimation>().Initialize(true);
                InitLastScene();
            }
        }
    }

    /// <summary>
    /// Starts empty, so the first pose click never matches it and always applies.
    /// </summary>
    private string _PoseType = "";
    private string nowPoseType
    {
        get
        {
            return _PoseType;
        }
        set
        {
            _PoseType = value;
            // Assigning a value, even the same one, plays the effect and restarts the animation;
            // ChangePoseType filters out repeats.
            startVFX.Play();
            foreach (var body in GetComponentsInChildren<SkeletonAnimation>())
            {
                if (body.skeletonDataAsset != null)
                {
                    // Pose "3" plays "pose3_idle" once on track 0 of every child skeleton that has
                    // data.
                    body.AnimationState.SetAnimation(0, "pose" + value + "_idle", false);
                }
            }
        }
    }
    private void CreateBtns()
    {
        // Button i is named "pose_(i+1)"; ChangePoseType reads that number back, so the name
        // format and animation names must stay in step.
        for (int i = 0; i < 10; i++)
        {
            GameObject btn = GameObject.Instantiate(btnPrefab, content);
            // Odd i, meaning poses 2, 4, 6, 8 and 10, get an ItemLock component.
            if (i % 2 != 0)
            {
                btn.AddComponent<ItemLock>();
            }
            btn.name = "pose_" + (i + 1);
            Sprite sprite = Resources.Load<Sprite>("NewImage/Pose/p" + (i + 1));
            btn.GetComponent<Image>().sprite = sprite;
            // Height is fixed at 150 and width follows the sprite's aspect: a 300×200 sprite gives
            // 150/200×300 = 225.
            btn.GetComponent<RectTransform>().sizeDelta = new Vector2(150.0f / sprite.rect.height * sprite.rect.width, 150.0f);
            btn.GetComponent<Button>().onClick.AddListener(ChangePoseType);
        }
        // Content width assumes a 200-unit slot per button plus layout spacing: spacing 20 gives
        // (200+20)×10 = 2200.
        content.GetComponent<RectTransform>().sizeDelta = new Vector2((200f + content.GetComponent<HorizontalLayoutGroup>().spacing) * 10f, 200.0f);
    }
    
    private void ChangePoseType()
    {
        // The listener takes no arguments, so the clicked button is found through the
        // EventSystem's current selection.
        GameObject poseObj = EventSystem.current.currentSelectedGameObject;
        if (nowPoseType == poseObj.name.Split('_')[1]) return;
        nowPoseType = poseObj.name.Split('_')[1];
        AudioManager.instance.PlayShortClip("click");
        // The heart marker is reparented onto the chosen button and moved to its position to show
        // the active pose.
        heart.transform.SetParent(poseObj.transform);
        heart.transform.position = poseObj.transform.position;
    }

    /// <summary>
    /// The TrackEntry parameter fits Spine's track event delegates; the entry itself is ignored,
    /// and every child with data returns to a looping "0_idle" on track 0.
    /// </summary>
    private void SetIdle(TrackEntry trackEntry)
    {
        foreach (var body in GetComponentsInChildren<SkeletonAnimation>())
        {
            if (body.skeletonDataAsset != null)
            {
                body.AnimationState.SetAnimation(0, "0_idle", true);
            }
        }
    }

    public void PrintScreenAndSave()
    {
        // The dialog is activated before the capture and before its children are sized.
        printScreenDialog.SetActive(true);
        Sprite sprite = GetComponent<PrintScreen>().PrintScreenAndShow();
        printScreenDialog.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = sprite;
        // The frame width scales 675 by the ratio of canvas width to Init.preWidth, while the
        // height stays fixed at 1100.
        printScreenDialog.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2((675/Init.preWidth)* Init.GetCanvasWidth() , 1100);
        foreach (Image img in printScreenDialog.GetComponentsInChildren<Image>())
        {
            // Every image fades to transparent over 2 seconds after a 1-second delay. OnKill runs
            // when each tween completes or is killed, restoring all images to opaque white and
            // hiding the dialog so it is ready for the next screenshot.
            img.DOColor(new Color(1, 1, 1, 0), 2f).SetDelay(1f).OnKill(() =>
            {
                foreach (Image image in printScreenDialog.GetComponentsInChildren<Image>())
                {
                    image.color = Color.white;
                }
                printScreenDialog.SetActive(false);
            });
        }
    }
}
