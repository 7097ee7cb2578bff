/*
 * Drives one sprite's button, its info panel and its work timer, storing every persistent value in
 * PlayerPrefs under keys built from spriteName plus a suffix (locked, state, second, sensibility).
 * A state of 1 means the sprite is working and second holds its remaining seconds. A state of 0
 * means resting, and during rest a light image pulses now and then through IPlayLight.
 * UnlockSprite and WorkSprite set flag and show a reward ad; a per-frame UniRx observer made in
 * Init waits for state to become 1 while flag is set, then sends WatchVideoSuccessFor, which
 * starts CountDown and closes the panel. On start, Init subtracts the offline time from the
 * remaining seconds and sets flag, so a working timer resumes through the same path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UniRx;
public class SpriteController : MonoBehaviour
{
    /// <summary>
    /// Prefix for every PlayerPrefs key this component reads or writes, so each sprite instance
    /// keeps its own locked, state, second and sensibility values.
    /// </summary>
    public string spriteName;
    public Transform closeBtn;
    public Transform panel;
    public GameObject spriteObj;
    /// <summary>
    /// Set by UnlockSprite, WorkSprite, or Init when an offline timer still has time left. The
    /// working observer clears it as soon as state is 1, so WatchVideoSuccessFor is sent once each
    /// time it is set.
    /// </summary>
    bool flag;
    public Image lightImage;
    /// <summary>
    /// True while a light cycle is in progress; the resting observer only restarts IPlayLight when
    /// this is false.
    /// </summary>
    public bool isPlay;
    public Transform bg;
    public Transform workbg;
    public Text countDownText;
    /// <summary>
    /// Looping light tween created by IPlayLight; the working observer kills it when the sprite
    /// starts working.
    /// </summary>
    Tween t;
    private void Start()
    {
        // Both values of the locked key show the CountDown object; 0 also shows the Image child,
        // which WatchVideoSuccessFor hides again.
        if (PlayerPrefs.GetInt(spriteName + "locked", 0) == 1)
        {
            transform.Find("CountDown").gameObject.SetActive(true);
        }
        else if (PlayerPrefs.GetInt(spriteName + "locked", 0) == 0)
        {
            transform.Find("CountDown").gameObject.SetActive(true);
            transform.Find("Image").gameObject.SetActive(true);
        }
        Init();
    }
    void Init()
    {
        // Skipped when flag is already set, so a pending ad result is not overwritten by the
        // offline adjustment.
        if (PlayerPrefs.GetInt(spriteName + "state", 0) == 1 && !flag)
        {
            // The offline key holds a saved timestamp parsed by DateTimeUtil.GetTime; an empty
            // value leaves the stored seconds untouched.
            string info = PlayerPrefs.GetString("offline", "");
            if (info != "")
            {
                DateTime prevTime = DateTimeUtil.GetTime(info);
                DateTime currTime = DateTime.Now;                
                TimeSpan ts = currTime - prevTime;
                // Resets to resting when the elapsed time is over the remaining seconds. Otherwise
                // the elapsed time is subtracted: 600 s left and 200 s elapsed stores 400.
                if (ts.TotalSeconds > PlayerPrefs.GetInt(spriteName + "second", 0))
                {
                    flag = false;
                    PlayerPrefs.SetInt(spriteName + "state", 0);
                    PlayerPrefs.SetInt(spriteName + "second", 0);
                }
                else
                {
                    // Setting flag lets the working observer below fire on its first frame and
                    // restart CountDown from the reduced value, 400 in the example above.
                    flag = true;
                    PlayerPrefs.SetInt(spriteName + "second", (int)(PlayerPrefs.GetInt(spriteName + "second", 0) - ts.TotalSeconds));                                                          
                }
            }
        }
        else if (PlayerPrefs.GetInt(spriteName + "state", 0) == 0)
        {
            // Resting label; the Chinese text is replaced by English when Util.SystemLanguage()
            // returns false.
            transform.Find("CountDown/Text").GetComponent<Text>().text = "休息中";
            if (!Util.SystemLanguage())
                transform.Find("CountDown/Text").GetComponent<Text>().text = "Resting";

        }
        
        // Runs after the resting label, so at start a sprite whose locked value is 0 shows the
        // not-unlocked text whatever its state.
        if(PlayerPrefs.GetInt(spriteName + "locked", 0) == 0)
        {
            transform.Find("CountDown/Text").GetComponent<Text>().text = "未解锁";
        }
        // Working observer: once state is 1 while flag is set, it clears flag first so it does not
        // fire again next frame, stops the light tween, makes the light transparent and calls
        // WatchVideoSuccessFor through SendMessage.
        Observable.EveryUpdate().Where(_ => flag && PlayerPrefs.GetInt(spriteName + "state", 0) == 1).Subscribe(_ =>
        {
            flag = false;
            t.Pause();
            t.Kill();
            Color32 s = Color.white;
            s.a = 0;
            lightImage.color = s;
            SendMessage("WatchVideoSuccessFor");
        }).AddTo(this);
        // Resting observer: whenever state is 0 and no light cycle is running, it marks one as
        // running and restarts IPlayLight. StopPlay first stops any earlier instance, so only one
        // runs.
        Observable.EveryUpdate().Where(_ => PlayerPrefs.GetInt(spriteName + "state", 0) == 0 && !isPlay).Subscribe(_ => {
            
            isPlay = true;
            StopPlay();
            StartCoroutine("IPlayLight");
        }).AddTo(this);
    }
    /// <summary>
    /// StopCoroutine with a string only reaches coroutines started by the same name, so IPlayLight
    /// must always be started through StartCoroutine("IPlayLight").
    /// </summary>
    public void StopPlay()
    {
        StopCoroutine("IPlayLight");
        lightImage.DOColor(new Color32(255,255,255,0), 1);
    }
    /// <summary>
    /// Waits 30 real-time seconds, then pulses the light: 12 yoyo loops of 1 s take 12 s, which
    /// matches the 12 s wait before the fade-out. Realtime waits ignore Time.timeScale.
    /// </summary>
    IEnumerator IPlayLight()
    {
        while (true)
        {
            yield return new WaitForSecondsRealtime(30);
            t = lightImage.DOColor(new Color32(255, 255, 255, 255), 1).SetEase(Ease.Linear).SetLoops(12, LoopType.Yoyo);
            yield return new WaitForSecondsRealtime(12);
            lightImage.DOColor(new Color32(255, 255, 255, 0), 1);
            // While state is still 0, clearing isPlay lets the resting observer restart the cycle
            // on the next frame, and its StopPlay call ends this instance.
            isPlay = false;
        }
    }
    /// <summary>
    /// Per-second work timer. Each tick rereads second so that other writers of the key are
    /// honoured, shows the value before decrementing it, and stores the result. With second at 2 it
    /// shows 2 and stores 1, then shows 1 and stores 0, then shows 0, reaches -1 and switches to
    /// resting. The loop condition comes only from the starting value, so nothing runs when second
    /// starts at 0.
    /// </summary>
    IEnumerator CountDown()
    {
        spriteObj.SetActive(true);
        int timer = PlayerPrefs.GetInt(spriteName + "second", 0);
        bool flag = timer > 0;
        while (flag)
        {
            timer = PlayerPrefs.GetInt(spriteName + "second", 0);
            timer-=1;
            // Drops the first three characters of the formatted time before display.
            transform.Find("CountDown/Text").GetComponent<Text>().text = DateTimeUtil.ParseTimeSeconds(PlayerPrefs.GetInt(spriteName + "second", 0), 0).Substring(3);
            if (timer < 0)
            {
                // Timer expired: reset the seconds, show the resting label, and set state 0 so the
                // resting observer starts the light again; spriteObj is hidden.
                PlayerPrefs.SetInt(spriteName + "second", 0);
                transform.Find("CountDown/Text").GetComponent<Text>().text = "休息中";
                if (!Util.SystemLanguage())
                    transform.Find("CountDown/Text").GetComponent<Text>().text = "Resting";
                PlayerPrefs.SetInt(spriteName + "state", 0);
                spriteObj.SetActive(false);
                StopCoroutine("CountDown");
            }
            PlayerPrefs.SetInt(spriteName + "second", timer);
            yield return new WaitForSecondsRealtime(1);
        }
    }
    /// <summary>
    /// Mirrors the remaining seconds into the panel's countDownText once per second. It writes back
    /// the value it read without decrementing it, so the text changes only as CountDown or other
    /// code updates the second key.
    /// </summary>
    IEnumerator TimePickCountDown()
    {
        int timer = PlayerPrefs.GetInt(spriteName + "second", 0);
        bool flag = timer > 0;
        while (flag)
        {
            timer = PlayerPrefs.GetInt(spriteName + "second", 0);
            countDownText.text = DateTimeUtil.ParseTimeSeconds(PlayerPrefs.GetInt(spriteName + "second", 0), 0);
            if (timer < 0)
            {
                PlayerPrefs.SetInt(spriteName + "second", 0);
                countDownText.text = "00:00:00";
                PlayerPrefs.SetInt(spriteName + "state", 0);
                spriteObj.SetActive(false);
                StopCoroutine("TimePickCountDown");
            }
            PlayerPrefs.SetInt(spriteName + "second", timer);
            yield return new WaitForSecondsRealtime(1);
        }
    }
    /// <summary>
    /// Starts the ad flow that leads to a work period, setting flag first so the working observer
    /// reacts once state turns 1. With a network it shows the reward ad only when CSJManager's
    /// rewardAd is not null, and otherwise does nothing further. Without a network it fills the
    /// no-connection dialog with English text when Util.SystemLanguage() is false and scales it in.
    /// </summary>
    public void UnlockSprite()
    {
        flag = true;
        workbg.Find("UnlockBtn").DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo);
        SoundManager.Instance.PlaySound(17);
        // Records under the shared scene key which sprite requested the ad.
        PlayerPrefs.SetString("scene", spriteName);
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (GameManager.Instance.csj.GetComponent<CSJManager>().rewardAd != null)
                GameManager.Instance.csj.GetComponent<CSJManager>().ShowRewardAd();
        }
        else
        {
            print("弹出无网络对话框");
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
    /// <summary>
    /// Same flow as UnlockSprite; only the button that bounces differs.
    /// </summary>
    public void WorkSprite()
    {
        flag = true;
        workbg.Find("WorkBtn").DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo);
        SoundManager.Instance.PlaySound(17);
        PlayerPrefs.SetString("scene", spriteName);
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (GameManager.Instance.csj.GetComponent<CSJManager>().rewardAd != null)
                GameManager.Instance.csj.GetComponent<CSJManager>().ShowRewardAd();
        }
        else
        {
            print("弹出无网络对话框");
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
    /// <summary>
    /// Stopping CountDown before starting it keeps a single timer running; two copies would each
    /// decrement second, dropping it by two per second. Closing through closeBtn also plays that
    /// button's bounce and click sound.
    /// </summary>
    public void WatchVideoSuccessFor()//看视频成功调用
    {                                        
        transform.Find("Image").gameObject.SetActive(false);        
        StopCoroutine("IPlayLight");
        StopCoroutine("CountDown");
        StartCoroutine("CountDown");
        ClosePanel(closeBtn);        
    }
    public void OpenPanel()
    {
        // The button stays disabled until the 0.4 s bounce (0.2 s out, 0.2 s back) finishes and
        // the callback re-enables it, which blocks repeated opens.
        GetComponent<Button>().interactable = false;
        SoundManager.Instance.PlaySound(17);
        Sequence sequence = DOTween.Sequence();
        sequence.Append(transform.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
        sequence.AppendCallback(delegate ()
        {
            // A locked value of 1 opens the work view with bonus text, sensibility marks and a
            // live countdown; 0 opens the unlock view. Each view scales in from zero.
            if (PlayerPrefs.GetInt(spriteName + "locked", 0) == 1)
            {
                workbg.localScale = Vector3.zero;
                bg.gameObject.SetActive(false);
                workbg.gameObject.SetActive(true);
                panel.gameObject.SetActive(true);
                workbg.DOScale(1, 0.3f).SetEase(Ease.OutBack);
                if (spriteName == "offline")
                {
                    // Bonus = 6 + (level − 1) × 8, with level defaulting to 1: level 1 gives 6%,
                    // level 3 gives 22%.
                    workbg.Find("PriceText").GetComponent<Text>().text = "离线收益+" + (6 + (PlayerPrefs.GetInt(spriteName + "sensibility", 1) - 1) * 8) + "%";
                    if (!Util.SystemLanguage())
                    {
                        workbg.Find("PriceText").GetComponent<Text>().text = "Offline reward+" + (6 + (PlayerPrefs.GetInt(spriteName + "sensibility", 1) - 1) * 8) + "%";
                    }
                }
                else if (spriteName == "moreoutput")
                {
                    workbg.Find("PriceText").GetComponent<Text>().text = "出售价格+" + (6 + (PlayerPrefs.GetInt(spriteName + "sensibility", 1) - 1) * 8) + "%";
                    if (!Util.SystemLanguage())
                    {
                        workbg.Find("PriceText").GetComponent<Text>().text = "Sale price+" + (6 + (PlayerPrefs.GetInt(spriteName + "sensibility", 1) - 1) * 8) + "%";
                    }
                }
                else if (spriteName == "doubleoutput")
                {
                    workbg.Find("PriceText").GetComponent<Text>().text = "双倍采集概率+" + (6 + (PlayerPrefs.GetInt(spriteName + "sensibility", 1) - 1) * 8) + "%";
                    if (!Util.SystemLanguage())
                    {
                        workbg.Find("PriceText").GetComponent<Text>().text = "Double pick+" + (6 + (PlayerPrefs.GetInt(spriteName + "sensibility", 1) - 1) * 8) + "%";
                    }
                }
                // Turns on the first level children of SensibilityRoot, e.g. level 3 turns on
                // children 0 to 2; none are turned off here.
                for (int i = 0; i < PlayerPrefs.GetInt(spriteName + "sensibility", 1); i++)
                {
                    workbg.Find("SensibilityRoot").GetChild(i).gameObject.SetActive(true);
                }
                // Restarting by name keeps a single panel countdown running even when the panel is
                // opened repeatedly.
                StopCoroutine("TimePickCountDown");
                StartCoroutine("TimePickCountDown");
            }
            else if (PlayerPrefs.GetInt(spriteName + "locked", 0) == 0)
            {
                bg.localScale = Vector3.zero;
                bg.gameObject.SetActive(true);
                workbg.gameObject.SetActive(false);
                panel.gameObject.SetActive(true);
                bg.DOScale(1, 0.3f).SetEase(Ease.OutBack);
            }            
            GetComponent<Button>().interactable = true;
        });
        
    }
    /// <summary>
    /// Bounces and disables the given button, then hides the panel and zeroes both view scales so
    /// that OpenPanel's scale-in starts from zero next time.
    /// </summary>
    public void ClosePanel(Transform target)
    {        
        target.GetComponent<Button>().interactable = false;
        SoundManager.Instance.PlaySound(17);
        Sequence sequence = DOTween.Sequence();
        sequence.Append(target.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
        sequence.AppendCallback(delegate ()
        {
            bg.localScale = Vector3.zero;            
            workbg.localScale = Vector3.zero;
            panel.gameObject.SetActive(false);
            target.GetComponent<Button>().interactable = true;
        });
    }
    /// <summary>
    /// Closes at once, without the bounce or sound of ClosePanel, leaving both scales at zero in
    /// the same way.
    /// </summary>
    public void SpritePanelClickClose()
    {
        bg.localScale = Vector3.zero;
        workbg.localScale = Vector3.zero;
        panel.gameObject.SetActive(false);      
    }
}
