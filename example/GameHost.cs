// The host: what Unity's player does for Jewel Block. It builds the scene and the prefabs the game loads from
// Resources as objects in code, with blank placeholder art, runs frames, turns commands into the pointer events
// and button clicks Unity's EventSystem would send, and reads the screen off the UI objects.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.U2D;
using UnityEngine.UI;

/// <summary>
/// Holds two object trees: an inactive Assets holder whose children serve as the Resources prefabs,
/// and the live scene under root. Screen and the input methods find nodes by fixed child paths, so
/// renaming a node in BuildScene or the prefabs breaks them.
/// </summary>
public sealed class GameHost : IDisposable
{
    /// <summary>
    /// Frames advances the clock in steps of this size, so wait 1 runs about sixty frames.
    /// </summary>
    public const float FrameTime = 1f / 60;
    /// <summary>Game time run after each command, for its animations to play out.</summary>
    public const float SettleTime = 3f;
    /// <summary>How far above the pointer ChooseBlockItem holds a dragged piece.</summary>
    private const float DragLift = 200;

    /// <summary>
    /// Run returns this for an unknown command word, a wrong number of words or a number that fails
    /// to parse.
    /// </summary>
    private const string Usage = "commands: drag S R C | tap S | click PATH | wait SECONDS";

    public readonly GameObject root;
    /// <summary>
    /// Kept inactive so the prefab templates built under it never wake or update; only copies
    /// instantiated into the active scene run.
    /// </summary>
    private readonly GameObject assets;
    /// <summary>The windows that were open at the last frame, to print those that open.</summary>
    private readonly HashSet<Transform> openWindows = new HashSet<Transform>();

    public GameHost()
    {
        assets = new GameObject("Assets");
        assets.SetActive(false);
        // Resources are registered before the scene is built, and the scene is switched on only
        // after that, so every Awake in it runs with the prefabs, atlases and clips already in
        // place.
        AddResources();
        root = BuildScene();
        root.SetActive(true);
    }

    public void Dispose()
    {
        UnityEngine.Object.Destroy(root);
        UnityEngine.Object.Destroy(assets);
    }

    #region Scene and resources

    /// <summary>
    /// Walks the slash-separated path from parent, reusing a child of the same name and creating
    /// any that is missing, then adds the components to the last node only. GemstoneModel/Gemstone
    /// and then GemstoneModel/NowGemstoneNum share one GemstoneModel. Components are added on every
    /// call, so a node should get its types from one call.
    /// </summary>
    private static GameObject Node(GameObject parent, string path, params Type[] components)
    {
        Transform current = parent.transform;
        foreach (string part in path.Split('/'))
        {
            Transform next = current.Find(part);
            if (next == null)
            {
                next = new GameObject(part).transform;
                next.SetParent(current);
            }
            current = next;
        }
        foreach (Type type in components) current.gameObject.AddComponent(type);
        return current.gameObject;
    }

    private static GameObject Node(GameObject parent, string path, float x, float y, params Type[] components)
    {
        GameObject node = Node(parent, path, components);
        node.transform.localPosition = new Vector3(x, y, 0);
        return node;
    }

    private static Sprite Blank(string name) => Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0, 0, 1, 1), Vector2.zero);

    /// <summary>
    /// Frames("TntBoom", 4) gives blank sprites named TntBoom0 to TntBoom3.
    /// </summary>
    private static List<Sprite> Frames(string name, int count)
    {
        var frames = new List<Sprite>();
        for (int i = 0; i < count; i++) frames.Add(Blank(name + i));
        return frames;
    }

    private static void AddAtlas(string path, IEnumerable<string> names)
    {
        var sprites = new List<Sprite>();
        foreach (string name in names) sprites.Add(Blank(name));
        Resources.Add(path, new SpriteAtlas(sprites));
    }

    private static IEnumerable<string> Names(int from, int to, Func<int, string> name)
    {
        for (int i = from; i <= to; i++) yield return name(i);
    }

    private void AddResources()
    {
        // Fifteen names: -1, 1 to 7, and e1 to e7.
        var gemstone = new List<string> { "-1" };
        gemstone.AddRange(Names(1, 7, i => i.ToString()));
        gemstone.AddRange(Names(1, 7, i => "e" + i));
        AddAtlas("Atlas/Gemstone", gemstone);
        AddAtlas("Atlas/RewardGemstone", Names(1, 33, i => i.ToString("00")));
        var smallGemstone = new List<string>();
        // Names is lazy, but AddRange runs it to the end within the same pass, so the lambda sees
        // the current color; this yields -1_1 to 7_4, thirty-six names.
        for (int color = -1; color <= 7; color++) smallGemstone.AddRange(Names(1, 4, i => color + "_" + i));
        AddAtlas("Atlas/SmallGemstone", smallGemstone);
        AddAtlas("Atlas/Number", Names(0, 99, i => i.ToString()));
        Resources.Add("Texture/Gift", new Texture2D(1, 1) { name = "Gift" });
        // One clip per GameAudioClipName value at Audio/ plus its name, the path
        // SoundMgr.PlayEffect loads; Combo1 to Combo5 below match PlayComboEffect.
        foreach (string clip in Enum.GetNames(typeof(GameAudioClipName))) Resources.Add("Audio/" + clip, new AudioClip { name = clip });
        for (int i = 1; i <= 5; i++) Resources.Add("Audio/Combo" + i, new AudioClip { name = "Combo" + i });

        // Screen reads each board cell from the PlaceObj, OverObj and Tnt/CountDown children of a
        // BgBlockItem copy.
        GameObject bgBlockItem = Node(assets, "BgBlockItem", typeof(BgBlockItem));
        Node(bgBlockItem, "PlaceObj", typeof(Image));
        Node(bgBlockItem, "OverObj", typeof(Image));
        Node(bgBlockItem, "RewardObj", typeof(Image));
        Node(bgBlockItem, "RewardObj/Bubble", typeof(Image));
        Node(bgBlockItem, "RewardObj/HeightLight/Light", typeof(Image));
        Node(bgBlockItem, "Tnt/CountDown", typeof(Text));

        // Tap invokes this Button after a short press.
        GameObject chooseBlockItem = Node(assets, "ChooseBlockItem", typeof(Button), typeof(ChooseBlockItem));
        Node(chooseBlockItem, "SmallBlockRange", typeof(GridLayoutGroup));
        Node(chooseBlockItem, "RotateImg", typeof(Image));

        // PieceRows reads Bg and NoClick of each SmallBlockItem copy.
        GameObject smallBlockItem = Node(assets, "SmallBlockItem", typeof(SmallBlockItem));
        Node(smallBlockItem, "Shadow", typeof(Image));
        Node(smallBlockItem, "Bg", typeof(Image));
        Node(smallBlockItem, "RewardObj", typeof(Image));
        Node(smallBlockItem, "RewardObj/HeightLight/Light", typeof(Image));
        Node(smallBlockItem, "NoClick", typeof(Image));

        Resources.Add("Prefabs/BgBlockItem", bgBlockItem);
        Resources.Add("Prefabs/ChooseBlockItem", chooseBlockItem);
        Resources.Add("Prefabs/SmallBlockItem", smallBlockItem);
        Resources.Add("Prefabs/RemoveActionItem", Node(assets, "RemoveActionItem", typeof(RemoveActionItem)));
        Resources.Add("Prefabs/SmallGemstoneItem", Node(assets, "SmallGemstoneItem", typeof(Image)));
        Resources.Add("Prefabs/RewardItem", Node(assets, "RewardItem", typeof(Image), typeof(RewardItem)));
    }

    /// <summary>The scene on a 720x1280 screen, built inactive and switched on when whole, as a scene loads.</summary>
    private static GameObject BuildScene()
    {
        var root = new GameObject("JewelBlock");
        root.SetActive(false);
        // Centres the root on the 720x1280 screen, so a child's local position is its offset from
        // the screen centre.
        root.transform.localPosition = new Vector3(360, 640, 0);
        root.AddComponent<JewelBlockMgr>();
        root.AddComponent<JewelBlock>();

        GameObject top = Node(root, "TopModel", 0, 560, typeof(JBTopModel));
        Node(top, "StopBtn", typeof(Button));
        Node(top, "Level", typeof(Text));
        Node(top, "Steps", typeof(Text));
        Node(top, "GemstoneModel/Gemstone", typeof(Image));
        // Each number display gets a NumberImgItem with an Img child, whose sprite name Number
        // reads back.
        foreach (string number in new[] { "GemstoneModel/NowGemstoneNum", "GemstoneModel/MaxGemstoneNum", "StarModel/StarNum" })
        {
            Node(top, number, typeof(NumberImgItem));
            Node(top, number + "/Img", typeof(Image));
        }
        Node(top, "GemstoneModel/CountDownNum", typeof(Text));
        Node(top, "StarModel/StarNumTxt", typeof(Text));
        Node(top, "GiftBtn", typeof(Button));

        GameObject rotateModel = Node(Node(root, "BottomModel", 0, -560, typeof(JBBottomModel)), "RotateModel");
        Node(rotateModel, "RotateProgress", typeof(Image));
        Node(rotateModel, "RotateBtn", typeof(Button));
        Node(rotateModel, "VideoBtn", typeof(Button));
        Node(rotateModel, "NumBg/RotateNum", typeof(NumberImgItem));
        Node(rotateModel, "NumBg/RotateNum/Img", typeof(Image));
        GameObject addRotateNumAction = Node(rotateModel, "AddRotateNumAction", typeof(Image), typeof(AddRotateNumAction));
        // The animation objects get four blank frames and start hidden.
        addRotateNumAction.GetComponent<AddRotateNumAction>().imgList = Frames("AddRotateNum", 4);
        addRotateNumAction.SetActive(false);

        // The board: an 8-column grid of 80x80 cells filling 640x640, centred at world (360, 740)
        // once AllBlockItems is raised by 100.
        GameObject bgRange = Node(root, "AllBlockItems/BgRange", typeof(GridLayoutGroup));
        root.transform.Find("AllBlockItems").localPosition = new Vector3(0, 100, 0);
        ((RectTransform)bgRange.transform).sizeDelta = new Vector2(640, 640);
        bgRange.GetComponent<GridLayoutGroup>().constraintCount = 8;
        bgRange.GetComponent<GridLayoutGroup>().cellSize = new Vector2(80, 80);

        // Three piece slots at local x -220, 0 and 220; with ChooseBlockItems at y -400 they sit
        // at world (140, 240), (360, 240) and (580, 240).
        for (int i = 0; i < 3; i++) Node(root, "ChooseBlockItems/ItemPosition" + i, (i - 1) * 220, 0);
        root.transform.Find("ChooseBlockItems").localPosition = new Vector3(0, -400, 0);

        GameObject tntBoomAction = Node(root, "TntBoomAction", typeof(Image), typeof(TntBoomAction));
        tntBoomAction.GetComponent<TntBoomAction>().imgList = Frames("TntBoom", 4);
        tntBoomAction.SetActive(false);
        Node(root, "RemoveActionItemsParent");
        Node(root, "RewardActionItemsParent", typeof(RewardActionItemsParent));

        GameObject windows = Node(root, "Windows", typeof(JBWindows));
        Node(windows, "LevelTips/LevelTxt", typeof(Text));
        Node(windows, "WinWindow");
        Node(windows, "ReviveWindow/ReviveBtn", typeof(Button));
        Node(windows, "ReviveWindow/AgainBtn", typeof(Button));
        Node(windows, "RedPacketWindow/GetBtn", typeof(Button));
        Node(windows, "StopWindow/ContinueBtn", typeof(Button));
        // Every window, LevelTips included, starts hidden; OpenWindows counts active children of
        // Windows as open.
        for (int i = 0; i < windows.transform.childCount; i++) windows.transform.GetChild(i).gameObject.SetActive(false);
        return root;
    }

    #endregion

    #region Frames and input

    /// <summary>
    /// Steps the shared Time clock by FrameTime until seconds is reached, checking for new windows
    /// after each step; zero or less runs no frame, and Frames(FrameTime) runs one.
    /// </summary>
    public void Frames(float seconds)
    {
        for (float t = 0; t < seconds; t += FrameTime)
        {
            Time.Step(FrameTime);
            PrintOpenedWindows();
        }
    }

    /// <summary>Prints a line for each window that has opened since the last frame, as sounds print.</summary>
    private void PrintOpenedWindows()
    {
        List<Transform> open = OpenWindows();
        // Forgets windows that have closed, so one that opens again is printed again; Add then
        // returns true only for windows not open at the last frame.
        openWindows.IntersectWith(open);
        foreach (Transform window in open)
        {
            if (openWindows.Add(window)) Console.WriteLine("▭ " + WindowText(window));
        }
    }

    /// <summary>The open windows, bottom to top (in sibling order).</summary>
    private List<Transform> OpenWindows()
    {
        var open = new List<Transform>();
        Transform windows = root.transform.Find("Windows");
        for (int i = 0; i < windows.childCount; i++)
        {
            if (windows.GetChild(i).gameObject.activeSelf) open.Add(windows.GetChild(i));
        }
        return open;
    }

    /// <summary>The piece shown in slot 0-2, or null.</summary>
    public ChooseBlockItem Piece(int slot)
    {
        Transform position = root.transform.Find("ChooseBlockItems/ItemPosition" + slot);
        for (int i = 0; position != null && i < position.childCount; i++)
        {
            // The first active child wins; inactive children, such as objects
            // LanroViaObjectPool.RecycleObj has deactivated in place, are skipped. A slot outside
            // 0-2 finds no position and gives null.
            if (position.GetChild(i).gameObject.activeSelf) return position.GetChild(i).GetComponent<ChooseBlockItem>();
        }
        return null;
    }

    /// <summary>Runs one command, then the frames for its animations (settle seconds), and returns the screen.</summary>
    public string Run(string command, float settle = SettleTime)
    {
        // Empty words are dropped, so extra spaces are harmless and an empty command falls to the
        // default case.
        string[] words = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string error = null;
        try
        {
            switch (words.Length > 0 ? words[0] : "")
            {
                // The when guards send a known word with the wrong word count to the default case.
                case "drag" when words.Length == 4:
                    error = Drag(int.Parse(words[1]), int.Parse(words[2]), int.Parse(words[3]));
                    break;
                case "tap" when words.Length == 2:
                    error = Tap(int.Parse(words[1]));
                    break;
                case "click" when words.Length == 2:
                    error = Click(words[1]);
                    break;
                // wait runs only the frames asked for, with no settle time added.
                case "wait" when words.Length == 2:
                    Frames(float.Parse(words[1], CultureInfo.InvariantCulture));
                    return Screen();
                default:
                    return Usage;
            }
        }
        catch (Exception e) when (e is FormatException || e is OverflowException)
        {
            // Only parse failures are caught; an exception from the game itself reaches the
            // caller.
            return Usage;
        }
        // A refused command returns its reason without running a frame, so the game does not move
        // on.
        if (error != null) return error;
        Frames(settle);
        return Screen();
    }

    /// <summary>
    /// The open window on top (the last sibling), whose full-screen backdrop takes the pointer events that are
    /// not on the window, as Unity's EventSystem raycast would. LevelTips is a banner and takes none.
    /// </summary>
    private Transform TopWindow() => OpenWindows().FindLast(window => window.name != "LevelTips");

    /// <summary>The piece in the slot, and why a touch does not reach it, if it does not.</summary>
    private ChooseBlockItem Touch(int slot, out string error)
    {
        ChooseBlockItem piece = Piece(slot);
        Transform top = TopWindow();
        // A missing piece is reported before a window in front, so an empty slot under an open
        // window reads no piece.
        error = piece == null ? "no piece in slot " + slot : top != null ? "the " + top.name + " is in front" : null;
        return piece;
    }

    private string Drag(int slot, int row, int column)
    {
        ChooseBlockItem piece = Touch(slot, out string error);
        if (error != null) return error;
        var bgRange = (RectTransform)root.transform.Find("AllBlockItems/BgRange");
        // 640 / 8 = 80.
        float cell = bgRange.rect.width / 8;
        // Centre of the target cell: column 4, row 3 is 40 right of and 40 above the board centre,
        // world (400, 780); row 0, column 0 is (80, 1020).
        Vector3 centre = bgRange.position + new Vector3((column - 3.5f) * cell, (3.5f - row) * cell, 0);
        var eventData = new PointerEventData { position = piece.smallBlockRange.position };
        piece.OnPointerDown(eventData);
        Frames(0.1f);
        // The handlers are called in the order the EventSystem sends them, with frames between so
        // what each one starts gets time to run.
        piece.OnBeginDrag(eventData);
        Frames(FrameTime);
        // The pointer goes DragLift below the cell centre because the dragged piece is held that
        // far above it; for row 3, column 4 that is (400, 580).
        eventData.position = new Vector2(centre.x, centre.y - DragLift);
        piece.OnDrag(eventData);
        Frames(0.1f);
        piece.OnPointerUp(eventData);
        // Null means the gestures were sent, not that the piece was placed; the screen after
        // settling shows the outcome.
        return null;
    }

    private string Tap(int slot)
    {
        ChooseBlockItem piece = Touch(slot, out string error);
        if (error != null) return error;
        var eventData = new PointerEventData { position = piece.smallBlockRange.position };
        piece.OnPointerDown(eventData);
        Frames(0.05f);
        piece.OnPointerUp(eventData);
        Button button = piece.GetComponent<Button>();
        // As with a Unity Button, the click is dropped when not interactable, though the pointer
        // events above were still sent.
        if (button.interactable) button.onClick.Invoke();
        return null;
    }

    private string Click(string path)
    {
        // The path is relative to root; a missing node or one without a Button gives the no-button
        // reply.
        Button button = root.transform.Find(path)?.GetComponent<Button>();
        if (button == null) return "no button at " + path;
        // Hidden through any parent, or not interactable, counts as not shown.
        if (!button.gameObject.activeInHierarchy || !button.interactable) return path + " is not shown";
        Transform top = TopWindow();
        // With StopWindow open, Windows/StopWindow/ContinueBtn clicks, but
        // BottomModel/RotateModel/RotateBtn is refused.
        if (top != null && !path.StartsWith("Windows/" + top.name + "/")) return "the " + top.name + " is in front";
        button.onClick.Invoke();
        return null;
    }

    #endregion

    #region Screen

    /// <summary>
    /// The path must exist; a missing node throws.
    /// </summary>
    private T Get<T>(string path) => root.transform.Find(path).GetComponent<T>();

    private bool Shown(Transform t, string path) => t.Find(path).gameObject.activeInHierarchy;

    private static string SpriteName(Image image) => image.sprite == null ? "?" : image.sprite.name;

    /// <summary>
    /// The Number atlas names its sprites 0 to 99, so the sprite name is the digits shown.
    /// </summary>
    private string Number(string path) => SpriteName(Get<Image>(path + "/Img"));

    /// <summary>A window's name, and the level it names if it is the level banner.</summary>
    private static string WindowText(Transform window)
    {
        Text text = window.Find("LevelTxt")?.GetComponent<Text>();
        // LevelTips gets its banner text as ShowLevelTips sets it; other windows print their name
        // alone.
        return window.name + (text == null ? "" : " " + text.text);
    }

    /// <summary>What the screen shows, read off the UI objects.</summary>
    public string Screen()
    {
        // Lines in order: top bar, rotate bar, column header, eight board rows, three pieces, open
        // windows.
        var screen = new StringBuilder();
        string gems = "TopModel/GemstoneModel/";
        screen.AppendLine(Get<Text>("TopModel/Level").text + "  " + Get<Text>("TopModel/Steps").text
            + "  gems " + Number(gems + "NowGemstoneNum") + "/" + Number(gems + "MaxGemstoneNum")
            + " (" + Get<Text>(gems + "CountDownNum").text + " to go)  stars " + Get<Text>("TopModel/StarModel/StarNumTxt").text);

        Transform rotate = root.transform.Find("BottomModel/RotateModel");
        // Invariant culture keeps the decimal point the same on any machine locale.
        screen.Append("rotate bar " + Get<Image>("BottomModel/RotateModel/RotateProgress").fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
        if (Shown(rotate, "RotateBtn")) screen.Append("  [RotateBtn]");
        if (Shown(rotate, "VideoBtn")) screen.Append("  [VideoBtn]");
        if (Shown(rotate, "NumBg")) screen.Append("  rotations " + Number("BottomModel/RotateModel/NumBg/RotateNum"));
        screen.AppendLine();

        screen.AppendLine("     0   1   2   3   4   5   6   7");
        Transform bgRange = root.transform.Find("AllBlockItems/BgRange");
        for (int i = 0; i < bgRange.childCount; i++)
        {
            Transform cell = bgRange.GetChild(i);
            // T and the countdown when the cell's Tnt is shown, else the placed sprite's name,
            // else a dot; # follows when OverObj is shown.
            string text = Shown(cell, "Tnt") ? "T" + cell.Find("Tnt/CountDown").GetComponent<Text>().text
                : Shown(cell, "PlaceObj") ? SpriteName(cell.Find("PlaceObj").GetComponent<Image>()) : ".";
            // Children come in sibling order, eight to a row, so child 19 is row 2, column 3.
            if (i % 8 == 0) screen.Append(i / 8);
            screen.Append(text.PadLeft(3) + (Shown(cell, "OverObj") ? "#" : " "));
            if (i % 8 == 7) screen.AppendLine();
        }

        for (int slot = 0; slot < 3; slot++)
        {
            ChooseBlockItem piece = Piece(slot);
            screen.Append("piece " + slot + ":");
            if (piece == null)
            {
                screen.AppendLine(" -");
                continue;
            }
            List<string[]> rows = PieceRows(piece, out bool greyed);
            if (Shown(piece.transform, "RotateImg")) screen.Append(" rotatable");
            if (greyed) screen.Append(" not placeable");
            screen.AppendLine();
            foreach (string[] row in rows) screen.AppendLine("   " + string.Join("", Array.ConvertAll(row, c => c.PadLeft(3))));
        }

        List<string> open = OpenWindows().ConvertAll(WindowText);
        screen.Append("windows: " + (open.Count == 0 ? "-" : string.Join(", ", open)));
        return screen.ToString();
    }

    /// <summary>The piece's cells as laid out by its grid, turned as its SmallBlockRange is turned.</summary>
    private static List<string[]> PieceRows(ChooseBlockItem piece, out bool greyed)
    {
        // Only active small blocks count; one whose Bg is hidden prints as a dot, and any shown
        // NoClick greys the piece.
        greyed = false;
        var cells = new List<string>();
        for (int i = 0; i < piece.smallBlockRange.childCount; i++)
        {
            Transform small = piece.smallBlockRange.GetChild(i);
            if (!small.gameObject.activeSelf) continue;
            bool bg = small.Find("Bg").gameObject.activeSelf;
            cells.Add(bg ? SpriteName(small.Find("Bg").GetComponent<Image>()) : ".");
            greyed |= small.Find("NoClick").gameObject.activeSelf;
        }
        // Cells are cut into rows of constraintCount; a remainder short of a full row is dropped.
        int columns = piece.smallBlockRange.GetComponent<GridLayoutGroup>().constraintCount;
        var rows = new List<string[]>();
        for (int r = 0; r < cells.Count / columns; r++) rows.Add(cells.GetRange(r * columns, columns).ToArray());
        // eulerAngles.z lies in 0-360: z 0 gives 360 / 90 = 4, mod 4 is 0 turns; z 270 gives 1 and
        // z 90 gives 3. Rounding absorbs float noise such as 269.99.
        int turns = (int)Math.Round((360 - piece.smallBlockRange.eulerAngles.z) / 90) % 4;
        // Each pass turns the grid a quarter clockwise: new row c is old column c read bottom to
        // top, so 2x3 becomes 3x2.
        for (int t = 0; t < turns; t++)
        {
            var turned = new List<string[]>();
            for (int c = 0; c < rows[0].Length; c++)
            {
                var row = new string[rows.Count];
                for (int r = 0; r < rows.Count; r++) row[r] = rows[rows.Count - 1 - r][c];
                turned.Add(row);
            }
            rows = turned;
        }
        return rows;
    }

    #endregion
}
