/// <summary>
/// 背景方块类型
/// </summary>
public enum BgBlockType
{
    Null,
    Ordinary,
    RedPacket,
    Gemstone,
    Coin,
    Tnt
}

/// <summary>
/// 小方块类型
/// </summary>
public enum SmallBlockType
{
    Null,
    Ordinary,
    RedPacket,
    Gemstone,
    Coin
}

/// <summary>
/// 待选框类型（方块数量）
/// </summary>
public enum ChooseBlockType
{
    NumOfOne,
    NumOfTwo,
    NumOfThree,
    NumOfFour,
    NumOfFive,
    NumOfNine
}

/// <summary>
/// 奖励移动物类型
/// </summary>
public enum RewardItemType
{
    Gemstone,
    star
}

/// <summary>
/// 本地数据键
/// </summary>
public enum LocalData
{
    Level
}

/// <summary>
/// 音效名称（Resources/Audio 下的文件名）
/// </summary>
public enum GameAudioClipName
{
    ButtonOnClick,
    Rotate,
    BlockBeginDrag,
    BlockPut,
    GetStar,
    AddRotateNum,
    NextLevel,
    GameOver
}
