/*
 * Drives the face-makeup screen of a Spine character. On start it reapplies the saved face texture
 * and skin tone from PlayerPrefs, builds seven groups of option buttons under one scroll content,
 * and deletes previously saved face-part keys. A wheel turned by pointer events picks the active
 * group: on release, ChangeDressType snaps the angle to a 45° sector and writes a group index into
 * nowBtnType, whose setter shows only that group and resizes the content. Each button calls
 * ChangeDress, which reads the button's number from its name, swaps the matching attachments and
 * saves their names under the slot names.
 */
using System.Collections.Generic;
using DG.Tweening;
using Spine;
using Spine.Unity;
using Spine.Unity.Modules.AttachmentTools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FaceOthers : MonoBehaviour
{
    /// <summary>
    /// Assigned first in Start; InitLastScene and ChangeDress read the skeleton through it, so it
    /// must be set before InitLastScene runs.
    /// </summary>
    private SkeletonRenderer skeletonRenderer;

    /// <summary>
    /// Its z angle, snapped to 45° sectors, chooses the button group; its children are turned back
    /// upright after each move.
    /// </summary>
    [SerializeField] private RectTransform wheel;
    /// <summary>
    /// Pointer position at the previous event, so each OnDrag rotates only by the movement since
    /// the last call.
    /// </summary>
    private Vector3 oldMousePos = Vector3.zero;
    /// <summary>
    /// Snap tween started on release, kept so the next press can stop it.
    /// </summary>
    private Tween setWheelRotate;


    // Start is called before the first frame update
    void Start()
    {
        skeletonRenderer = GetComponent<SkeletonRenderer>();
        // Restores face texture and skin tone before the buttons are created; reads only
        // "faceIndex" and "raceIndex".
        InitLastScene();
        CreateBtns();

        // Face-part keys written by ChangeDress are deleted on every start, so earlier choices are
        // not carried into this screen; HairTypeAndColor.InitLastScene reads the same keys back.
        string[][] dels = new string[5][]
        { 
            new[] { "xoa_lenL","xoa_lenR" },
            new[] { "xoa_ebL","xoa_ebR" }, 
            new[] { "xoa_eyelashL_down","xoa_eyelashL_up","xoa_eyelashR_down","xoa_eyelashR_up" },
            new[] { "xoa_lip_up", "xoa_lip_down" },
            new[] { "xoa_eye_blushR", "xoa_eye_blushL" },
        };
        foreach (var dd in dels)
        {
            foreach (var d in dd)
            {
                PlayerPrefs.DeleteKey(d); 
            } 
        }

    }
    
    /// <summary>
    /// 加载上次进入时保存的状态
    /// </summary>
    private void InitLastScene()
    {
        // Nothing changes when the key is absent, and a stored -1 also leaves the face untouched.
        if (PlayerPrefs.HasKey("faceIndex"))
        {
            int faceType = PlayerPrefs.GetInt("faceIndex");
            if (faceType!=-1)
            {
                Attachment attachment;

                float scale = skeletonRenderer.skeletonDataAsset.scale;
                // The path is built from the saved index, e.g. 2 gives
                // "Sprites/ReplaceImage/face2_Atlas"; only its "face" region is used.
                var atlasMain = Resources.Load<SpineAtlasAsset>("Sprites/ReplaceImage/face" + faceType + "_Atlas").GetAtlas();
                var slot = skeletonRenderer.Skeleton.FindSlot("face");
                attachment = slot.Attachment;
                var region = atlasMain.FindRegion("face");
                // Always true, so a plain region attachment is built only when the slot currently
                // shows no attachment.
                bool createClonedAttachments = true;
                // Without a "face" region the slot is emptied rather than left showing the old
                // texture.
                if (region == null)
                {
                    slot.Attachment = null;
                    Debug.Log("获取不到想要的插槽");
                }else if (createClonedAttachments && attachment != null)
                {
                    // Copies the current attachment and remaps it onto the new region, scaled by
                    // the skeleton data asset's scale.
                    slot.Attachment = attachment.GetRemappedClone(region, true, true, scale);
                }
                else
                {
                    var newAttachment = region.ToRegionAttachment(region.name, scale);
                    slot.Attachment = newAttachment;
                }
            }
        }

        if (PlayerPrefs.HasKey("raceIndex"))
        {
            // Skin-tone index; cases 0–3 are handled below, any other value only logs.
            int index = PlayerPrefs.GetInt("raceIndex");

            var face = skeletonRenderer.Skeleton.FindSlot("face");
            var neck = skeletonRenderer.Skeleton.FindSlot("n");
            var body = skeletonRenderer.Skeleton.FindSlot("body");
            var hair = skeletonRenderer.Skeleton.FindSlot("hair");
            var head = skeletonRenderer.Skeleton.FindSlot("xoa_headband");
            var xoa_lip_up = skeletonRenderer.Skeleton.FindSlot("xoa_lip_up");
            var xoa_lip_down = skeletonRenderer.Skeleton.FindSlot("xoa_lip_down");
            var earL = skeletonRenderer.Skeleton.FindSlot("earL");
            var earR = skeletonRenderer.Skeleton.FindSlot("earR");
            var xoa_eyelashR_down = skeletonRenderer.Skeleton.FindSlot("xoa_eyelashR_down");
            var xoa_eyelashR_up = skeletonRenderer.Skeleton.FindSlot("xoa_eyelashR_up");
            var xoa_eyelashL_down = skeletonRenderer.Skeleton.FindSlot("xoa_eyelashL_down");
            var xoa_eyelashL_up = skeletonRenderer.Skeleton.FindSlot("xoa_eyelashL_up");
            var xoa_eyelashL = skeletonRenderer.Skeleton.FindSlot("xoa_eyelashL");
            var xoa_eyelashR = skeletonRenderer.Skeleton.FindSlot("xoa_eyelashR");
            var xoa_eye_lineL = skeletonRenderer.Skeleton.FindSlot("xoa_eye_lineL");
            var xoa_eye_lineR = skeletonRenderer.Skeleton.FindSlot("xoa_eye_lineR");
            // These slots all get the same tint; hair is tinted separately, and headband and
            // eyebrows change by attachment instead.
            Slot[] colorSlots = new[] { face, neck, body ,xoa_lip_up,xoa_lip_down,earL,earR,
               xoa_eyelashR_down,xoa_eyelashR_up,xoa_eyelashL_down,xoa_eyelashL_up,xoa_eyelashL,xoa_eyelashR
              ,xoa_eye_lineL,xoa_eye_lineR};
            // Each case tints colorSlots, tints hair and picks headband and eyebrow attachments;
            // cases 1 and 3 use the same attachments and differ only in colours.
            switch (index)
            {
                case 0:
                    //白
                    foreach (var s in colorSlots)
                    {
                        s.SetColor(Color.white);
                    }
                    hair.SetColor(Color.white);
                    skeletonRenderer.Skeleton.SetAttachment("xoa_headband", "headband0");
                    skeletonRenderer.Skeleton.SetAttachment("xoa_ebR", "ebR0");
                    skeletonRenderer.Skeleton.SetAttachment("xoa_ebL", "ebL0");
                    break;
                case 1:
                    //黑
                    foreach (var s in colorSlots)
                    {
                        s.SetColor(Init.HexToColor(5321256));
                    }
                    hair.SetColor(Color.black);
                    skeletonRenderer.Skeleton.SetAttachment("xoa_headband", "headband2");
                    skeletonRenderer.Skeleton.SetAttachment("xoa_ebR", "ebR6");
                    skeletonRenderer.Skeleton.SetAttachment("xoa_ebL", "ebL6");
                    break;
                case 2:
                    foreach (var s in colorSlots)
                    {
                        s.SetColor(Init.HexToColor(16631742));
                    }
                    hair.SetColor(Init.HexToColor(5515520));
                    skeletonRenderer.Skeleton.SetAttachment("xoa_headband", "headband1");
                    skeletonRenderer.Skeleton.SetAttachment("xoa_ebR", "ebR7");
                    skeletonRenderer.Skeleton.SetAttachment("xoa_ebL", "ebL7");
                    break;
                case 3:
                    foreach (var s in colorSlots)
                    {
                        s.SetColor(Init.HexToColor(14126701));
                    }
                    hair.SetColor(Init.HexToColor(13195264));

                    skeletonRenderer.Skeleton.SetAttachment("xoa_headband", "headband2");
                    skeletonRenderer.Skeleton.SetAttachment("xoa_ebR", "ebR6");
                    skeletonRenderer.Skeleton.SetAttachment("xoa_ebL", "ebL6");

                    break;
                default:
                    Debug.Log("设置的肤色id不对");
                    break;
            }

        }
    }

    /// <summary>
    /// Records the press point and stops an unfinished snap tween, so dragging starts from the
    /// wheel's current angle.
    /// </summary>
    public void OnPointDown()
    {
        oldMousePos = Input.mousePosition;
        if (setWheelRotate!=null&& setWheelRotate.IsPlaying())
        {
            setWheelRotate.Kill();
        }
    }
    public void OnDrag()
    {
        // Both pointer positions are projected 100 units in front of the camera and taken relative
        // to the wheel centre. Because Vector3.Angle is unsigned, the sign of their 2D cross
        // product sets the direction: old (1,0) and new (0,1) give 1 < 0 false, so the wheel turns
        // +90°.
        var oldPos = Camera.main.ScreenToWorldPoint(oldMousePos+new Vector3(0,0,100)) - wheel.position;
        var newPos = Camera.main.ScreenToWorldPoint(Input.mousePosition + new Vector3(0, 0, 100)) - wheel.position;
        bool clockwise = newPos.y * oldPos.x < newPos.x * oldPos.y;
        wheel.localRotation = Quaternion.Euler(0f, 0f,
            wheel.eulerAngles.z + (clockwise ? -1 : 1) * Vector3.Angle(oldPos, newPos));
        // Updated on every call so the next step measures only fresh movement.
        oldMousePos = Input.mousePosition;
    }
    public void OnPointUp()
    {
         // The group comes from the unsnapped angle; ChangeDressType rounds it the same way as the
         // tween target below.
         ChangeDressType();

        float rota = wheel.eulerAngles.z;
        // Rounds to the nearest multiple of 45, with exact halves rounding down. For 70°, 1*45 =
        // 45 and 1.56 − 1 > 0.5 adds 45, giving 90. For 100°, 2.22 − 2 adds nothing, giving 90.
        setWheelRotate = wheel.DOLocalRotate(new Vector3(0, 0, (int)rota / 45 * 45 + (rota / 45f - (int)rota / 45 > 0.5f ? 45 : 0)), 0.5f);

        for (int i = 0; i < wheel.childCount; i++)
        {
            var item = wheel.GetChild(i);
            // Children tween back to world rotation zero so their icons stay upright while the
            // wheel turns.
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
    /// Parent of every option button; its HorizontalLayoutGroup spacing and width are recomputed
    /// for each group.
    /// </summary>
    [SerializeField]  private Transform content;
    /// <summary>
    /// One prefab per group, indexed like paths in CreateBtns.
    /// </summary>
    [SerializeField]  private GameObject[] btnPrefab;

    /// <summary>
    /// Starts at 0, so group 0 is the one shown after CreateBtns.
    /// </summary>
    private int _nowBtnType;
    /// <summary>
    /// Setting it shows only that group's buttons, sets spacing so that button width plus spacing
    /// is 277, and tweens the content back to x = 0. With button width 80, spacing is 197, and 24
    /// buttons give a width of 277*23+80 = 6451.
    /// </summary>
    private int nowBtnType
    {
        get => _nowBtnType;
        set
        {
            _nowBtnType = value;
            foreach (var b in btns)
            {
                foreach (var item in b.Value)
                {
                    item.SetActive(b.Key == value);
                }
            }
            // Values with no group hide every button and skip the layout step.
            if (btns.ContainsKey(value))
            {
                // Only the first button's width is measured; the 277 pitch is exact for buttons of
                // that width.
                float newSpacing = 277 - btns[value][0].GetComponent<RectTransform>().rect.width;
                content.GetComponent<HorizontalLayoutGroup>().spacing = newSpacing;
                content.GetComponent<RectTransform>().sizeDelta = new Vector2(
                    (btns[value][0].GetComponent<RectTransform>().rect.width + newSpacing) * (btns[value].Count - 1)
                    + btns[value][0].GetComponent<RectTransform>().rect.width, 200);
                content.DOLocalMoveX(0, 0.5f);
            }
            // The marker moves to world position (100,100,100) on each group change; it stays
            // parented to whichever button ChangeDress last put it under.
            heart.transform.position = Vector3.one * 100;
        }
    }

    /// <summary>
    /// Group index 0–6 maps to its buttons in creation order, so list position j equals the number
    /// in the button's name.
    /// </summary>
    Dictionary<int, List<GameObject>> btns = new Dictionary<int, List<GameObject>>();
     [SerializeField] private GameObject heart;
    /// <summary>
    /// paths and num are parallel, so group i gets num[i] buttons with sprites paths[i]+j, e.g.
    /// "NewImage/Lip/lip0" to "lip37".
    /// </summary>
    void CreateBtns()
    {
        string[] paths = new[]{
            "NewImage/Cheek/BLUSH",
            "NewImage/Eye/box",
            "NewImage/EyeBrow/EYEBROW",
            "NewImage/Eyelash/eyeLash",
            "NewImage/Mask/MASK",
            "NewImage/Lip/lip",
            "NewImage/EyeBlush/EYEBLUSH"
        };
        int[] num = new[] { 24, 23, 23, 23, 21, 38, 24 };

        for (int i = 0; i < 7; i++)
        {
            btns[i] = new List<GameObject>();

            for (int j = 0; j < num[i]; j++)
            {
                var tpSprite = Resources.Load<Sprite>(paths[i] + j);
                var obj = Instantiate<GameObject>(btnPrefab[i], content);
                // Odd-numbered buttons get an ItemLock, except in group 0.
                if (j%2!=0&&i!=0)
                {
                    obj.AddComponent<ItemLock>();
                }
                // The name is the last path segment plus the index, e.g. "EYEBROW_5". ChangeDress
                // parses the text after the first '_' as an attachment index, so segments must
                // contain no '_'.
                obj.name = paths[i].Split('/')[paths[i].Split('/').Length - 1] + "_" + j;
                // This compares prefab references, not indices, so any group sharing element 0's
                // prefab sets the sprite on the root Image; other groups set it on their first
                // child.
                if (btnPrefab[i] == btnPrefab[0])
                {
                    obj.GetComponent<Image>().sprite = tpSprite;
                    // Group 4 buttons get a fixed 150×150 size instead of the sprite's size.
                    if (i != 4)
                    {
                        obj.GetComponent<RectTransform>().sizeDelta = tpSprite.rect.size;
                    }
                    else
                    {
                        obj.GetComponent<RectTransform>().sizeDelta = new Vector2(150f, 150f);
                    }
                }
                else
                {
                    obj.transform.GetChild(0).GetComponent<Image>().sprite = tpSprite;
                    obj.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = tpSprite.rect.size;
                }

                // For the starting group only, the width uses a pitch of sprite width plus 100,
                // until the nowBtnType setter recomputes it with the 277 pitch.
                if (i == nowBtnType)
                {
                    content.GetComponent<RectTransform>().sizeDelta = new Vector2(
                   (tpSprite.rect.width + 100) * (num[i] - 1) + tpSprite.rect.width, 200);
                }


                obj.SetActive(i == nowBtnType);
                btns[i].Add(obj);
                // The listener goes on the first Button found on the object or its children.
                obj.GetComponentInChildren<Button>().onClick.AddListener(ChangeDress);
            }
        }

    }
    /// <summary>
    /// Snaps the angle to the nearest 45° and wraps 360 to 0, giving sector 0–7. Sectors 4, 6 and 7
    /// map to groups 0, 2 and 6, the rest to themselves, so no sector yields group 4. For 340°,
    /// 315+45 = 360 wraps to 0, giving group 0; for 290°, the result is 270, sector 6, group 2.
    /// </summary>
    public void ChangeDressType()
    {
        float rota = wheel.eulerAngles.z;
        rota = ((int)rota / 45 * 45 + (rota / 45f - (int)rota / 45 > 0.5f ? 45 : 0)) % 360;
        if ((int)rota / 45 == 6)
        {
            nowBtnType = 2;
        }
        else if ((int)rota / 45 == 7)
        {
            nowBtnType = 6;
        }
        else if ((int)rota / 45 == 4)
        {
            nowBtnType = 0;
        }
        else
        {
            nowBtnType = (int)rota / 45;
        }
    }

    void ChangeDress()
    {
        AudioManager.instance.PlayShortClip("click");
        // The clicked button is taken from the EventSystem's current selection, not from a
        // listener argument.
        var slt = EventSystem.current.currentSelectedGameObject;
        // The marker is placed on and parented to the clicked button, so it moves and hides with
        // it.
        heart.transform.position = slt.transform.position;
        heart.transform.SetParent(slt.transform);

        // Slot names per group, indexed by nowBtnType; groups 0 and 4 both drive "xoa_pink".
        string[][] slotNames = new string[7][] 
        {
            new[] { "xoa_pink" },
            new[] { "xoa_lenL","xoa_lenR" },
            new[] { "xoa_ebL","xoa_ebR" }, 
            new[] { "xoa_eyelashL_down","xoa_eyelashL_up","xoa_eyelashR_down","xoa_eyelashR_up" },
            new[] { "xoa_pink" },
            new[] { "xoa_lip_up","xoa_lip_down" },
            new[] { "xoa_eye_blushR", "xoa_eye_blushL" },
        };
        foreach (var item in slotNames[nowBtnType])
        {
            // Choosing a lip resets both lip slots to white, clearing the skin-tone tint
            // InitLastScene gave them.
            if (item== "xoa_lip_up")
            {
                skeletonRenderer.Skeleton.FindSlot("xoa_lip_up").SetColor(Color.white);
                skeletonRenderer.Skeleton.FindSlot("xoa_lip_down").SetColor(Color.white);
            }
            Slot slot = skeletonRenderer.Skeleton.FindSlot(item);
            List<Attachment> attachments = new List<Attachment>();

            // Attachments come from the default skin for this slot, and the button's number picks
            // one by position, so button j maps to the j-th attachment found.
            skeletonRenderer.skeleton.data.defaultSkin.FindAttachmentsForSlot(slot.data.index, attachments);
            skeletonRenderer.Skeleton.SetAttachment(item, attachments[int.Parse(slt.name.Split('_')[1])].Name);

            // Saved under the slot name itself; Start deletes these keys and
            // HairTypeAndColor.InitLastScene reads them back.
            PlayerPrefs.SetString(item, attachments[int.Parse(slt.name.Split('_')[1])].Name);
        }
    }
}
