/*
 * Drives a crown-decorating screen where a horizontal strip under content holds ten crown buttons
 * and thirty-six diamond buttons, and only one group is shown at a time. Picking a crown puts its
 * sprite on this object's Image and clears any diamonds placed on it. Picking a diamond also
 * clears them, then lays out fresh copies of diamondPrefab at the positions diamondPos lists for
 * the current crown. The heart marker is reparented to whichever button was clicked last.
 * CreateBtns must run (from Start) before nowCrownBtn is set, because its setter reads the first
 * button of each list.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 专门处理换头饰界面的脚本
/// </summary>
public class ChangeCrown : MonoBehaviour
{
    /// <summary>
    /// 钻石的摆放坐标和大小，第一维代表对应的头饰类型，第二维表示对应头饰所需钻石的详细坐标
    /// </summary>
    private List<List<Vector3>> diamondPos = new List<List<Vector3>>()
    {
        new List<Vector3>()
        {
            // Each inner list belongs to the crown with the same index, 0 to 9. x and y are the
            // local position of one diamond, and z scales its 35-unit base width, so this entry's
            // 0.8 gives a 28-wide diamond.
            new Vector3(-91.6f,-59.6f,0.8f),new Vector3(83.4f,-59.6f,0.8f),new Vector3(-120.7f,-92.1f,1f),new Vector3(111.5f,-92.2f,1)
        },
        new List<Vector3>()
        {
            new Vector3(1,-17,2),new Vector3(-125,64,1),new Vector3(-73,135,1),new Vector3(11.7f,167.6f,1),new Vector3(135.3f,58.4f,1)
        },
        new List<Vector3>()
        {
            new Vector3(12.6f,-92.6f,1.3f),new Vector3(-173.6f,40.3f,0.8f),new Vector3(-120,123.4f,0.8f),new Vector3(11.5f,195.9f,1.2f),new Vector3(139.2f,126.4f,0.8f),new Vector3(192,45.5f,0.8f)
        },
        new List<Vector3>()
        {
            new Vector3(-1.4f,-86f,1.2f),new Vector3(-130.6f,-86,1f),new Vector3(-86,-87.5f,1f),new Vector3(-1.4f,-33.9f,1),new Vector3(-98.4f,-81.5f,1f),new Vector3(140.7f,-72.4f,1f)
        },
        new List<Vector3>()
        {
            new Vector3(-53.2f,13.3f,0.8f),new Vector3(4.7f,69.2f,1),new Vector3(81.4f,44.4f,0.8f),
        },
        new List<Vector3>()
        {
            new Vector3(3.9f,21f,1.2f),new Vector3(-133.6f,-51.4f,0.8f),new Vector3(-110.9f,-11.9f,0.8f),new Vector3(-63.4f,-15.6f,0.8f),new Vector3(77,3.4f,0.8f),new Vector3(123.6f,3.4f,0.8f),new Vector3(160.3f,-11,0.8f),new Vector3(176.6f,-48.5f,0.8f)
        },
        new List<Vector3>()
        {
            new Vector3(4.3f,-46.2f,1),new Vector3(-117.8f,-81.3f,1),new Vector3(-88.6f,3.4f,1),new Vector3(4.5f,50.1f,1),new Vector3(90.4f,19.5f,1),new Vector3(121.8f,-74.6f,1)
        },
        new List<Vector3>()
        {
            new Vector3(-103.2f,41.1f,2),new Vector3(7,42,1.4285715f),new Vector3(95.4f,32,1.4285715f)
        },
        new List<Vector3>()
        {
            new Vector3(-1.5f,-71f,1.7142857f),new Vector3(-129,-15.9f,1.1428572f),new Vector3(-56.9f,12.1f,1.1428572f),new Vector3(-2.2f,95.6f,1.1428572f),new Vector3(56.5f,8.2f,1.1428572f),new Vector3(130,-15.8f,1.1428572f)
        },
        new List<Vector3>()
        {
            new Vector3(12.6f,-20.6f,0.8f),new Vector3(-66.4f,-23.8f,0.8f),new Vector3(-38.3f,-5.1f,0.8f),new Vector3(12.9f,30.8f,0.8f),new Vector3(61.8f,-5.2f,0.8f),new Vector3(94.9f,-24.7f,0.8f)
        },
    };

    /// <summary>
    /// 开始界面时,按钮预制体,钻石预制体
    /// </summary>
    [SerializeField]
    private GameObject diamondPrefab,btnPrefab;

    /// <summary>
    /// Starts true to match CreateBtns, which leaves crown buttons active and creates the diamond
    /// buttons inactive.
    /// </summary>
    private bool _nowCrownBtn = true;

    /// <summary>
    ///界面上按钮的类型 头饰按钮或钻石按钮
    /// </summary>
    private bool nowCrownBtn
    {
        get { return _nowCrownBtn; }
        set
        {
            this._nowCrownBtn = value;//true时打开的是头饰界面，false是钻石界面
            foreach (GameObject obj in crownBtns)
            {
                obj.SetActive(value);
            }

            foreach (GameObject obj in diamondBtns)
            {
                obj.SetActive(!value);
            }

            // Spacing is 277 minus the width of the first visible button, so a 100-wide button
            // gives 177. The content width counts 150 per button plus that spacing, plus 150, so
            // 10 crowns give (150 + 177) * 10 + 150 = 3420.
            float space = 277 - (value ? this.crownBtns[0] : diamondBtns[0]).GetComponent<RectTransform>().rect.width;
            content.GetComponent<HorizontalLayoutGroup>().spacing = space;
            content.GetComponent<RectTransform>().sizeDelta = new Vector2((150 + space) * (value ? this.crownBtns.Count : diamondBtns.Count) + 150, 200);
        }
    }

    /// <summary>
    /// Stays "0" until a crown is clicked, so diamonds picked first are laid out with crown 0's
    /// positions; the setter does not run for this initial value, so no sprite is loaded for it.
    /// </summary>
    private string _nowCrownType = "0";

    private int crownType;

    /// <summary>
    ///当前创造的头饰类型
    /// </summary>
    private string nowCrownType
    {
        get { return _nowCrownType; }
        set
        {
            this._nowCrownType = value;
            // The crown index is also the sprite file name under Sprites/Diamond/Crown, the same
            // path CreateBtns uses for the button images.
            transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/Diamond/Crown/" + value);

            // Changing crown removes every child of this object, which are the diamonds placed for
            // the previous crown.
            for (int i = 0; i < transform.childCount; i++)
            {
                Destroy(transform.GetChild(i).gameObject);
            }
        }
    }


    /// <summary>
    ///选择此头饰类型需要的所有头饰按钮预制体
    /// </summary>
    private List<GameObject> crownBtns = new List<GameObject>();

    /// <summary>
    /// 钻石按钮预制体
    /// </summary>
    private List<GameObject> diamondBtns = new List<GameObject>();

    /// <summary>
    ///所有按钮的父容器
    /// </summary>
    [SerializeField]
    private RectTransform content;
    
    /// <summary>
    /// 小红心
    /// </summary>
    [SerializeField]
    private Transform heart;

    private void Start()
    {
        CreateBtns();
    }


    /// <summary>
    /// 创建界面上需要的所有按钮
    /// </summary>
    private void CreateBtns()
    {
        for (int i = 0; i < 10; i++)
        {
            GameObject obj = Instantiate(btnPrefab, content);
            // Odd-indexed buttons get an ItemLock component; even ones stay plain.
            if (i % 2 != 0)
            {
                obj.AddComponent<ItemLock>();
            }

            // ChangeCrownType reads the index after the underscore, so the name must keep the form
            // "crown_<index>".
            obj.name = "crown_" + i;
            this.crownBtns.Add(obj);
            Sprite sprite = Resources.Load<Sprite>("Sprites/Diamond/Crown/" + i);
            obj.GetComponent<Image>().sprite = sprite;
            // Fixes the height at 150 and keeps the sprite's aspect ratio, so a 200x100 sprite
            // becomes a 300x150 button.
            obj.GetComponent<RectTransform>().sizeDelta = new Vector2(150 / sprite.rect.height * sprite.rect.width, 150);
            obj.GetComponent<Button>().onClick.AddListener(ChangeCrownType);
        }

        // Same layout rule as the nowCrownBtn setter, applied directly because the crown group is
        // the one shown at first.
        float space = 277 - content.GetChild(0).GetComponent<RectTransform>().rect.width;
        content.GetComponent<HorizontalLayoutGroup>().spacing = space;
        content.GetComponent<RectTransform>().sizeDelta = new Vector2((150 + space) * 10 + 150, 200);

        // Each diamond button takes spriteAll[i] by index, so this folder must hold at least 36
        // sprites.
        Sprite[] spriteAll = Resources.LoadAll<Sprite>("Sprites/Diamond/Diamon");
        for (int i = 0; i < 36; i++)
        {
            GameObject obj = Instantiate(btnPrefab, content);

            obj.name = "diamond_" + i;
            this.diamondBtns.Add(obj);
            obj.GetComponent<Image>().sprite = spriteAll[i];
            obj.GetComponent<RectTransform>().sizeDelta = new Vector2(150 / spriteAll[i].rect.height * spriteAll[i].rect.width, 150);
            obj.GetComponent<Button>().onClick.AddListener(ChangeDiamondType);
            // Hidden until ChangeBtnType(false) switches the strip to diamonds.
            obj.SetActive(false);
        }
    }

    /// <summary>
    /// 改变按钮显示类型,头饰,钻石
    /// </summary>
    /// <param name="value">true为头饰按钮，false为钻石按钮</param>
    public void ChangeBtnType(bool value)
    {
        // The heart is moved only when the shown group really changes, so choosing the current
        // group again leaves it on its button.
        if (this.nowCrownBtn != value)
        {
            this.heart.transform.position = Vector3.one * 100;
        }
        this.nowCrownBtn = value;
    }

    private void ChangeCrownType()
    {
        GameObject obj = EventSystem.current.currentSelectedGameObject;
        // "crown_3" yields "3". The setter turns that into the crown sprite, and ChangeDiamondType
        // later parses it as the diamondPos index.
        this.nowCrownType = obj.name.Split('_')[1];
        AudioManager.instance.PlayShortClip("click");
        // As a child of the button, the heart moves and hides with that button.
        this.heart.transform.SetParent(obj.transform);
        this.heart.transform.position = obj.transform.position;
    }
    private void ChangeDiamondType()
    {
        GameObject obj = EventSystem.current.currentSelectedGameObject;
        AudioManager.instance.PlayShortClip("click");
        this.heart.transform.SetParent(obj.transform);
        this.heart.transform.position = obj.transform.position;

        //删除当前的所有钻石
        for (int i = 0; i < transform.childCount; i++)
        {
            Destroy(transform.GetChild(i).gameObject);
        }

        //根据当前的头饰类型创建对应数量的钻石
        int type = int.Parse(this.nowCrownType);
        // The chosen sprite's height-to-width ratio keeps copies undistorted. A 40x60 sprite gives
        // 1.5, so a z of 1 yields a 35x52.5 diamond.
        float heightRatio = obj.GetComponent<Image>().sprite.rect.height / obj.GetComponent<Image>().sprite.rect.width;
        // type comes from a crown button name in the range 0 to 9, matching the ten lists in
        // diamondPos.
        foreach (Vector3 v3 in diamondPos[type])
        {
            var newObj = Instantiate(this.diamondPrefab, transform);
            // Only x and y place the diamond; z is used for size on the next line.
            newObj.transform.localPosition = new Vector3(v3.x, v3.y, 0);
            newObj.GetComponent<RectTransform>().sizeDelta = new Vector2(35 * v3.z, 35 * v3.z * heightRatio);
            newObj.GetComponent<Image>().sprite = obj.GetComponent<Image>().sprite;
        }

        // The prefab itself also gets the selected sprite and a 100-wide, aspect-correct size, so
        // anything instantiated from it afterwards starts with this diamond.
        this.diamondPrefab.GetComponent<Image>().sprite = obj.GetComponent<Image>().sprite;
        diamondPrefab.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100 * heightRatio);
    }
}
