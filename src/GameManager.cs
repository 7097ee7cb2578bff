/*
 * Runs the farm scene as a singleton whose mode is chosen from PlayerPrefs flags in Awake. In
 * normal mode it restores coins, spawns the current crop prefab on every plot and schedules a
 * one-time tutorial hint; in either challenge mode it hides the main UI and AI and hands setup to
 * TiaozhanCanvas. In normal mode with crops still to unlock, Start fills the UI and pays any
 * offline reward. Start also wires UniRx streams that show the knife under a single dragging touch
 * and hide it on release. ClickAccelerate opens a short tap-speed window read through bTapAddSpeed
 * and tapAddSpeedTime.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UniRx;
using System;
using UnityEngine.EventSystems;


public class GameManager : MonoBehaviour
{
    public int playerLevel;//玩家等级
    public float totalCoin;//玩家当前农场的总金额币(%~:粗粒度)
    public float currLevelCoin;//当前等级币
    public float nextLevelNeedCoin;//下一等级需要币
    public GameObject targetRoot;//设置缩放
    public GameObject[] cropsPrefabs;
    /// <summary>
    /// Each plot receives one crop instance as its child 0; OfflineCtl and DataManager rely on that
    /// layout.
    /// </summary>
    public GameObject[] groundList;//地块列表
    public GameObject uiCanvas;//UI
    public GameObject gameCanvas;//Game
    public GameObject tiaozhanCanvas;//挑战
    public bool bTapAddSpeed;//标记是否快速点击
    public float tapAddSpeedTime;//快速点击增加速度时间
    public GameObject aiRoot;//Ai操作
    public GameObject offlineSprite;

    public GameObject moreOutputSprite;
    public GameObject doubleOutputSprite;


    /// <summary>
    /// Set by OfflineCtl to the latest offline reward, which is shown in the UI and added to
    /// totalCoin.
    /// </summary>
    public float offlineTotalCoin;//离线奖励计算


    public Image bgImage;//背景图
    public Sprite[] bgList;//背景列表

    public Text comingSoonText;
    public CSJManager csj;

    /// <summary>
    /// Set by the first GameManager to wake; any later instance destroys its own object.
    /// </summary>
    private static GameManager _instance;
    public static GameManager Instance//单例
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// The offline stamp last handled by OfflineCtl, compared in OnApplicationFocus to detect a
    /// newer one.
    /// </summary>
    public string offlineStr;
    public GameObject finger;
    public Sprite[] knifeSpriteList;
    //刀片图
    public RectTransform canvas;//画布
    public GameObject knife;//刀片

    /// <summary>
    /// Shrinks the play area to 90% and raises the bottom panel for the listed device models;
    /// DOAnchorPosY with duration 0 moves the panel at once rather than animating it.
    /// </summary>
    public void SetGridLayoutAlignment()
    {
        string identifier = SystemInfo.deviceModel;
        if (identifier.Equals("iPhone10,3") ||      // Verizon/Sprint
            identifier.Equals("iPhone10,6") ||      // GSM
            identifier.Equals("iPhone11,8") ||      // iPhone XR
            identifier.Equals("iPhone11,2") ||      // iPhone XS
            identifier.Equals("iPhone11,6")         // iPhone Max
            )
        {
        targetRoot.transform.localScale = Vector3.one * 0.9f;
        uiCanvas.transform.Find("BottomPanel").GetComponent<RectTransform>().DOAnchorPosY(220, 0f);
        }
    }
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            // Pressing Space saves a screenshot named img.png.
            ScreenCapture.CaptureScreenshot("img.png");
        }
    }
    public void OnShowAppReview()
    {
        GJCNativeShare.Instance.ShowAppStoreReview();
    }
    void OnNativeEvent(string msg)
    {
        print("OnNativeEvent: " + msg);
    }
    /// <summary>
    /// Returns milliseconds since 1970-01-01 in local time.
    /// </summary>
    public long ConvertDateTimeToInt(System.DateTime time)
    {
        // Ticks are 100 ns, so dividing the tick gap by 10000 gives milliseconds: a time 1.5 s
        // after the local 1970 epoch yields 1500.
        System.DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1, 0, 0, 0, 0));
        return (time.Ticks - startTime.Ticks) / TimeSpan.TicksPerMillisecond;
    }
    public System.DateTime ConvertStringToDateTime(string timeStamp)
    {
        // Reverses ConvertDateTimeToInt: appending four zeros multiplies the millisecond string by
        // 10000 to get ticks, so "1500" becomes 1.5 s after the local 1970 epoch; long.Parse
        // throws on a string that is not a whole number.
        System.DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        long ticks = long.Parse(timeStamp + "0000");
        TimeSpan toNow = new TimeSpan(ticks);
        return startTime.Add(toNow);
    }
    void Awake()
    {

        MoreMountains.NiceVibrations.MMVibrationManager.iOSInitializeHaptics();
        InitKnife();
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.targetFrameRate = 60;

        knife.transform.position = new Vector3(1f, 2, 0);

        // A second GameManager destroys itself here, before any mode setup, so only the first
        // instance spawns crops and subscribes to input.
        if (_instance != null && _instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        _instance = this;
        SetGridLayoutAlignment();

        playerLevel = PlayerPrefs.GetInt("playerLevel", 1);
        // cropsType can equal cropsPrefabs.Length once every crop is unlocked, so the index is
        // clamped: with three backgrounds, a cropsType of 5 uses index 2.
        bgImage.sprite = bgList[Mathf.Clamp(PlayerPrefs.GetInt("cropsType", 0), 0, bgList.Length - 1)];



        // Both challenge flags clear means normal farm mode; InitScene resets both flags to 0 on
        // launch.
        if (PlayerPrefs.GetInt("isTiaozhan", 0) == 0 && PlayerPrefs.GetInt("isNormalTiaozhan", 0) == 0)
        {
            if (PlayerPrefs.GetInt("getnewcrop", 0) == 1)
            {
                // The flag is cleared before the sound plays, so the new-crop sound plays once per
                // unlock.
                PlayerPrefs.SetInt("getnewcrop", 0);
                SoundManager.Instance.PlaySound(20);
            }

            aiRoot.SetActive(true);
            totalCoin = PlayerPrefs.GetFloat("totalCoin",0f);
            currLevelCoin =PlayerPrefs.GetFloat("currCoin",0f);
            // The next-level cost is recomputed from the level rather than read back from
            // PlayerPrefs.
            nextLevelNeedCoin = Util.PlayerNextLevelNeedCoin(playerLevel);
            uiCanvas.SetActive(true);
            tiaozhanCanvas.SetActive(false);

            // A cropsType one past the last prefab means every crop is unlocked: nothing is
            // spawned and Awake stops here, skipping the tutorial; Start tests the same case so
            // that OfflineCtl, which needs a crop under groundList[0], does not run.
            if (PlayerPrefs.GetInt("cropsType", 0) == cropsPrefabs.Length)
            {
                print("解锁所有农作物了");
                if (!Util.SystemLanguage())
                {
                    comingSoonText.text = "You've unlocked all the crops.";
                }
                comingSoonText.gameObject.SetActive(true);
                Color32 color= comingSoonText.color;
                // Alpha 255 in a Color32 is fully opaque.
                color.a = 255;
                comingSoonText.color = color;
                return;
            }
            for (int i = 0; i < groundList.Length; i++)
            {
                // Every plot gets the same prefab, which is why OfflineCtl reads only
                // groundList[0].
                GameObject temp = Instantiate(cropsPrefabs[PlayerPrefs.GetInt("cropsType", 0)]);
                // Copying the prefab's name drops the "(Clone)" suffix Unity adds, so DataManager
                // saves the plain crop name.
                temp.name = cropsPrefabs[PlayerPrefs.GetInt("cropsType", 0)].name;
                temp.transform.SetParent(groundList[i].transform, false);
                temp.transform.localPosition = Vector3.zero;
                temp.GetComponent<CropsParent>().level = PlayerPrefs.GetInt("cropLevel", 1);
                // Normal mode calls Init without SetGrowthCycle, unlike both challenge modes.
                temp.GetComponent<CropsParent>().Init();
            }

            // First completes after one match, so the hint fires once, on the first frame after 8
            // s, and only while "first" is 0; setting it to 1 keeps the hint from showing on later
            // launches. AddTo(this) disposes the subscription when this object is destroyed.
            Observable.EveryUpdate().First(_ => Time.time > 8 && PlayerPrefs.GetInt("first", 0) == 0)
            .Subscribe(_ =>
            {
                PlayerPrefs.SetInt("first", 1);
                comingSoonText.gameObject.SetActive(true);
                comingSoonText.text = "滑动屏幕进行收割";
                if (!Util.SystemLanguage())
                {
                    comingSoonText.text = "Slide screen to play";
                }

                finger.SetActive(true);
                Color32 color = comingSoonText.color;
                color.a = 255;
                // DOColor fades the text to opaque over 0.2 s instead of snapping.
                comingSoonText.DOColor(color, 0.2f);
                // Time.time counts seconds since startup, so the hint stays up for about 8 s,
                // until 16 s.
                Observable.EveryUpdate().First(x => Time.time > 16)
                .Subscribe(i =>
                {
                    comingSoonText.gameObject.SetActive(false);
                    finger.SetActive(false);
                }).AddTo(this);
            }).AddTo(this);
        }
        else if (PlayerPrefs.GetInt("isTiaozhan", 0) == 1)
        {
            aiRoot.SetActive(false);
            // Scaling the target root to zero hides the farm view in challenge mode without
            // deactivating it.
            targetRoot.transform.localScale = Vector3.zero;
            for (int i = 0; i < groundList.Length; i++)
            {
                // Clamped so that a cropsType equal to cropsPrefabs.Length still picks the last
                // prefab.
                GameObject temp = Instantiate(cropsPrefabs[Mathf.Clamp(PlayerPrefs.GetInt("cropsType", 0), 0, cropsPrefabs.Length - 1)]);
                temp.name = cropsPrefabs[Mathf.Clamp(PlayerPrefs.GetInt("cropsType", 0), 0, cropsPrefabs.Length - 1)].name;
                temp.transform.SetParent(groundList[i].transform, false);
                temp.transform.localPosition = Vector3.zero;
                temp.GetComponent<CropsParent>().level = PlayerPrefs.GetInt("cropLevel", 1);
                temp.GetComponent<CropsParent>().SetGrowthCycle();
                temp.GetComponent<CropsParent>().Init();
            }
            uiCanvas.SetActive(false);
            // Only this challenge mode also moves the bottom panel 500 units down at once.
            uiCanvas.transform.Find("BottomPanel").DOLocalMoveY(-500, 0f);
            tiaozhanCanvas.SetActive(true);
            tiaozhanCanvas.GetComponent<TiaozhanCanvas>().InitTiaozhan();
        }
        else if (PlayerPrefs.GetInt("isNormalTiaozhan", 0) == 1)
        {
            aiRoot.SetActive(false);
            targetRoot.transform.localScale = Vector3.zero;
            for (int i = 0; i < groundList.Length; i++)
            {
                GameObject temp = Instantiate(cropsPrefabs[Mathf.Clamp(PlayerPrefs.GetInt("cropsType", 0), 0, cropsPrefabs.Length - 1)]);
                temp.name = cropsPrefabs[Mathf.Clamp(PlayerPrefs.GetInt("cropsType", 0), 0, cropsPrefabs.Length - 1)].name;
                temp.transform.SetParent(groundList[i].transform, false);
                temp.transform.localPosition = Vector3.zero;
                temp.GetComponent<CropsParent>().level = PlayerPrefs.GetInt("cropLevel", 1);
                temp.GetComponent<CropsParent>().SetGrowthCycle();
                temp.GetComponent<CropsParent>().Init();
            }
            uiCanvas.SetActive(false);

            tiaozhanCanvas.SetActive(true);
            tiaozhanCanvas.GetComponent<TiaozhanCanvas>().InitNormalTiaozhan();
        }
    }

    void Start()
    {
        // Same normal-mode test as Awake, plus the all-unlocked case, where no crops exist for
        // InitText and OfflineCtl to read.
        if (PlayerPrefs.GetInt("isTiaozhan", 0) == 0 && PlayerPrefs.GetInt("isNormalTiaozhan", 0) == 0 && PlayerPrefs.GetInt("cropsType", 0) != cropsPrefabs.Length)
        {
            uiCanvas.GetComponent<UICanvas>().InitText();
            OfflineCtl();
        }


        // Loads a reward ad once, on the first frame after 2 s of play.
        Observable.EveryUpdate().First(_ => Time.time > 2).Subscribe(_ =>
        {
            csj.GetComponent<CSJManager>().LoadRewardAd();
        }).AddTo(this);




        Observable.EveryUpdate().Where(_ => (Input.GetMouseButtonDown(0) || (Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Began)))
            .Subscribe(_ => {
                PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
                pointerEventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                List<RaycastResult> list = new List<RaycastResult>();
                EventSystem.current.RaycastAll(pointerEventData, list);
                foreach (var temp in list)
                {
                    if (temp.gameObject.layer == 5)//评论界面
                    {
                        return;
                    }
                    if (temp.gameObject.layer == 8)
                    {
                        return;
                    }
                }
            }).AddTo(this);

        // Only a single moving touch drives the knife; moves with two or more fingers are ignored.
        Observable.EveryUpdate().Where(_ => Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Moved)
           .Subscribe(_ =>
           {
               PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
               pointerEventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
               List<RaycastResult> list = new List<RaycastResult>();
               EventSystem.current.RaycastAll(pointerEventData, list);
               // RaycastAll returns hits nearest first, so a layer-5 object in front of a layer-8
               // one keeps the knife hidden.
               foreach (var temp in list)
               {
                   if (temp.gameObject.layer == 5)//评论界面
                   {
                       return;
                   }
                   if (temp.gameObject.layer == 8)
                   {
                       // The finger hint belongs to the normal-mode tutorial, so only that mode
                       // hides it on the first slide.
                       if (PlayerPrefs.GetInt("isTiaozhan", 0) == 0 && PlayerPrefs.GetInt("isNormalTiaozhan", 0) == 0)
                       {
                           finger.SetActive(false);
                       }

                        Vector2 movePos;
                        // Converts the pointer's screen position into the canvas's local space
                        // through the main camera, then lifts the knife 100 units so it sits above
                        // the fingertip.
                        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas, Input.mousePosition, Camera.main, out movePos);
                        movePos = new Vector2(movePos.x, movePos.y + 100);
                        knife.transform.localPosition = movePos;
                        knife.SetActive(true);
                        return;
                   }
               }
           }).AddTo(this);

        Observable.EveryUpdate().Where(_ => Input.GetMouseButtonUp(0) || (Input.touchCount == 1 && (Input.touches[0].phase == TouchPhase.Ended || Input.touches[0].phase == TouchPhase.Canceled)))
            .Subscribe(_ =>
            {
                // The knife hides on every release, before and regardless of the raycast that
                // follows.
                knife.SetActive(false);
                PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
                pointerEventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                List<RaycastResult> list = new List<RaycastResult>();
                EventSystem.current.RaycastAll(pointerEventData, list);
                foreach (var temp in list)
                {
                    if (temp.gameObject.layer == 5)//评论界面
                    {
                        return;
                    }
                    if (temp.gameObject.layer == 8)
                    {
                       return;
                    }
                }
            }).AddTo(this);
    }
    public void OfflineCtl()
    {
        // Keeping the stamp in offlineStr lets OnApplicationFocus tell a newer stamp from this
        // one.
        offlineStr = PlayerPrefs.GetString("offline", "");

        if (offlineStr != "")
        {
            // Pays only when today is a later calendar day than the saved exit, so leaving and
            // returning on the same day earns nothing.
            if (DateTime.Now.Date > DateTimeUtil.GetTime(offlineStr).Date)
            {
                System.DateTime offlineTime = DateTimeUtil.GetTime(offlineStr);
                System.DateTime currTime = System.DateTime.Now;
                TimeSpan time = currTime - offlineTime;
                //得到离线收益
                if (time.TotalSeconds > 900 && currTime.Date > offlineTime.Date)
                {
                    // The bonus rate grows by 8 points per offlinesensibility level above 1: level
                    // 1 gives 0.06 and level 3 gives 0.22.
                    float coinJump = (6 + (PlayerPrefs.GetInt("offlinesensibility", 1) - 1) * 8) / 100.0f;
                    // Stats come from groundList[0] alone, since Awake puts the same prefab on
                    // every plot.
                    float growthCycle = groundList[0].transform.GetChild(0).GetChild(0).GetComponent<Crops>().growthCycle;
                    float autoHarvestTimes = groundList[0].transform.GetChild(0).GetChild(0).GetComponent<Crops>().autoHarvestTimes;
                    float outputValue = groundList[0].transform.GetChild(0).GetChild(0).GetComponent<Crops>().outputValue;
                    float outputTime = growthCycle + autoHarvestTimes;
                    // Counts the whole harvest cycles spent away, capped at 5000, times output and
                    // bonus. Example: 86400 s away with growthCycle 10 and autoHarvestTimes 2
                    // gives 7200 cycles, capped to 5000; with outputValue 1 and rate 0.06, that is
                    // 5300.
                    float changeValue = Mathf.Clamp((int)(time.TotalSeconds / outputTime), 0, 5000) * outputValue * (1 + coinJump);
                    // The upper bound is half the value being clamped, so for a positive
                    // changeValue the result is changeValue * 40: 5300 becomes 212000.
                    offlineTotalCoin = Mathf.Clamp(changeValue * 80, 0, changeValue * 80 * 0.5f);
                    // Saved at once, as a harvest saves it, so quitting before the next harvest keeps it.
                    totalCoin += offlineTotalCoin;
                    PlayerPrefs.SetFloat("totalCoin", totalCoin);

                    uiCanvas.GetComponent<UICanvas>().offLineText.text = Util.Decimal2String((decimal)(offlineTotalCoin));
                    uiCanvas.GetComponent<UICanvas>().ShowOffline();
                    // Reports the claim through the scene object named UmengManager.
                    GameObject.Find("UmengManager").GetComponent<UmengManager>().OfflineGetCoin();
                }
            }
        }

    }
    //初始化小刀
    void InitKnife()
    {
        // currKnifeIndex must be a valid index into knifeSpriteList; with no saved value, the
        // first sprite is used.
        knife.GetComponent<Image>().sprite = knifeSpriteList[PlayerPrefs.GetInt("currKnifeIndex", 0)];
    }
    /// <summary>
    /// The exit time is saved on quit and on focus loss; regaining focus reruns the offline check
    /// for a moment saved since the last check, in normal mode on a farm with crops, as in Start.
    /// </summary>
    void OnApplicationQuit()
    {
        // This stamp is the string that DateTimeUtil.GetTime parses back in OfflineCtl.
        PlayerPrefs.SetString("offline", DateTimeUtil.GetTimeStamp());
    }
    void OnApplicationFocus(bool focus)
    {
        if (focus == false)
        {
            PlayerPrefs.SetString("offline", DateTimeUtil.GetTimeStamp());
        }
        else if (PlayerPrefs.GetString("offline", "") != offlineStr && PlayerPrefs.GetInt("isTiaozhan", 0) == 0 && PlayerPrefs.GetInt("isNormalTiaozhan", 0) == 0 && PlayerPrefs.GetInt("cropsType", 0) != cropsPrefabs.Length)
        {
            OfflineCtl();
        }
    }
    /// <summary>
    /// 按键加速
    /// </summary>
    public void ClickAccelerate()
    {
        // Stopping by name before restarting makes each tap restart the 0.2 s window instead of
        // stacking coroutines; StopCoroutine with a string only stops coroutines started by name,
        // as here.
        StopCoroutine("IAccelerate");
        StartCoroutine("IAccelerate");
    }
    IEnumerator IAccelerate()
    {
        // Each tap within the window adds 0.01, capped at 0.04: five quick taps give 0.01, 0.02,
        // 0.03, 0.04, 0.04.
        tapAddSpeedTime += 0.01f;
        tapAddSpeedTime = Mathf.Clamp(tapAddSpeedTime, 0, 0.04f);
        bTapAddSpeed = true;
        yield return new WaitForSeconds(0.2f);
        // After 0.2 s with no new tap, the boost resets to zero and the flag clears.
        tapAddSpeedTime = 0;
        bTapAddSpeed = false;
    }
}
