/// <summary>
/// 刀的状态，按整数保存在 PlayerPrefs（"knifeIndex"+N+"state"）：0 未解锁，1 已获得，2 使用中。
/// </summary>
public enum KnifeState
{
    LOCK,
    UNLOCK,
    USING
};

/// <summary>
/// 刀的获得方式：等级、看视频、金币、奖励挑战成功次数。
/// </summary>
public enum GetType
{
    LV,
    WATCHVIDEO,
    COIN,
    JLTZ
};
