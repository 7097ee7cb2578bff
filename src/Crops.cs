using UnityEngine;

/// <summary>
/// One crop on a plot, a child of a CropsParent. While Start it grows, at growthCycle it turns
/// Finish; the knife harvests only a Finish crop.
/// </summary>
public class Crops : MonoBehaviour
{
    public float growthCycle;//成长周期
    public float autoHarvestTimes;//自动收获倍率
    public float outputValue;//产出
    public State state;
    float growthTime;

    void Update()
    {
        if (state != State.Start)
        {
            return;
        }
        // 快速点击时每帧多长 tapAddSpeedTime 秒
        growthTime += Time.deltaTime;
        if (GameManager.Instance.bTapAddSpeed)
        {
            growthTime += GameManager.Instance.tapAddSpeedTime;
        }
        if (growthTime >= growthCycle)
        {
            state = State.Finish;
        }
    }

    /// <summary>
    /// Pays the harvest and starts growing again. A working helper raises the pay by its percent
    /// (moreoutput) or pays double by that chance (doubleoutput); each running buff doubles it.
    /// </summary>
    public void PlayHarvestEffect()
    {
        growthTime = 0;
        state = State.Start;
        float coin = outputValue;
        if (PlayerPrefs.GetInt("moreoutputstate", 0) == 1)
        {
            coin *= 1 + SpritePercent("moreoutput") / 100f;
        }
        if (PlayerPrefs.GetInt("doubleoutputstate", 0) == 1 && Random.Range(0, 100) < SpritePercent("doubleoutput"))
        {
            coin *= 2;
        }
        if (PlayerPrefs.GetInt("coinstate", 0) == 1)
        {
            coin *= 2;
        }
        if (PlayerPrefs.GetInt("profitstate", 0) == 1)
        {
            coin *= 2;
        }
        GameManager.Instance.totalCoin += coin;
        GameManager.Instance.currLevelCoin += coin;
        // 挑战中只涨本局的金币和进度条，已保存的总金币不变
        if (PlayerPrefs.GetInt("isTiaozhan", 0) == 1 || PlayerPrefs.GetInt("isNormalTiaozhan", 0) == 1)
        {
            GameManager.Instance.tiaozhanCanvas.GetComponent<TiaozhanCanvas>().UpgradeProgressChange();
        }
        else
        {
            PlayerPrefs.SetFloat("totalCoin", GameManager.Instance.totalCoin);
            PlayerPrefs.SetFloat("currCoin", GameManager.Instance.currLevelCoin);
            GameManager.Instance.uiCanvas.GetComponent<UICanvas>().SetPlayerText();
        }
        SoundManager.Instance.PlaySound(21);
    }

    /// <summary>
    /// The percent a helper's panel shows: 6 + (sensibility - 1) * 8.
    /// </summary>
    int SpritePercent(string spriteName)
    {
        return 6 + (PlayerPrefs.GetInt(spriteName + "sensibility", 1) - 1) * 8;
    }
}

/// <summary>
/// Start: growing; Finish: ripe.
/// </summary>
public enum State
{
    Start,
    Finish
};
