/*
 * Checks the knife shop, the helper sprite and the buffs unlocked by ads, and the no-network
 * dialog. The State helper reads each KnifeItem's state, which is LOCK, UNLOCK or USING.
 * Selecting, buying and unlocking by video are tried in turn, and their results show in
 * currKnifeIndex, the knife sprite and the saved watch counts. The ad rewards set a state key and
 * a seconds key, and the tests shorten the seconds key to watch a timer run out.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests
{
    const string Items = "UICanvas/KnifePanel/Bg/Items/";

    /// <summary>
    /// Index n refers to the child named Knife followed by n.
    /// </summary>
    static KnifeState State(int index) { return Host.Find(Items + "Knife" + index).GetComponent<KnifeItem>().state; }

    [Fact]
    public void KnivesAreSelectedBoughtAndUnlockedByVideosAndLevel()
    {
        // Level 3 unlocks Knife2; 9e9 coins is not enough for Knife3.
        Play.Start("playerLevel=3 totalCoin=9000000000");
        Play.Do("wait 2.1", "click UICanvas/BottomPanel/BtnKnife", "wait 0.8");
        Assert.Equal(KnifeState.USING, State(0));
        // Knife1's lock counts videos toward 3; Knife4's counts toward 10, with the text shown.
        Assert.Equal("0/3", Play.Text(Items + "Knife1/Lock/Text"));
        Assert.Equal("0/10\n奖励挑战成功", Host.Find(Items + "Knife4/Lock/Text").GetComponent<Text>().text);
        Assert.Equal(KnifeState.UNLOCK, State(2));

        // Clicking locked Knife1 and trying to buy Knife3 change nothing.
        Play.Do("click " + Items + "Knife1", "click " + Items + "Knife3/Lock/BtnBuy", "wait 0.5");
        Assert.Equal(KnifeState.USING, State(0));
        Assert.Equal(KnifeState.LOCK, State(3));

        // Selecting an unlocked knife moves USING to it, saves its index and swaps the knife
        // sprite.
        Play.Do("click " + Items + "Knife2", "wait 0.5");
        Assert.Equal(KnifeState.USING, State(2));
        Assert.Equal(KnifeState.UNLOCK, State(0));
        Assert.Equal(2, PlayerPrefs.GetInt("currKnifeIndex"));
        Assert.Same(Play.Game.knifeSpriteList[2], Play.Game.knife.GetComponent<Image>().sprite);

        // Three watches raise both knifeWatch and todayWatchTimes to 3 and unlock Knife1.
        for (int i = 0; i < 3; i++) Play.Do("click " + Items + "Knife1/Lock/BtnWatch");
        Play.Do("wait 0.1");
        Assert.Equal(3, PlayerPrefs.GetInt("knifeWatch"));
        Assert.Equal(3, PlayerPrefs.GetInt("todayWatchTimes"));
        Assert.Equal(KnifeState.UNLOCK, State(1));

        // With 1e10 coins the purchase goes through, selects Knife3 and brings the saved total
        // down to 0.
        Play.Game.totalCoin = 10000000000f;
        Play.Do("click " + Items + "Knife3/Lock/BtnBuy");
        Assert.Equal(KnifeState.USING, State(3));
        Assert.Equal(0f, PlayerPrefs.GetFloat("totalCoin"));
        Play.Do("click UICanvas/KnifePanel/Bg/BtnClose", "wait 0.5");
        Assert.False(Play.Active("UICanvas/KnifePanel"));
    }

    [Fact]
    public void AHelperUnlockedByAnAdWorksUntilItsTimeIsUp()
    {
        Play.Start();
        // An ad unlock starts a 30-minute countdown, which reads 29:58 or 29:59 after 1.2 seconds.
        Play.Do("wait 2.1", "click UICanvas/SpriteMoreOutput", "wait 0.5", "click UICanvas/SpriteMoreOutputPanel/Bg/UnlockBtn", "wait 1.2");
        Assert.Equal(1, PlayerPrefs.GetInt("moreoutputlocked"));
        Assert.Equal(1, PlayerPrefs.GetInt("moreoutputstate"));
        Assert.Matches("29:5[89]", Play.Text("UICanvas/SpriteMoreOutput/CountDown/Text"));
        Assert.Contains("[analytics] event greenSprite/Watchsuccess", Play.Output);
        Play.Do("click UICanvas/SpriteMoreOutput", "wait 0.5");
        Assert.Equal("Sale price+6%", Play.Text("UICanvas/SpriteMoreOutputPanel/WorkBg/PriceText"));
        // Setting the remaining seconds to 1 makes the helper stop within the 2.2-second wait.
        PlayerPrefs.SetInt("moreoutputsecond", 1);
        Play.Do("wait 2.2");
        Assert.Equal("Resting", Play.Text("UICanvas/SpriteMoreOutput/CountDown/Text"));
        Assert.Equal(0, PlayerPrefs.GetInt("moreoutputstate"));
    }

    [Fact]
    public void ABuffByAnAdCountsDownToItsEnd()
    {
        Play.Start();
        // The profit buff runs for ten minutes, shown as 00:09:58 or 00:09:59 after 1.5 seconds.
        Play.Do("wait 2.1", "click UICanvas/BottomPanel/BuffProfit", "wait 1.5");
        Assert.Equal(1, PlayerPrefs.GetInt("profitstate"));
        Assert.Matches("00:09:5[89]", Play.Text("UICanvas/BottomPanel/BuffProfit/TextTime"));
        Assert.Contains("[analytics] event buffDoubleProfit/Watchsuccss", Play.Output);
        // One second left ends the buff within 1.2 seconds and resets the timer text.
        PlayerPrefs.SetInt("profitsecond", 1);
        Play.Do("wait 1.2");
        Assert.Equal(0, PlayerPrefs.GetInt("profitstate"));
        Assert.Equal("00:00:00", Play.Text("UICanvas/BottomPanel/BuffProfit/TextTime"));
    }

    [Fact]
    public void WithoutNetworkTheDialogShowsAndNoRewardIsGranted()
    {
        // With the network off the ad is not shown, so coinstate stays 0 and the dialog appears
        // instead.
        Play.Start(network: "off");
        Play.Do("wait 2.1", "click UICanvas/BottomPanel/BuffCoin", "wait 0.6");
        Assert.Equal("Network error", Play.Text("UICanvas/NoConnectDialog/NoNetBg/Text"));
        Assert.Equal(0, PlayerPrefs.GetInt("coinstate"));
        Play.Do("click UICanvas/NoConnectDialog/NoNetBg/BtnGo", "wait 0.5");
        Assert.False(Play.Active("UICanvas/NoConnectDialog"));
    }
}
