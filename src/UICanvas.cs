using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

/// <summary>
/// The farm's UI: level, coins and progress bar, the offline-reward panel, the no-network dialog,
/// and the starts of both challenges and both buffs' ads.
/// </summary>
public class UICanvas : MonoBehaviour
{
    public Text textPlayerLevel;
    public Text textTotalCoin;
    public Text textProgress;
    public Slider upgradeProgress;
    public GameObject offlinePanel;//离线奖励面板
    public Text offLineText;
    public Transform noconnectDialog;

    public void InitText()
    {
        textPlayerLevel.text = "等级" + GameManager.Instance.playerLevel;
        // Replaced by the English label unless SystemLanguage is true.
        if (!Util.SystemLanguage())
        {
            textPlayerLevel.text = "Lv" + GameManager.Instance.playerLevel;
        }
        SetPlayerText();
    }

    /// <summary>
    /// Coins and "curr / next" with the bar.
    /// </summary>
    public void SetPlayerText()
    {
        textTotalCoin.text = Util.Decimal2String((decimal)GameManager.Instance.totalCoin);
        textProgress.text = Util.Decimal2String((decimal)GameManager.Instance.currLevelCoin) + " / " + Util.Decimal2String((decimal)GameManager.Instance.nextLevelNeedCoin);
        upgradeProgress.minValue = 0;
        // The bar runs from 0 to this level's need and shows the same ratio as the "curr / next"
        // text.
        upgradeProgress.maxValue = GameManager.Instance.nextLevelNeedCoin;
        upgradeProgress.value = GameManager.Instance.currLevelCoin;
    }

    public void ShowOffline()
    {
        SetPlayerText();
        // Starts from scale zero so the pop-up grows with OutBack's overshoot each time.
        offlinePanel.transform.GetChild(0).localScale = Vector3.zero;
        offlinePanel.SetActive(true);
        offlinePanel.transform.GetChild(0).DOScale(1, 0.3f).SetEase(Ease.OutBack);
        SoundManager.Instance.PlaySound(21);
    }

    public void CloseOffline(Transform t)
    {
        SoundManager.Instance.PlaySound(17);
        var s = DOTween.Sequence();
        // The pressed button pulses to 1.1 and back in two 0.2 s yoyo loops; the panel hides only
        // after that, 0.4 s later.
        s.Append(t.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
        s.AppendCallback(() =>
        {
            // Reset for the next open, as ShowOffline also does.
            offlinePanel.transform.GetChild(0).localScale = Vector3.zero;
            offlinePanel.SetActive(false);
        });
    }

    public void CloseNoConnect(Transform t)
    {
        var s = DOTween.Sequence();
        s.Append(t.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
        s.AppendCallback(() =>
        {
            // Back to zero so the next open in ShowBuffDouble, which does not reset it, grows from
            // nothing.
            noconnectDialog.GetChild(0).localScale = Vector3.zero;
            noconnectDialog.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// 奖励挑战: spends one of today's attempts.
    /// </summary>
    public void ShowNormalTiaozhan()
    {
        // The attempt is spent and the flag set before the load, so both values are stored when
        // scene 1 starts again.
        PlayerPrefs.SetInt("tzTimes", PlayerPrefs.GetInt("tzTimes") - 1);
        PlayerPrefs.SetInt("isNormalTiaozhan", 1);
        GameObject.Find("UmengManager").GetComponent<UmengManager>().JiangliTiaozhanClick();
        // Scene 1 is the farm, which also holds both challenges.
        SceneManager.LoadScene(1);
    }

    /// <summary>
    /// 进阶挑战: open once this level's coins are earned.
    /// </summary>
    public void ShowTiaozhan()
    {
        // Below the need, the button does nothing.
        if (GameManager.Instance.currLevelCoin >= GameManager.Instance.nextLevelNeedCoin)
        {
            PlayerPrefs.SetInt("isTiaozhan", 1);
            GameObject.Find("UmengManager").GetComponent<UmengManager>().TiaozhanClick();
            SceneManager.LoadScene(1);
        }
    }

    public void ShowBuffDoublecoin()
    {
        ShowBuffDouble("coin");
    }

    public void ShowBuffDoubleprofit()
    {
        ShowBuffDouble("profit");
    }

    void ShowBuffDouble(string buffName)
    {
        // Stored even when offline; CSJManager reads it when the ad rewards.
        PlayerPrefs.SetString("scene", buffName);
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            // With no ad loaded, nothing is shown and no dialog opens.
            if (GameManager.Instance.csj.GetComponent<CSJManager>().rewardAd != null)
                GameManager.Instance.csj.GetComponent<CSJManager>().ShowRewardAd();
        }
        else
        {
            print("弹出无网络对话框");
            if (!Util.SystemLanguage())
            {
                // The English texts replace the Chinese ones made for the dialog. The paths are
                // the names given there.
                noconnectDialog.Find("NoNetBg/Text").GetComponent<Text>().text = "Network error";
                noconnectDialog.Find("NoNetBg/Text (1)").GetComponent<Text>().text = "Advertising load failed.Please try again later.";
                noconnectDialog.Find("NoNetBg/Text (2)").GetComponent<Text>().text = "Tips: Check whether the network is connected properly";
                noconnectDialog.Find("NoNetBg/BtnGo/Text").GetComponent<Text>().text = "OK";
            }
            noconnectDialog.gameObject.SetActive(true);
            noconnectDialog.GetChild(0).DOScale(1, 0.2f).SetEase(Ease.OutBack);
        }
    }
}
