/*
 * Plain data holder for one crop, with public fields for name, level, growth cycle, output,
 * auto-harvest rate and upgrade cost, filled field by field after the empty constructor or all at
 * once through the six-argument one.
 */
using UnityEngine;

public class CropsAttribute
{
    public string id;
    public int state;
    public string cropsName;
    /// <summary>
    /// Only the empty constructor keeps this default of 1, because the six-argument constructor
    /// overwrites it with its argument.
    /// </summary>
    public int level = 1;
    public double growthCycle;
    public double outputValue;
    public double autoHarvestTimes;
    public double upgradeNeedCoin;

    public CropsAttribute()
    {
    }

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="name">作物名称</param>
    /// <param name="level">作物等级</param>
    /// <param name="outputValue">产出</param>
    /// <param name="growthCycle">成长周期</param>
    /// <param name="autoHarvestTimes">自动收获倍率</param>
    /// <param name="upgradeNeedCoin">升级花费</param>
    public CropsAttribute(string name, int level, double outputValue, double growthCycle, double autoHarvestTimes, double upgradeNeedCoin)
    {
        // id and state are not set here, so they stay null and 0.
        this.cropsName = name;
        this.level = level;
        this.outputValue = outputValue;
        this.growthCycle = growthCycle;
        this.autoHarvestTimes = autoHarvestTimes;
        this.upgradeNeedCoin = upgradeNeedCoin;
    }
}
