/*
 * Restores a dress-up character from values saved in PlayerPrefs and lets the player pick shoes
 * from a row of generated buttons. Start stores "0" as the shoes id, then reapplies the face
 * image, race tint, eyebrows, saved face decorations and dress in InitLastScene. It then loads the
 * hair skeletons for the stored hair type, applies the stored hair color skin and builds the
 * buttons. A click goes through ChangeShoesType into the shoesId setter, which changes the body
 * skin, saves the id and runs InitLastScene again to restore what the skin reset cleared.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Spine;
using Spine.Unity;
using Spine.Unity.Modules;
using Spine.Unity.Modules.AttachmentTools;

/// <summary>
/// Attach to the body Spine object: the bare GetComponent calls for SkeletonRenderer and
/// SkeletonAnimation read the body skeleton, while face, hand, hair and dress are separate Spine
/// objects set in the inspector.
/// </summary>
public class ChangeShoes : MonoBehaviour
{

    #region 定义变量
    /// <summary>
    /// Spine object whose skeleton holds the face, nose, ears, lips, lashes, eyebrows and the other
    /// decoration slots restored in InitLastScene.
    /// </summary>
    [SerializeField]
    private GameObject face;
    /// <summary>
    /// Spine object whose handL, handL1, handR and handR1 slots receive the race tint.
    /// </summary>
    [SerializeField]
    private GameObject hand;
    /// <summary>
    /// The three hair layers each get their own skeleton data asset in ChangeHairType, with
    /// prefixes U, B and D.
    /// </summary>
    [SerializeField]
    private GameObject hair;//头发
    [SerializeField]
    private GameObject hairBack;
    [SerializeField]
    private GameObject hairPanel;
    /// <summary>
    /// Instantiated 30 times under content; it needs Image, Button and RectTransform components,
    /// because CreateChangeShoesBtns uses all three on each copy.
    /// </summary>
    [SerializeField] private GameObject btnPrefab;

    /// <summary>
    /// Parent of the buttons; it needs a HorizontalLayoutGroup and a RectTransform, whose spacing
    /// and width are set after the buttons exist.
    /// </summary>
    [SerializeField]
    private Transform content;
    /// <summary>
    /// Marker that is moved onto and reparented under the shoe button clicked last.
    /// </summary>
    [SerializeField]
    private Transform heart;
    /// <summary>
    /// Spine object whose skin is set to dress plus the stored dress id.
    /// </summary>
    [SerializeField]
    private GameObject dress;
    #endregion

    /// <summary>
    /// Backing field for shoesId; it stays null until the first click, because Start writes
    /// PlayerPrefs directly and does not go through the setter.
    /// </summary>
    private string _shoesId;

    /// <summary>
    /// Order matters: the look is restored before the hair is reloaded, and the stored shoes id is
    /// overwritten with "0" each time this scene starts, without changing the body skin.
    /// </summary>
    private void Start()
    {
        PlayerPrefs.SetString("shoesId", "0");
        InitLastScene();
        ChangeHairType();
        ChangeHairColor();
        CreateChangeShoesBtns();
    }

    //初始化之前场景的装饰
    private void InitLastScene()
    {
        //存储的脸部id
        int faceIndex = PlayerPrefs.GetInt("faceIndex");
        //存储的种族id
        int raceIndex = PlayerPrefs.GetInt("raceIndex");

        //更换face皮肤
        if (faceIndex != -1)
        {
            //初始化
            SkeletonRenderer skeletonRenderer = face.GetComponent<SkeletonRenderer>();
            //读取存储的Atlas
            Spine.Atlas atlas = Resources.Load<SpineAtlasAsset>("Sprites/ReplaceImage/face" + faceIndex + "_Atlas").GetAtlas();
            // faceIndex is 0 when the key was never saved, so only an explicit -1 skips the face
            // swap; the matching face{index}_Atlas asset must exist under Resources.
            float uniformScale = skeletonRenderer.skeletonDataAsset.scale;
            Slot slot = skeletonRenderer.Skeleton.FindSlot("face");//获取要替换的插槽 例如 眼妆的插槽
            Attachment originalAttachment = slot.Attachment;//获取当前插槽下的图片
            // The region is looked up by the fixed name face, so every face atlas must name its
            // image that way.
            AtlasRegion region = atlas.FindRegion("face");
            // With this flag set to true, the else branch below runs only when the face slot
            // currently has no attachment.
            bool createClonedAttachments = true;//创建重影 false只替换图片
            // If the atlas has no face region, the slot is emptied rather than left showing the
            // old face.
            if (region == null)
            {
                slot.Attachment = null;
                Debug.Log("获取不到想要的插槽");
            }
            else
            {
                if (createClonedAttachments && originalAttachment != null)
                {
                    // The clone keeps the original attachment's placement but draws from the new
                    // atlas region, scaled by the skeleton data scale.
                    slot.Attachment = originalAttachment.GetRemappedClone(region, true, true, uniformScale);
                }
                else
                {
                    // Without an original attachment, a plain region attachment named after the
                    // region is built at the same scale with no rotation.
                    RegionAttachment replacementAttachment = region.ToRegionAttachment(region.name, uniformScale, 0f);
                    slot.Attachment = replacementAttachment;
                }
            }
        }
        //设置顶替的附着图片的颜色 等于当前种族的颜色
        switch (raceIndex)
        {
            // raceIndex picks one tint for the same 27 slots across the hand, face and body
            // skeletons, plus an eyebrow pair. Case 0 uses white, so textures show their own
            // colors, with eyebrows ebR0 and ebL0; an unsaved raceIndex reads as 0 and lands here.
            case 0:
                foreach (var item in new Slot[] { hand.GetComponent<SkeletonRenderer>().skeleton.FindSlot("handL"), hand.GetComponent<SkeletonRenderer>().skeleton.FindSlot("handL1"), hand.GetComponent<SkeletonRenderer>().skeleton.FindSlot("handR"), hand.GetComponent<SkeletonRenderer>().skeleton.FindSlot("handR1"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("face"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("n"), GetComponent<SkeletonRenderer>().skeleton.FindSlot("legR1"), GetComponent<SkeletonRenderer>().skeleton.FindSlot("legR2"), GetComponent<SkeletonRenderer>().skeleton.FindSlot("legL1"), GetComponent<SkeletonRenderer>().skeleton.FindSlot("legL2"), GetComponent<SkeletonRenderer>().skeleton.FindSlot("body2"), GetComponent<SkeletonRenderer>().skeleton.FindSlot("armR"), GetComponent<SkeletonRenderer>().skeleton.FindSlot("armL"), GetComponent<SkeletonRenderer>().skeleton.FindSlot("armRU"), GetComponent<SkeletonRenderer>().skeleton.FindSlot("armLU"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_lip_up"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_lip_down"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("earL"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("earR"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_eyelashR_down"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_eyelashR_up"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_eyelashL_down"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_eyelashL_up"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_eyelashL"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_eyelashR"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_eye_lineL"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_eye_lineR") })
                {
                    item.SetColor(Color.white);
                }
                face.GetComponent<SkeletonRenderer>().Skeleton.SetAttachment("xoa_ebR", "ebR0");
                face.GetComponent<SkeletonRenderer>().Skeleton.SetAttachment("xoa_ebL", "ebL0");
                break;
            // Cases 1 to 3 tint with a color that Init.HexToColor builds from an integer; cases 1
            // and 3 use eyebrows ebR6/ebL6, and case 2 uses ebR7/ebL7.
            case 1:
                foreach (var item in new Slot[] { hand.GetComponent<SkeletonRenderer>().skeleton.FindSlot("handL"), hand.GetComponent<SkeletonRenderer>().skeleton.FindSlot("handL1"), hand.GetComponent<SkeletonRenderer>().skeleton.FindSlot("handR"), hand.GetComponent<SkeletonRenderer>().skeleton.FindSlot("handR1"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("face"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("n"), GetComponent<SkeletonRenderer>().skeleton.FindSlot("legR1"), GetComponent<SkeletonRenderer>().skeleton.FindSlot("legR2"), GetComponent<SkeletonRenderer>().skeleton.FindSlot("legL1"), GetComponent<SkeletonRenderer>().skeleton.FindSlot("legL2"), GetComponent<SkeletonRenderer>().skeleton.FindSlot("body2"), GetComponent<SkeletonRenderer>().skeleton.FindSlot("armR"), GetComponent<SkeletonRenderer>().skeleton.FindSlot("armL"), GetComponent<SkeletonRenderer>().skeleton.FindSlot("armRU"), GetComponent<SkeletonRenderer>().skeleton.FindSlot("armLU"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_lip_up"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_lip_down"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("earL"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("earR"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_eyelashR_down"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_eyelashR_up"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_eyelashL_down"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_eyelashL_up"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_eyelashL"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_eyelashR"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_eye_lineL"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_eye_lineR") })
                {
                    item.SetColor(Init.HexToColor(5321256));
                }
                face.GetComponent<SkeletonRenderer>().Skeleton.SetAttachment("xoa_ebR", "ebR6");
                face.GetComponent<SkeletonRenderer>().Skeleton.SetAttachment("xoa_ebL", "ebL6");
                break;
            case 2:
                foreach (var item in new Slot[] { hand.GetComponent<SkeletonRenderer>().skeleton.FindSlot("handL"), hand.GetComponent<SkeletonRenderer>().skeleton.FindSlot("handL1"), hand.GetComponent<SkeletonRenderer>().skeleton.FindSlot("handR"), hand.GetComponent<SkeletonRenderer>().skeleton.FindSlot("handR1"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("face"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("n"), GetComponent<SkeletonRenderer>().skeleton.FindSlot("legR1"), GetComponent<SkeletonRenderer>().skeleton.FindSlot("legR2"), GetComponent<SkeletonRenderer>().skeleton.FindSlot("legL1"), GetComponent<SkeletonRenderer>().skeleton.FindSlot("legL2"), GetComponent<SkeletonRenderer>().skeleton.FindSlot("body2"), GetComponent<SkeletonRenderer>().skeleton.FindSlot("armR"), GetComponent<SkeletonRenderer>().skeleton.FindSlot("armL"), GetComponent<SkeletonRenderer>().skeleton.FindSlot("armRU"), GetComponent<SkeletonRenderer>().skeleton.FindSlot("armLU"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_lip_up"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_lip_down"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("earL"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("earR"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_eyelashR_down"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_eyelashR_up"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_eyelashL_down"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_eyelashL_up"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_eyelashL"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_eyelashR"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_eye_lineL"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_eye_lineR") })
                {
                    item.SetColor(Init.HexToColor(16631742));
                }
                face.GetComponent<SkeletonRenderer>().Skeleton.SetAttachment("xoa_ebR", "ebR7");
                face.GetComponent<SkeletonRenderer>().Skeleton.SetAttachment("xoa_ebL", "ebL7");
                break;
            case 3:
                foreach (var item in new Slot[] { hand.GetComponent<SkeletonRenderer>().skeleton.FindSlot("handL"), hand.GetComponent<SkeletonRenderer>().skeleton.FindSlot("handL1"), hand.GetComponent<SkeletonRenderer>().skeleton.FindSlot("handR"), hand.GetComponent<SkeletonRenderer>().skeleton.FindSlot("handR1"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("face"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("n"), GetComponent<SkeletonRenderer>().skeleton.FindSlot("legR1"), GetComponent<SkeletonRenderer>().skeleton.FindSlot("legR2"), GetComponent<SkeletonRenderer>().skeleton.FindSlot("legL1"), GetComponent<SkeletonRenderer>().skeleton.FindSlot("legL2"), GetComponent<SkeletonRenderer>().skeleton.FindSlot("body2"), GetComponent<SkeletonRenderer>().skeleton.FindSlot("armR"), GetComponent<SkeletonRenderer>().skeleton.FindSlot("armL"), GetComponent<SkeletonRenderer>().skeleton.FindSlot("armRU"), GetComponent<SkeletonRenderer>().skeleton.FindSlot("armLU"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_lip_up"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_lip_down"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("earL"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("earR"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_eyelashR_down"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_eyelashR_up"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_eyelashL_down"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_eyelashL_up"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_eyelashL"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_eyelashR"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_eye_lineL"), face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_eye_lineR") })
                {
                    item.SetColor(Init.HexToColor(14126701));
                }
                face.GetComponent<SkeletonRenderer>().Skeleton.SetAttachment("xoa_ebR", "ebR6");
                face.GetComponent<SkeletonRenderer>().Skeleton.SetAttachment("xoa_ebL", "ebL6");
                break;
            // Any other index leaves the slot colors and eyebrows as they were before this call.
            default:
                Debug.Log("设置的肤色id不对");
                break;
        }

        // Each decoration slot's chosen attachment name is saved in PlayerPrefs under the slot's
        // own name. This loop runs after the switch, so a saved eyebrow choice overrides the race
        // eyebrows set above.
        string[][] strInfos = {
                new string[] { "xoa_lenL", "xoa_lenR" },
                new string[] { "xoa_ebL", "xoa_ebR" },
                new string[] { "xoa_eyelashL_down", "xoa_eyelashL_up", "xoa_eyelashR_down", "xoa_eyelashR_up" },
                new string[] {"xoa_lip_up","xoa_lip_down" },
                new string[] { "xoa_eye_blushR", "xoa_eye_blushL" }
        };
        //循环遍历数组 里面是装饰里的插槽
        foreach (var item in strInfos)
        {
            //循环遍历插槽
            foreach (var str in item)
            {
                //找到对应的插槽
                Slot slot = face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot(str);
                //循环的时候存储插槽
                var orgAtts = new List<Attachment>();
                //将插槽中的所有附着 包括隐藏的 存储起来
                face.GetComponent<SkeletonRenderer>().Skeleton.Data.DefaultSkin.FindAttachmentsForSlot(slot.Data.Index, orgAtts);
                //如果存储的插槽的名称的信息是存在的
                if (PlayerPrefs.HasKey(str))
                {
                    // A saved lip choice turns both lip slots white, overriding the race tint, so
                    // the chosen lip image shows its own colors; this works only because it runs
                    // after the switch.
                    if ("xoa_lip_up" == str)
                    {
                        face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_lip_up").SetColor(Color.white);
                        face.GetComponent<SkeletonRenderer>().Skeleton.FindSlot("xoa_lip_down").SetColor(Color.white);
                    }
                    //将插槽中的附着存换成之前存储的附着
                    face.GetComponent<SkeletonRenderer>().Skeleton.SetAttachment(str, PlayerPrefs.GetString(str));
                }
            }
        }
        //更换dress装备
        string dress_id = PlayerPrefs.GetString("dressId");
        // An empty stored dress id, which is also what GetString returns for a missing key, falls
        // back to skin dress0.
        if (dress_id == "")
        {
            dress_id = "0";
        }
        this.dress.GetComponent<SkeletonAnimation>().Skeleton.SetSkin("dress" + dress_id);
        // Resetting the slots to setup pose after SetSkin refreshes the attachments, so the new
        // dress skin shows at once.
        this.dress.GetComponent<SkeletonAnimation>().Skeleton.SetSlotsToSetupPose();

    }

    /// <summary>
    /// 改变发型
    /// </summary>
    public void ChangeHairType()
    {
        // The stored type picks one asset per layer: type 3 loads hairU3, hairB3 and hairD3.
        string type = PlayerPrefs.GetString("hairType");
        LoadSkeletonData(hair, "U" + type);
        LoadSkeletonData(hairBack, "B" + type);
        LoadSkeletonData(hairPanel, "D" + type);
    }

    /// <summary>
    /// 改变发色
    /// </summary>
    public void ChangeHairColor()
    {
        // With no stored color, the hair keeps the _0 skin that LoadSkeletonData set as the
        // initial skin.
        if (PlayerPrefs.HasKey("hairColor") && PlayerPrefs.GetString("hairColor") != "")
        {
            SetHairSkins(PlayerPrefs.GetString("hairColor"));
        }
    }

    /// <summary>
    /// 设置皮肤
    /// </summary>
    /// <param name="id"></param>
    private void SetHairSkins(string id)
    {
        // The skin name is hair{type}_{id}, so type 2 with color 5 gives hair2_5 on all three
        // layers; a layer whose skeleton is null is skipped.
        string type = PlayerPrefs.GetString("hairType");
        if (hair.GetComponent<SkeletonRenderer>().skeleton != null)
        {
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

    //加载骨骼动画
    private void LoadSkeletonData(GameObject obj, string st)
    {
        // For st "U2", this loads Sprites/Spine/HairDress/03_hairU2_SkeletonData.
        var skeletonDataAsset = Resources.Load<SkeletonDataAsset>("Sprites/Spine/HairDress/03_hair" + st + "_SkeletonData");
        // An object without a SkeletonAnimation is left untouched.
        if (obj.GetComponent<SkeletonAnimation>() != null)
        {
            obj.GetComponent<SkeletonAnimation>().skeletonDataAsset = skeletonDataAsset;
            if (skeletonDataAsset != null)
            {
                // Every newly loaded hair starts on color skin _0 for the stored type, until
                // SetHairSkins applies the saved color.
                obj.GetComponent<SkeletonRenderer>().initialSkinName = "hair" + PlayerPrefs.GetString("hairType") + "_0";//如果设置为""，则获取的是骨架中 defaultSkin 下的 附着文件。
            }
            // Initialize(true) rebuilds each child SkeletonAnimation from its data asset and drops
            // changes made at runtime, so InitLastScene runs after each rebuild to reapply the
            // face, tints, decorations and dress.
            foreach (var item in GetComponentsInChildren<SkeletonAnimation>())
            {
                item.GetComponent<SkeletonAnimation>().Initialize(true);
                InitLastScene();
            }
        }
    }

    /// <summary>
    /// 创建换鞋子的按钮
    /// </summary>
    private void CreateChangeShoesBtns()
    {
        // Button i shows sprite s{i} and is named shoesBtn_{i}, which later selects skin s{i}; odd
        // indices also get an ItemLock component.
        for (int i = 0; i < 30; i++)
        {
            var btn = Instantiate(btnPrefab, content);
            if (i % 2 != 0)
            {
                btn.AddComponent<ItemLock>();
            }
            Sprite sprite = Resources.Load<Sprite>("NewImage/Shoes/s" + i);
            btn.GetComponent<Image>().sprite = sprite;
            btn.name = "shoesBtn_" + i;
            // The sprite is scaled to a fixed height of 150 and keeps its aspect: a 300×200 sprite
            // gives a 225×150 button.
            btn.GetComponent<RectTransform>().sizeDelta = new Vector2(150 / sprite.rect.height * sprite.rect.width, 150);
            btn.GetComponent<Button>().onClick.AddListener(ChangeShoesType);
        }

        //计算边间距

        float spacing = 277 - content.GetChild(0).GetComponent<RectTransform>().rect.width;
        // The spacing makes the first button's width plus the gap equal 277: a first width of 225
        // gives a spacing of 52.
        content.GetComponent<HorizontalLayoutGroup>().spacing = spacing;
        // The content width counts 166 plus the spacing for each of the 30 buttons, plus one more
        // 166: a spacing of 52 gives 218 × 30 + 166 = 6706.
        content.GetComponent<RectTransform>().sizeDelta = new Vector2((166 + spacing) * 30 + 166, 200);
    }

    /// <summary>
    /// A non-null value puts the body skeleton on skin s{id}, saves it as shoesId and reruns
    /// InitLastScene, because the setup-pose reset brings back the default colors on the body slots
    /// the race tint had changed.
    /// </summary>
    string shoesId
    {
        get { return _shoesId; }
        set
        {
            _shoesId = value;
            if (value != null)
            {
                GetComponent<SkeletonAnimation>().Skeleton.SetSkin("s" + value);
                GetComponent<SkeletonAnimation>().Skeleton.SetSlotsToSetupPose();
                PlayerPrefs.SetString("shoesId", shoesId);
                InitLastScene();
            }
        }
    }

    private void ChangeShoesType()
    {
        // Plays the click sound before the shoe change.
        AudioManager.instance.PlayShortClip("click");
        // The clicked button is read from the EventSystem's current selection, so the button must
        // be selected when its onClick fires.
        GameObject _button = EventSystem.current.currentSelectedGameObject;
        // The id is the text after the first underscore in the button name: shoesBtn_7 gives "7",
        // matching sprite s7 and skin s7.
        shoesId = _button.name.Split('_')[1];
        heart.transform.position = _button.transform.position;
        // Parenting the heart to the button keeps it on that button while the row scrolls.
        heart.transform.SetParent(_button.transform);
    }
}
