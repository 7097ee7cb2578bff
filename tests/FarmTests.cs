/*
 * Checks the farm scene after launch: the reset of challenge keys, planting at the saved crop
 * level, pay from swiping ripe crops with and without boosts, tap acceleration, the all-unlocked
 * case, the first-time hint, device layout, and the DataManager save file. Each test starts in a
 * fresh data folder through Play.Start, moves game time with "wait" commands, and cuts crops by
 * sending Play.SwipeRow across the plots. Coins show in the top panel, in Game.totalCoin and in
 * the saved totalCoin and currCoin keys. Most pay checks use 2.3-second waits to let a crop ripen
 * under the default growth cycle.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class FarmTests
{
    [Fact]
    public void LaunchResetsTheKeysAndPlantsEveryPlotAtTheSavedCropLevel()
    {
        // After the two frames run by Play.Start, scene 1 is active; launch clears isTiaozhan and
        // tzfail and raises clickTimes from 0 to 5.
        Play.Start("isTiaozhan=1 tzfail=1 clickTimes=0 cropsType=1 cropLevel=3", language: "Chinese");
        Assert.Equal(1, Engine.ActiveScene);
        Assert.Equal(0, PlayerPrefs.GetInt("isTiaozhan"));
        Assert.Equal(0, PlayerPrefs.GetInt("tzfail"));
        Assert.Equal(5, PlayerPrefs.GetInt("clickTimes"));
        // Each plot's first child is the crop; cropLevel=3 gives level 3 and an outputValue of 90
        // on its first child.
        foreach (GameObject ground in Play.Game.groundList)
        {
            Transform crop = ground.transform.GetChild(0);
            Assert.Equal("玉米", crop.name);
            Assert.Equal(3, crop.GetComponent<CropsParent>().level);
            Assert.Equal(90f, crop.GetChild(0).GetComponent<Crops>().outputValue);
        }
        Play.Do("wait 0.2");
        // The Chinese language setting changes the level label's text.
        Assert.Equal("等级1", Play.Text("UICanvas/TopPanel/TextLevel"));
        Assert.Contains("[analytics] init", Play.Output);
        Assert.Contains("[ads] video ads initialized", Play.Output);
    }

    [Fact]
    public void RipeCropsUnderTheKnifePayOnceAndThePayIsSaved()
    {
        Play.Start();
        // Waiting 2.3 seconds ripens the crops, and one row pays 80.
        Play.Do("wait 2.3", Play.SwipeRow);
        Assert.Equal("80", Play.Text("UICanvas/TopPanel/TextCoin"));
        Assert.Equal("80 / 500", Play.Text("UICanvas/TopPanel/TextProgress"));
        // A second swipe right away pays nothing more because the crops are already cut; the 80 is
        // saved in both totalCoin and currCoin.
        Play.Do(Play.SwipeRow);
        Assert.Equal(80f, PlayerPrefs.GetFloat("totalCoin"));
        Assert.Equal(80f, PlayerPrefs.GetFloat("currCoin"));
        // After another 2.3 seconds the regrown crops pay 80 again, for 160.
        Play.Do("wait 2.3", Play.SwipeRow);
        Assert.Equal("160", Play.Text("UICanvas/TopPanel/TextCoin"));
    }

    [Fact]
    public void AWorkingHelperAndARunningBuffRaiseThePay()
    {
        Play.Start("moreoutputstate=1 coinstate=1");
        Play.Do("wait 2.3", Play.SwipeRow);
        // 10 crops × 8 × 1.06 (sale price +6%) × 2 (coin buff)
        Assert.Equal(169.6f, Play.Game.totalCoin, 2);
    }

    [Fact]
    public void TapAccelerateRipensCropsSooner()
    {
        Play.Start();
        // Ten taps, 0.1 seconds apart, ripen every crop in about one second instead of 2.3.
        for (int i = 0; i < 10; i++) Play.Do("click UICanvas/BottomPanel/BtnAccelerate", "wait 0.1");
        foreach (GameObject ground in Play.Game.groundList)
            Assert.Equal(State.Finish, ground.transform.GetChild(0).GetChild(0).GetComponent<Crops>().state);
    }

    [Fact]
    public void WithEveryCropUnlockedNothingIsPlantedNorSaved()
    {
        // cropsType=2 means every crop is unlocked, so no plot gets a child and the crop list
        // stays empty.
        Play.Start("cropsType=2 offline=" + Play.Stamp(86400));
        Assert.Equal("You've unlocked all the crops.", Play.Text("UICanvas/ComingSoonText"));
        foreach (GameObject ground in Play.Game.groundList) Assert.Equal(0, ground.transform.childCount);
        // Regaining focus, reading and writing with an empty crop list must not log an exception.
        Play.Do("focus on", "send DataManager ReadData", "send DataManager WriteData");
        Assert.DoesNotContain("Exception", Play.Output);
        // The save file lives in Application.dataPath under Data.
        Assert.Contains("\"cropsList\":[]", File.ReadAllText(Path.Combine(Application.dataPath, "Data", "gamedata.json")));
    }

    [Fact]
    public void TheFirstTimeHintShowsAfter8SecondsAndGoesAfter16()
    {
        Play.Start();
        // After 9 seconds with no swipe, the hint text and Finger show.
        Play.Do("wait 9");
        Assert.Equal("Slide screen to play", Play.Text("UICanvas/ComingSoonText"));
        Assert.True(Play.Active("UICanvas/Finger"));
        // 7.5 more seconds, 16.5 in all, hides both.
        Play.Do("wait 7.5");
        Assert.False(Play.Active("UICanvas/ComingSoonText"));
        Assert.False(Play.Active("UICanvas/Finger"));
    }

    [Fact]
    public void DeviceLayoutScreenshotAndReview()
    {
        // The device identifier sets targetRoot's scale to 0.9 and moves BottomPanel to y 220.
        Play.Start(device: "iPhone11,8");
        // Space writes img.png into Application.dataPath, and BtnReview logs a store review
        // request.
        Play.Do("wait 0.1", "key Space", "click UICanvas/BottomPanel/BtnReview");
        Assert.Equal(0.9f, Play.Game.targetRoot.transform.localScale.x, 3);
        Assert.Equal(220f, Host.Find("UICanvas/BottomPanel").transform.localPosition.y);
        Assert.True(File.Exists(Path.Combine(Application.dataPath, "img.png")));
        Assert.Contains("[store] review", Play.Output);
    }

    [Fact]
    public void TheTestPanelsGrowthCycleReachesTheCrops()
    {
        Play.Start();
        // Growth cycle 1 from the test panel lets crops ripen within 1.1 seconds, so each swipe
        // pays 80.
        Play.Do("type UICanvas/TestPanel/InputField 1", "click UICanvas/TestPanel/BtnChange", "wait 1.1", Play.SwipeRow);
        Assert.Equal(80f, Play.Game.totalCoin);
        Play.Do("wait 1.1", Play.SwipeRow);
        Assert.Equal(160f, Play.Game.totalCoin);
    }

    [Fact]
    public void WriteDataThenReadDataShowsTheSavedTotals()
    {
        Play.Start(language: "Chinese");
        // ReadData on a fresh folder writes a save file that holds the id shown below.
        Play.Do("send DataManager ReadData");
        string file = Path.Combine(Application.dataPath, "Data", "gamedata.json");
        Assert.Contains("\"id\":\"fadfadsfadsfasdf\"", File.ReadAllText(file));
        // WriteData saves the 80 from the first row; the second row raises the shown total to 160
        // without saving it.
        Play.Do("wait 2.3", Play.SwipeRow, "send DataManager WriteData", "wait 2.3", Play.SwipeRow);
        Assert.Contains("\"cropsName\":\"\\u5C0F\\u9EA6\"", File.ReadAllText(file));
        Assert.Equal("160", Play.Text("UICanvas/TopPanel/TextCoin"));
        // ReadData puts back the saved 80 in place of the shown 160.
        Play.Do("send DataManager ReadData");
        Assert.Equal("80", Play.Text("UICanvas/TopPanel/TextCoin"));
        Assert.Equal("80 / 500", Play.Text("UICanvas/TopPanel/TextProgress"));
        Assert.Contains("小麦", Play.Output);
    }
}
