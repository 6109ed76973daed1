// The scene the example builds, played through its commands; one scene a test, run one after another.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Play : IDisposable
{
    /// <summary>
    /// Runs before any test and sets PLAYERPREFS_PATH to a temp folder.
    /// </summary>
    [ModuleInitializer]
    internal static void KeepSavedGameAside() =>
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", Path.Combine(Path.GetTempPath(), "jewelblock-tests", "PlayerPrefs"));

    protected GameHost host;

    protected JewelBlock Game => host.root.GetComponent<JewelBlock>();

    /// <summary>A new scene, dealt from seed, started and settled as after launch.</summary>
    protected string Start(int seed = 1, string savedLevel = null)
    {
        // Only one scene exists at a time.
        host?.Dispose();
        // Each test starts from an empty save, with only the level given.
        PlayerPrefs.DeleteAll();
        if (savedLevel != null) PlayerPrefs.SetString("Level", savedLevel);
        // A fixed seed fixes the deal and the TNT's position.
        UnityEngine.Random.InitState(seed);
        host = new GameHost();
        host.Frames(GameHost.SettleTime);
        return host.Screen();
    }

    public void Dispose() => host?.Dispose();

    protected BgBlockItem Cell(int row, int column) =>
        host.root.transform.Find("AllBlockItems/BgRange").GetChild(row * 8 + column).GetComponent<BgBlockItem>();

    /// <summary>Fills the cells listed as "row,column", leaving the TNT.</summary>
    protected void Fill(params string[] cells)
    {
        foreach (string cell in cells)
        {
            // Reads single-digit "row,column", e.g. "7,5"; only 0..7 parse correctly.
            BgBlockItem item = Cell(cell[0] - '0', cell[2] - '0');
            // The TNT is skipped; filled cells take colour 3.
            if (item.bgBlockType != BgBlockType.Tnt) item.Init(BgBlockType.Ordinary, false, 3);
        }
    }

    protected static string[] Row(int row, int from = 0, int to = 7)
    {
        // Both ends are inclusive: Row(7, 0, 6) gives 7 cells.
        var cells = new string[to - from + 1];
        for (int c = from; c <= to; c++) cells[c - from] = row + "," + c;
        return cells;
    }

    protected static string[] Column(int column, int from = 0, int to = 7)
    {
        var cells = new string[to - from + 1];
        for (int r = from; r <= to; r++) cells[r - from] = r + "," + column;
        return cells;
    }

    protected int Count(BgBlockType type)
    {
        int n = 0;
        for (int i = 0; i < 64; i++) n += Cell(i / 8, i % 8).bgBlockType == type ? 1 : 0;
        return n;
    }

    /// <summary>Deals the piece in the slot again as the given kind, through the game's own Init.</summary>
    protected ChooseBlockItem Deal(int slot, ChooseBlockType type)
    {
        ChooseBlockItem piece = host.Piece(slot);
        piece.RecycleSmallBlockItems();
        piece.Init(type, 2);
        // Lets a frame pass after the re-deal.
        host.Frames(1);
        return piece;
    }

    protected static int Cells(ChooseBlockItem piece)
    {
        int n = 0;
        foreach (var row in piece.smallBlockItemList) n += row.FindAll(s => s.smallBlockType != SmallBlockType.Null).Count;
        return n;
    }
}
