/*
 * Drives one selectable block piece. Init builds its cells from a shape table into a grid, picks a
 * random starting quarter turn and slides the piece in from the side. Cells are kept twice:
 * defaultSmallBlockItemList holds them as built, and smallBlockItemList holds them reordered for
 * the current turn; the piece passes itself to jewelBlock to check placement. Pointer handlers
 * lift the piece on press, follow the pointer while dragging and ask jewelBlock after each move
 * whether it fits. Release scales it back and, if it fit, places and recycles it. In rotate mode a
 * press does not lift the piece, and the button turns it instead.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ChooseBlockItem : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler,IDragHandler
{
    private Button btn;

    /// <summary>
    /// Changed through SetSmallBlockItemsCanClickState; while false, every pointer handler returns
    /// at once.
    /// </summary>
    public bool canClick = true;

    /// <summary>
    /// Parent of the cell objects; it is what rotates and what moves to the pointer while the piece
    /// is held. InitComponent finds it by name, which replaces any Inspector value.
    /// </summary>
    public Transform smallBlockRange;

    private GridLayoutGroup gridLayoutGroup;

    private GameObject smallBlockItemPrefab;

    private Image rotateImg;

    private bool isInit = false;


    /// <summary>
    /// Selects the shape table in GetSmallBlockItemDefaultListData.
    /// </summary>
    public ChooseBlockType chooseBlockType;
    public int colorIndex;

    /// <summary>
    /// Local X offset the piece starts from before it slides to its slot over moveTime seconds.
    /// </summary>
    private float moveDistance = 1000;
    private float moveTime = 0.4f;

    /// <summary>
    /// Seconds per full turn of the looping rotate icon.
    /// </summary>
    private float rotateBtnActionTime = 2f;

    /// <summary>
    /// Scale while the piece is held. It is reached in onClickScaleTime on press, or set at once
    /// when a rotate-mode drag begins.
    /// </summary>
    private float onClickScaleTargetValue = 2f;
    private float onClickScaleTime = 0.05f;

    private float scaleDefaultTime = 0.1f;

    private float rotateActionTime = 0.2f;

    /// <summary>
    /// Cells in the current orientation, indexed [row][column]; rebuilt on each rotation.
    /// </summary>
    public List<List<SmallBlockItem>> smallBlockItemList = new List<List<SmallBlockItem>>();

    /// <summary>
    /// Cells in build order, the source that every rotation is read from.
    /// </summary>
    public List<List<SmallBlockItem>> defaultSmallBlockItemList = new List<List<SmallBlockItem>>();
    /// <summary>
    /// True while rotate mode is on: a press does not lift the piece, the button rotates it, and
    /// the icon follows the cells.
    /// </summary>
    private bool isRotate;



    void Update()
    {
        if (isRotate)
        {
            // Keeps the rotate icon over the cells, which leave their slot while dragged.
            rotateImg.transform.position = smallBlockRange.transform.position;
        }
    }
    /// <summary>
    /// Order matters: components must be found before anything uses them, and cells must exist
    /// before InitRotate reads defaultSmallBlockItemList[0]. SetRotateImgActive(false) also
    /// disables the button and clears isRotate.
    /// </summary>
    public void Init(ChooseBlockType type, int color)
    {
        InitComponent();
        chooseBlockType = type;
        colorIndex = color;
        SetRotateImgActive(false);
        CreateSmallBlockItems();
        InitRotate();
        PlayCreateMoveAction();
    }


    void InitComponent()
    {
        // Runs once per object, so a later Init call adds no second click listener and no second
        // looping icon tween.
        if (isInit)
        {
            return;
        }
        isInit = true;
        btn = transform.GetComponent<Button>();
        smallBlockRange = transform.Find("SmallBlockRange");
        gridLayoutGroup = smallBlockRange.GetComponent<GridLayoutGroup>();
        smallBlockItemPrefab = LanroViaResources.LoadResource("Prefabs/SmallBlockItem") as GameObject;
        rotateImg = transform.Find("RotateImg").GetComponent<Image>();

        btn.onClick.AddListener(BtnOnClickEvent);

        PlayRotateBtnAction();
    }

    /// <summary>
    /// Turns one randomly chosen Ordinary cell into the given type and keeps the piece's color;
    /// Null cells and cells already of another type are not candidates.
    /// </summary>
    public void CreateRewardObj(SmallBlockType type)
    {
        List<SmallBlockItem> ordinaryItemList = new List<SmallBlockItem>();
        for (int i = 0; i < smallBlockItemList.Count; i++)
        {
            for (int j = 0; j < smallBlockItemList[i].Count; j++)
            {
                if (smallBlockItemList[i][j].smallBlockType == SmallBlockType.Ordinary)
                {
                    ordinaryItemList.Add(smallBlockItemList[i][j]);
                }
            }
        }
        ordinaryItemList[Random.Range(0, ordinaryItemList.Count)].Init(type, colorIndex);
    }

    void BtnOnClickEvent()
    {
        // Ignores clicks during a drag. isDrag stays true until the scale-back tween after release
        // completes, so releasing a drag does not also rotate.
        if (isDrag)
        {
            return;
        }
        // UpdateRotateIndex reorders the cell lists first and returns the angle to tween to.
        PlayRotateAction(UpdateRotateIndex());
        SoundMgr.Instance.PlayEffect(GameAudioClipName.Rotate);
    }

    public void SetRotateImgActive(bool judge)
    {
        rotateImg.gameObject.SetActive(judge);
        // The button is interactable only in rotate mode, so clicks rotate only then.
        btn.interactable = judge;
        isRotate = judge;
    }

    /// <summary>
    /// This and the next two per-cell updates skip Null cells, which are empty grid spots.
    /// </summary>
    public void UpdateSmallBlockItemBgUIEulerAngles()
    {
        for (int i = 0; i < smallBlockItemList.Count; i++)
        {
            for (int j = 0; j < smallBlockItemList[i].Count; j++)
            {
                if (smallBlockItemList[i][j].smallBlockType != SmallBlockType.Null)
                {
                    smallBlockItemList[i][j].UpdateBgUIEulerAngles();
                }
            }
        }
    }

    public void SetSmallBlockItemShadowActive(bool judge)
    {
        for (int i = 0; i < smallBlockItemList.Count; i++)
        {
            for (int j = 0; j < smallBlockItemList[i].Count; j++)
            {
                if (smallBlockItemList[i][j].smallBlockType != SmallBlockType.Null)
                {
                    smallBlockItemList[i][j].UpdateShadowActive(judge);
                }
            }
        }
    }

    public void UpdateSmallBlockItemPellucidity(float value)
    {
        for (int i = 0; i < smallBlockItemList.Count; i++)
        {
            for (int j = 0; j < smallBlockItemList[i].Count; j++)
            {
                if (smallBlockItemList[i][j].smallBlockType != SmallBlockType.Null)
                {
                    smallBlockItemList[i][j].UpdateBgPellucidity(value);
                }
            }
        }
    }

    void PlayCreateMoveAction()
    {
        // Starts moveDistance to the right of its local origin and slides linearly to zero in
        // moveTime seconds.
        transform.localPosition = new Vector3(moveDistance, 0, 0);
        transform.DOLocalMove(Vector3.zero, moveTime).SetEase(Ease.Linear);
    }

    void PlayRotateBtnAction()
    {
        // SetLoops(-1) repeats forever; FastBeyond360 makes -360 a full clockwise turn rather than
        // no turn.
        rotateImg.transform.DOLocalRotate(new Vector3(0f, 0f, -360f), rotateBtnActionTime, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);
    }

    void PlayOnClickScaleTargetValueAction(Vector3 targetPos)
    {
        // Press animation: grows the whole piece to double size and moves the cell container to
        // the offset pointer position, both in 0.05 s.
        transform.DOScale(onClickScaleTargetValue, onClickScaleTime).SetEase(Ease.OutBack);
        smallBlockRange.DOMove(targetPos, onClickScaleTime).SetEase(Ease.Linear);
    }

    void PlayScaleDefaultValueAction()
    {
        transform.DOScale(1f, scaleDefaultTime).SetEase(Ease.OutBack);
        // The flags that block a new press, click or rotation are cleared only once the container
        // is back at its slot, 0.1 s later.
        smallBlockRange.DOLocalMove(Vector3.zero, scaleDefaultTime).SetEase(Ease.Linear).OnComplete(() => {
            
            isClick = false;
            isDrag = false;
            SetSmallBlockItemShadowActive(false);
        });
    }

    void PlayRotateAction(int targetValue)
    {
        // Tweens the container's Z angle to 0, -90, -180 or -270. When that completes, each cell's
        // background angles are updated for the new turn.
        smallBlockRange.DOLocalRotate(new Vector3(0, 0, targetValue), rotateActionTime).SetEase(Ease.Linear).OnComplete(() =>
        {
            UpdateSmallBlockItemBgUIEulerAngles();
        });
    }

    void CreateSmallBlockItems()
    {
        // Clearing returns no cells to the pool; RecycleSmallBlockItems does that.
        smallBlockItemList.Clear();
        defaultSmallBlockItemList.Clear();
        List<List<int>> defaultListData = GetSmallBlockItemDefaultListData();
        // The column count comes from the first row. Every shape in the table is rectangular, and
        // the rotation code depends on that too.
        gridLayoutGroup.constraintCount = defaultListData[0].Count;
        for (int i = 0; i < defaultListData.Count; i++)
        {
            List<SmallBlockItem> list = new List<SmallBlockItem>();
            for (int j = 0; j < defaultListData[i].Count; j++)
            {
                SmallBlockItem item = LanroViaObjectPool.GetObj(smallBlockItemPrefab, smallBlockRange).GetComponent<SmallBlockItem>();
                // A value other than 0 or 1 would leave the cell uninitialized; the table holds
                // only these two.
                if (defaultListData[i][j] == 0)
                {
                    item.Init(SmallBlockType.Null, colorIndex);
                }
                else if (defaultListData[i][j] == 1)
                {
                    item.Init(SmallBlockType.Ordinary, colorIndex);
                }
                list.Add(item);
            }
            smallBlockItemList.Add(list);
            // The same row list goes into both outer lists, so the two share rows until the first
            // rotation rebuilds smallBlockItemList.
            defaultSmallBlockItemList.Add(list);
        }
    }

    /// <summary>
    /// 获取默认的小方块类型数据列表
    /// 0 代表空位
    /// 1 代表原始类型小方块
    /// </summary>
    /// <returns></returns>
    List<List<int>> GetSmallBlockItemDefaultListData()
    {
        List<List<int>> items = new List<List<int>>();
        List<int> list = new List<int>();
        int randomValue = -1;
        // Shapes are written row by row from the top. For example, NumOfThree draws 0 or 1: 0
        // gives an L of three cells in a 2x2 grid, and 1 gives a straight row of three.
        switch (chooseBlockType)
        {
            case ChooseBlockType.NumOfOne:
                list = new List<int>() {
                            1};
                items.Add(list);
                break;
            case ChooseBlockType.NumOfTwo:
                list = new List<int>() {
                            1, 1};
                items.Add(list);
                break;
            case ChooseBlockType.NumOfThree:
                randomValue = Random.Range(0, 2);
                switch (randomValue)
                {
                    case 0:
                        list = new List<int>() {
                        1, 1};
                        items.Add(list);
                        list = new List<int>() {
                        1, 0};
                        items.Add(list);
                        break;
                    case 1:
                        list = new List<int>() {
                            1, 1, 1};
                        items.Add(list);
                        break;
                }
                break;
            case ChooseBlockType.NumOfFour:
                // Draws 0 to 4: two zigzags, a 2x2 square, a T pointing right, or a row of four.
                randomValue = Random.Range(0, 5);
                switch (randomValue)
                {
                    case 0:
                        list = new List<int>() {
                        1, 0};
                        items.Add(list);
                        list = new List<int>() {
                        1, 1};
                        items.Add(list);
                        list = new List<int>() {
                        0, 1};
                        items.Add(list);
                        break;
                    case 1:
                        list = new List<int>() {
                        0, 1};
                        items.Add(list);
                        list = new List<int>() {
                        1, 1};
                        items.Add(list);
                        list = new List<int>() {
                        1, 0};
                        items.Add(list);
                        break;
                    case 2:
                        list = new List<int>() {
                        1, 1};
                        items.Add(list);
                        list = new List<int>() {
                        1, 1};
                        items.Add(list);
                        break;
                    case 3:
                        list = new List<int>() {
                        1, 0};
                        items.Add(list);
                        list = new List<int>() {
                        1, 1};
                        items.Add(list);
                        list = new List<int>() {
                        1, 0};
                        items.Add(list);
                        break;
                    case 4:
                        list = new List<int>() {
                            1, 1, 1, 1};
                        items.Add(list);
                        break;
                }
                break;
            case ChooseBlockType.NumOfFive:
                // An L of five cells along the left column and the bottom row.
                list = new List<int>() {
                        1, 0, 0};
                items.Add(list);
                list = new List<int>() {
                        1, 0, 0};
                items.Add(list);
                list = new List<int>() {
                        1, 1, 1};
                items.Add(list);
                break;
            case ChooseBlockType.NumOfNine:
                // A full 3x3 square.
                list = new List<int>() {
                        1, 1, 1};
                items.Add(list);
                list = new List<int>() {
                        1, 1, 1};
                items.Add(list);
                list = new List<int>() {
                        1, 1, 1};
                items.Add(list);
                break;
        }
        return items;
    }

    /// <summary>
    /// 回收小方块预制体
    /// </summary>
    public void RecycleSmallBlockItems()
    {
        // Walks the rotated list. It holds the same cells as the default list in a different
        // order, so each cell is recycled once.
        for (int i = 0; i < smallBlockItemList.Count; i++)
        {
            for (int j = 0; j < smallBlockItemList[i].Count; j++)
            {
                LanroViaObjectPool.RecycleObj(smallBlockItemList[i][j].gameObject);
            }
        }
        smallBlockItemList.Clear();
        defaultSmallBlockItemList.Clear();
    }

    public void SetSmallBlockItemsCanClickState(bool judge)
    {
        canClick = judge;
        // The noClick overlay on each non-empty cell is shown when clicks are disabled and hidden
        // when they are enabled.
        if (canClick)
        {
            for (int i = 0; i < smallBlockItemList.Count; i++)
            {
                for (int j = 0; j < smallBlockItemList[i].Count; j++)
                {
                    if (smallBlockItemList[i][j].smallBlockType != SmallBlockType.Null)
                    {
                        smallBlockItemList[i][j].UpdateNoClickActive(false);
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < smallBlockItemList.Count; i++)
            {
                for (int j = 0; j < smallBlockItemList[i].Count; j++)
                {
                    if (smallBlockItemList[i][j].smallBlockType != SmallBlockType.Null)
                    {
                        smallBlockItemList[i][j].UpdateNoClickActive(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Number of clockwise quarter turns from the built shape, 0 to rotateMaxIndex.
    /// </summary>
    public int rotateIndex = 0;
    private const int rotateMaxIndex = 3;

    void InitRotate()
    {
        // UpdateRotateIndex adds one before use, so the starting turn is still uniform over 0 to
        // 3. For example, 3 wraps to 0 and gives an angle of 0.
        rotateIndex = Random.Range(0, 4);
        PlayRotateAction(UpdateRotateIndex());
    }

    int UpdateRotateIndex()
    {
        // Wraps 3 back to 0. For example, index 2 becomes 3 and the returned angle is -270.
        rotateIndex = rotateIndex + 1 > rotateMaxIndex ? 0 : rotateIndex + 1;
        UpdateRotateSmallBlockItemList();
        return -rotateIndex * 90;
    }

    void UpdateRotateSmallBlockItemList()
    {
        // Only the outer list is replaced. The default rows are read, never changed, so the cells
        // keep a fixed build order.
        smallBlockItemList.Clear();
        List<SmallBlockItem> list = new List<SmallBlockItem>();
        switch (rotateIndex)
        {
            //0°
            case 0:
                for (int i = 0; i < defaultSmallBlockItemList.Count; i++)
                {
                    list = new List<SmallBlockItem>();
                    for (int j = 0; j < defaultSmallBlockItemList[i].Count; j++)
                    {
                        list.Add(defaultSmallBlockItemList[i][j]);
                    }
                    smallBlockItemList.Add(list);
                }
                break;
            //90°
            case 1:
                //倒着创建列
                for (int i = 0; i < defaultSmallBlockItemList[0].Count; i++)
                {
                    // 90°: each new row is an old column read bottom to top. Example: rows
                    // [1,0],[1,1],[0,1] become [0,1,1] and [1,1,0].
                    list = new List<SmallBlockItem>();
                    for (int j = defaultSmallBlockItemList.Count - 1; j >= 0; j--)
                    {
                        list.Add(defaultSmallBlockItemList[j][i]);
                    }
                    smallBlockItemList.Add(list);
                }
                break;
            //180°
            case 2:
                //倒着创建行
                for (int i = defaultSmallBlockItemList.Count - 1; i >= 0; i--)
                {
                    list = new List<SmallBlockItem>();
                    //倒着还原列
                    for (int j = defaultSmallBlockItemList[0].Count - 1; j >= 0; j--)
                    {

                        // 180°: both rows and columns are reversed. Example:
                        // [1,0,0],[1,0,0],[1,1,1] becomes [1,1,1],[0,0,1],[0,0,1].
                        list.Add(defaultSmallBlockItemList[i][j]);
                    }
                    smallBlockItemList.Add(list);
                }
                break;
            //270°
            case 3:
                //倒着创建列
                for (int i = defaultSmallBlockItemList[0].Count - 1; i >= 0; i--)
                {
                    // 270°: each new row is an old column read top to bottom, starting from the
                    // last column. Example: [1,0,0],[1,0,0],[1,1,1] becomes
                    // [0,0,1],[0,0,1],[1,1,1].
                    list = new List<SmallBlockItem>();
                    for (int j = 0; j < defaultSmallBlockItemList.Count; j++)
                    {
                        list.Add(defaultSmallBlockItemList[j][i]);
                    }
                    smallBlockItemList.Add(list);
                }
                break;
        }
    }

    /// <summary>
    /// Uses the same mapping as UpdateRotateSmallBlockItemList for any index, but returns new lists
    /// and leaves rotateIndex and smallBlockItemList untouched. An index outside 0 to 3 gives an
    /// empty list.
    /// </summary>
    public List<List<SmallBlockItem>> GetRotateIndexSmallBlockItemList(int index)
    {
        List<List<SmallBlockItem>> items = new List<List<SmallBlockItem>>();
        List<SmallBlockItem> list = new List<SmallBlockItem>();
        switch (index)
        {
            //0°
            case 0:
                for (int i = 0; i < defaultSmallBlockItemList.Count; i++)
                {
                    list = new List<SmallBlockItem>();
                    for (int j = 0; j < defaultSmallBlockItemList[i].Count; j++)
                    {
                        list.Add(defaultSmallBlockItemList[i][j]);
                    }
                    items.Add(list);
                }
                break;
            //90°
            case 1:
                //倒着创建列
                for (int i = 0; i < defaultSmallBlockItemList[0].Count; i++)
                {
                    list = new List<SmallBlockItem>();
                    for (int j = defaultSmallBlockItemList.Count - 1; j >= 0; j--)
                    {
                        list.Add(defaultSmallBlockItemList[j][i]);
                    }
                    items.Add(list);
                }
                break;
            //180°
            case 2:
                //倒着创建行
                for (int i = defaultSmallBlockItemList.Count - 1; i >= 0; i--)
                {
                    list = new List<SmallBlockItem>();
                    //倒着还原列
                    for (int j = defaultSmallBlockItemList[0].Count - 1; j >= 0; j--)
                    {

                        list.Add(defaultSmallBlockItemList[i][j]);
                    }
                    items.Add(list);
                }
                break;
            //270°
            case 3:
                //倒着创建列
                for (int i = defaultSmallBlockItemList[0].Count - 1; i >= 0; i--)
                {
                    list = new List<SmallBlockItem>();
                    for (int j = 0; j < defaultSmallBlockItemList.Count; j++)
                    {
                        list.Add(defaultSmallBlockItemList[j][i]);
                    }
                    items.Add(list);
                }
                break;
        }
        return items;
    }


    /// <summary>
    /// Vertical offset between the pointer and the held cells, added on press and on every drag
    /// step.
    /// </summary>
    private float intervalY = 200f;

    public void OnPointerDown(PointerEventData eventData)
    {
        // Ignored while another piece is being dragged. This class only ever sets that field back
        // to null, on release.
        if (JewelBlockMgr.Instance.jewelBlock.onDragChooseBlockItem != this&&JewelBlockMgr.Instance.jewelBlock.onDragChooseBlockItem!=null)
        {
            return;
        }
        if (!canClick)
        {
            return;
        }

        // A press does nothing in rotate mode, where the button rotates instead, or while an
        // earlier press is still settling.
        if (isRotate||isClick)
        {
            return;
        }
        isClick = true;
        if (transform.parent != null)
        {
            // Moves the parent to the end of its siblings so the held piece draws over the others.
            transform.parent.SetAsLastSibling();
        }
        Vector2 pos = new Vector2(eventData.position.x, eventData.position.y + intervalY);
        PlayOnClickScaleTargetValueAction(pos);
        SetSmallBlockItemShadowActive(true);
        SoundMgr.Instance.PlayEffect(GameAudioClipName.BlockBeginDrag);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {

        if (JewelBlockMgr.Instance.jewelBlock.onDragChooseBlockItem != this && JewelBlockMgr.Instance.jewelBlock.onDragChooseBlockItem != null)
        {
            return;
        }
        if (!canClick)
        {
            return;
        }
        // Set before the rotate check, so a click after this drag is ignored in either mode.
        isDrag = true;
        // Outside rotate mode, the press has already lifted the piece.
        if (!isRotate)
        {
            return;
        }

        if (transform.parent != null)
        {
            transform.parent.SetAsLastSibling();
        }
        Vector2 pos = new Vector2(eventData.position.x, eventData.position.y + intervalY);
        smallBlockRange.transform.position = pos;
        // Rotate mode had no press animation, so the held position and scale are applied at once.
        transform.localScale = new Vector3(onClickScaleTargetValue, onClickScaleTargetValue, onClickScaleTargetValue);
        SetSmallBlockItemShadowActive(true);
        SoundMgr.Instance.PlayEffect(GameAudioClipName.BlockBeginDrag);
    }
    bool isDrag = false;
    public void OnDrag(PointerEventData eventData)
    {

        if (JewelBlockMgr.Instance.jewelBlock.onDragChooseBlockItem != this && JewelBlockMgr.Instance.jewelBlock.onDragChooseBlockItem != null)
        {
            return;
        }
        if (!canClick)
        {
            return;
        }

        Vector2 pos = new Vector2(eventData.position.x, eventData.position.y + intervalY);
        smallBlockRange.transform.position = pos;
        // The result is kept for OnPointerUp and reflects only the last drag position.
        canPlace = JewelBlockMgr.Instance.jewelBlock.JudgeChooseBlockItemPlace(this);
    }

    private bool isClick;

    private bool canPlace;

    public void OnPointerUp(PointerEventData eventData)
    {
        if (JewelBlockMgr.Instance.jewelBlock.onDragChooseBlockItem != this && JewelBlockMgr.Instance.jewelBlock.onDragChooseBlockItem != null)
        {
            return;
        }
        if (!canClick)
        {
            return;
        }

        // The scale-back always plays; placement follows only if the last drag step fit.
        PlayScaleDefaultValueAction();

        if (canPlace)
        {            
            // Cleared so that a later release does not place the piece again.
            canPlace = false;
            SoundMgr.Instance.PlayEffect(GameAudioClipName.BlockPut);
            JewelBlockMgr.Instance.jewelBlock.ChooseBlockItemPlace();
            // Placement runs before this piece is recycled.
            JewelBlockMgr.Instance.jewelBlock.RecycleChooseBlockItem(this);
        }
        // Frees the drag lock for other pieces.
        JewelBlockMgr.Instance.jewelBlock.onDragChooseBlockItem = null;
        
    }
}
