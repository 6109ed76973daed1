// One test a job, played through the example's scene and commands.
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test begins with Start, which disposes the previous host, clears the saved prefs and seeds
/// Random with 1, so the same deal and TNT spot come back on every run.
/// </summary>
public class JobTests : Play
{
    [Fact]
    public void StartReadsTheSavedLevelPlacesTheTntAndDealsThreePiecesOneWithAGem()
    {
        // A saved "Level" of "7" shows zero-padded as 07, and the second Start clears the prefs,
        // so the level falls back to 01.
        Assert.Contains("关卡：07", Start(savedLevel: "7"));
        string screen = Start();
        Assert.Contains("关卡：01  步数：0  gems 0/10 (10 to go)", screen);
        // Splitting on "T10" gives two parts only when that mark appears exactly once, so there is
        // one TNT cell marked T10.
        Assert.Equal(2, screen.Split("T10").Length);
        Vector2 tnt = Game.tntBlockItemPosIndex;
        // The TNT lies in rows and columns 1 to 6, off the edge, which lets other tests fill the
        // cells around it.
        Assert.InRange(tnt.x, 1, 6);
        Assert.InRange(tnt.y, 1, 6);
        Assert.Equal(BgBlockType.Tnt, Cell((int)tnt.x, (int)tnt.y).bgBlockType);
        int gems = 0;
        for (int slot = 0; slot < 3; slot++)
        {
            foreach (var row in host.Piece(slot).smallBlockItemList) gems += row.FindAll(s => s.smallBlockType == SmallBlockType.Gemstone).Count;
        }
        Assert.Equal(1, gems);
    }

    [Fact]
    public void APieceFillsEmptyCellsAndGoesBackFromOffTheBoardOrFilledCells()
    {
        Start();
        ChooseBlockItem piece = host.Piece(0);
        int cells = Cells(piece);
        Vector2 tnt = Game.tntBlockItemPosIndex;
        // Picks a target in the board half away from the TNT on each axis: a TNT at row 2 gives
        // row 6, and one at row 5 gives row 1.
        int row = tnt.x < 4 ? 6 : 1, column = tnt.y < 4 ? 6 : 1;

        // Row -3 is off the board, so the drop is refused and the step count stays 0.
        Assert.Contains("步数：0", host.Run("drag 0 -3 " + column));
        // Fill skips the TNT, so filling every row leaves 63 Ordinary cells and no room for the
        // piece.
        for (int r = 0; r < 8; r++) Fill(Row(r));
        Assert.Contains("步数：0", host.Run($"drag 0 {row} {column}"));
        Assert.Equal(63, Count(BgBlockType.Ordinary));
        Assert.Same(piece, host.Piece(0));
        Assert.Equal(Vector3.zero, piece.smallBlockRange.localPosition);

        // A bare Init on each filled cell empties the board again, so the Null count after the
        // drop shows how many cells the piece took.
        for (int i = 0; i < 64; i++) if (Cell(i / 8, i % 8).bgBlockType == BgBlockType.Ordinary) Cell(i / 8, i % 8).Init();
        Assert.Contains("步数：1", host.Run($"drag 0 {row} {column}"));
        Assert.Equal(63 - cells, Count(BgBlockType.Null));
        Assert.Null(host.Piece(0));
    }

    [Fact]
    public void ThreeNewPiecesAreDealtOnceTheThirdIsPlaced()
    {
        Start();
        // Each slot is dealt again as a one-cell piece, and the three drops land in corners, which
        // the TNT never occupies.
        for (int slot = 0; slot < 3; slot++) Deal(slot, ChooseBlockType.NumOfOne);
        host.Run("drag 0 0 0");
        host.Run("drag 1 0 7");
        Assert.Null(host.Piece(0));
        Assert.Null(host.Piece(1));
        Assert.Contains("步数：3", host.Run("drag 2 7 0"));
        for (int slot = 0; slot < 3; slot++) Assert.NotNull(host.Piece(slot));
    }

    [Fact]
    public void AFullRowAndColumnClearTogetherAndClearsInARowRaiseTheCombo()
    {
        Start();
        Deal(0, ChooseBlockType.NumOfOne);
        Deal(1, ChooseBlockType.NumOfOne);
        Fill(Row(7, 0, 6));
        Fill(Column(7, 0, 6));
        // Row 7 and column 7 both lack only cell 7,7, so this one cell completes both lines at
        // once. The off-board drag that follows changes nothing, and the count of 63 Null cells
        // leaves only the TNT.
        host.Run("drag 0 7 7", 0.1f);
        host.Run("drag 2 -3 0");
        Assert.Equal(63, Count(BgBlockType.Null));
        Assert.Equal(1, Game.removeComboNum);

        // A second line is cleared straight after the first, which raises the combo to 2.
        Fill(Row(0, 0, 6));
        host.Run("drag 1 0 7");
        Assert.Equal(63, Count(BgBlockType.Null));
        Assert.Equal(2, Game.removeComboNum);

        Vector2 tnt = Game.tntBlockItemPosIndex;
        // This drop lands on an empty board away from the TNT and clears no line, so the combo
        // goes back to 0.
        host.Run($"drag 2 {(tnt.x < 4 ? 6 : 1)} {(tnt.y < 4 ? 6 : 1)}");
        Assert.Equal(0, Game.removeComboNum);
    }

    [Fact]
    public void TheTenthGemShowsTheWinWindowThenTheNextLevelIsSavedAndSetUp()
    {
        // Level 67 is saved, nine gems are already held and row 7 lacks only 7,7, so the drop
        // clears row 7 with the gem cell at 7,0 and brings the total to 10.
        Start(savedLevel: "67");
        Deal(0, ChooseBlockType.NumOfOne);
        Game.jbTopModel.nowGemstoneNum = 9;
        Fill(Row(7, 1, 6));
        Cell(7, 0).Init(BgBlockType.Gemstone, false, 3);
        Assert.Equal("01", SpriteName(Cell(7, 0).transform.Find("RewardObj")));
        string screen = host.Run("drag 0 7 7", 1.5f);
        Assert.Contains("gems 10/10", screen);
        Assert.Contains("WinWindow", screen);
        Assert.Equal("01", SpriteName(Game.transform.Find("RewardActionItemsParent").GetChild(0)));

        // After the win window, level 68 is shown and saved, and the gem sprite changes from 01 to
        // 02 on the top bar and on the newly dealt gem.
        screen = host.Run("wait 2");
        Assert.Contains("关卡：68  步数：0  gems 0/10 (10 to go)", screen);
        Assert.Equal("68", PlayerPrefs.GetString("Level", null));
        Assert.Equal("02", SpriteName(Game.transform.Find("TopModel/GemstoneModel/Gemstone")));
        Assert.Equal(63, Count(BgBlockType.Null));
        Assert.Equal(1, Count(BgBlockType.Tnt));
        for (int slot = 0; slot < 3; slot++) Assert.NotNull(host.Piece(slot));
        SmallBlockItem gem = null;
        // The loop keeps the last gem found across all three slots.
        for (int slot = 0; slot < 3; slot++) foreach (var row in host.Piece(slot).smallBlockItemList) gem = row.Find(s => s.smallBlockType == SmallBlockType.Gemstone) ?? gem;
        Assert.Equal("02", SpriteName(gem.transform.Find("RewardObj")));
    }

    [Fact]
    public void APlacedCoinFlipsIntoABlockAndItsRedPacketGivesAStar()
    {
        Start();
        // A coin is added to a one-cell piece, and the screen lists the piece as e2.
        Deal(0, ChooseBlockType.NumOfOne).CreateRewardObj(SmallBlockType.Coin);
        Assert.Contains("piece 0:\n    e2\n", host.Screen());
        // Once placed, the coin cell becomes an Ordinary block, and its red packet window gives a
        // star when GetBtn is clicked.
        string screen = host.Run("drag 0 0 0");
        Assert.Equal(BgBlockType.Ordinary, Cell(0, 0).bgBlockType);
        Assert.Contains("\n0  2 ", screen);
        Assert.Contains("windows: RedPacketWindow", screen);

        screen = host.Run("click Windows/RedPacketWindow/GetBtn");
        Assert.Contains("stars 1", screen);
        Assert.Contains("windows: -", screen);
    }

    [Fact]
    public void TheTntCountsDownWithEachPlacementAndGoesWithItsLine()
    {
        Start();
        Deal(0, ChooseBlockType.NumOfOne);
        Deal(1, ChooseBlockType.NumOfOne);
        int row = (int)Game.tntBlockItemPosIndex.x;
        // With a maximum of 12, a single placement shows T11, so each placement takes one off the
        // count.
        Game.tntBlockItem.SetTntMaxCountDown(12);
        Assert.Contains("T11", host.Run("drag 0 0 0"));
        // Fill skips the TNT, so dropping at column 7 completes the TNT's row, and the TNT goes
        // with the row before its count can reach 0.
        Fill(Row(row, 0, 6));
        string screen = host.Run($"drag 1 {row} 7");
        Assert.DoesNotContain("T0", screen);
        Assert.Equal(0, Count(BgBlockType.Tnt));
        Assert.Null(Game.tntBlockItem);
    }

    [Fact]
    public void TheTntAtZeroEmptiesItsSquareAndEndsTheGame()
    {
        Start();
        Deal(0, ChooseBlockType.NumOfOne);
        Vector2 tnt = Game.tntBlockItemPosIndex;
        int row = (int)tnt.x, column = (int)tnt.y;
        // With the count at 1, the next drop sets the TNT off. Three neighbours in its 3x3 square
        // are filled, and the drop lands in the far corner, outside that square.
        Game.tntBlockItem.tntNowCountDown = 1;
        Fill($"{row - 1},{column - 1}", $"{row + 1},{column + 1}", $"{row},{column + 1}");
        string screen = host.Run($"drag 0 {(row < 4 ? 7 : 0)} {(column < 4 ? 7 : 0)}");
        Assert.True(Game.isBoom);
        // Only the corner cell stays filled, which shows that the TNT cell and its filled
        // neighbours were all emptied.
        Assert.Equal(63, Count(BgBlockType.Null));
        Assert.Contains("windows: ReviveWindow", screen);
    }

    [Fact]
    public void TenPlacementsGiveARotationThatTurnsThePieces()
    {
        Start();
        // The video button at the start makes the pieces rotatable and turns rotate mode on.
        Assert.Contains("[VideoBtn]", host.Screen());
        Assert.Contains("piece 0: rotatable", host.Run("click BottomModel/RotateModel/VideoBtn"));
        Assert.True(Game.jbBottomModel.isRotate);

        Start();
        // The progress value and the bar are set to nine tenths, so the next placement fills the
        // bar: it goes back to 0.00 and one rotation is given.
        Game.jbBottomModel.rotateProgressValue = 9;
        host.root.transform.Find("BottomModel/RotateModel/RotateProgress").GetComponent<Image>().fillAmount = 0.9f;
        Deal(0, ChooseBlockType.NumOfOne);
        ChooseBlockItem piece = Deal(1, ChooseBlockType.NumOfTwo);
        Assert.Contains("rotate bar 0.00  [RotateBtn]  rotations 1", host.Run("drag 0 0 0"));
        Assert.Contains("piece 1: rotatable", host.Run("click BottomModel/RotateModel/RotateBtn"));
        Assert.Equal(0, Game.jbBottomModel.canRotateNum);
        // A two-cell piece may be dealt lying flat in one row or standing in two rows. A tap turns
        // it, so a flat piece ends with two rows and a standing piece with one.
        bool flat = piece.smallBlockItemList.Count == 1;
        string screen = host.Run("tap 1");
        Assert.Equal(flat ? 2 : 1, piece.smallBlockItemList.Count);
        Assert.Contains(flat ? "piece 1: rotatable\n     2\n     2\n" : "piece 1: rotatable\n     2  2\n", screen);
    }

    /// <summary>
    /// Returns null when the Image has no sprite.
    /// </summary>
    private static string SpriteName(Transform image) => image.GetComponent<Image>().sprite?.name;

    /// <summary>Fills the board as a chequerboard, and places a one-cell piece in a gap with two 3x3 left.</summary>
    private string PlayToGameOver()
    {
        Deal(0, ChooseBlockType.NumOfOne);
        Deal(1, ChooseBlockType.NumOfNine);
        Deal(2, ChooseBlockType.NumOfNine);
        // Cells whose row plus column is odd are filled, so 0,0 stays empty, and every 3x3 area
        // then holds filled cells.
        for (int i = 0; i < 64; i++) if ((i / 8 + i % 8) % 2 == 1) Fill(i / 8 + "," + i % 8);
        return host.Run("drag 0 0 0");
    }

    [Fact]
    public void WhenNoPieceFitsTheGameEndsAndCanBeRevivedOrPlayedAgain()
    {
        Start();
        string screen = PlayToGameOver();
        Assert.Contains("#", screen);
        Assert.Contains("piece 1: not placeable", screen);
        Assert.Contains("windows: ReviveWindow", screen);

        // AgainBtn starts level 01 again with an empty board except for one TNT.
        screen = host.Run("click Windows/ReviveWindow/AgainBtn", 1);
        Assert.Contains("关卡：01  步数：0", screen);
        Assert.Equal(63, Count(BgBlockType.Null));
        Assert.Equal(1, Count(BgBlockType.Tnt));
        Assert.Contains("windows: LevelTips", screen);

        // ReviveBtn closes the window and frees room on the board.
        PlayToGameOver();
        screen = host.Run("click Windows/ReviveWindow/ReviveBtn");
        Assert.DoesNotContain("#", screen);
        Assert.DoesNotContain("not placeable", screen);
        Assert.Contains("windows: -", screen);
        bool emptySquare = false;
        // The 25 starting corners (rows and columns 0 to 4) cover every 4x4 square on the 8x8
        // board, and the test passes if any of them is fully empty.
        for (int i = 0; i < 25; i++)
        {
            bool empty = true;
            for (int j = 0; j < 16; j++) empty &= Cell(i / 5 + j / 4, i % 5 + j % 4).bgBlockType == BgBlockType.Null;
            emptySquare |= empty;
        }
        Assert.True(emptySquare);
    }

    [Fact]
    public void StopOpensThePauseWindowAndContinueClosesIt()
    {
        // StopBtn opens the pause window, and ContinueBtn closes it.
        Start();
        Assert.Contains("windows: StopWindow", host.Run("click TopModel/StopBtn"));
        Assert.Contains("windows: -", host.Run("click Windows/StopWindow/ContinueBtn"));
    }
}
