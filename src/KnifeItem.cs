/*
 * One entry in the knife selection list, with its state (locked, unlocked or in use) stored per
 * index under "knifeIndex{n}state". Start loads that state and starts per-frame watchers that
 * redraw the entry and its progress text. Depending on getType, it also starts one one-shot
 * watcher that marks the knife unlocked once player level, video-watch count or challenge-success
 * count reaches this item's threshold. Selecting or buying a knife demotes whichever sibling is in
 * use, stores the new state and currKnifeIndex, and swaps the GameManager knife sprite.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UniRx;

public class KnifeItem : MonoBehaviour
{
    public int knifeIndex;
    public GameObject lockObj;
    public GameObject unLockObj;
    public GameObject lockIcon;
    public KnifeState state;
    public GetType getType;
    public Image icon;
    public Text text;
    public int getLevel;
    public int watchVideoTimes;
    public int jltzTimes;

    void Start()
    {
        // Stored values 0, 1 and 2 map to LOCK, UNLOCK and USING; any other value leaves state at
        // its serialized value.
        if (PlayerPrefs.GetInt("knifeIndex" + knifeIndex + "state", 0) == 0)
        {
            state = KnifeState.LOCK;
        }
        else if (PlayerPrefs.GetInt("knifeIndex" + knifeIndex + "state", 0) == 1)
        {
            state = KnifeState.UNLOCK;
        }
        else if (PlayerPrefs.GetInt("knifeIndex" + knifeIndex + "state", 0) == 2)
        {
            state = KnifeState.USING;
        }
        CheckState();
        //监听道具状态是否达到解锁要求
        if (getType == global::GetType.LV)
        {
            Observable.EveryUpdate().First(_ => (PlayerPrefs.GetInt("playerLevel", 0) >= getLevel && PlayerPrefs.GetInt("knifeIndex" + knifeIndex + "state", 0) == 0)).Subscribe(
           _ =>
           {
               // Only the in-memory state changes here; the stored key stays 0 until the knife is
               // selected. The condition requires a stored 0, so a knife already saved as unlocked
               // or in use skips this.
               state = KnifeState.UNLOCK;
           }
            ).AddTo(this);
        }
        else if (getType == global::GetType.WATCHVIDEO)
        {
            Observable.EveryUpdate().First(_ => (PlayerPrefs.GetInt("knifeWatch", 0) >= watchVideoTimes && PlayerPrefs.GetInt("knifeIndex" + knifeIndex + "state", 0) == 0)).Subscribe(
            _ =>
            {
                state = KnifeState.UNLOCK;
            }
            ).AddTo(this);
        }
        else if (getType == global::GetType.COIN)
        {

        }
        else if (getType == global::GetType.JLTZ)
        {
            // JLTZ knives unlock once the stored jltzTimes count reaches this item's jltzTimes;
            // COIN knives get no watcher and leave LOCK only through BuyByCoin.
            Observable.EveryUpdate().First(_ => (PlayerPrefs.GetInt("jltzTimes", 0) >= jltzTimes && PlayerPrefs.GetInt("knifeIndex" + knifeIndex + "state", 0) == 0)).Subscribe(
            _ =>
            {
                state = KnifeState.UNLOCK;
            }
            ).AddTo(this);
        }
    }

    /// <summary>
    /// 监听状态
    /// </summary>
    private void CheckState()
    {
        // Each of these watchers re-applies its state's visuals on every frame where that state
        // holds, so code that only assigns state, such as the unlock watchers or the sibling
        // demotion, gets redrawn on the next frame.
        Observable.EveryUpdate().Where(_ => (state == KnifeState.LOCK)).Subscribe(
           _ =>
           {
               SetLock();
           }
            ).AddTo(this);
        Observable.EveryUpdate().Where(_ => (state == KnifeState.USING)).Subscribe(
           _ =>
           {
               SetUsing();
           }
            ).AddTo(this);
        Observable.EveryUpdate().Where(_ => (state == KnifeState.UNLOCK)).Subscribe(
           _ =>
           {
               SetUnlock();
           }
            ).AddTo(this);
        Observable.EveryUpdate().Where(_ => (getType == global::GetType.WATCHVIDEO)).Subscribe(
           _ =>
           {
               // Progress label, e.g. 2 of 5 videos watched shows "2/5".
               text.text = PlayerPrefs.GetInt("knifeWatch", 0) + "/" + watchVideoTimes;
           }
            ).AddTo(this);
        Observable.EveryUpdate().Where(_ => (getType == global::GetType.JLTZ)).Subscribe(
          _ =>
          {
              // Shows the stored challenge-success count over a fixed 10.
              text.text = PlayerPrefs.GetInt("jltzTimes", 0) + "/" + "10\n奖励挑战成功";
          }
           ).AddTo(this);

    }

    /// <summary>
    /// 重置为没达到购买条件时的状态
    /// </summary>
    private void SetLock()
    {
        // Locked look: lock overlay and lock icon shown, knife icon tinted black, the in-use
        // marker child "Image" hidden.
        state = KnifeState.LOCK;
        lockObj.SetActive(true);
        unLockObj.SetActive(false);
        lockIcon.SetActive(true);
        icon.color = Color.black;
        transform.Find("Image").gameObject.SetActive(false);
    }
    /// <summary>
    ///重置为已满足购买条件，但没花钱购买或装备的状态
    /// </summary>
    private void SetUnlock()
    {
        // Unlocked look: the owned label is shown, the marker is hidden, and the icon is in full
        // color.
        state = KnifeState.UNLOCK;
        lockObj.SetActive(false);
        unLockObj.SetActive(true);
        lockIcon.SetActive(false);
        unLockObj.GetComponent<Text>().text = "已获得";
        unLockObj.gameObject.SetActive(true);
        transform.Find("Image").gameObject.SetActive(false);
        icon.color = Color.white;
    }
    /// <summary>
    /// 重置为已装备或新装备刀的状态
    /// </summary>
    private void SetUsing()
    {
        // In-use look: the owned label is hidden, the marker child "Image" is shown, and the icon
        // is in full color.
        state = KnifeState.USING;
        lockObj.SetActive(false);
        unLockObj.SetActive(true);
        lockIcon.SetActive(false);
        unLockObj.gameObject.SetActive(false);
        transform.Find("Image").gameObject.SetActive(true);
        icon.color = Color.white;
    }

    /// <summary>
    /// 点击选择刀子按钮执行的逻辑
    /// </summary>
    public void SelectKnife()
    {
        // Locked entries ignore taps; the button stays disabled through the 0.2 s out-and-back
        // bounce.
        if (state != KnifeState.LOCK)
        {
            GetComponent<Button>().interactable = false;
            SoundManager.Instance.PlaySound(17, null);
            transform.localScale = Vector3.one;
            Sequence flip = DOTween.Sequence();
            flip.Append(transform.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
            flip.AppendCallback(() =>
            {
                // Every child of the parent is expected to carry a KnifeItem; each sibling in
                // USING is demoted and saved as UNLOCK, so only this entry remains in use.
                foreach (Transform child in transform.parent)
                {
                    if (child.GetComponent<KnifeItem>().state == KnifeState.USING)
                    {
                        child.GetComponent<KnifeItem>().state = KnifeState.UNLOCK;
                        PlayerPrefs.SetInt("knifeIndex" + child.GetComponent<KnifeItem>().knifeIndex + "state", (int)KnifeState.UNLOCK);
                    }
                }
                state = KnifeState.USING;
                PlayerPrefs.SetInt("knifeIndex" + knifeIndex + "state", (int)KnifeState.USING);
                PlayerPrefs.SetInt("currKnifeIndex", knifeIndex);
                // knifeSpriteList is indexed by knifeIndex, so the index must fall within that
                // list.
                GameManager.Instance.knife.GetComponent<Image>().sprite = GameManager.Instance.knifeSpriteList[knifeIndex];
                GetComponent<Button>().interactable = true;
            });
        }
    }

    /// <summary>
    /// 激励视频
    /// </summary>
    public void WatchVideo()
    {
        if (state == KnifeState.LOCK)
        {
            {
                if (Application.internetReachability != NetworkReachability.NotReachable)
                {
                    // "scene" is set to "knifewatch" before the ad is requested; the ad is shown
                    // only when CSJManager holds a non-null rewardAd, and otherwise nothing
                    // happens.
                    PlayerPrefs.SetString("scene", "knifewatch");
                    if (GameManager.Instance.csj.GetComponent<CSJManager>().rewardAd != null)
                    {
                        GameManager.Instance.csj.GetComponent<CSJManager>().ShowRewardAd();
                    }
                }
                else
                {
                    print("弹出无网络对话框");
                    // When Util.SystemLanguage() returns false, the dialog texts are replaced with
                    // English before the dialog is shown and scaled in with OutBack.
                    if (!Util.SystemLanguage())
                    {
                        GameManager.Instance.uiCanvas.GetComponent<UICanvas>().noconnectDialog.transform.Find("NoNetBg/Text").GetComponent<Text>().text = "Network error";
                        GameManager.Instance.uiCanvas.GetComponent<UICanvas>().noconnectDialog.transform.Find("NoNetBg/Text (1)").GetComponent<Text>().text = "Advertising load failed.Please try again later.";
                        GameManager.Instance.uiCanvas.GetComponent<UICanvas>().noconnectDialog.transform.Find("NoNetBg/Text (2)").GetComponent<Text>().text = "Tips: Check whether the network is connected properly";
                        GameManager.Instance.uiCanvas.GetComponent<UICanvas>().noconnectDialog.transform.Find("NoNetBg/BtnGo/Text").GetComponent<Text>().text = "OK";
                    }
                    GameManager.Instance.uiCanvas.GetComponent<UICanvas>().noconnectDialog.gameObject.SetActive(true);
                    GameManager.Instance.uiCanvas.GetComponent<UICanvas>().noconnectDialog.GetChild(0).DOScale(1, 0.2f).SetEase(Ease.OutBack);
                }
            }
        }
    }

    /// <summary>
    /// 金币购买
    /// </summary>
    public void BuyByCoin()
    {
        if (state == KnifeState.LOCK)
        {
            // Fixed price of 1e10 coins; e.g. a balance of 1.5e10 drops to 5e9, is saved as a
            // float and the player text is refreshed, and then the same swap as in SelectKnife
            // runs.
            if (GameManager.Instance.totalCoin >= 10000000000f)
            {
                GameManager.Instance.totalCoin -= 10000000000f;
                PlayerPrefs.SetFloat("totalCoin", GameManager.Instance.totalCoin);
                GameManager.Instance.uiCanvas.GetComponent<UICanvas>().SetPlayerText();
                foreach (Transform child in transform.parent)
                {
                    if (child.GetComponent<KnifeItem>().state == KnifeState.USING)
                    {
                        child.GetComponent<KnifeItem>().state = KnifeState.UNLOCK;
                        PlayerPrefs.SetInt("knifeIndex" + child.GetComponent<KnifeItem>().knifeIndex + "state", (int)KnifeState.UNLOCK);
                    }
                }
                state = KnifeState.USING;
                PlayerPrefs.SetInt("knifeIndex" + knifeIndex + "state", (int)KnifeState.USING);
                PlayerPrefs.SetInt("currKnifeIndex", knifeIndex);
                GameManager.Instance.knife.GetComponent<Image>().sprite = GameManager.Instance.knifeSpriteList[knifeIndex];
            }
        }
    }
}
