/*
 * Loads and shows a rewarded video, and on reward records the watch and grants what the saved
 * "scene" string picks. ShowRewardAd uses up the loaded ad. OnRewarded updates PlayerPrefs
 * counters and states, reports to UmengManager, and then loads the next ad, so a load must finish
 * before each show.
 */
using UnityEngine;
using CSJ;

/// <summary>
/// 激励视频. A watched ad counts toward today's watches and grants what "scene" names.
/// </summary>
public class CSJManager : MonoBehaviour
{
    public string codeId = "YOUR_CODE_ID";
    /// <summary>
    /// 1800 seconds is 30 minutes of helper work.
    /// </summary>
    public int spriteWorkSeconds = 1800;//小精灵工作时间
    /// <summary>
    /// 600 seconds is 10 minutes of buff.
    /// </summary>
    public int buffSeconds = 600;//双倍时间
    public RewardVideoAd rewardAd;

    public void LoadRewardAd()
    {
        // The callback stores the ad once it has loaded; until then rewardAd keeps its previous
        // value.
        AdNative.LoadRewardVideoAd(codeId, ad => rewardAd = ad);
    }

    public void ShowRewardAd()
    {
        RewardVideoAd ad = rewardAd;
        // Cleared before showing, so each loaded ad is shown once and the next one comes from the
        // reload in OnRewarded.
        rewardAd = null;
        ad.Show(OnRewarded);
    }

    void OnRewarded()
    {
        // Every rewarded watch counts toward today's total, whatever the scene.
        PlayerPrefs.SetInt("todayWatchTimes", PlayerPrefs.GetInt("todayWatchTimes", 0) + 1);
        // An empty or unknown scene only counts the watch and reloads.
        string scene = PlayerPrefs.GetString("scene", "");
        UmengManager umengManager = GameObject.Find("UmengManager").GetComponent<UmengManager>();
        switch (scene)
        {
            case "knifewatch":
                PlayerPrefs.SetInt("knifeWatch", PlayerPrefs.GetInt("knifeWatch", 0) + 1);
                break;
            case "doublecoinscene":
                TiaozhanCanvas tiaozhanCanvas = GameManager.Instance.tiaozhanCanvas.GetComponent<TiaozhanCanvas>();
                tiaozhanCanvas.WatchVideoSuccess(tiaozhanCanvas.normalSuccessPanel.transform.Find("SuccessBg/BtnWatchVideo"));
                umengManager.DoubleJiangliSuccess();
                break;
            case "offline":
            case "moreoutput":
            case "doubleoutput":
                // For example, "offline" sets "offlinelocked" = 1, "offlinestate" = 1 and
                // "offlinesecond" = 1800.
                PlayerPrefs.SetInt(scene + "locked", 1);
                PlayerPrefs.SetInt(scene + "state", 1);
                PlayerPrefs.SetInt(scene + "second", spriteWorkSeconds);
                // 红、绿、黄三个小精灵
                if (scene == "offline") umengManager.OfflineWatchVideoSuccess();
                else if (scene == "moreoutput") umengManager.GreenSpriteSuccess();
                else umengManager.YellowSpriteSuccess();
                break;
            case "coin":
            case "profit":
                // Buffs set only state and seconds, for example "coinstate" = 1 and "coinsecond" =
                // 600. Crops doubles the harvest pay while the state is 1.
                PlayerPrefs.SetInt(scene + "state", 1);
                PlayerPrefs.SetInt(scene + "second", buffSeconds);
                if (scene == "coin") umengManager.BuffDoubleCoinSuccss();
                else umengManager.BuffDoubleProfitSuccss();
                break;
        }
        LoadRewardAd();
    }
}
