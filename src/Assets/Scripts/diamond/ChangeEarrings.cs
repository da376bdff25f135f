/*
 * Builds a horizontal scroll list under content at Start, with ten earring buttons and thirty-six
 * diamond buttons, and nowEarringBtn decides which list is visible. Clicking an earring button
 * sets nowEarringType from the button's name. That swaps the earring sprite on this object and on
 * otherEarring, and clears any placed diamonds. Clicking a diamond button places copies of its
 * sprite as children of this object, at the diamondPos entry indexed by the current earring type.
 * Both click handlers move heart onto the clicked button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ChangeEarrings : MonoBehaviour
{

    /// <summary>
    /// Starts true because CreateBtns leaves the earring buttons active and the diamond buttons
    /// inactive.
    /// </summary>
    private bool _nowEarringBtn = true;

    // 값이 바뀔 때마다 버튼 목록 전환
    private bool nowEarringBtn
    {
        get
        {
            return _nowEarringBtn;
        }
        set
        {
            _nowEarringBtn = value;
            foreach (GameObject go in earringBtns)
            {
                go.SetActive(value);
            }
            foreach (GameObject go in diamondBtns)
            {
                go.SetActive(!value);
            }
            // The gap is chosen so that the first button's width plus the spacing comes to 277.
            // For example, a first button 225 wide gives a spacing of 52, and with ten buttons the
            // content becomes (150 + 52) * 10 + 150 = 2170 wide. Indexing [0] needs CreateBtns to
            // have filled both lists first.
            float spacing = 277f - (value ? earringBtns[0] : diamondBtns[0]).GetComponent<RectTransform>().rect.width;
            content.GetComponent<HorizontalLayoutGroup>().spacing = spacing;
            content.GetComponent<RectTransform>().sizeDelta = new Vector2((150f + spacing) * (value ? earringBtns.Count : diamondBtns.Count) + 150f, 200f);
        }
    }

    [SerializeField]
    private GameObject diamondPrefab;

    /// <summary>
    /// Holds the digit after the underscore in the selected button's name. It serves both as a
    /// sprite file name and as the index into diamondPos, so it has to stay between 0 and 9.
    /// </summary>
    private string _nowEarringType = "0";

    // 값이 바뀔 때마다 귀걸이 이미지 교체
    private string nowEarringType
    {
        get
        {
            return _nowEarringType;
        }
        set
        {
            _nowEarringType = value;
            transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/Diamond/Earing/" + value);
            otherEarring.sprite = transform.GetComponent<Image>().sprite;
            // 기존 생성된 diamond모두 제거
            for (int i = 0; i < transform.childCount; i++)
            {
                // Destroy is deferred to the end of the frame, so childCount does not shrink
                // during this loop and every child is reached.
                Destroy(transform.GetChild(i).gameObject);
            }
        }
    }

    private int earringType;
    [SerializeField]
    private GameObject btnPrefab;
    [SerializeField]
    private Image otherEarring;
    // 귀걸이 타입별 diamond 위치 (x, y, 크기 배율)
    private List<List<Vector3>> diamondPos = new List<List<Vector3>>
    {
        new List<Vector3> { new Vector3(0f, 52.2f, 1f), new Vector3(357f, 54.7f, 1f) },
        new List<Vector3> { new Vector3(-5f, 26.5f, 1f), new Vector3(352f, 29f, 1f) },
        new List<Vector3> { new Vector3(-2f, 26.5f, 1.2f), new Vector3(355f, 29f, 1.2f) },
        new List<Vector3>
        {
            new Vector3(2.38f, -32.5f, 1.4f),
            new Vector3(357f, -30f, 1.4f),
            new Vector3(2.38f, -98.5f, 1.4f),
            new Vector3(357f, -96f, 1.4f)
        },
        new List<Vector3> { new Vector3(-3f, -32.5f, 1.4f), new Vector3(-3f, -32.5f, 1.4f) + new Vector3(354.62f, 2.5f, 0f) },
        new List<Vector3> { new Vector3(2.38f, -76.7f, 1.4f), new Vector3(2.38f, -76.7f, 1.4f) + new Vector3(354.62f, 2.5f, 0f) },
        new List<Vector3> { new Vector3(2.1f, 93.1f, 1.4f), new Vector3(2.1f, 93.1f, 1.4f) + new Vector3(354.62f, 2.5f, 0f) },
        new List<Vector3> { new Vector3(0f, 0f, 1.4f), new Vector3(0f, 0f, 1.4f) + new Vector3(354.62f, 2.5f, 0f) },
        new List<Vector3> { new Vector3(6f, -37.4f, 1.4f), new Vector3(6f, -37.4f, 1.4f) + new Vector3(354.62f, 2.5f, 0f) },
        new List<Vector3> { new Vector3(-1.5f, 71.3f, 1.4f), new Vector3(-1.5f, 71.3f, 1.4f) + new Vector3(354.62f, 2.5f, 0f) }
    };
    private List<GameObject> earringBtns = new List<GameObject>();
    private List<GameObject> diamondBtns = new List<GameObject>();
    [SerializeField]
    private RectTransform content;

    // Start is called before the first frame update
    void Start()
    {
        CreateBtns();
    }

    void CreateBtns()
    {
        for (int i = 0; i < 10; i++)
        {
            // 버튼 오브젝트 생성
            GameObject go = Instantiate(btnPrefab, content);
            
            // Only odd indices (1, 3, 5, 7 and 9) get an ItemLock component.
            if(i % 2 != 0)
            {
                go.AddComponent<ItemLock>();
            }
            // 생성된 오브젝트 이름 (검색, 테스트에 편하게)
            go.name = "earring_" + i;
            // 나중에 쓰려고 earringBtns리스트에 저장
            earringBtns.Add(go);
            // 설정할 이미지 로드
            Sprite tempSprite = Resources.Load<Sprite>("Sprites/Diamond/Earing/" + i);
            // 버튼 이미지 설정
            go.GetComponent<Image>().sprite = tempSprite;
            // 버튼 크기 높이 150으로 조절
            go.GetComponent<RectTransform>().sizeDelta = new Vector2(150f / tempSprite.rect.height * tempSprite.rect.width, 150f);

            // 버튼이 눌릴때 실행되는 함수 추가
            go.GetComponent<Button>().onClick.AddListener(ChangeEarringType);
        }

        // 버튼 간격과 스크롤 영역 크기 조정
        float spacing = 277f - content.GetChild(0).GetComponent<RectTransform>().rect.width;
        content.GetComponent<HorizontalLayoutGroup>().spacing = spacing;
        // The count of 10 is fixed here, whereas the nowEarringBtn setter uses the list count.
        content.GetComponent<RectTransform>().sizeDelta = new Vector2((150f + spacing) * 10f + 150f, 200f);

        // 다이아 버튼 만들고 리스트에 추가하려고... 위에 나온 버튼 만들기 과정 재활용
        Sprite[] dia = Resources.LoadAll<Sprite>("Sprites/Diamond/Diamon");
        // The folder must hold at least 36 sprites, or dia[i] throws.
        for (int i = 0; i < 36; i++)
        {
            // 버튼 오브젝트 생성
            GameObject go = Instantiate(btnPrefab, content);
            // 생성된 오브젝트 이름 (검색, 테스트에 편하게)
            go.name = "diamond_" + i;
            // 나중에 쓰려고 diamondBtns리스트에 저장
            diamondBtns.Add(go);
            // 버튼 이미지 설정
            go.GetComponent<Image>().sprite = dia[i];
            // 버튼 크기 높이 150으로 조절
            go.GetComponent<RectTransform>().sizeDelta = new Vector2(150f / dia[i].rect.height * dia[i].rect.width, 150f);

            // 버튼이 눌릴때 실행되는 함수 추가
            go.GetComponent<Button>().onClick.AddListener(ChangeDiamondType);

            // starting setting false
            go.SetActive(false);
        }
    }

    // 버튼 귀걸이, 다이아인지 바꾸는거
    public void ChangeBtnType(bool value)
    {
        // Goes through the property setter so that both lists are toggled and the spacing and
        // content size are recomputed.
        nowEarringBtn = value;
    }

    // 선택된 귀걸이 타입을 바꾸는거
    void ChangeEarringType()
    {
        // Relies on the clicked button being the EventSystem's current selection. For example,
        // "earring_3" splits into "3".
        GameObject currentSelected = EventSystem.current.currentSelectedGameObject;
        nowEarringType = currentSelected.name.Split('_')[1];

        AudioManager.instance.PlayShortClip("click");

        // Parenting heart to the button keeps it on that button as the list scrolls.
        heart.SetParent(currentSelected.transform);
        heart.position = currentSelected.transform.position;
    }

    [SerializeField]
    private Transform heart;

    void ChangeDiamondType()
    {

        GameObject currentSelected = EventSystem.current.currentSelectedGameObject;
        AudioManager.instance.PlayShortClip("click");
        
        heart.SetParent(currentSelected.transform);
        heart.position = currentSelected.transform.position;

        // 기존 생성된 diamond모두 제거
        for (int i = 0; i < transform.childCount; i++)
        {
            // Clears the earlier diamonds so that picking a new one replaces them rather than
            // stacking them.
            Destroy(transform.GetChild(i).gameObject);
        }

        // 선택된 귀걸이 위치 가져와서 diamond 생성
        int type = int.Parse(nowEarringType);
        // Height over width of the clicked diamond sprite. For example, a 100 by 80 sprite gives
        // 0.8, so a point with scale 1.4 becomes a diamond 49 wide and 39.2 high.
        float heightRatio = currentSelected.GetComponent<Image>().sprite.rect.height / currentSelected.GetComponent<Image>().sprite.rect.width;
        // diamondPos has ten entries, one per earring button. Entry 3 has four points and every
        // other entry has two, each point given as x, y and a size scale.
        foreach (Vector3 pos in diamondPos[type])
        {
            GameObject dia = Instantiate(diamondPrefab, transform);
            dia.transform.localPosition = new Vector3(pos.x, pos.y, 0f);
            dia.GetComponent<RectTransform>().sizeDelta = new Vector2(35f * pos.z, 35f * pos.z * heightRatio);
            dia.GetComponent<Image>().sprite = currentSelected.GetComponent<Image>().sprite;
        }

        // Also gives the prefab object the chosen sprite and a size 100 wide with the same aspect
        // ratio.
        diamondPrefab.GetComponent<Image>().sprite = currentSelected.GetComponent<Image>().sprite;
        diamondPrefab.GetComponent<RectTransform>().sizeDelta = new Vector2(100f, 100f * heightRatio);
    }
}
