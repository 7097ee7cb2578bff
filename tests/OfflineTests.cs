/*
 * Checks offline pay at launch and the saving of the offline moment. A day-old stamp pays by the
 * formula in the comment and opens OfflinePanel, while a same-day stamp pays nothing. Focus loss
 * and quitting both write the current moment to the offline key. A helper or buff left running
 * resumes with its saved seconds minus the time away, and it ends once that time is used up.
 */
using UnityEngine;
using Xunit;

public class OfflineTests
{
    [Fact]
    public void AnEarlierDayPaysTheFormulasAmountAndTheSameDayNothing()
    {
        Play.Start("offline=" + Play.Stamp(86400));
        // min(5000, 86400 s / (2 + 3)) periods × 8 × 1.06 × 40
        Assert.Equal(1696000f, Play.Game.offlineTotalCoin, 0);
        Assert.True(Play.Active("UICanvas/OfflinePanel"));
        // 1696000 shows as 1.69M at the top, cut off and not rounded to 1.70M.
        Assert.Equal(Util.Decimal2String(1696000m), Play.Text("UICanvas/OfflinePanel/OfflineBg/TextCoin"));
        Assert.Equal("1.69M", Play.Text("UICanvas/TopPanel/TextCoin"));
        Assert.Contains("[analytics] event offline/GetCoin", Play.Output);
        Assert.Equal(1696000f, PlayerPrefs.GetFloat("totalCoin"), 0);
        // Focus regained with the same saved moment pays nothing more
        Play.Do("focus on");
        Assert.Equal(1696000f, Play.Game.totalCoin, 0);
        Play.Do("click UICanvas/OfflinePanel/OfflineBg/BtnClose", "wait 0.6");
        Assert.False(Play.Active("UICanvas/OfflinePanel"));

        // A stamp one minute back is normally the same date: no pay and no panel.
        Play.Start("offline=" + Play.Stamp(60));
        Assert.Equal(0f, Play.Game.totalCoin);
        Assert.False(Play.Active("UICanvas/OfflinePanel"));
    }

    [Fact]
    public void QuitAndFocusLossSaveTheOfflineMoment()
    {
        Play.Start();
        Play.Do("focus off");
        // The saved stamp must fall within the last two seconds.
        Assert.InRange(long.Parse(PlayerPrefs.GetString("offline")), long.Parse(Play.Stamp(2)), long.Parse(Play.Stamp(0)));
        // The key is deleted so that the next check sees only what Quit writes.
        PlayerPrefs.DeleteKey("offline");
        Engine.Quit();
        Assert.InRange(long.Parse(PlayerPrefs.GetString("offline")), long.Parse(Play.Stamp(2)), long.Parse(Play.Stamp(0)));
    }

    [Fact]
    public void AWorkingHelperAndBuffResumeWithTheirRemainingSeconds()
    {
        // 600 seconds minus 200 away leaves 400, which is 06:40; after 1.5 seconds of waiting the
        // timers read 06:38 or 06:39.
        Play.Start("offline=" + Play.Stamp(200) + " moreoutputlocked=1 moreoutputstate=1 moreoutputsecond=600 coinstate=1 coinsecond=600");
        Play.Do("wait 1.5");
        Assert.Matches("06:(39|38)", Play.Text("UICanvas/SpriteMoreOutput/CountDown/Text"));
        Assert.Matches("00:06:(39|38)", Play.Text("UICanvas/BottomPanel/BuffCoin/TextTime"));

        // Run out, on the same day too: resting, not left working with negative seconds
        Play.Start("offline=" + Play.Stamp(700) + " moreoutputlocked=1 moreoutputstate=1 moreoutputsecond=600 coinstate=1 coinsecond=600");
        // 700 seconds away is more than the 600 left, so both states are saved as 0.
        Assert.Equal(0, PlayerPrefs.GetInt("moreoutputstate"));
        Assert.Equal(0, PlayerPrefs.GetInt("coinstate"));
    }
}
