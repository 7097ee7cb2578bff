using UnityEngine;

/// <summary>
/// Root of a crop prefab; its children are the Crops planted on one plot.
/// </summary>
public class CropsParent : MonoBehaviour
{
    public int level;//作物等级

    /// <summary>
    /// Gives the children the growth cycle saved as "growthCycle", or leaves the prefab's own.
    /// </summary>
    public void SetGrowthCycle()
    {
        foreach (Transform child in transform)
        {
            child.GetComponent<Crops>().growthCycle = PlayerPrefs.GetFloat("growthCycle", child.GetComponent<Crops>().growthCycle);
        }
    }

    /// <summary>
    /// Applies the crop level to the children's output and starts them growing.
    /// </summary>
    public void Init()
    {
        foreach (Transform child in transform)
        {
            child.GetComponent<Crops>().outputValue *= level;
            child.GetComponent<Crops>().state = State.Start;
        }
    }
}
