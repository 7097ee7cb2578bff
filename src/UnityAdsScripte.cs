using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Starts the second video ad network at launch.
/// </summary>
public class UnityAdsScripte : MonoBehaviour
{
    public string gameId = "YOUR_GAME_ID";
    public bool testMode;

    public void Init()
    {
        Advertisement.Initialize(gameId, testMode);
    }
}
