/*
 * Runs a timed swipe challenge screen with two modes, a reward challenge and an advancement
 * challenge, along with the result dialogs that follow each round. An Init method sizes the
 * progress and time sliders, then starts CountTime through UniRx. When that coroutine ends, the
 * subscriber compares the progress slider to its maximum and opens the matching success or fail
 * panel. The button handlers on those panels write coin, level and flag values to PlayerPrefs and
 * then load scene 1. The PlayerPrefs flags isTiaozhan and isNormalTiaozhan are shared state:
 * CountTime and StartSceneClick read them, and each handler that loads scene 1 clears them first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TiaozhanCanvas : MonoBehaviour
{
    /// <summary>
    /// Sound IDs passed to SoundManager.PlaySound for win, fail, button press and coin payout.
    /// </summary>
    private const int WinSound = 15;
    private const int FailSound = 16;
    private const int ButtonSound = 17;
    private const int CoinSound = 21;

    /// <summary>
    /// Deadline of the running round, which CountTime sets 15 or 30 seconds after its 3-2-1
    /// countdown; the time slider shows dstTime minus now in milliseconds.
    /// </summary>
    private DateTime dstTime;
    private DateTime nowTime;

    public GameObject topPanel;

    /// <summary>
    /// Its maximum is the coin target set by the Init methods, and its value follows
    /// GameManager.currLevelCoin through SetText; a round succeeds when value reaches maxValue.
    /// </summary>
    public Slider upgradeProgress;

    public Text textProgress;

    /// <summary>
    /// Counts down in milliseconds from 15000 or 30000; CountTime writes the remaining time every
    /// frame.
    /// </summary>
    public Slider timeProgress;

    public GameObject successPanel;
    public GameObject failPanel;
    public GameObject textTips;
    public ToggleGroup spriteToggleGroup;
    public GameObject textCurrLv;
    public GameObject textNextLv;
    public GameObject normalSuccessPanel;
    public GameObject normalFialPanel;

    public Text normalFialCoinText;

    public Text normalSuccessCoinText;

    public Transform noconnectDialog;

    /// <summary>
    /// Set when the advancement round ends. GotoStartScene applies the level-up through
    /// TiaozhanSuccess only when this is true.
    /// </summary>
    private bool jinjieSuccess;

    private bool jlSuccess;

    public Text redText;

    public Text greenText;

    public Text yellowText;

    /// <summary>
    /// Each holds one child per sensibility level, and InitSpriteInfo shows them. The parent
    /// carries the Toggle plus the Icon, Background, FullText and Label children, which the code
    /// finds by name.
    /// </summary>
    public Transform redT;

    public Transform greenT;

    public Transform yellowT;

    /// <summary>
    /// True from the end of an Init method until the CountTime coroutine finishes.
    /// </summary>
    public bool canPlay;

    /// <summary>
    /// Shows the 3, 2, 1 countdown before play starts.
    /// </summary>
    public Text countText;
    #region 进度条相关

    /// <summary>
    /// At full progress, the "100.00%" written by SetText is replaced by "100%"; otherwise only
    /// SetText runs.
    /// </summary>
    public void UpgradeProgressChange()
    {
        if (upgradeProgress.value == upgradeProgress.maxValue)
        {
            SetText();
            textProgress.text = "100%";
            StopCoroutine("CountDown");
        }
        else
        {
            SetText();
        }
    }

    /// <summary>
    /// The percentage is formatted from the slider value held when the call begins, and only
    /// afterwards is the value replaced by GameManager.Instance.currLevelCoin. For example, a value
    /// of 130.65 against a max of 261.3 gives "50.00%". Unity's Slider clamps the assigned value to
    /// its min and max.
    /// </summary>
    public void SetText()
    {
        textProgress.text = (upgradeProgress.value / upgradeProgress.maxValue * 100).ToString("F2") + "%";
        upgradeProgress.value = GameManager.Instance.currLevelCoin;
    }

    #endregion

    #region 初始化

    /// <summary>
    /// Only for the five device model strings listed does the top panel move to anchored y -200;
    /// the duration of 0 makes the tween apply at once.
    /// </summary>
    private void SetTopPanel()
    {
        var systemInfo = SystemInfo.deviceModel;
        if (systemInfo.Equals("iPhone10,3") || systemInfo.Equals("iPhone10,6") ||
            systemInfo.Equals("iPhone11,8") || systemInfo.Equals("iPhone11,2") || systemInfo.Equals("iPhone11,6"))
            topPanel.GetComponent<RectTransform>().DOAnchorPosY(-200, 0);
    }

    /// <summary>
    /// Places the top panel, swaps in English labels when Util.SystemLanguage() returns false, and
    /// arms a one-time press watcher.
    /// </summary>
    private void Start()
    {
        SetTopPanel();

        if (!Util.SystemLanguage())
        {
            textTips.GetComponent<Text>().text = "Sliding Screen Begins Challenge";
            topPanel.transform.Find("BtnStop/Text").GetComponent<Text>().text = "Stop";
        }

        // First completes the stream after the first frame that has a mouse press or a single
        // beginning touch, so the subscriber runs once per screen.
        Observable.EveryUpdate()
            .First(_ => Input.GetMouseButtonDown(0) || Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Began)
            .Subscribe(_ =>
            {
                // Input.mousePosition serves as the ray point for both mouse and touch.
                var pointerData = new PointerEventData(EventSystem.current)
                {
                    position = new Vector2(Input.mousePosition.x, Input.mousePosition.y)
                };
                var results = new List<RaycastResult>();
                EventSystem.current.RaycastAll(pointerData, results);

                // The tip is hidden if the press hits at least one raycast target; a press that
                // hits nothing leaves it shown.
                foreach (var result in results) textTips.SetActive(false);
            })
            .AddTo(this);
    }

    /// <summary>
    /// 奖励挑战初始化
    /// </summary>
    public void InitNormalTiaozhan()
    {
        // Reward target: (playerLevel^3.22 + 200) * (cropsType + 1) * 1.3, with both inputs read
        // from PlayerPrefs. For example, level 1 with cropsType 0 gives 201 * 1 * 1.3 = 261.3.
        upgradeProgress.value = 0;
        upgradeProgress.maxValue =
            (Mathf.Pow(PlayerPrefs.GetInt("playerLevel", 1), 3.22f) + 200) *
            (PlayerPrefs.GetInt("cropsType", 0) + 1) * 1.3f;
        // 15000 ms matches CountTime's 15-second deadline. CountTime chooses its length from the
        // isTiaozhan PlayerPrefs flag, not from which Init ran, so the caller must set
        // isNormalTiaozhan or isTiaozhan to match beforehand.
        timeProgress.maxValue = 15000;
        timeProgress.value = 15000;
        SetText();

        // Chinese level labels are the default; they are replaced by "Lv" labels when
        // Util.SystemLanguage() returns false.
        textCurrLv.GetComponent<Text>().text = "等级" + GameManager.Instance.playerLevel;
        textNextLv.GetComponent<Text>().text = "等级" + (GameManager.Instance.playerLevel + 1);

        if (!Util.SystemLanguage())
        {
            textCurrLv.GetComponent<Text>().text = "Lv" + GameManager.Instance.playerLevel;
            textNextLv.GetComponent<Text>().text = "Lv" + (GameManager.Instance.playerLevel + 1);
        }

        // FromCoroutine emits once when CountTime finishes, and the subscriber then judges the
        // round. AddTo ties the subscription, and with it the coroutine, to this component's
        // lifetime.
        Observable
            .FromCoroutine(CountTime)
            .Subscribe(_ =>
            {
                canPlay = false;
                print("奖励挑战结束");
                // The play field is removed before either result panel opens.
                Destroy(GameManager.Instance.targetRoot);
                // Because Slider clamps value to maxValue, equality means the target was reached;
                // in this mode the round still runs to the deadline after that.
                if (upgradeProgress.value == upgradeProgress.maxValue)
                {
                    textTips.SetActive(false);
                    // Records a first win and increments the count of won reward rounds.
                    PlayerPrefs.SetInt("firstTzSuccess", 1);
                    PlayerPrefs.SetInt("jltzTimes", PlayerPrefs.GetInt("jltzTimes", 0) + 1);

                    print("奖励挑战成功");

                    // Reports level playerLevel + 1 to the UmengManager found by name.
                    GameObject.Find("UmengManager").GetComponent<UmengManager>().ArrivedLv(PlayerPrefs.GetInt("playerLevel", 1) + 1);

                    jlSuccess = true;

                    // With removeads set to 1, the video and plain confirm buttons are replaced by
                    // BtnDouble.
                    if (PlayerPrefs.GetInt("removeads", 0) == 1)
                    {
                        normalSuccessPanel.transform.Find("SuccessBg/BtnWatchVideo").gameObject.SetActive(false);
                        normalSuccessPanel.transform.Find("SuccessBg/BtnGo").gameObject.SetActive(false);
                        normalSuccessPanel.transform.Find("SuccessBg/BtnDouble").gameObject.SetActive(true);
                    }

                    if (!Util.SystemLanguage())
                    {
                        normalSuccessPanel.transform.Find("SuccessBg/TextLv").GetComponent<Text>().text = "Challenge Success";
                        normalSuccessPanel.transform.Find("SuccessBg/TextDesctiption").GetComponent<Text>().text = "Available";
                        normalSuccessPanel.transform.Find("SuccessBg/BtnWatchVideo/Text").GetComponent<Text>().text = "X3";
                        normalSuccessPanel.transform.Find("SuccessBg/BtnDouble/Text").GetComponent<Text>().text = "OK";
                        normalSuccessPanel.transform.Find("SuccessBg/BtnGo/Text").GetComponent<Text>().text = "OK";
                    }

                    // Shows half of GameManager.Instance.totalCoin, which is the amount OneTimeJL
                    // pays on confirm; for example, 1000 shows 500.
                    normalSuccessCoinText.text = Util.Decimal2String((decimal) (GameManager.Instance.totalCoin / 2f), true);
                    // The scale starts at zero and OutBack tweens it to 1 over 0.3 s, so the
                    // dialog pops in; the other panels do the same.
                    normalSuccessPanel.transform.Find("SuccessBg").localScale = Vector3.zero;
                    normalSuccessPanel.SetActive(true);
                    normalSuccessPanel.transform.Find("SuccessBg").DOScale(1, 0.3f).SetEase(Ease.OutBack);
                    SoundManager.Instance.PlaySound(WinSound, null);
                }
                else
                {
                    textTips.SetActive(false);
                    print("奖励挑战失败");
                    jlSuccess = false;

                    if (!Util.SystemLanguage())
                    {
                        normalFialPanel.transform.Find("FailBg/TextLv").GetComponent<Text>().text = "Challenge Failure";
                        normalFialPanel.transform.Find("FailBg/TextDesctiption").GetComponent<Text>().text =
                            "It's a pity that you failed to challenge.";
                        normalFialPanel.transform.Find("FailBg/Text").GetComponent<Text>().text =
                            "You can upgrade your crops to try again!";
                        normalFialPanel.transform.Find("FailBg/BtnGo/Text").GetComponent<Text>().text = "Good Luck!";
                    }

                    // A failed reward round pays nothing, matching NormalFial, which adds no
                    // coins.
                    normalFialCoinText.text = "0";
                    normalFialPanel.transform.Find("FailBg").localScale = Vector3.zero;
                    normalFialPanel.SetActive(true);
                    normalFialPanel.transform.Find("FailBg").DOScale(1, 0.3f).SetEase(Ease.OutBack);
                    SoundManager.Instance.PlaySound(FailSound, null);
                }
            })
            .AddTo(this);
        canPlay = true;
    }

    /// <summary>
    /// 进阶挑战初始化
    /// </summary>
    public void InitTiaozhan()
    {
        // Advancement target: (playerLevel^3.7 + 200) * (cropsType + 1) * 3. For example, level 2
        // with cropsType 1 gives about (13.0 + 200) * 2 * 3 ≈ 1278.
        upgradeProgress.value = 0;
        upgradeProgress.maxValue =
            (Mathf.Pow(PlayerPrefs.GetInt("playerLevel", 1), 3.7f) + 200) *
            (PlayerPrefs.GetInt("cropsType", 0) + 1) * 3;
        // 30000 ms matches the 30-second deadline CountTime uses when isTiaozhan is 1; this mode
        // also ends early once the target is reached.
        timeProgress.maxValue = 30000;
        timeProgress.value = 30000;
        SetText();

        textCurrLv.GetComponent<Text>().text = "等级" + GameManager.Instance.playerLevel;
        textNextLv.GetComponent<Text>().text = "等级" + (GameManager.Instance.playerLevel + 1);

        if (!Util.SystemLanguage())
        {
            textCurrLv.GetComponent<Text>().text = "Lv" + GameManager.Instance.playerLevel;
            textNextLv.GetComponent<Text>().text = "Lv" + (GameManager.Instance.playerLevel + 1);
        }

        Observable
            .FromCoroutine(CountTime)
            .Subscribe(_ =>
            {
                canPlay = false;
                print("进阶挑战结束");
                Destroy(GameManager.Instance.targetRoot);
                if (upgradeProgress.value >= upgradeProgress.maxValue)
                {
                    print("进阶挑战成功");
                    GameObject.Find("UmengManager").GetComponent<UmengManager>().ArrivedLv(PlayerPrefs.GetInt("playerLevel", 1) + 1);

                    // Set to 1 on advancement success; NormalSuccess writes it back to 0.
                    PlayerPrefs.SetInt("getnewcrop", 1);

                    jinjieSuccess = true;

                    // When all three sensibilities are already at level 4 there is nothing to
                    // pick, so the level-up is applied at once through GotoStartScene, since
                    // jinjieSuccess is already true.
                    if (PlayerPrefs.GetInt("offlinesensibility", 1) == 4
                        && PlayerPrefs.GetInt("moreoutputsensibility", 1) == 4
                        && PlayerPrefs.GetInt("doubleoutputsensibility", 1) == 4)
                    {
                        //已全部满级
                        GotoStartScene();
                    }
                    else
                    {
                        // Otherwise the player picks one sensibility to raise, and ChooseSprite
                        // then calls GotoStartScene.
                        InitSpriteInfo();
                        successPanel.transform.Find("SpriteBg").localScale = Vector3.zero;
                        successPanel.SetActive(true);
                        successPanel.transform.Find("SpriteBg").DOScale(1, 0.3f).SetEase(Ease.OutBack);
                        SoundManager.Instance.PlaySound(WinSound, null);
                    }
                }
                else
                {
                    print("进阶挑战失败");
                    // With jinjieSuccess false, a later GotoStartScene sets tzfail to 1 and skips
                    // the level-up.
                    GameObject.Find("UmengManager").GetComponent<UmengManager>().TiaozhanFail();
                    jinjieSuccess = false;
                    failPanel.transform.Find("FailBg").localScale = Vector3.zero;

                    if (!Util.SystemLanguage())
                    {
                        failPanel.transform.Find("FailBg/TextLv").GetComponent<Text>().text = "Challenge Failure";
                        failPanel.transform.Find("FailBg/TextDesctiption").GetComponent<Text>().text =
                            "You can upgrade your crops to try again!";
                        failPanel.transform.Find("FailBg/BtnGo/Text").GetComponent<Text>().text = "Good Luck!";
                    }

                    failPanel.SetActive(true);
                    failPanel.transform.Find("FailBg").DOScale(1, 0.3f).SetEase(Ease.OutBack);
                    SoundManager.Instance.PlaySound(FailSound, null);
                }
            })
            .AddTo(this);
        canPlay = true;
    }

    /// <summary>
    /// Fills the three upgrade choices from offlinesensibility, moreoutputsensibility and
    /// doubleoutputsensibility, each defaulting to 1, and disables any choice already at level 4.
    /// </summary>
    public void InitSpriteInfo()
    {
        // Shows the current percentage, 6 + (level - 1) * 8, plus the 8% step; level 1 shows 6%,
        // and level 3 shows 22%.
        redText.text = "提升至" + (6 + (PlayerPrefs.GetInt("offlinesensibility", 1) - 1) * 8) + "% + 8%";
        // Turns on children 0 through level - 1, so level 3 lights three pips. redT needs at least
        // that many children, or GetChild throws.
        for (var i = 0; i < PlayerPrefs.GetInt("offlinesensibility", 1); i++) redT.GetChild(i).gameObject.SetActive(true);
        greenText.text = "提升至" + (6 + (PlayerPrefs.GetInt("moreoutputsensibility", 1) - 1) * 8) + "% + 8%";
        for (var i = 0; i < PlayerPrefs.GetInt("moreoutputsensibility", 1); i++) greenT.GetChild(i).gameObject.SetActive(true);
        yellowText.text = "提升至" + (6 + (PlayerPrefs.GetInt("doubleoutputsensibility", 1) - 1) * 8) + "% + 8%";
        for (var i = 0; i < PlayerPrefs.GetInt("doubleoutputsensibility", 1); i++) yellowT.GetChild(i).gameObject.SetActive(true);

        if (!Util.SystemLanguage())
        {
            redText.text = "Upgrade to" + (6 + (PlayerPrefs.GetInt("offlinesensibility", 1) - 1) * 8) + "% + 8%";
            greenText.text = "Upgrade to" + (6 + (PlayerPrefs.GetInt("moreoutputsensibility", 1) - 1) * 8) + "% + 8%";
            yellowText.text = "Upgrade to" + (6 + (PlayerPrefs.GetInt("doubleoutputsensibility", 1) - 1) * 8) + "% + 8%";
            
            successPanel.transform.Find("SpriteBg/BtnGo/Text").GetComponent<Text>().text = "OK";
            successPanel.transform.Find("SpriteBg/TextLv").GetComponent<Text>().text = "Upgrade sensibility";
            redT.parent.Find("Label").GetComponent<Text>().text = "Offline reward";
            greenT.parent.Find("Label").GetComponent<Text>().text = "Crops price";
            yellowT.parent.Find("Label").GetComponent<Text>().text = "Double pick";
        }
        

        //如果最大级别则变成不可选择
        if (PlayerPrefs.GetInt("offlinesensibility", 1) == 4)
        {
            // At the cap, the toggle can no longer be picked: its icon drops to alpha 125 of 255,
            // Background is hidden and FullText appears.
            redT.parent.GetComponent<Toggle>().interactable = false;
            var tempRedIconColor = (Color32) redT.parent.Find("Icon").GetComponent<Image>().color;
            tempRedIconColor.a = 125;
            redT.parent.Find("Icon").GetComponent<Image>().color = tempRedIconColor;
            redT.parent.Find("Background").gameObject.SetActive(false);
            if (!Util.SystemLanguage())
            {
                redT.parent.Find("FullText").GetComponent<Text>().text = "Full";
            }
            redT.parent.Find("FullText").gameObject.SetActive(true);
        }

        if (PlayerPrefs.GetInt("moreoutputsensibility", 1) == 4)
        {
            greenT.parent.GetComponent<Toggle>().interactable = false;
            var tempGreenIconColor = (Color32) greenT.parent.Find("Icon").GetComponent<Image>().color;
            tempGreenIconColor.a = 125;
            greenT.parent.Find("Icon").GetComponent<Image>().color = tempGreenIconColor;
            greenT.parent.Find("Background").gameObject.SetActive(false);
            if (!Util.SystemLanguage())
            {
                greenT.parent.Find("FullText").GetComponent<Text>().text = "Full";
            }
            greenT.parent.Find("FullText").gameObject.SetActive(true);
        }

        if (PlayerPrefs.GetInt("doubleoutputsensibility", 1) == 4)
        {
            yellowT.parent.GetComponent<Toggle>().interactable = false;
            var tempYellowIconColor = (Color32) yellowT.parent.Find("Icon").GetComponent<Image>().color;
            tempYellowIconColor.a = 125;
            yellowT.parent.Find("Icon").GetComponent<Image>().color = tempYellowIconColor;
            yellowT.parent.Find("Background").gameObject.SetActive(false);
            if (!Util.SystemLanguage())
            {
                yellowT.parent.Find("FullText").GetComponent<Text>().text = "Full";
            }
            yellowT.parent.Find("FullText").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Confirm handler on the selection panel: after the press animation, it raises the level of
    /// whichever toggle in spriteToggleGroup is on.
    /// </summary>
    public void ChooseSprite(Transform t)
    {
        SoundManager.Instance.PlaySound(ButtonSound, null);
        var s = DOTween.Sequence();
        s.Append(t.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
        s.AppendCallback(() =>
        {
            // Every child of the group must have a Toggle. Only the first child that is on is
            // handled; if none is on, nothing is saved and the panel stays open.
            foreach (Transform child in spriteToggleGroup.transform)
                if (child.GetComponent<Toggle>().isOn)
                {
                    // The switch matches the child's GameObject name; a name outside the three
                    // cases saves nothing but still leaves the scene.
                    var i = 1;
                    switch (child.name)
                    {
                        case "ToggleOffline":
                            // For example, a stored 2 becomes 3.
                            i = PlayerPrefs.GetInt("offlinesensibility", 1);
                            i++;
                            PlayerPrefs.SetInt("offlinesensibility", i);
                            break;

                        case "ToggleMoreOutput":
                            i = PlayerPrefs.GetInt("moreoutputsensibility", 1);
                            i++;
                            PlayerPrefs.SetInt("moreoutputsensibility", i);
                            break;

                        case "ToggleDoubleOutput":
                            i = PlayerPrefs.GetInt("doubleoutputsensibility", 1);
                            i++;
                            PlayerPrefs.SetInt("doubleoutputsensibility", i);
                            break;
                    }

                    // jinjieSuccess is true on this path, so GotoStartScene also runs
                    // TiaozhanSuccess.
                    GotoStartScene();
                    return;
                }
        });
    }

    #endregion

    #region 倒计时

    /// <summary>
    /// The 3-2-1 uses WaitForSecondsRealtime, so Time.timeScale does not affect it.
    /// </summary>
    private IEnumerator CountTime()
    {
        countText.gameObject.SetActive(true);
        countText.text = "3";
        yield return new WaitForSecondsRealtime(1);
        countText.text = "2";
        yield return new WaitForSecondsRealtime(1);
        countText.text = "1";
        yield return new WaitForSecondsRealtime(1);
        // The play field is shown at full scale only after the countdown.
        GameManager.Instance.targetRoot.transform.localScale = Vector3.one;
        countText.gameObject.SetActive(false);

        // The deadline is 15 seconds, or 30 when isTiaozhan is 1.
        nowTime = DateTime.Now;
        dstTime = nowTime.AddSeconds(15);
        if (PlayerPrefs.GetInt("isTiaozhan") == 1) dstTime = nowTime.AddSeconds(30);

        // If neither flag is 1, mark stays false, the loop is skipped and the coroutine ends at
        // once, so the round is judged immediately.
        var mark = false;
        if (PlayerPrefs.GetInt("isTiaozhan", 0) == 1) mark = DateTime.Now <= dstTime && upgradeProgress.value < upgradeProgress.maxValue;
        else if (PlayerPrefs.GetInt("isNormalTiaozhan", 0) == 1) mark = DateTime.Now <= dstTime;


        while (mark)
        {
            // In reward mode, reaching the target does not end the round; the tip urges the player
            // to keep sliding until time runs out.
            if (PlayerPrefs.GetInt("isNormalTiaozhan", 0) == 1 && upgradeProgress.value >= upgradeProgress.maxValue)
            {
                textTips.SetActive(true);
                textTips.GetComponent<Text>().text = "继续划，划得越多奖励就越多哦！";

                if (!Util.SystemLanguage())
                {
                    textTips.GetComponent<Text>().text = "Keep slide, the more awards you get.";
                }
            }

            // Re-evaluated each frame by the same rules as before the loop: advancement ends at
            // the deadline or the target, reward mode only at the deadline.
            if (PlayerPrefs.GetInt("isTiaozhan", 0) == 1)
                mark = DateTime.Now <= dstTime && upgradeProgress.value < upgradeProgress.maxValue;
            else if (PlayerPrefs.GetInt("isNormalTiaozhan", 0) == 1) mark = DateTime.Now <= dstTime;

            var span = dstTime - DateTime.Now;

            // Remaining milliseconds; past the deadline the span is negative, and the slider
            // clamps it to its minimum.
            timeProgress.value = (float) span.TotalMilliseconds;
            // Same formula as SetText, refreshed every frame without changing the slider value.
            textProgress.text = (upgradeProgress.value / upgradeProgress.maxValue * 100).ToString("F2") + "%";

            if (dstTime <= DateTime.Now) StopCoroutine("CountDown");

            yield return new WaitForEndOfFrame();
        }
    }

    #endregion

    #region 方法集合

    /// <summary>
    /// Stop button: after the press animation, it reports a stop for the active mode and leaves
    /// through GotoStartScene. The flags are read here, before GotoStartScene clears them, so this
    /// order matters.
    /// </summary>
    public void StartSceneClick(Transform t)
    {
        SoundManager.Instance.PlaySound(ButtonSound, null);
        var s = DOTween.Sequence();
        s.Append(t.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
        s.AppendCallback(() =>
        {
            if (PlayerPrefs.GetInt("isNormalTiaozhan", 0) == 1)
            {
                UmengManager umengManager = GameObject.Find("UmengManager").GetComponent<UmengManager>();
                umengManager.JiangliTiaozhanStop();
            }
            else if (PlayerPrefs.GetInt("isTiaozhan", 0) == 1)
            {
                UmengManager umengManager = GameObject.Find("UmengManager").GetComponent<UmengManager>();
                umengManager.TiaozhanStop();
            }

            GotoStartScene();
        });
    }

    /// <summary>
    /// Common exit path: clears both mode flags, stores the current time stamp under "offline",
    /// sets tzfail from jinjieSuccess and loads scene index 1. For a reward round jinjieSuccess
    /// stays false, so leaving this way records tzfail as 1.
    /// </summary>
    public void GotoStartScene()
    {
        PlayerPrefs.SetInt("isTiaozhan", 0);
        PlayerPrefs.SetInt("isNormalTiaozhan", 0);

        PlayerPrefs.SetString("offline", DateTimeUtil.GetTimeStamp());

        if (jinjieSuccess)
        {
            // The level-up is committed here, just before the scene load, rather than when the
            // round ends.
            TiaozhanSuccess();
            PlayerPrefs.SetInt("tzfail", 0);
        }
        else
        {
            PlayerPrefs.SetInt("tzfail", 1);
        }

        SceneManager.LoadScene(1);
    }

    /// <summary>
    /// Confirm on the reward success panel: clears the flags and tzfail, pays the one-time reward,
    /// reports it and reloads scene 1.
    /// </summary>
    public void NormalSuccess(Transform t)
    {
        SoundManager.Instance.PlaySound(ButtonSound, null);
        PlayerPrefs.SetInt("getnewcrop", 0);
        PlayerPrefs.SetInt("isTiaozhan", 0);
        PlayerPrefs.SetInt("isNormalTiaozhan", 0);
        PlayerPrefs.SetInt("tzfail", 0);
        // As in GotoStartScene, the main scene counts offline time from this moment.
        PlayerPrefs.SetString("offline", DateTimeUtil.GetTimeStamp());
        // The coin payout runs at once on click, before the button animation finishes, so the
        // button stays off until the scene reloads.
        t.GetComponent<Button>().interactable = false;
        OneTimeJL();
        var s = DOTween.Sequence();
        s.Append(t.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
        s.AppendCallback(() =>
        {
            UmengManager umengManager = GameObject.Find("UmengManager").GetComponent<UmengManager>();
            umengManager.SingleJiangli();
            SceneManager.LoadScene(1);
        });
    }

    public void WatchVideo(Transform t)
    {
        SoundManager.Instance.PlaySound(ButtonSound, null);
        // Off until the press animation ends, so quick taps show one video, not one each.
        t.GetComponent<Button>().interactable = false;
        var s = DOTween.Sequence();
        s.Append(t.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
        s.AppendCallback(() =>
        {
            t.GetComponent<Button>().interactable = true;
            // With ads removed, no video is shown and the triple reward becomes the confirm button
            // at once. The displayed value must match TripleJL.
            if (PlayerPrefs.GetInt("removeads", 0) == 1)
            {
                normalSuccessPanel.transform.Find("SuccessBg/BtnWatchVideo").gameObject.SetActive(false);
                normalSuccessPanel.transform.Find("SuccessBg/BtnGo").gameObject.SetActive(false);
                normalSuccessPanel.transform.Find("SuccessBg/BtnDouble").gameObject.SetActive(true);
                normalSuccessCoinText.text = Util.Decimal2String((decimal) (GameManager.Instance.totalCoin / 2f * 3f), true);
            }
            else
            {
                // The scene key is written before the ad is requested.
                PlayerPrefs.SetString("scene", "doublecoinscene");
                if (Application.internetReachability != NetworkReachability.NotReachable)
                {
                    // With a network but no loaded rewardAd, nothing is shown and the button
                    // simply becomes usable again.
                    if (GameManager.Instance.csj.GetComponent<CSJManager>().rewardAd != null)
                    {
                        GameManager.Instance.csj.GetComponent<CSJManager>().ShowRewardAd();
                    }
                }
                else
                {
                    print("弹出无网络对话框");
                    if (!Util.SystemLanguage())
                    {
                        noconnectDialog.transform.Find("NoNetBg/Text").GetComponent<Text>().text = "Network error";
                        noconnectDialog.transform.Find("NoNetBg/Text (1)").GetComponent<Text>().text = "Advertising load failed.Please try again later.";
                        noconnectDialog.transform.Find("NoNetBg/Text (2)").GetComponent<Text>().text = "Tips: Check whether the network is connected properly";
                        noconnectDialog.transform.Find("NoNetBg/BtnGo/Text").GetComponent<Text>().text = "OK";
                    }

                    // CloseNoConnect sets this child's scale back to zero, so each opening pops in
                    // from nothing.
                    noconnectDialog.gameObject.SetActive(true);
                    noconnectDialog.GetChild(0).DOScale(1, 0.2f).SetEase(Ease.OutBack);
                }
            }
        });
    }

    /// <summary>
    /// Like NormalSuccess, this clears the mode flags and tzfail and stamps the offline time; it
    /// then pays TripleJL at once and reloads scene 1 after the press animation.
    /// </summary>
    public void WatchVideoSuccess(Transform t)
    {
        SoundManager.Instance.PlaySound(CoinSound, null);
        PlayerPrefs.SetInt("isTiaozhan", 0);
        PlayerPrefs.SetInt("isNormalTiaozhan", 0);
        PlayerPrefs.SetInt("tzfail", 0);
        PlayerPrefs.SetString("offline", DateTimeUtil.GetTimeStamp());
        t.GetComponent<Button>().interactable = false;
        // Pays totalCoin / 2 * 3, which is 1.5 times totalCoin, three times the one-time reward.
        TripleJL();
        var s = DOTween.Sequence();
        s.Append(t.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
        s.AppendCallback(() => { SceneManager.LoadScene(1); });
    }


    /// <summary>
    /// Confirm on the reward fail panel: clears both flags, sets tzfail to 1, stamps the offline
    /// time and reloads scene 1 without paying coins.
    /// </summary>
    public void NormalFial(Transform t)
    {
        SoundManager.Instance.PlaySound(ButtonSound, null);
        PlayerPrefs.SetInt("isTiaozhan", 0);
        PlayerPrefs.SetInt("isNormalTiaozhan", 0);
        PlayerPrefs.SetInt("tzfail", 1);
        PlayerPrefs.SetString("offline", DateTimeUtil.GetTimeStamp());
        var s = DOTween.Sequence();
        s.Append(t.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
        s.AppendCallback(() => { SceneManager.LoadScene(1); });
    }

    /// <summary>
    /// Reads, adds to and writes back the stored float totalCoin, which defaults to 0. For example,
    /// a stored 200 with a GameManager total of 1000 gives 200 + 1500 = 1700.
    /// </summary>
    public void TripleJL()
    {
        float oldCoin = PlayerPrefs.GetFloat("totalCoin");
        oldCoin += GameManager.Instance.totalCoin / 2 * 3;
        PlayerPrefs.SetFloat("totalCoin", oldCoin);
    }

    /// <summary>
    /// Same read, add and write with half the total; a stored 200 with a GameManager total of 1000
    /// gives 700.
    /// </summary>
    public void OneTimeJL()
    {
        float oldCoin = PlayerPrefs.GetFloat("totalCoin");
        oldCoin += GameManager.Instance.totalCoin / 2;
        PlayerPrefs.SetFloat("totalCoin", oldCoin);
    }

    /// <summary>
    /// Applies an advancement win: level and crop type rise by one, per-level coin and the crop and
    /// speed levels reset, and growthCycle is reloaded from the new crop's prefab. cropsType must
    /// be raised before the prefab lookup below, because that lookup reads it.
    /// </summary>
    public void TiaozhanSuccess()
    {
        //玩家等级加1
        PlayerPrefs.SetInt("playerLevel", PlayerPrefs.GetInt("playerLevel", 1) + 1);
        //重置当前级别已赚取的金币
        PlayerPrefs.SetFloat("currCoin", 0);
        //重置作物类型为下一级
        PlayerPrefs.SetInt("cropsType", PlayerPrefs.GetInt("cropsType") + 1);
        //重置作物等级
        PlayerPrefs.SetInt("cropLevel", 1);
        //重置速度等级
        PlayerPrefs.SetInt("speedLevel", 1);
        //重置作物周期
        PlayerPrefs.DeleteKey("growthCycle");

        // Upgrade levels and values for the three outputs restart at 1 for the new crop.
        PlayerPrefs.SetInt("offlineLevel", 1);
        PlayerPrefs.SetInt("moreoutputLevel", 1);
        PlayerPrefs.SetInt("doubleoutputLevel", 1);
        PlayerPrefs.SetInt("offlineValue", 1);
        PlayerPrefs.SetInt("moreoutputValue", 1);
        PlayerPrefs.SetInt("doubleoutputValue", 1);

        // A crop prefab is spawned only to read its growthCycle, then destroyed. Clamped as Awake
        // clamps bgList: once every crop is unlocked, cropsType equals the prefab count.
        GameObject g = Instantiate(GameManager.Instance.cropsPrefabs[Mathf.Clamp(PlayerPrefs.GetInt("cropsType"), 0, GameManager.Instance.cropsPrefabs.Length - 1)]);
        // The prefab's first child must carry a Crops component.
        PlayerPrefs.SetFloat("growthCycle", g.transform.GetChild(0).GetComponent<Crops>().growthCycle);
        Destroy(g);
    }

    /// <summary>
    /// Closes the no-network dialog after the press animation and resets its first child to zero
    /// scale for the next pop-in.
    /// </summary>
    public void CloseNoConnect(Transform t)
    {
        var s = DOTween.Sequence();
        s.Append(t.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
        s.AppendCallback(() =>
        {
            noconnectDialog.GetChild(0).localScale = Vector3.zero;
            noconnectDialog.gameObject.SetActive(false);
        });
    }

    #endregion
}
