/*
 * Drives the game through Play to check the two challenge buttons: BtnJLTiaozhan, whose counter
 * numerator follows the tzTimes key, and BtnTiaozhan, which opens only with enough currCoin. Each
 * test seeds PlayerPrefs through the prefs string given to Play.Start, clicks and swipes with
 * Play.Do and Play.SwipeFor, and then reads UI paths with Play.Text and Play.Active and saved keys
 * with PlayerPrefs. A win, a loss or a stop leads back to UICanvas. The tests check what that
 * return keeps, such as attempts, levels and coin totals, and what it leaves undone, such as a
 * second daily reset.
 */
using System;
using UnityEngine;
using Xunit;

public class ChallengeTests
{
    [Fact]
    public void NoAttemptLeftShowsTheDialogAndOneOpensTheRewardChallenge()
    {
        // Stamp(60) puts the saved offline moment one minute back, which is usually the same local
        // date, so no attempt is added; with tzTimes=0 the counter reads 0/3 and the click opens
        // JLDialog instead of the challenge.
        Play.Start("offline=" + Play.Stamp(60) + " tzTimes=0 loginGet=1");
        Play.Do("wait 0.1", "click UICanvas/BottomPanel/BtnJLTiaozhan", "wait 0.5");
        Assert.Equal("0/3", Play.Text("UICanvas/BottomPanel/BtnJLTiaozhan/Text"));
        Assert.True(Play.Active("UICanvas/JLDialog/Bg/Items/Text2/Image"));
        Assert.False(Play.Active("UICanvas/JLDialog/Bg/Items/Text1/Image"));
        Play.Do("click UICanvas/JLDialog/Bg/BtnClose", "wait 0.5");
        Assert.False(Play.Active("UICanvas/JLDialog"));

        // An empty prefs string starts with one attempt; spending it sets isNormalTiaozhan, drops
        // tzTimes from 1 to 0, and swaps UICanvas out for TiaozhanCanvas.
        Play.Start();
        Assert.Equal("1/3", Play.Text("UICanvas/BottomPanel/BtnJLTiaozhan/Text"));
        Play.Do("click UICanvas/BottomPanel/BtnJLTiaozhan", "wait 0.5");
        Assert.Equal(1, PlayerPrefs.GetInt("isNormalTiaozhan"));
        Assert.Equal(0, PlayerPrefs.GetInt("tzTimes"));
        Assert.True(Play.Active("TiaozhanCanvas"));
        Assert.False(Play.Active("UICanvas"));
        Assert.Equal(Vector3.zero.x, Play.Game.targetRoot.transform.localScale.x);
    }

    [Fact]
    public void ADayLaterTheLoginGrantsAnAttemptAndTheOfflinePayByTheLocalDate()
    {
        // 14 hours ahead of UTC: once UTC is past 10:00, the local date is already UTC's next day.
        string zone = Environment.GetEnvironmentVariable("TZ");
        // The variable is set before the start because the game's date checks go through the local
        // time zone.
        Environment.SetEnvironmentVariable("TZ", "Etc/GMT-14");
        // TimeZoneInfo caches the local zone, so without clearing it the new TZ value would not
        // take effect.
        TimeZoneInfo.ClearCachedData();
        // The finally block restores the zone even when an assertion fails, so later tests run in
        // the host's own zone.
        try
        {
            // Stamp(86400) is one full day back, an earlier local date, so the launch adds an
            // attempt (0/3 becomes 1/3) and shows the offline pay.
            Play.Start("offline=" + Play.Stamp(86400) + " tzTimes=0 loginGet=1");
            Play.Do("wait 0.1");
            Assert.Equal("1/3", Play.Text("UICanvas/BottomPanel/BtnJLTiaozhan/Text"));
            Assert.True(Play.Active("UICanvas/OfflinePanel"));
        }
        finally
        {
            // When TZ was unset, zone is null and setting null removes the variable again.
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
        }
    }

    [Fact]
    public void AWonRewardChallengePaysHalfItsCoinsOnTopOfTheSavedTotal()
    {
        // During the challenge Game.totalCoin holds only the round's coins, while the seeded 1000
        // stays in the saved key.
        Play.Start("totalCoin=1000");
        Play.Do("click UICanvas/BottomPanel/BtnJLTiaozhan", "wait 3.5");
        Play.SwipeFor(15);
        Play.Do("wait 0.5");
        Assert.True(Play.Active("TiaozhanCanvas/NormalSuccessPanel"));
        float round = Play.Game.totalCoin;
        Assert.True(round >= 261.3f);
        // The panel shows half the round, formatted by Util.Decimal2String with its flag set.
        Assert.Equal(Util.Decimal2String((decimal)(round / 2), true), Play.Text("TiaozhanCanvas/NormalSuccessPanel/SuccessBg/TextCoin"));
        Assert.Contains("[analytics] event lv/2", Play.Output);
        Play.Do("click TiaozhanCanvas/NormalSuccessPanel/SuccessBg/BtnGo", "wait 0.5");
        // For example, a 300-coin round saves 1000 + 150 = 1150; the check is to one decimal
        // place.
        Assert.Equal(1000 + round / 2, PlayerPrefs.GetFloat("totalCoin"), 1);
        // jltzTimes counts won reward challenges.
        Assert.Equal(1, PlayerPrefs.GetInt("jltzTimes"));
        Assert.True(Play.Active("UICanvas"));
        // The first win grants one attempt; the reload is no new launch
        Assert.Equal("1/3", Play.Text("UICanvas/BottomPanel/BtnJLTiaozhan/Text"));
    }

    [Fact]
    public void AWonAdvancedChallengeLevelsUpToTheNextCrop()
    {
        // One coin short of 500 leaves the click without effect, so UICanvas stays up.
        Play.Start("currCoin=499");
        Play.Do("click UICanvas/BottomPanel/BtnTiaozhan", "wait 0.2");
        Assert.True(Play.Active("UICanvas"));

        Play.Start("currCoin=500");
        Play.Do("click UICanvas/BottomPanel/BtnTiaozhan", "wait 3.5");
        Assert.Equal(1, PlayerPrefs.GetInt("isTiaozhan"));
        // SwipeFor swipes the row once per game second until 28 seconds have passed.
        Play.SwipeFor(28);
        Assert.True(Play.Active("TiaozhanCanvas/SuccessPanel"));
        Assert.Equal("Upgrade to6% + 8%", Play.Text("TiaozhanCanvas/SuccessPanel/SpriteBg/Toggles/ToggleMoreOutput/Text"));
        // Choosing ToggleMoreOutput before BtnGo raises moreoutputsensibility with the level.
        Play.Do("click TiaozhanCanvas/SuccessPanel/SpriteBg/Toggles/ToggleMoreOutput", "click TiaozhanCanvas/SuccessPanel/SpriteBg/BtnGo", "wait 0.6");
        Assert.Equal(2, PlayerPrefs.GetInt("playerLevel"));
        Assert.Equal(2, PlayerPrefs.GetInt("moreoutputsensibility"));
        Assert.Equal(1, PlayerPrefs.GetInt("cropsType"));
        // currCoin goes back to 0, so progress toward the next level restarts, and the plots are
        // replanted with the next crop type.
        Assert.Equal(0f, PlayerPrefs.GetFloat("currCoin"));
        Assert.Equal("Lv2", Play.Text("UICanvas/TopPanel/TextLevel"));
        Assert.Equal("玉米", Play.Game.groundList[0].transform.GetChild(0).name);
    }

    [Fact]
    public void LevellingUpIntoTheLastCropUnlocksAllAndTheRewardChallengeStillRuns()
    {
        // 4000 coins at level 2 is enough to win after a single row swipe.
        Play.Start("currCoin=4000 playerLevel=2 cropsType=1 cropLevel=5 growthCycle=1");
        Play.Do("click UICanvas/BottomPanel/BtnTiaozhan", "wait 3.5", Play.SwipeRow, "wait 0.4");
        // ToggleOffline is chosen this time; the level still rises to 3, the last crop.
        Play.Do("click TiaozhanCanvas/SuccessPanel/SpriteBg/Toggles/ToggleOffline", "click TiaozhanCanvas/SuccessPanel/SpriteBg/BtnGo", "wait 0.6");
        Assert.Equal(3, PlayerPrefs.GetInt("playerLevel"));
        Assert.Equal("You've unlocked all the crops.", Play.Text("UICanvas/ComingSoonText"));

        // With no crop left to plant, the reward challenge still opens at Lv3 and pays 300 for one
        // row.
        Play.Do("click UICanvas/BottomPanel/BtnJLTiaozhan", "wait 3.5", Play.SwipeRow);
        Assert.Equal("Lv3", Play.Text("TiaozhanCanvas/TopPanel/TextCurrLv"));
        Assert.Equal(300f, Play.Game.totalCoin);
    }

    [Fact]
    public void ALostRewardChallengeRecordsTheFailAndGoesBack()
    {
        // A day-old stamp makes this launch do the daily reset and the offline pay; 19 seconds
        // without swiping loses the challenge.
        Play.Start("offline=" + Play.Stamp(86400));
        Play.Do("click UICanvas/BottomPanel/BtnJLTiaozhan", "wait 19");
        Assert.True(Play.Active("TiaozhanCanvas/NormalFailPanel"));
        // BtnGo on the fail panel records tzfail and reloads the farm.
        Play.Do("click TiaozhanCanvas/NormalFailPanel/FailBg/BtnGo", "wait 0.5");
        Assert.Equal(1, PlayerPrefs.GetInt("tzfail"));
        Assert.True(Play.Active("UICanvas"));
        // Back on the farm, the day's reset and the offline pay are not done again
        Assert.Equal("0/3", Play.Text("UICanvas/BottomPanel/BtnJLTiaozhan/Text"));
        Assert.False(Play.Active("UICanvas/OfflinePanel"));
    }

    [Fact]
    public void TheStopButtonLeavesTheAdvancedChallengeAtOnce()
    {
        // 500 coins is just enough to open the advanced challenge.
        Play.Start("currCoin=500");
        Play.Do("click UICanvas/BottomPanel/BtnTiaozhan", "wait 1", "click TiaozhanCanvas/TopPanel/BtnStop", "wait 0.5");
        // Stopping counts as a fail, clears isTiaozhan and logs the Stop event.
        Assert.Equal(1, PlayerPrefs.GetInt("tzfail"));
        Assert.Equal(0, PlayerPrefs.GetInt("isTiaozhan"));
        Assert.True(Play.Active("UICanvas"));
        Assert.Contains("[analytics] event tiaozhan/Stop", Play.Output);
    }
}
