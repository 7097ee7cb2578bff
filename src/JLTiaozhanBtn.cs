/*
 * Keeps a daily count of challenge attempts in the PlayerPrefs key "tzTimes" and shows it on the
 * attached button. Start compares the saved offline time with today and clears the daily claim
 * flags when the day has changed. It then sets up three one-shot per-frame watchers, each adding
 * one attempt when its claim flag is 0 and its condition holds. A click opens the challenge
 * through UICanvas while attempts remain, or otherwise opens a dialog marking which daily grants
 * were already claimed.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;

/// <summary>
/// 极限挑战专属
/// </summary>
public class JLTiaozhanBtn : MonoBehaviour
{
    /// <summary>
    /// Mirrors the "tzTimes" key; each grant re-reads the key before incrementing, so the stored
    /// value stays the source of the count.
    /// </summary>
    [HideInInspector]
    public int tzTimes;
    public System.DateTime dstTime;
    [HideInInspector]
    public int todayWatchTimes;
    public Transform dialog;//挑战面板


    Button btn;

    void Start()
    {
        btn = GetComponent<Button>();

        //先获取离线时间
        if (PlayerPrefs.GetString("offline", "") != "")
        {
            dstTime = DateTimeUtil.GetTime(PlayerPrefs.GetString("offline", ""));
        }
        else//第一次进游戏
        {
            // On a first launch dstTime is now, so neither the reset nor the login watcher fires;
            // one attempt is written directly and loginGet is set to 1 so the login grant counts
            // as taken.
            dstTime = System.DateTime.Now;
            tzTimes = 1;
            PlayerPrefs.SetInt("tzTimes", tzTimes);
            PlayerPrefs.SetInt("loginGet", 1);
        }

        //跨天重置相关数据
        if (dstTime.Date < System.DateTime.Now.Date)
        {
            // A saved time from an earlier calendar day zeroes every daily flag and counter; e.g.
            // a save from yesterday with tzTimes 2 drops to 0 here, then the login watcher lifts
            // it to 1.
            PlayerPrefs.SetInt("loginGet", 0);
            PlayerPrefs.SetInt("watchget", 0);
            PlayerPrefs.SetInt("tzget", 0);
            PlayerPrefs.SetInt("tzTimes", 0);
            PlayerPrefs.SetInt("todayWatchTimes", 0);
            PlayerPrefs.SetInt("firstTzSuccess", 0);
        }

        //登陆领取挑战次数
        Observable.EveryUpdate().First(_ => ((dstTime.Date < System.DateTime.Now.Date) && (PlayerPrefs.GetInt("loginGet", 0) == 0))).Subscribe(
          _ =>
          {
              // First completes after one emission, so each watcher grants at most once per Start;
              // loginGet = 1 keeps this condition false on later launches until a reset clears it.
              PlayerPrefs.SetInt("loginGet", 1);
              tzTimes = PlayerPrefs.GetInt("tzTimes");
              tzTimes++;
              PlayerPrefs.SetInt("tzTimes", tzTimes);
              SetText();
          }
        ).AddTo(this);


        //今日看完视频领取挑战次数
        Observable.EveryUpdate().First(_ => ((PlayerPrefs.GetInt("watchget", 0) == 0) && PlayerPrefs.GetInt("todayWatchTimes") == 3)).Subscribe(
            _ =>
            {
                // The condition needs todayWatchTimes to equal 3 exactly while watchget is still
                // 0.
                PlayerPrefs.SetInt("watchget", 1);
                tzTimes = PlayerPrefs.GetInt("tzTimes");
                tzTimes++;
                PlayerPrefs.SetInt("tzTimes", tzTimes);
                SetText();
            }
        ).AddTo(this);


        //新手教程领取挑战次数
        Observable.EveryUpdate().First(_ => (PlayerPrefs.GetInt("tzget", 0) == 0 && PlayerPrefs.GetInt("firstTzSuccess", 0) == 1)).Subscribe(
           _ =>
           {
               // firstTzSuccess and tzget are both cleared on a day change.
               PlayerPrefs.SetInt("tzget", 1);
               tzTimes = PlayerPrefs.GetInt("tzTimes");
               tzTimes++;
               PlayerPrefs.SetInt("tzTimes", tzTimes);
               SetText();
           }
        ).AddTo(this);


        Init();

    }

    private void SetText()
    {
        // Shows the in-memory count over a fixed 3, e.g. "1/3".
        btn.GetComponentInChildren<Text>().text = tzTimes + "/" + 3;
    }

    public void Init()
    {
        tzTimes = PlayerPrefs.GetInt("tzTimes");
        SetText();

    }


    public void GotoNormalTiaozhan()
    {
        // The button stays disabled through the bounce (0.8 scale for 0.15 s and back), so
        // repeated taps cannot queue extra openings; the check below reads the stored key, not the
        // field.
        btn.interactable = false;
        SoundManager.Instance.PlaySound(17, null);
        Sequence flip = DOTween.Sequence();
        flip.Append(transform.DOScale(0.8f, 0.15f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
        flip.AppendCallback(() =>
        {
            btn.interactable = true;
            if (PlayerPrefs.GetInt("tzTimes") > 0)
            {
                GameManager.Instance.uiCanvas.GetComponent<UICanvas>().ShowNormalTiaozhan();
            }
            else
            {
                if (PlayerPrefs.GetInt("watchget", 0) == 1)
                {
                    // Each claimed grant row is dimmed to alpha 120 of 255 and shows its marker:
                    // Text1 for the video grant, Text2 for login, Text3 for the tutorial grant.
                    Color32 a1 = dialog.Find("Bg/Items/Text1").GetComponent<Text>().color;
                    a1.a = 120;
                    dialog.Find("Bg/Items/Text1").GetComponent<Text>().color = a1;
                    dialog.Find("Bg/Items/Text1/Image").gameObject.SetActive(true);
                }
                if (PlayerPrefs.GetInt("loginGet", 0) == 1)
                {
                    Color32 a2 = dialog.Find("Bg/Items/Text2").GetComponent<Text>().color;
                    a2.a = 120;
                    dialog.Find("Bg/Items/Text2").GetComponent<Text>().color = a2;
                    dialog.Find("Bg/Items/Text2/Image").gameObject.SetActive(true);
                }
                if (PlayerPrefs.GetInt("tzget", 0) == 1)
                {
                    Color32 a3 = dialog.Find("Bg/Items/Text3").GetComponent<Text>().color;
                    a3.a = 120;
                    dialog.Find("Bg/Items/Text3").GetComponent<Text>().color = a3;
                    dialog.Find("Bg/Items/Text3/Image").gameObject.SetActive(true);
                }
                if (PlayerPrefs.GetInt("watchget", 0) == 1 && PlayerPrefs.GetInt("loginGet", 0) == 1 && PlayerPrefs.GetInt("tzget", 0) == 1)
                {
                    dialog.Find("Bg/ContentText").GetComponent<Text>().text = "次数领完了，等明天再来吧！";
                }
                // Bg starts at zero scale and pops to full size with OutBack over 0.3 s.
                dialog.Find("Bg").localScale = Vector3.zero;
                dialog.gameObject.SetActive(true);
                dialog.Find("Bg").DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
            }
        });
    }

    /// <summary>
    /// 关闭面板的时候播放动效并关闭面板
    /// </summary>
    /// <param name="target"></param>
    public void CloseDialog(Transform target)
    {
        target.GetComponent<Button>().interactable = false;
        SoundManager.Instance.PlaySound(17, null);
        Sequence flip = DOTween.Sequence();
        flip.Append(target.DOScale(1.1f, 0.15f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
        flip.AppendCallback(() =>
        {
            // Resetting Bg to zero matches the zero start used when the dialog opens.
            dialog.Find("Bg").localScale = Vector3.zero;
            dialog.gameObject.SetActive(false);
            target.GetComponent<Button>().interactable = true;
        });
    }

    /// <summary>
    /// 只在无次数时，领取挑战次数面板点击关闭按钮的时候直接调用关闭面板
    /// </summary>
    public void JLPanelClickClose()
    {
        // Same close as CloseDialog, but immediate, with no sound or bounce.
        dialog.Find("Bg").localScale = Vector3.zero;
        dialog.gameObject.SetActive(false);
    }
}
