/*
 * Runs an 8x8 block-placement board where three random candidate pieces are dragged in, previewed,
 * committed, and full rows and columns are cleared with effects, rewards and a countdown bomb.
 * While a piece is dragged, JudgeChooseBlockItemPlace maps its center to a cell, finds an anchor
 * where it fits, writes a preview and flags full lines. ChooseBlockItemPlace commits the preview
 * and hands the flagged cells to PlayRemoveBgBlockItemAction. That coroutine clears the cells,
 * ticks the bomb, deals new pieces once all three are used and runs the game-over test.
 * CreateBgBlockItems and its one-frame-later bounds read must finish before any drag is judged.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Grid cells are addressed as bgBlockItemList[row][column], with row 0 at the top and column 0 at
/// the left.
/// </summary>
public class JewelBlock : MonoBehaviour
{
    //顶部数据
    public JBTopModel jbTopModel;
    //底部数据
    public JBBottomModel jbBottomModel;

    //背景格子父类
    private Transform bgBlockItemsParent;
    //背景格子预制体
    private GameObject bgBlockItemPrefab;
    //背景格子数量
    private const int bgBlockItemMaxNum = 64;
    /// <summary>
    /// Side length of the square board; every index bound, diagonal sweep and placement check below
    /// uses this value.
    /// </summary>
    private const int bgBlockItemMaxNumSqrt = 8;
    //待选框位置List
    private List<GameObject> chooseBlockItemPositionList = new List<GameObject>();
    //待选框数量
    private const int chooseBlockItemMaxNum = 3;

    //待选框预制体
    private GameObject chooseBlockItemPrefab;

    //炸弹预制体
    private TntBoomAction tntboomAction;

    //预制体父类
    private GameObject removeActionItemPrefab;
    private Transform removeActionItemsParent;

    //奖励预制体动作父类
    private RewardActionItemsParent rewardActionItemsParent;

    private void Awake()
    {
        InitComponent();
    }

    private void InitComponent()
    {
        // Child objects are found by fixed paths under this object; Find returns null for a
        // missing path, and calling GetComponent on that null then throws.
        jbTopModel = transform.Find("TopModel").GetComponent<JBTopModel>();
        jbBottomModel = transform.Find("BottomModel").GetComponent<JBBottomModel>();

        bgBlockItemsParent = transform.Find("AllBlockItems/BgRange");
        bgBlockItemPrefab = (GameObject)LanroViaResources.LoadResource("Prefabs/BgBlockItem");

        chooseBlockItemPrefab = (GameObject)LanroViaResources.LoadResource("Prefabs/ChooseBlockItem");
        // Slots ItemPosition0 to ItemPosition2 are found in order, so entry i of
        // chooseBlockItemPositionList becomes the parent of candidate i in CreateChooseBlockItems.
        for (int i = 0; i < chooseBlockItemMaxNum; i++)
        {
            string path = "ChooseBlockItems/ItemPosition" + i;
            GameObject itemPosition = transform.Find(path).gameObject;
            chooseBlockItemPositionList.Add(itemPosition);
        }

        tntboomAction = transform.Find("TntBoomAction").GetComponent<TntBoomAction>();
        removeActionItemPrefab = (GameObject)LanroViaResources.LoadResource("Prefabs/RemoveActionItem");
        removeActionItemsParent = transform.Find("RemoveActionItemsParent");
        rewardActionItemsParent = transform.Find("RewardActionItemsParent").GetComponent<RewardActionItemsParent>();
    }

    //获取背景格子数据
    private List<List<BgBlockItem>> bgBlockItemList = new List<List<BgBlockItem>>();
    //消除背景格子数据
    private List<BgBlockItem> removeBgBlockItemList = new List<BgBlockItem>();
    //消除背景格子动作
    private IEnumerator PlayRemoveBgBlockItemAction(float time, List<BgBlockItem> removeBgBlockItemList)
    {
        //设置消除动画效果-1
        for (int i = 0; i < removeBgBlockItemList.Count; i++)
        {
            // Each flagged cell is first repainted with its removeColorIndex and its isRemove flag
            // is dropped, so the line shows the removal color while the wait below runs.
            removeBgBlockItemList[i].colorIndex = removeBgBlockItemList[i].removeColorIndex;
            removeBgBlockItemList[i].isRemove = false;
            removeBgBlockItemList[i].UpdateUI();
        }

        // time is the coin spin duration from ChooseBlockItemPlace; when no coin was placed it is
        // 0 and only one frame passes.
        if (time != 0)
        {
            yield return new WaitForSeconds(time);
        }
        else
        {
            yield return null;
        }

        //播放消除动画-1
        int addGemstoneNum = 0;
        // Cells are cleared one at a time in list order (full rows left to right, then full
        // columns bottom to top) with 0.04 s between them, so one full row of 8 takes 0.32 s.
        for (int i = 0; i < removeBgBlockItemList.Count; i++)
        {
            switch (removeBgBlockItemList[i].bgBlockType)
            {
                case BgBlockType.Gemstone:
                    PlayRewardMoveAction(RewardItemType.Gemstone, removeBgBlockItemList[i].transform.position);
                    addGemstoneNum++;
                    break;
                case BgBlockType.Tnt:
                    // Clearing the bomb cell as part of a line removes the pending bomb, so no
                    // countdown or blast follows below.
                    tntBlockItem = null;
                    break;
            }
            // The bomb cell gets no burst effect; every other cell spawns a pooled
            // RemoveActionItem in its current color.
            if (removeBgBlockItemList[i].bgBlockType != BgBlockType.Tnt)
            {
                RemoveActionItem removeActionItem = LanroViaObjectPool.GetObj(removeActionItemPrefab, removeActionItemsParent).GetComponent<RemoveActionItem>();
                removeActionItem.transform.position = removeBgBlockItemList[i].transform.position;
                removeActionItem.Init(removeBgBlockItemList[i].colorIndex);
            }
            // Init comes after the effect is spawned because the effect reads colorIndex from the
            // cell.
            removeBgBlockItemList[i].Init();
            yield return new WaitForSeconds(0.04f);
        }
        // ChooseBlockItemPlace has already given its field a new list, so clearing this one cannot
        // touch the highlights of a newer drag.
        removeBgBlockItemList.Clear();

        // A bomb still on the board ticks once for each move that gets here; when the countdown
        // reports it is due, the 3x3 blast runs.
        if (tntBlockItem != null)
        {
            isBoom = tntBlockItem.UpdateTntCountDown();
            if (isBoom)
            {
                tntboomAction.Init(tntBlockItem.transform.position);
                // ClearTntBoomBgBlockItems finds the blast area through tntBlockItem, so it must
                // run before the field is nulled; reversed, the area would be empty.
                ClearTntBoomBgBlockItems();
                tntBlockItem = null;
            }
        }

        // If the gemstones collected in this move advance the level, the refill and the game-over
        // test are skipped.
        bool isUpdateLevel = jbTopModel.JudgeGemstoneNumCanPlayNextLevel(addGemstoneNum);
        if (!isUpdateLevel)
        {
            //添加待选框
            if (chooseBlockItemList.Count == 0)
            {
                // A new batch of three is dealt only after all three candidates were placed and
                // removed through RecycleChooseBlockItem.
                CreateChooseBlockItems();
            }
            //判断游戏是否结束
            bool canPlay = !JudgeGameOver();
            if (canPlay)
            {
                // Rotation progress grows only when at least one piece can still be placed.
                jbBottomModel.AddRotateProgressValue();
                // A full list of three here means the batch was just dealt, so an active rotation
                // has its progress reset for the new batch.
                if (jbBottomModel.isRotate && chooseBlockItemList.Count == chooseBlockItemMaxNum)
                {
                    jbBottomModel.InitRotateProgressValue();
                }
            }
        }
    }

    //播放奖励移动动作
    public void PlayRewardMoveAction(RewardItemType type, Vector3 pos)
    {
        rewardActionItemsParent.CreateRewardItem(type, pos);
    }

    //播放游戏结束动画
    public void PlayGameOverAction()
    {
        StartCoroutine(StartPlayGameOverAction());
    }

    private float waitGameOverActionInterval = 0.04f;
    private float waitGameOverShowReviveWindowTime = 0.25f;
    private IEnumerator StartPlayGameOverAction()
    {
        // The first pass visits the anti-diagonals with row + column = i for i 0..7; for example,
        // i = 2 visits (0,2), (1,1), (2,0).
        for (int i = 0; i < bgBlockItemMaxNumSqrt; i++)
        {
            int j = 0;
            for (int k = i; k >= 0; k--, j++)
            {
                if (bgBlockItemList[j][k].bgBlockType != BgBlockType.Null)
                {
                    bgBlockItemList[j][k].UpdateOverActive(true);
                }
            }
            yield return new WaitForSeconds(waitGameOverActionInterval);
        }
        // The second pass visits row + column = i + 7 for i 1..7; for example, i = 1 visits (1,7)
        // down to (7,1). The 15 diagonals at 0.04 s each take 0.6 s before the extra 0.25 s wait.
        for (int i = 1; i < bgBlockItemMaxNumSqrt; i++)
        {
            int j = i, k = bgBlockItemMaxNumSqrt - 1;
            for (; k >= i; k--, j++)
            {
                if (bgBlockItemList[j][k].bgBlockType != BgBlockType.Null)
                {
                    bgBlockItemList[j][k].UpdateOverActive(true);
                }
            }
            yield return new WaitForSeconds(waitGameOverActionInterval);
        }

        yield return new WaitForSeconds(waitGameOverShowReviveWindowTime);
        // The revive window opens only after the whole sweep has finished.
        JewelBlockMgr.Instance.jbWindows.ShowReviveWindow();
    }

    public void PlayGameReviveAction()
    {
        StartCoroutine(StartPlayGameReviveAction());
    }

    private IEnumerator StartPlayGameReviveAction()
    {
        // This is the same diagonal sweep as the game-over one, switching the overlay off, with no
        // window at the end.
        for (int i = 0; i < bgBlockItemMaxNumSqrt; i++)
        {
            int j = 0;
            for (int k = i; k >= 0; k--, j++)
            {
                if (bgBlockItemList[j][k].bgBlockType != BgBlockType.Null)
                {
                    bgBlockItemList[j][k].UpdateOverActive(false);
                }
            }
            yield return new WaitForSeconds(waitGameOverActionInterval);
        }
        for (int i = 1; i < bgBlockItemMaxNumSqrt; i++)
        {
            int j = i, k = bgBlockItemMaxNumSqrt - 1;
            for (; k >= i; k--, j++)
            {
                if (bgBlockItemList[j][k].bgBlockType != BgBlockType.Null)
                {
                    bgBlockItemList[j][k].UpdateOverActive(false);
                }
            }
            yield return new WaitForSeconds(waitGameOverActionInterval);
        }
    }

    //添加背景格子
    public void CreateBgBlockItems()
    {
        //添加背景格子-1
        bgBlockItemList.Clear();
        for (int i = 0; i < bgBlockItemMaxNumSqrt; i++)
        {
            List<BgBlockItem> lineList = new List<BgBlockItem>();
            for (int j = 0; j < bgBlockItemMaxNumSqrt; j++)
            {
                // Each cell is a pooled BgBlockItem reset with Init, stored row by row.
                BgBlockItem bgBlockItem = LanroViaObjectPool.GetObj(bgBlockItemPrefab, bgBlockItemsParent).GetComponent<BgBlockItem>();
                bgBlockItem.Init();
                lineList.Add(bgBlockItem);
            }
            bgBlockItemList.Add(lineList);
        }
        //判断数据-2
        StartCoroutine(GetJudgeData());
    }

    /// <summary>
    /// Board bounds in world position, filled by GetJudgeData; all of them stay 0 until it has run.
    /// </summary>
    private float bgBlockItemsParentWidth = 0;
    private float judgePlaceMinX = 0;
    private float judgePlaceMaxX = 0;
    private float judgePlaceMinY = 0;
    private float judgePlaceMaxY = 0;
    //获取判断数据-2
    private IEnumerator GetJudgeData()
    {
        // Waits one frame before reading the RectTransform so that the size and position come from
        // a layout pass after the cells were added.
        yield return null;
        bgBlockItemsParentWidth = bgBlockItemsParent.GetComponent<RectTransform>().rect.width;
        // The height is taken to equal the width, so the bounds form a square around the parent;
        // for example, center (0,0) and width 800 give x and y both in -400..400.
        judgePlaceMinX = bgBlockItemsParent.position.x - bgBlockItemsParentWidth / 2;
        judgePlaceMaxX = bgBlockItemsParent.position.x + bgBlockItemsParentWidth / 2;
        judgePlaceMinY = bgBlockItemsParent.position.y - bgBlockItemsParentWidth / 2;
        judgePlaceMaxY = bgBlockItemsParent.position.y + bgBlockItemsParentWidth / 2;
    }

    //判断消除背景格子
    public void JudgeRemoveBgBlockItems()
    {
        // A new list is made instead of clearing the old one, because an earlier list may still be
        // owned by a running removal coroutine.
        removeBgBlockItemList = new List<BgBlockItem>();
        //横向判断
        for (int i = 0; i < bgBlockItemList.Count; i++)
        {
            // A row qualifies when none of its 8 cells is Null; preview cells already carry their
            // type, so the piece being dragged counts toward full lines.
            bool isRemove = true;
            for (int j = 0; j < bgBlockItemList[i].Count; j++)
            {
                if (bgBlockItemList[i][j].bgBlockType == BgBlockType.Null)
                {
                    isRemove = false;
                    break;
                }
            }
            if (isRemove)
            {
                for (int j = 0; j < bgBlockItemList[i].Count; j++)
                {
                    // Cells already flagged are skipped, so a cell on both a full row and a full
                    // column is added once, provided UpdateRemoveUI sets isRemove.
                    if (!bgBlockItemList[i][j].isRemove)
                    {
                        // The highlight uses the dragged piece's color, so onDragChooseBlockItem
                        // must be set before this method runs.
                        bgBlockItemList[i][j].UpdateRemoveUI(onDragChooseBlockItem.colorIndex);
                        removeBgBlockItemList.Add(bgBlockItemList[i][j]);
                    }
                }
            }
        }
        //竖向判断
        for (int i = 0; i < bgBlockItemList[0].Count; i++)
        {
            bool isRemove = true;
            for (int j = 0; j < bgBlockItemList.Count; j++)
            {
                if (bgBlockItemList[j][i].bgBlockType == BgBlockType.Null)
                {
                    isRemove = false;
                    break;
                }
            }
            if (isRemove)
            {
                // Column cells are added from the bottom row up, which is the order in which the
                // removal coroutine clears them.
                for (int j = bgBlockItemList.Count - 1; j >= 0; j--)
                {
                    if (!bgBlockItemList[j][i].isRemove)
                    {
                        bgBlockItemList[j][i].UpdateRemoveUI(onDragChooseBlockItem.colorIndex);
                        removeBgBlockItemList.Add(bgBlockItemList[j][i]);
                    }
                }
            }
        }
    }

    //清除判断消除的背景格子
    public void ClearJudgeRemoveBgBlockItems()
    {
        // Undoes the line highlights of the previous drag position; cells keep their type, and
        // only the flag and the look are reset.
        for (int i = 0; i < removeBgBlockItemList.Count; i++)
        {
            removeBgBlockItemList[i].isRemove = false;
            removeBgBlockItemList[i].UpdateUI();
        }
        removeBgBlockItemList.Clear();
    }

    //清除背景格子
    public void ClearBgBlockItems()
    {
        for (int i = 0; i < bgBlockItemList.Count; i++)
        {
            for (int j = 0; j < bgBlockItemList[i].Count; j++)
            {
                // Every occupied cell is reset, non-bomb cells also get a burst effect, and the
                // bomb reference is dropped; isBoom is left unchanged.
                if (bgBlockItemList[i][j].bgBlockType != BgBlockType.Tnt && bgBlockItemList[i][j].bgBlockType != BgBlockType.Null)
                {
                    RemoveActionItem removeActionItem = LanroViaObjectPool.GetObj(removeActionItemPrefab, removeActionItemsParent).GetComponent<RemoveActionItem>();
                    removeActionItem.transform.position = bgBlockItemList[i][j].transform.position;
                    removeActionItem.Init(bgBlockItemList[i][j].colorIndex);
                }
                if (bgBlockItemList[i][j].bgBlockType != BgBlockType.Null)
                {
                    bgBlockItemList[i][j].Init();
                }
            }
        }
        tntBlockItem = null;
    }

    //清除背景格子-复活
    public void ClearReviveGameBgBlockItems()
    {
        // The int form of Random.Range excludes the upper bound, so the start is 0..4 and the 4x4
        // block ends at index 7 at most; for example, start 4 covers rows 4..7.
        int startX = Random.Range(0, 5);
        int startY = Random.Range(0, 5);
        int endX = startX + 4;
        int endY = startY + 4;
        for (int i = startX; i < endX; i++)
        {
            for (int j = startY; j < endY; j++)
            {
                if (bgBlockItemList[i][j].bgBlockType == BgBlockType.Tnt)
                {
                    // A bomb inside the cleared block is removed together with its cell.
                    tntBlockItem = null;
                }
                else if (bgBlockItemList[i][j].bgBlockType != BgBlockType.Null)
                {
                    RemoveActionItem removeActionItem = LanroViaObjectPool.GetObj(removeActionItemPrefab, removeActionItemsParent).GetComponent<RemoveActionItem>();
                    removeActionItem.transform.position = bgBlockItemList[i][j].transform.position;
                    removeActionItem.Init(bgBlockItemList[i][j].colorIndex);
                }
                if (bgBlockItemList[i][j].bgBlockType != BgBlockType.Null)
                {
                    bgBlockItemList[i][j].Init();
                }
            }
        }
    }


    //获取待选框数据
    private List<ChooseBlockItem> chooseBlockItemList = new List<ChooseBlockItem>();
    //添加待选框
    private const int createRewardChooseBlockItemInterval = 1;
    /// <summary>
    /// Counters toward the reward intervals. With interval 1 the coin appears in every second batch
    /// (0 means skip and count to 1, 1 means coin and reset). With interval 0 every batch gets a
    /// gemstone.
    /// </summary>
    private int nowRewardIntervel = 0;
    private const int createGemstoneChooseBlockItemInterval = 0;
    private int nowGemstoneIntervel = 0;
    //添加待选框
    public void CreateChooseBlockItems()
    {
        // The list is only emptied, not recycled; old items are expected to be recycled already
        // through RecycleChooseBlockItem or ClearChooseBlockItems.
        chooseBlockItemList.Clear();
        for (int i = 0; i < chooseBlockItemMaxNum; i++)
        {
            ChooseBlockItem chooseBlockItem = LanroViaObjectPool.GetObj(chooseBlockItemPrefab, chooseBlockItemPositionList[i].transform).GetComponent<ChooseBlockItem>();
            // Type is drawn from 0..5 and color from 1..7, because the int form of Random.Range
            // excludes its upper bound.
            chooseBlockItem.Init(GetChooseBlockType(), GetChooseBlockColorIndex());
            chooseBlockItemList.Add(chooseBlockItem);
        }

        // Each of the two passes picks a slot from the remaining indices and then removes it, so
        // the coin and the gemstone never land on the same candidate.
        List<int> canChooseBlockIndexList = new List<int> { 0, 1, 2 };
        for (int i = 0; i < 2; i++)
        {
            int randomOffset = Random.Range(0, canChooseBlockIndexList.Count);
            if (i == 0)
            {
                if (nowRewardIntervel >= createRewardChooseBlockItemInterval)
                {
                    chooseBlockItemList[canChooseBlockIndexList[randomOffset]].CreateRewardObj(SmallBlockType.Coin); //红包/金币
                    nowRewardIntervel = 0;
                }
                else
                {
                    nowRewardIntervel++;
                }
            }
            else
            {
                if (nowGemstoneIntervel >= createGemstoneChooseBlockItemInterval)
                {
                    chooseBlockItemList[canChooseBlockIndexList[randomOffset]].CreateRewardObj(SmallBlockType.Gemstone); //宝石
                    nowGemstoneIntervel = 0;
                }
                else
                {
                    nowGemstoneIntervel++;
                }
            }
            canChooseBlockIndexList.RemoveAt(randomOffset);
        }
        // Sets the clickable state of the new pieces, and starts the game-over sweep if none of
        // them fits.
        JudgeGameOver();
    }

    //获取待选框类型数据
    private ChooseBlockType GetChooseBlockType()
    {
        return (ChooseBlockType)Random.Range(0, 6);
    }

    //获取待选框颜色数据
    private int GetChooseBlockColorIndex()
    {
        return Random.Range(1, 8);
    }

    //设置待选框效果-旋转
    public void SetChooseBlockItemsRotateState()
    {
        for (int i = 0; i < chooseBlockItemList.Count; i++)
        {
            chooseBlockItemList[i].SetRotateImgActive(true);
        }
    }

    //拖动筹码判断-1
    public ChooseBlockItem onDragChooseBlockItem;
    
    /// <summary>
    /// Called during a drag. Returns true and leaves a preview plus line highlights when the piece
    /// fits near the cell under its center. Returns false with the board cleared when it does not
    /// fit.
    /// </summary>
    public bool JudgeChooseBlockItemPlace(ChooseBlockItem item)
    {
        //清除判断格子-1
        ClearJudgeRemoveBgBlockItems();
        // Both clears run first so that the previous position's preview and highlights never stay
        // behind when the piece moves or leaves the board.
        ClearPreparePlaceChooseBlockItems();

        onDragChooseBlockItem = item;

        //获取筹码中心点
        Vector3 pos = item.smallBlockRange.position;
        //判断是否能进行判断
        if (pos.x < judgePlaceMinX || pos.x > judgePlaceMaxX || pos.y < judgePlaceMinY || pos.y > judgePlaceMaxY)
        {
            return false;
        }

        //获取格子
        float offsetX = pos.x - judgePlaceMinX;
        float offsetY = pos.y - judgePlaceMinY;
        // Rows count down from the top and columns from the left. With width 800 (cell 100) and
        // the center 720 above minY and 250 right of minX, the cell is row 7 - 7 = 0, column 2.
        int posX = bgBlockItemMaxNumSqrt - 1 - ((int)(offsetY / (bgBlockItemsParentWidth / bgBlockItemMaxNumSqrt)));
        int posY = (int)(offsetX / (bgBlockItemsParentWidth / bgBlockItemMaxNumSqrt));

        //初始化格子-目标格子
        int limitX = (posX - item.smallBlockItemList.Count / 2) > 0 ? posX - item.smallBlockItemList.Count / 2 : 0;
        int limitY = (posY - item.smallBlockItemList[0].Count / 2) > 0 ? posY - item.smallBlockItemList[0].Count / 2 : 0;
        bool canPlace = false;
        // The preview color is taken from the piece's top-left small block.
        int colorIndex = item.smallBlockItemList[0][0].colorIndex;

        // Anchors are tried row by row inside a window the size of the piece, and the first fit
        // wins, so a drop slightly off the grid still snaps into place.
        for (int i = 0; i < item.smallBlockItemList.Count; i++)
        {
            for (int j = 0; j < item.smallBlockItemList[0].Count; j++)
            {
                if (limitX + i >= 0 && limitY + j >= 0 && limitX + i < bgBlockItemMaxNumSqrt && limitY + j < bgBlockItemMaxNumSqrt)
                {
                    JudgePlace(limitX + i, limitY + j, item, ref canPlace, ref canPlaceBgBlockItemTypeList, ref canPlaceBgBlockItemList);
                    if (canPlace)
                    {
                        break;
                    }
                }
            }
            if (canPlace)
            {
                break;
            }
        }

        //设置预览动画-2
        if (canPlace)
        {
            for (int i = 0; i < canPlaceBgBlockItemList.Count; i++)
            {
                // Each target cell gets its mapped type with the preview flag, paired by index in
                // the order JudgePlace added them.
                canPlaceBgBlockItemList[i].Init(canPlaceBgBlockItemTypeList[i], true, colorIndex);
            }
            //判断
            JudgeRemoveBgBlockItems();
        }

        return canPlace;
    }

    /// <summary>
    /// Paired lists: entry i of the type list is the type that cell i of the cell list will get.
    /// JudgePlace fills them; failure, commit or clear empties them.
    /// </summary>
    private List<BgBlockType> canPlaceBgBlockItemTypeList = new List<BgBlockType>();
    private List<BgBlockItem> canPlaceBgBlockItemList = new List<BgBlockItem>();
    //判断指定格子是否能够放置筹码
    private void JudgePlace(int x, int y, ChooseBlockItem item, ref bool canPlace, ref List<BgBlockType> typeList, ref List<BgBlockItem> itemList)
    {
        // Only non-Null small blocks are checked, so empty corners of a piece may hang off the
        // board. Any occupied or out-of-range target cell fails the anchor and empties both lists.
        canPlace = true;
        for (int i = 0; i < item.smallBlockItemList.Count; i++)
        {
            for (int j = 0; j < item.smallBlockItemList[0].Count; j++)
            {
                if (item.smallBlockItemList[i][j].smallBlockType != SmallBlockType.Null)
                {
                    if (x + i >= bgBlockItemMaxNumSqrt || y + j >= bgBlockItemMaxNumSqrt)
                    {
                        canPlace = false;
                        typeList.Clear();
                        itemList.Clear();
                        break;
                    }
                    if (bgBlockItemList[x + i][y + j].bgBlockType != BgBlockType.Null)
                    {
                        canPlace = false;
                        typeList.Clear();
                        itemList.Clear();
                        break;
                    }

                    // A small-block type with no case below keeps BgBlockType.Null.
                    BgBlockType tempBgBlockType = BgBlockType.Null;
                    switch (item.smallBlockItemList[i][j].smallBlockType)
                    {
                        case SmallBlockType.Ordinary:
                            tempBgBlockType = BgBlockType.Ordinary;
                            break;
                        case SmallBlockType.RedPacket:
                            tempBgBlockType = BgBlockType.RedPacket;
                            break;
                        case SmallBlockType.Gemstone:
                            tempBgBlockType = BgBlockType.Gemstone;
                            break;
                        case SmallBlockType.Coin:
                            tempBgBlockType = BgBlockType.Coin;
                            break;
                    }
                    typeList.Add(tempBgBlockType);
                    itemList.Add(bgBlockItemList[x + i][y + j]);
                }
            }
            if (!canPlace)
            {
                break;
            }
        }
    }

    //连续消除次数
    public int removeComboNum;
    //设置筹码放置-3
    public void ChooseBlockItemPlace()
    {
        // When several coin cells are placed, the duration of the last one becomes the wait before
        // removal.
        float getRewardTime = 0;
        for (int i = 0; i < canPlaceBgBlockItemList.Count; i++)
        {
            canPlaceBgBlockItemList[i].isPreview = false;
            canPlaceBgBlockItemList[i].UpdateUI();

            switch (canPlaceBgBlockItemList[i].bgBlockType)
            {
                case BgBlockType.RedPacket:
                    {
                        JewelBlockMgr.Instance.jbWindows.ShowRedPacketWindow(canPlaceBgBlockItemList[i].transform.position);
                        // After opening its window, a red packet cell is stored as an ordinary
                        // cell.
                        canPlaceBgBlockItemList[i].bgBlockType = BgBlockType.Ordinary;
                    }
                    break;
                case BgBlockType.Coin:
                    getRewardTime = canPlaceBgBlockItemList[i].PlayGetRewardRotateAction();
                    break;
            }
        }
        // Emptying the preview lists makes the placed cells permanent, since a later
        // ClearPreparePlaceChooseBlockItems no longer resets them.
        canPlaceBgBlockItemTypeList.Clear();
        canPlaceBgBlockItemList.Clear();
        //设置音效
        if (removeBgBlockItemList.Count > 0)
        {
            // The combo sound gets the count before it is raised, so the first clearing move plays
            // level 0; a move without a clear resets the count.
            SoundMgr.Instance.PlayComboEffect(removeComboNum, false, 1f);
            removeComboNum++;
        }
        else
        {
            removeComboNum = 0;
        }

        //设置消除动作-4
        StartCoroutine(PlayRemoveBgBlockItemAction(getRewardTime, removeBgBlockItemList));
        // The coroutine keeps the old list, and the field gets a fresh one so that the next drag's
        // ClearJudgeRemoveBgBlockItems cannot reset cells still being animated.
        removeBgBlockItemList = new List<BgBlockItem>();
        //步数加成-5
        jbTopModel.AddStepNum(1);
    }

    //清除预放置的筹码
    public void ClearPreparePlaceChooseBlockItems()
    {
        for (int i = 0; i < canPlaceBgBlockItemList.Count; i++)
        {
            // Previewed cells are returned to their default state with Init.
            canPlaceBgBlockItemList[i].Init();
        }
        canPlaceBgBlockItemTypeList.Clear();
        canPlaceBgBlockItemList.Clear();
    }

    //回收待选框
    public void RecycleChooseBlockItem(ChooseBlockItem item)
    {
        // Removing the item from chooseBlockItemList lets PlayRemoveBgBlockItemAction see an empty
        // list and deal a new batch.
        chooseBlockItemList.Remove(item);
        item.RecycleSmallBlockItems();
        LanroViaObjectPool.RecycleObj(item.gameObject);
    }

    //清除待选框
    public void ClearChooseBlockItems()
    {
        for (int i = 0; i < chooseBlockItemList.Count; i++)
        {
            chooseBlockItemList[i].RecycleSmallBlockItems();
            LanroViaObjectPool.RecycleObj(chooseBlockItemList[i].gameObject);
        }
        chooseBlockItemList.Clear();
    }

    //爆炸炸药效果
    public void ClearTntBoomBgBlockItems()
    {
        List<Vector2> posIndexList = GetClearTntBoomBgBlockItemsPosIndexList();
        for(int i = 0; i < posIndexList.Count; i++)
        {
            // The blast resets every occupied cell in the area, the bomb cell included, without
            // spawning burst effects.
            int x = (int)posIndexList[i].x;
            int y = (int)posIndexList[i].y;

            if (bgBlockItemList[x][y].bgBlockType != BgBlockType.Null)
            {
                bgBlockItemList[x][y].Init();
            }
        }
    }
    private List<Vector2> GetClearTntBoomBgBlockItemsPosIndexList()
    {
        List<Vector2> posIndexList = new List<Vector2>();

        if (tntBlockItem == null)
        {
            // With no bomb on the board the list is empty, so the blast does nothing.
            return posIndexList;
        }

        int x = (int)tntBlockItemPosIndex.x;
        int minX = x - 1, maxX = x + 1;
        int y = (int)tntBlockItemPosIndex.y;
        int minY = y - 1, maxY = y + 1;
        // The 3x3 square around the bomb is clipped to the board; for example, a bomb at (3,5)
        // gives rows 2..4 and columns 4..6, 9 cells.
        for (int i = minX; i <= maxX; i++)
        {
            for (int j = minY; j <= maxY; j++)
            {
                if (i >= 0 && j >= 0 && i < bgBlockItemMaxNumSqrt && j < bgBlockItemMaxNumSqrt)
                {
                    posIndexList.Add(new Vector2(i, j));
                }
            }
        }

        return posIndexList;
    }

    //判断游戏是否结束-6
    public bool JudgeGameOver()
    {
        //判断是否爆炸-1
        if (isBoom)
        {
            // A bomb that went off ends the game at once; no piece check runs, and the sweep is
            // not started from here.
            return true;
        }
        //判断是否结束-2
        bool canPlay = false;
        List<BgBlockType> typeList = new List<BgBlockType>();
        List<BgBlockItem> itemList = new List<BgBlockItem>();
        // Each candidate is tried at all 64 anchors until one fits, and its clickable state is set
        // from the result. Play continues if at least one fits, so an empty candidate list counts
        // as game over.
        for (int i = 0; i < chooseBlockItemList.Count; i++)
        {
            bool canPlace = false;
            for (int j = 0; j < bgBlockItemList.Count; j++)
            {
                for (int k = 0; k < bgBlockItemList[j].Count; k++)
                {
                    JudgeOver(j, k, chooseBlockItemList[i], ref canPlace, ref typeList, ref itemList); //判断是否结束
                    if (canPlace)
                    {
                        break;
                    }
                }
                if (canPlace)
                {
                    break;
                }
            }
            chooseBlockItemList[i].SetSmallBlockItemsCanClickState(canPlace); //设置是否能点击
            if (canPlace)
            {
                canPlay = true;
            }
        }
        //判断是否显示动作
        if (!canPlay)
        {
            PlayGameOverAction();
        }

        return !canPlay;
    }

    //判读是否结束
    private void JudgeOver(int x, int y, ChooseBlockItem item, ref bool canPlace, ref List<BgBlockType> typeList, ref List<BgBlockItem> itemList)
    {
        // With rotations in stock or rotation active, a piece fits when any of its 4 orientations
        // fits at this anchor; otherwise only the current orientation is tested.
        if (jbBottomModel.canRotateNum > 0 || jbBottomModel.isRotate)
        {
            for (int rotateIndex = 0; rotateIndex < 4; rotateIndex++)
            {
                canPlace = true;
                var smallBlockItemList = item.GetRotateIndexSmallBlockItemList(rotateIndex);
                for (int i = 0; i < smallBlockItemList.Count; i++)
                {
                    for (int j = 0; j < smallBlockItemList[i].Count; j++)
                    {
                        // Unlike JudgePlace, bounds are checked for every cell of the piece's
                        // rectangle, empty ones included, so an anchor passes only when the whole
                        // rectangle lies on the board.
                        if (x + i >= bgBlockItemMaxNumSqrt || y + j >= bgBlockItemMaxNumSqrt)
                        {
                            canPlace = false;
                            typeList.Clear();
                            itemList.Clear();
                            break;
                        }
                        if (smallBlockItemList[i][j].smallBlockType != SmallBlockType.Null && bgBlockItemList[x + i][y + j].bgBlockType != BgBlockType.Null)
                        {
                            canPlace = false;
                            typeList.Clear();
                            itemList.Clear();
                            break;
                        }

                        BgBlockType tempBgBlockType = BgBlockType.Null;
                        switch (smallBlockItemList[i][j].smallBlockType)
                        {
                            case SmallBlockType.Ordinary:
                                tempBgBlockType = BgBlockType.Ordinary;
                                break;
                            case SmallBlockType.RedPacket:
                                tempBgBlockType = BgBlockType.RedPacket;
                                break;
                            case SmallBlockType.Gemstone:
                                tempBgBlockType = BgBlockType.Gemstone;
                                break;
                            case SmallBlockType.Coin:
                                tempBgBlockType = BgBlockType.Coin;
                                break;
                        }
                        typeList.Add(tempBgBlockType);
                        itemList.Add(bgBlockItemList[x + i][y + j]);
                    }
                    if (!canPlace)
                    {
                        break;
                    }
                }
                if (canPlace)
                {
                    return;
                }
            }
            // Reached only when all 4 orientations failed, which leaves canPlace false.
            return;
        }

        // Without rotation, only the piece's current orientation is tested, with the same
        // rectangle bounds rule.
        canPlace = true;
        for (int i = 0; i < item.smallBlockItemList.Count; i++)
        {
            for (int j = 0; j < item.smallBlockItemList[i].Count; j++)
            {
                if (x + i >= bgBlockItemMaxNumSqrt || y + j >= bgBlockItemMaxNumSqrt)
                {
                    canPlace = false;
                    typeList.Clear();
                    itemList.Clear();
                    break;
                }
                if (item.smallBlockItemList[i][j].smallBlockType != SmallBlockType.Null && bgBlockItemList[x + i][y + j].bgBlockType != BgBlockType.Null)
                {
                    canPlace = false;
                    typeList.Clear();
                    itemList.Clear();
                    break;
                }

                BgBlockType tempBgBlockType = BgBlockType.Null;
                switch (item.smallBlockItemList[i][j].smallBlockType)
                {
                    case SmallBlockType.Ordinary:
                        tempBgBlockType = BgBlockType.Ordinary;
                        break;
                    case SmallBlockType.RedPacket:
                        tempBgBlockType = BgBlockType.RedPacket;
                        break;
                    case SmallBlockType.Gemstone:
                        tempBgBlockType = BgBlockType.Gemstone;
                        break;
                    case SmallBlockType.Coin:
                        tempBgBlockType = BgBlockType.Coin;
                        break;
                }
                typeList.Add(tempBgBlockType);
                itemList.Add(bgBlockItemList[x + i][y + j]);
            }
            if (!canPlace)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Set by the bomb countdown in PlayRemoveBgBlockItemAction and reset only by CreateTnt; while
    /// it is true, JudgeGameOver reports game over.
    /// </summary>
    public bool isBoom = false;
    //创建炸药
    public void CreateTnt()
    {
        // Placing a new bomb clears the blast flag left by the previous one.
        isBoom = false;

        List<Vector2> tempList = new List<Vector2>();
        //除去边界值
        for (int i = 1; i < bgBlockItemList.Count - 1; i++)
        {
            for (int j = 1; j < bgBlockItemList[i].Count - 1; j++)
            {
                if (bgBlockItemList[i][j].bgBlockType == BgBlockType.Null)
                {
                    tempList.Add(new Vector2(i, j));
                }
            }
        }
        // The int form of Random.Range excludes the upper bound, so every listed cell can be
        // chosen.
        tntBlockItemPosIndex = tempList[Random.Range(0, tempList.Count)];
        tntBlockItem = bgBlockItemList[(int)tntBlockItemPosIndex.x][(int)tntBlockItemPosIndex.y];
        tntBlockItem.Init(BgBlockType.Tnt);
    }

    //C炸弹数据
    public BgBlockItem tntBlockItem;
    /// <summary>
    /// Row and column of the bomb stored as floats and cast back to int when read; they are read
    /// only while tntBlockItem is not null.
    /// </summary>
    public Vector2 tntBlockItemPosIndex;
}
