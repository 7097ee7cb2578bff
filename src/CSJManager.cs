using UnityEngine;
using CSJ;

/// <summary>
/// 激励视频. A watched ad counts toward today's watches and grants what "scene" names.
/// </summary>
public class CSJManager : MonoBehaviour
{
    public string codeId = "YOUR_CODE_ID";
    public int spriteWorkSeconds = 1800;//小精灵工作时间
    public int buffSeconds = 600;//双倍时间
    public RewardVideoAd rewardAd;

    public void LoadRewardAd()
    {
        AdNative.LoadRewardVideoAd(codeId, ad => rewardAd = ad);
    }

    public void ShowRewardAd()
    {
        RewardVideoAd ad = rewardAd;
        rewardAd = null;
        ad.Show(OnRewarded);
    }

    void OnRewarded()
    {
        PlayerPrefs.SetInt("todayWatchTimes", PlayerPrefs.GetInt("todayWatchTimes", 0) + 1);
        string scene = PlayerPrefs.GetString("scene", "");
        switch (scene)
        {
            case "knifewatch":
                PlayerPrefs.SetInt("knifeWatch", PlayerPrefs.GetInt("knifeWatch", 0) + 1);
                break;
            case "doublecoinscene":
                TiaozhanCanvas tiaozhanCanvas = GameManager.Instance.tiaozhanCanvas.GetComponent<TiaozhanCanvas>();
                tiaozhanCanvas.WatchVideoSuccess(tiaozhanCanvas.normalSuccessPanel.transform.Find("SuccessBg/BtnWatchVideo"));
                break;
            case "offline":
            case "moreoutput":
            case "doubleoutput":
                PlayerPrefs.SetInt(scene + "locked", 1);
                PlayerPrefs.SetInt(scene + "state", 1);
                PlayerPrefs.SetInt(scene + "second", spriteWorkSeconds);
                break;
            case "coin":
            case "profit":
                PlayerPrefs.SetInt(scene + "state", 1);
                PlayerPrefs.SetInt(scene + "second", buffSeconds);
                break;
        }
        LoadRewardAd();
    }
}
