/*
 * Persistent singleton that forwards game analytics to Tianti.AppLogger. Init starts the logger
 * with an app key and channel, and every other public method sends one fixed event name, grouped
 * into regions by game feature. Callers reach it through Instance, which is set once Awake has
 * run.
 */
using UnityEngine;


public class TiantiScript : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake and null before that, so Instance can be used only after this object
    /// has awoken.
    /// </summary>
    static TiantiScript _instance;
    public static TiantiScript Instance { get { return _instance; } }

    

    /// <summary>
    /// Awake does not call this, so other code must; the event methods send without checking
    /// whether it ran.
    /// </summary>
    public void Init()
    {
        print("初始化天梯sdk");
        Tianti.AppLogger.init("YOUR_APP_KEY", "appChannel");
    }

    private void Awake()
    {        
        // A second copy, for example one created when the scene holding this object loads again,
        // destroys its whole GameObject and returns without replacing the instance.
        if (_instance != null && _instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        _instance = this;
        // Keeps the object across scene loads, which is why later copies appear and are destroyed
        // above.
        DontDestroyOnLoad(this.gameObject);
    }

    #region 离线收益
    public void OfflineGetCoin()
    {
        Tianti.AppLogger.onEvent("offline/GetCoin", "@last");
    }

    public void OfflineWatchVideoSuccess()
    {
        Tianti.AppLogger.onEvent("offline/Watchsuccess", "@last");
    }

    public void OfflineWatchVideoSkip()
    {
        Tianti.AppLogger.onEvent("offline/Watchskip", "@last");
    }

    #endregion

    #region 金币不足
    public void CoinNotEnougthShow()
    {
        Tianti.AppLogger.onEvent("coinNotEnougth/Show", "@last");
    }

    public void CoinNotEnougthSuccess()
    {
        Tianti.AppLogger.onEvent("coinNotEnougth/Watchsuccess", "@last");
    }

    public void CoinNotEnougthSkip()
    {
        Tianti.AppLogger.onEvent("coinNotEnougth/Watchskip", "@last");
    }
    #endregion

    #region  坚果花金币
    public void BuffDoubleCoinSuccss()
    {
        Tianti.AppLogger.onEvent("buffDoubleCoin/Watchsuccss", "@last");
    }

    public void BuffDoubleCoinSkip()
    {
        Tianti.AppLogger.onEvent("buffDoubleCoin/Watchskip", "@last");
    }

    public void BuffDoubleProfitSuccss()
    {
        Tianti.AppLogger.onEvent("buffDoubleProfit/Watchsuccss", "@last");
    }

    public void BuffDoubleProfitSkip()
    {
        Tianti.AppLogger.onEvent("buffDoubleProfit/Watchskip", "@last");
    }
    #endregion

    #region 绿色大怪，黄色小怪刷新

    public void GreenSpriteShow()
    {
        Tianti.AppLogger.onEvent("greenSprite/Show", "@last");
    }

    public void GreenSpriteSuccess()
    {
        Tianti.AppLogger.onEvent("greenSprite/Watchsuccess", "@last");
    }

    public void GreenSpriteSkip()
    {
        Tianti.AppLogger.onEvent("greenSprite/Watchskip", "@last");
    }

    public void YellowSpriteShow()
    {
        Tianti.AppLogger.onEvent("yellowSprite/Show", "@last");
    }

    public void YellowSpriteSuccess()
    {
        Tianti.AppLogger.onEvent("yellowSprite/Watchsuccess", "@last");
    }

    public void YellowSpriteSkip()
    {
        Tianti.AppLogger.onEvent("yellowSprite/Watchskip", "@last");
    }
    #endregion

    #region 奖励关
    public void DoubleJiangliSuccess()
    {
        Tianti.AppLogger.onEvent("jiangli/Watchsuccess", "@last");
    }
    public void DoubleJiangliSkip()
    {
        Tianti.AppLogger.onEvent("jiangli/Watchskip", "@last");
    }
    public void SingleJiangli()
    {
        Tianti.AppLogger.onEvent("jiangli/SingleGet", "@last");
    }

    public void JiangliTiaozhanClick()
    {
        Tianti.AppLogger.onEvent("jiangliTiaozhan/Click", "@last");
    }

    public void JiangliTiaozhanClose()
    {
        Tianti.AppLogger.onEvent("jiangliTiaozhan/Close", "@last");
    }

    public void JiangliTiaozhanStop()
    {
        Tianti.AppLogger.onEvent("jiangliTiaozhan/Stop", "@last");
    }
    #endregion

    #region 挑战关
    public void TiaozhanClick()
    {
        Tianti.AppLogger.onEvent("tiaozhan/Click", "@last");
    }

    public void TiaozhanClose()
    {
        Tianti.AppLogger.onEvent("tiaozhan/Close", "@last");
    }

    public void TiaozhanStop()
    {
        Tianti.AppLogger.onEvent("tiaozhan/Stop", "@last");
    }

    public void TiaozhanFail()
    {
        Tianti.AppLogger.onEvent("tiaozhan/Fail", "@last");
    }

    /// <summary>
    /// Builds the event name from the level number, e.g. lv 12 sends lv/12, so each level reached
    /// is its own event name.
    /// </summary>
    public void ArrivedLv(int lv)
    {
        Tianti.AppLogger.onEvent("lv/"+lv, "@last");
    }
    #endregion
}
