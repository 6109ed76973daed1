// The rules the jobs rest on.
using System.Collections.Generic;
using Xunit;

public class RuleTests : Play
{
    /// <summary>
    /// Writes each row as 1 for a filled cell and 0 for a blank one, with rows joined by "/". For
    /// example, "100/100/111" is an L with its corner at the bottom left.
    /// </summary>
    private static string Shape(List<List<SmallBlockItem>> cells) =>
        string.Join("/", cells.ConvertAll(row => string.Concat(row.ConvertAll(s => s.smallBlockType == SmallBlockType.Null ? "0" : "1"))));

    [Fact]
    public void AnAsymmetricPieceTurnsClockwiseAQuarterATime()
    {
        Start();
        ChooseBlockItem piece = Deal(0, ChooseBlockType.NumOfFive);
        // Each index from 0 to 3 is the previous shape turned one more quarter clockwise, and the
        // piece's current cells match its rotateIndex.
        Assert.Equal("100/100/111", Shape(piece.GetRotateIndexSmallBlockItemList(0)));
        Assert.Equal("111/100/100", Shape(piece.GetRotateIndexSmallBlockItemList(1)));
        Assert.Equal("111/001/001", Shape(piece.GetRotateIndexSmallBlockItemList(2)));
        Assert.Equal("001/001/111", Shape(piece.GetRotateIndexSmallBlockItemList(3)));
        Assert.Equal(Shape(piece.GetRotateIndexSmallBlockItemList(piece.rotateIndex)), Shape(piece.smallBlockItemList));
    }

    [Fact]
    public void GameOverCountsTurnedPiecesOnlyWithARotationHeldOrRotateModeOn()
    {
        Start();
        // Only slot 0 keeps a piece, and the board is filled except for two cells lying across the
        // piece's direction, so the piece fits only when it is turned.
        ChooseBlockItem piece = Deal(0, ChooseBlockType.NumOfTwo);
        Game.RecycleChooseBlockItem(host.Piece(1));
        Game.RecycleChooseBlockItem(host.Piece(2));
        bool flat = piece.smallBlockItemList.Count == 1;
        for (int r = 0; r < 8; r++) Fill(Row(r));
        Cell(0, 0).Init();
        Cell(flat ? 1 : 0, flat ? 0 : 1).Init();

        Game.jbBottomModel.canRotateNum = 1;
        Assert.False(Game.JudgeGameOver());
        Game.jbBottomModel.canRotateNum = 0;
        Game.jbBottomModel.isRotate = true;
        Assert.False(Game.JudgeGameOver());
        Game.jbBottomModel.isRotate = false;
        Assert.True(Game.JudgeGameOver());
        Assert.False(piece.canClick);
    }

    [Fact]
    public void GameOverTriesAPieceWithItsBlankCornerOverAFilledCell()
    {
        Start();
        Deal(0, ChooseBlockType.NumOfFive);
        Game.RecycleChooseBlockItem(host.Piece(1));
        Game.RecycleChooseBlockItem(host.Piece(2));
        for (int r = 0; r < 8; r++) Fill(Row(r));
        // The free cells form "001/001/111" in rows 5 to 7 and columns 5 to 7, so the turned 3x3
        // piece fits only with its blank cells over filled ones.
        foreach (string cell in new[] { "5,7", "6,7", "7,5", "7,6", "7,7" }) Cell(cell[0] - '0', cell[2] - '0').Init();

        Game.jbBottomModel.canRotateNum = 1;
        Assert.False(Game.JudgeGameOver());
    }
}
