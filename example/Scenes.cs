/*
 * Builds in code the object trees of a loading scene and a farm scene, two crop prefabs, and named
 * blank sprites and clips, then registers both scene builders and opens scene 0. Every builder is
 * composed from small helpers. Node creates or reuses each step of a path and places the last one;
 * Picture adds an Image with a blank sprite; Label adds a Text; Btn adds a Button whose listener
 * receives its own transform; Hidden deactivates an object. The farm builder stores the created
 * objects in the fields of GameManager, UICanvas and TiaozhanCanvas and wires each button to a
 * method on those components. The object names set here are the paths the host's commands and
 * other code look up.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part: builds in code what the two scenes and the prefabs of the Unity project would
/// hold (objects, components, inspector fields, buttons' onClick), with blank placeholder art.
/// Screen space is 1080×1920 pixels; the canvases' centres are at (540, 960).
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Number of plots built in the farm, and so the length of groundList.
    /// </summary>
    public const int Plots = 5;
    public static GameObject[] cropsPrefabs;
    static Sprite[] knifeSprites, backgrounds, icons;
    static AudioClip[] sounds;

    /// <summary>Starts the engine afresh with both scenes registered and opens the loading scene.</summary>
    public static void Start()
    {
        // Reset comes first, and the asset arrays and prefabs below are rebuilt on every Start.
        Engine.Reset();
        knifeSprites = Blanks<Sprite>("knife", 5);
        backgrounds = Blanks<Sprite>("background", 2);
        icons = Blanks<Sprite>("icon", 2);
        // Crops plays clip 21 on each harvest, so this list needs at least 22 entries.
        sounds = Blanks<AudioClip>("sound", 22);
        // The arguments are the name, growth cycle, output value and auto-harvest rate, in
        // CropPrefab's parameter order.
        cropsPrefabs = new[] { CropPrefab("小麦", 2, 8, 3), CropPrefab("玉米", 3, 30, 4) };
        Engine.RegisterScene(0, BuildLoading);
        Engine.RegisterScene(1, BuildFarm);
        // Scene 0 opens at once; scene 1 is only registered here.
        Engine.LoadSceneNow(0);
    }

    static T[] Blanks<T>(string name, int count) where T : UnityEngine.Object, new()
    {
        T[] list = new T[count];
        // Each blank is named by its prefix and index, such as "knife0" to "knife4", so assets can
        // be told apart.
        for (int i = 0; i < count; i++) list[i] = new T { name = name + i };
        return list;
    }

    // ---- building blocks ----

    /// <summary>The object at path under parent, making each missing step of it.</summary>
    static GameObject Node(GameObject parent, string path, float x = 0, float y = 0, float w = 100, float h = 60)
    {
        Transform t = parent.transform;
        foreach (string part in path.Split('/'))
        {
            // Existing children are reused, so later calls extend earlier ones rather than
            // duplicating them; see TopPanel in BuildUI.
            Transform next = t.Find(part);
            if (next == null)
            {
                GameObject go = new GameObject(part);
                // New steps take their parent's layer, so everything under a layer-5 canvas is
                // layer 5 unless it is changed afterwards, as SwipeArea and Knife are.
                go.layer = t.gameObject.layer;
                // Passing false keeps the new child's local values instead of preserving its world
                // position.
                go.transform.SetParent(t, false);
                next = go.transform;
            }
            t = next;
        }
        // Position and size apply only to the final step; intermediate steps that are created keep
        // the default 0 and 100 by 60.
        t.localPosition = new Vector3(x, y, 0);
        ((RectTransform)t).sizeDelta = new Vector2(w, h);
        return t.gameObject;
    }

    static GameObject Root(string name, int layer = 0)
    {
        GameObject go = new GameObject(name);
        go.layer = layer;
        // Roots sit at the screen centre with full screen size, so each child's x and y are
        // offsets from the centre: x = -400 lies 140 pixels from the left edge.
        go.transform.localPosition = new Vector3(540, 960, 0);
        ((RectTransform)go.transform).sizeDelta = new Vector2(1080, 1920);
        return go;
    }

    static Text Label(GameObject parent, string path, string text, float x = 0, float y = 0)
    {
        Text label = Node(parent, path, x, y).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static Image Picture(GameObject parent, string path, float x = 0, float y = 0, float w = 100, float h = 100)
    {
        Image image = Node(parent, path, x, y, w, h).AddComponent<Image>();
        // Each picture gets its own new blank sprite rather than sharing one from the arrays.
        image.sprite = new Sprite { name = "blank" };
        return image;
    }

    /// <summary>A button as an inspector wires it: its handler gets the button's own transform.</summary>
    static Button Btn(GameObject parent, string path, string text, Action<Transform> onClick, float x = 0, float y = 0)
    {
        Button button = Picture(parent, path, x, y).gameObject.AddComponent<Button>();
        // A null text skips the label; the buff buttons use this.
        if (text != null) Label(button.gameObject, "Text", text);
        // The lambda captures the button, so every handler gets that button's own transform, as an
        // inspector-wired call passing it would.
        button.onClick.AddListener(() => onClick(button.transform));
        return button;
    }

    static GameObject Hidden(GameObject go)
    {
        // Returns the same object so it can be chained. Find treats the object and all its
        // children as absent until it is activated.
        go.SetActive(false);
        return go;
    }

    static GameObject CropPrefab(string name, float growthCycle, float outputValue, float autoHarvestTimes)
    {
        GameObject root = new GameObject(name);
        root.AddComponent<CropsParent>();
        // Two crops per prefab, at x = -40 and x = 40, share the same stats, and each has a
        // collider of radius 30.
        for (int i = 0; i < 2; i++)
        {
            GameObject crop = Picture(root, "Crop" + i, i == 0 ? -40 : 40, 0, 60, 60).gameObject;
            Crops crops = crop.AddComponent<Crops>();
            crops.growthCycle = growthCycle;
            crops.outputValue = outputValue;
            crops.autoHarvestTimes = autoHarvestTimes;
            crop.AddComponent<Collider2D>().radius = 30;
        }
        return Engine.MakePrefab(root);
    }

    // ---- scene 0: loading ----

    static void BuildLoading()
    {
        // CSJManager finds this object by its name "UmengManager", so the name must stay as it is.
        GameObject umeng = new GameObject("UmengManager");
        umeng.AddComponent<UmengManager>();
        GameObject ads = new GameObject("UnityAds");
        ads.AddComponent<UnityAdsScripte>();
        // Only the ads object is kept across loads here. SoundManager marks itself in Awake, and a
        // second copy destroys itself.
        UnityEngine.Object.DontDestroyOnLoad(ads);
        GameObject sound = new GameObject("SoundManager");
        SoundManager soundManager = sound.AddComponent<SoundManager>();
        soundManager.soundList = sounds;
        // This source is what PlaySound uses when the caller passes none.
        soundManager.audioSource = sound.AddComponent<AudioSource>();

        GameObject canvas = Root("LoadingCanvas", 5);
        Label(canvas, "Text", "");
        InitScene init = canvas.AddComponent<InitScene>();
        init.unityAds = ads;
        init.umeng = umeng;
        init.iconList = icons;
        // The icon starts hidden, and InitScene receives it as an Image together with the icon
        // sprites.
        init.icon = Hidden(Picture(canvas, "Icon", 0, 200, 300, 300).gameObject).GetComponent<Image>();
    }

    // ---- scene 1: the farm (also both challenges) ----

    static void BuildFarm()
    {
        GameObject main = new GameObject("GameManager");
        GameManager gm = main.AddComponent<GameManager>();
        GameObject game = Root("GameCanvas");
        gm.gameCanvas = game;
        gm.bgImage = Picture(game, "Bg", 0, 0, 1080, 1920);
        gm.bgList = backgrounds;
        gm.targetRoot = Node(game, "TargetRoot", 0, 0, 1080, 400);
        gm.groundList = new GameObject[Plots];
        for (int i = 0; i < Plots; i++)
        {
            // Plots are spaced 200 apart around the centre: i = 0 to 4 gives x = -400, -200, 0,
            // 200, 400.
            gm.groundList[i] = Picture(gm.targetRoot, "Ground" + i, -400 + 200 * i, 0, 180, 180).gameObject;
            gm.groundList[i].AddComponent<Ground>();
        }
        gm.cropsPrefabs = cropsPrefabs;
        gm.aiRoot = Node(game, "AiRoot");
        gm.knifeSpriteList = knifeSprites;

        // The swipe area (layer 8) and the knife that follows a moving touch.
        GameObject canvas = Root("Canvas", 5);
        gm.canvas = (RectTransform)canvas.transform;
        // Set to layer 8 after creation, because Node gave it the canvas's layer 5.
        Picture(canvas, "SwipeArea", 0, 0, 1080, 1920).gameObject.layer = 8;
        gm.knife = Hidden(Picture(canvas, "Knife").gameObject);
        // Moved back to layer 0 after Picture gave it layer 5.
        gm.knife.layer = 0;
        // The knife's sound list is the same array that SoundManager gets in the loading scene.
        gm.knife.AddComponent<Knife>().cropsSoundList = sounds;
        gm.knife.AddComponent<AudioSource>();
        gm.knife.AddComponent<Collider2D>().radius = 30;

        // The UI is built before the challenge canvas, and each one is a separate root on layer 5.
        BuildUI(gm, Root("UICanvas", 5));
        gm.tiaozhanCanvas = BuildTiaozhan(Root("TiaozhanCanvas", 5));
        GameObject csj = new GameObject("CSJManager");
        gm.csj = csj.AddComponent<CSJManager>();
        // DataManager is created but not stored in any field.
        new GameObject("DataManager").AddComponent<DataManager>();
    }

    static void BuildUI(GameManager gm, GameObject ui)
    {
        gm.uiCanvas = ui;
        UICanvas uiCanvas = ui.AddComponent<UICanvas>();
        uiCanvas.textPlayerLevel = Label(ui, "TopPanel/TextLevel", "", -400, 0);
        uiCanvas.textTotalCoin = Label(ui, "TopPanel/TextCoin", "", 0, 0);
        uiCanvas.textProgress = Label(ui, "TopPanel/TextProgress", "", 400, 0);
        uiCanvas.upgradeProgress = Node(ui, "TopPanel/UpgradeProgress", 0, -60, 800, 30).AddComponent<Slider>();
        // Label already created TopPanel at the default size; this call only places it at y = 850
        // and resizes it to 1080 by 200.
        Node(ui, "TopPanel", 0, 850, 1080, 200);
        gm.comingSoonText = Hidden(Label(ui, "ComingSoonText", "敬请期待", 0, 250).gameObject).GetComponent<Text>();
        // Zero alpha keeps the text invisible even once the object is activated.
        gm.comingSoonText.color = new Color(1, 1, 1, 0);
        gm.finger = Hidden(Picture(ui, "Finger", 0, -300).gameObject);

        // The bottom bar's buttons.
        GameObject bottom = Picture(ui, "BottomPanel", 0, -810, 1080, 300).gameObject;
        KnifePanel knifePanel = BuildKnifePanel(ui);
        // The bottom buttons step 150 apart from x = -450 for the knife to x = 450 for the profit
        // buff.
        Btn(bottom, "BtnKnife", "刀", t => knifePanel.OpenKnifePanel(t), -450);
        Btn(bottom, "BtnTiaozhan", "进阶挑战", t => uiCanvas.ShowTiaozhan(), -300);
        // The handler reads JLTiaozhanBtn from the clicked transform. That component is added on
        // the next line, before any click can run the lambda.
        GameObject jl = Btn(bottom, "BtnJLTiaozhan", "", t => t.GetComponent<JLTiaozhanBtn>().GotoNormalTiaozhan(), -150).gameObject;
        JLTiaozhanBtn jlBtn = jl.AddComponent<JLTiaozhanBtn>();
        Btn(bottom, "BtnAccelerate", "加速", t => gm.ClickAccelerate(), 0);
        Btn(bottom, "BtnReview", "评论", t => gm.OnShowAppReview(), 150);
        Buff(bottom, "BuffCoin", "coin", 300);
        Buff(bottom, "BuffProfit", "profit", 450);

        // The challenge attempts dialog.
        GameObject dialog = Hidden(Picture(ui, "JLDialog", 0, 0, 1080, 1920).gameObject);
        jlBtn.dialog = dialog.transform;
        Picture(dialog, "Bg", 0, 0, 800, 800);
        Label(dialog, "Bg/ContentText", "挑战次数用完了", 0, 300);
        string[] grants = { "今日看3次视频 +1", "每日登录 +1", "首次挑战成功 +1" };
        for (int i = 0; i < 3; i++)
        {
            // Text1 to Text3 sit at y = 100, 0 and -100, each with a hidden Image child at x =
            // 300.
            Label(dialog, "Bg/Items/Text" + (i + 1), grants[i], 0, 100 - 100 * i);
            Hidden(Picture(dialog, "Bg/Items/Text" + (i + 1) + "/Image", 300, 0, 40, 40).gameObject);
        }
        Btn(dialog, "Bg/BtnClose", "关闭", t => jlBtn.CloseDialog(t), 0, -300);

        // The three helpers and their panels.
        gm.offlineSprite = Helper(ui, "SpriteOffline", "offline", -300);
        gm.moreOutputSprite = Helper(ui, "SpriteMoreOutput", "moreoutput", 0);
        gm.doubleOutputSprite = Helper(ui, "SpriteDoubleOutput", "doubleoutput", 300);

        // The offline reward panel and the no-network dialog.
        uiCanvas.offlinePanel = Hidden(Picture(ui, "OfflinePanel", 0, 0, 1080, 1920).gameObject);
        Picture(uiCanvas.offlinePanel, "OfflineBg", 0, 0, 800, 600);
        Label(uiCanvas.offlinePanel, "OfflineBg/Title", "离线收益", 0, 200);
        uiCanvas.offLineText = Label(uiCanvas.offlinePanel, "OfflineBg/TextCoin", "0", 0, 0);
        Btn(uiCanvas.offlinePanel, "OfflineBg/BtnClose", "领取", t => uiCanvas.CloseOffline(t), 0, -200);
        // The dialog is stored as a transform, and its confirm button calls CloseNoConnect with
        // that button's transform.
        uiCanvas.noconnectDialog = NoConnectDialog(ui, t => uiCanvas.CloseNoConnect(t)).transform;

        // The test panel: a growth cycle typed for the crops on every empty plot.
        GameObject testPanel = Node(ui, "TestPanel", 0, 350, 600, 80);
        Test test = testPanel.AddComponent<Test>();
        test.input = Picture(testPanel, "InputField", -200, 0).gameObject.AddComponent<InputField>();
        Btn(testPanel, "BtnChange", "修改", t => test.Change(), 0);
        Toggle toggle = Picture(testPanel, "Toggle", 200, 0).gameObject.AddComponent<Toggle>();
        // The toggle passes its new bool to HarvestChange. It has no group, so a host click flips
        // it each time.
        toggle.onValueChanged.AddListener(test.HarvestChange);
    }

    static void Buff(GameObject parent, string path, string buffName, float x)
    {
        BuffDouble buff = null;
        // buff is declared as null first so the lambda can use it. It is assigned before any click
        // can run. Any name other than "coin" chooses the profit video.
        buff = Btn(parent, path, null, t =>
        {
            if (buffName == "coin") buff.ShowWatchVideoForCoin(t);
            else buff.ShowWatchVideoForProfit(t);
        }, x).gameObject.AddComponent<BuffDouble>();
        // This name matches the PlayerPrefs prefixes CSJManager writes, such as "coinstate" and
        // "profitsecond".
        buff.buffName = buffName;
        buff.lightImage = Picture(buff.gameObject, "Light");
        buff.lightImage.color = new Color(1, 1, 1, 0);
        buff.textTime = Label(buff.gameObject, "TextTime", "00:00:00", 0, -60);
    }

    static GameObject Helper(GameObject ui, string path, string spriteName, float x)
    {
        // The three helpers sit at y = 550, at x = -300, 0 and 300.
        GameObject go = Picture(ui, path, x, 550).gameObject;
        SpriteController sprite = go.AddComponent<SpriteController>();
        // Added without Btn, so OpenPanel is called with no transform.
        go.AddComponent<Button>().onClick.AddListener(sprite.OpenPanel);
        // "moreoutput" and "doubleoutput" are also the key prefixes that Crops reads for their
        // state and sensibility.
        sprite.spriteName = spriteName;
        // Label creates both CountDown and CountDown/Text; hiding the CountDown parent hides the
        // text too.
        Hidden(Label(go, "CountDown/Text", "休息中", 0, -80).transform.parent.gameObject);
        Hidden(Picture(go, "Image", 0, 0, 40, 40).gameObject);
        sprite.lightImage = Picture(go, "Light");
        sprite.lightImage.color = new Color(1, 1, 1, 0);
        sprite.spriteObj = Hidden(Picture(go, "Worker", 0, -300, 60, 60).gameObject);

        // The panel is a child of ui named from the path, such as "SpriteOfflinePanel", not a
        // child of the icon.
        GameObject panel = Hidden(Picture(ui, path + "Panel", 0, 0, 1080, 1920).gameObject);
        sprite.panel = panel.transform;
        sprite.bg = Picture(panel, "Bg", 0, 0, 800, 800).transform;
        Label(panel, "Bg/Text", "看视频解锁小精灵", 0, 100);
        Btn(panel, "Bg/UnlockBtn", "解锁", t => sprite.UnlockSprite(), 0, -200);
        sprite.workbg = Picture(panel, "WorkBg", 0, 0, 800, 800).transform;
        Label(panel, "WorkBg/PriceText", "", 0, 200);
        // Four hidden stars at x = -150, -50, 50 and 150.
        for (int i = 0; i < 4; i++) Hidden(Picture(panel, "WorkBg/SensibilityRoot/Star" + i, -150 + 100 * i, 100, 40, 40).gameObject);
        sprite.countDownText = Label(panel, "WorkBg/TimeText", "00:00:00", 0, 0);
        Btn(panel, "WorkBg/WorkBtn", "工作", t => sprite.WorkSprite(), 0, -200);
        sprite.closeBtn = Btn(panel, "BtnClose", "X", t => sprite.ClosePanel(t), 350, 350).transform;
        return go;
    }

    static GameObject NoConnectDialog(GameObject parent, Action<Transform> close)
    {
        GameObject dialog = Hidden(Picture(parent, "NoConnectDialog", 0, 0, 1080, 1920).gameObject);
        // The background starts at zero scale, so its contents are not visible at that scale even
        // while the dialog is active.
        Picture(dialog, "NoNetBg", 0, 0, 800, 600).transform.localScale = Vector3.zero;
        Label(dialog, "NoNetBg/Text", "网络错误", 0, 200);
        Label(dialog, "NoNetBg/Text (1)", "广告加载失败，请稍后再试。", 0, 100);
        Label(dialog, "NoNetBg/Text (2)", "提示：请检查网络是否连接正常", 0, 0);
        Btn(dialog, "NoNetBg/BtnGo", "确定", close, 0, -200);
        return dialog;
    }

    static KnifePanel BuildKnifePanel(GameObject ui)
    {
        GameObject go = Hidden(Picture(ui, "KnifePanel", 0, 0, 1080, 1920).gameObject);
        KnifePanel panel = go.AddComponent<KnifePanel>();
        // This background also starts at zero scale under the hidden panel.
        Picture(go, "Bg", 0, 0, 1000, 1400).transform.localScale = Vector3.zero;
        Btn(go, "Bg/BtnClose", "X", t => panel.CloseDialogPanel(t), 450, 650);
        // The arguments are the index, the way the knife is obtained, the lock text and a count;
        // the index also sets the x slot.
        Knife(go, 0, global::GetType.LV, "", 1);
        Knife(go, 1, global::GetType.WATCHVIDEO, "", 3);
        Knife(go, 2, global::GetType.LV, "等级3解锁", 3);
        Knife(go, 3, global::GetType.COIN, "10B", 0);
        Knife(go, 4, global::GetType.JLTZ, "", 10);
        return panel;
    }

    static KnifeItem Knife(GameObject panel, int index, GetType getType, string condition, int count)
    {
        // Knife slots are 200 apart: index 0 to 4 gives x = -400 to 400.
        GameObject go = Picture(panel, "Bg/Items/Knife" + index, -400 + 200 * index, 0, 180, 300).gameObject;
        KnifeItem item = go.AddComponent<KnifeItem>();
        go.AddComponent<Button>().onClick.AddListener(item.SelectKnife);
        item.knifeIndex = index;
        item.getType = getType;
        // One count fills all three fields. For example, knife 1 gets 3 for its level, video
        // watches and challenge count.
        item.getLevel = item.watchVideoTimes = item.jltzTimes = count;
        item.icon = Picture(go, "Icon");
        item.lockObj = Node(go, "Lock", 0, -100);
        item.text = Label(go, "Lock/Text", condition);
        // Only the watch-video and coin knives get an action button under Lock.
        if (getType == global::GetType.WATCHVIDEO) Btn(go, "Lock/BtnWatch", "看视频", t => item.WatchVideo(), 0, -60);
        if (getType == global::GetType.COIN) Btn(go, "Lock/BtnBuy", "购买", t => item.BuyByCoin(), 0, -60);
        item.unLockObj = Label(go, "UnLock", "", 0, -100).gameObject;
        // The lock icon is a sibling of Lock, not inside it, and it starts active.
        item.lockIcon = Picture(go, "LockIcon", 0, 0, 40, 40).gameObject;
        Hidden(Picture(go, "Image", 0, 100, 40, 40).gameObject);
        return item;
    }

    static GameObject BuildTiaozhan(GameObject go)
    {
        TiaozhanCanvas tz = go.AddComponent<TiaozhanCanvas>();
        tz.topPanel = Node(go, "TopPanel", 0, 800, 1080, 300);
        tz.upgradeProgress = Node(go, "TopPanel/UpgradeProgress", 0, 0, 800, 30).AddComponent<Slider>();
        tz.textProgress = Label(go, "TopPanel/TextProgress", "", 0, -40);
        tz.timeProgress = Node(go, "TopPanel/TimeProgress", 0, 80, 800, 30).AddComponent<Slider>();
        tz.textCurrLv = Label(go, "TopPanel/TextCurrLv", "", -450, 0).gameObject;
        tz.textNextLv = Label(go, "TopPanel/TextNextLv", "", 450, 0).gameObject;
        Btn(go, "TopPanel/BtnStop", "停止", t => tz.StartSceneClick(t), 450, 100);
        // The tips label starts active while the count label starts hidden.
        tz.textTips = Label(go, "TextTips", "滑动屏幕开始挑战", 0, 400).gameObject;
        tz.countText = Hidden(Label(go, "CountText", "", 0, 300).gameObject).GetComponent<Text>();

        // Won reward challenge.
        tz.normalSuccessPanel = Hidden(Picture(go, "NormalSuccessPanel", 0, 0, 1080, 1920).gameObject);
        GameObject ok = tz.normalSuccessPanel;
        Picture(ok, "SuccessBg", 0, 0, 800, 800);
        Label(ok, "SuccessBg/TextLv", "挑战成功", 0, 300);
        Label(ok, "SuccessBg/TextDesctiption", "获得", 0, 200);
        tz.normalSuccessCoinText = Label(ok, "SuccessBg/TextCoin", "0", 0, 100);
        // CSJManager looks up "SuccessBg/BtnWatchVideo" by path after a doubled reward, so this
        // name must stay.
        Btn(ok, "SuccessBg/BtnWatchVideo", "3倍领取", t => tz.WatchVideo(t), -200, -200);
        Btn(ok, "SuccessBg/BtnGo", "领取", t => tz.NormalSuccess(t), 200, -200);
        // The BtnDouble button starts hidden, at the centre slot between the other two.
        Hidden(Btn(ok, "SuccessBg/BtnDouble", "领取", t => tz.WatchVideoSuccess(t), 0, -200).gameObject);

        // Lost reward challenge.
        tz.normalFialPanel = Hidden(Picture(go, "NormalFailPanel", 0, 0, 1080, 1920).gameObject);
        GameObject fail = tz.normalFialPanel;
        Picture(fail, "FailBg", 0, 0, 800, 800);
        Label(fail, "FailBg/TextLv", "挑战失败", 0, 300);
        Label(fail, "FailBg/TextDesctiption", "很遗憾，挑战失败了", 0, 200);
        Label(fail, "FailBg/Text", "升级作物再来挑战吧！", 0, 0);
        tz.normalFialCoinText = Label(fail, "FailBg/TextCoin", "0", 0, 100);
        Btn(fail, "FailBg/BtnGo", "祝你好运！", t => tz.NormalFial(t), 0, -200);

        // Won advanced challenge: choose a helper's sensibility.
        tz.successPanel = Hidden(Picture(go, "SuccessPanel", 0, 0, 1080, 1920).gameObject);
        GameObject success = tz.successPanel;
        Picture(success, "SpriteBg", 0, 0, 900, 1000);
        Label(success, "SpriteBg/TextLv", "提升灵敏度", 0, 400);
        tz.spriteToggleGroup = Node(success, "SpriteBg/Toggles", 0, 0, 900, 600).AddComponent<ToggleGroup>();
        // The toggles sit at y = 200, 0 and -200. Each call also fills the matching text field
        // through its out parameter.
        tz.redT = SpriteToggle(tz, "ToggleOffline", "离线收益", 200, out tz.redText);
        tz.greenT = SpriteToggle(tz, "ToggleMoreOutput", "出售价格", 0, out tz.greenText);
        tz.yellowT = SpriteToggle(tz, "ToggleDoubleOutput", "双倍采集", -200, out tz.yellowText);
        Btn(success, "SpriteBg/BtnGo", "确定", t => tz.ChooseSprite(t), 0, -400);

        // Lost advanced challenge.
        tz.failPanel = Hidden(Picture(go, "FailPanel", 0, 0, 1080, 1920).gameObject);
        Picture(tz.failPanel, "FailBg", 0, 0, 800, 800);
        Label(tz.failPanel, "FailBg/TextLv", "挑战失败", 0, 300);
        Label(tz.failPanel, "FailBg/TextDesctiption", "升级作物再来挑战吧！", 0, 200);
        Btn(tz.failPanel, "FailBg/BtnGo", "祝你好运！", t => tz.GotoStartScene(), 0, -200);

        // Same dialog layout as in the UI canvas, but closing it goes through TiaozhanCanvas.
        tz.noconnectDialog = NoConnectDialog(go, t => tz.CloseNoConnect(t)).transform;
        return go;
    }

    static Transform SpriteToggle(TiaozhanCanvas tz, string name, string label, float y, out Text text)
    {
        // Parented under the group's node, so the paths read
        // "SuccessPanel/SpriteBg/Toggles/ToggleOffline".
        GameObject go = Picture(tz.spriteToggleGroup.gameObject, name, 0, y, 800, 180).gameObject;
        Toggle toggle = go.AddComponent<Toggle>();
        // Joining the group means a host click only switches the toggle on.
        toggle.group = tz.spriteToggleGroup;
        Picture(go, "Icon", -300, 0);
        Picture(go, "Background", 350, 0, 50, 50);
        Hidden(Label(go, "FullText", "已满级", 350, 0).gameObject);
        Label(go, "Label", label, -100, 40);
        text = Label(go, "Text", "", -100, -40);
        GameObject pips = Node(go, "Pips", 150, 0, 400, 40);
        for (int i = 0; i < 4; i++) Hidden(Picture(pips, "Pip" + i, -150 + 100 * i, 0, 40, 40).gameObject);
        // The pips node's transform, not the toggle's, is what is stored in redT, greenT and
        // yellowT.
        return pips.transform;
    }
}
