// Stands in for the ad network's manager. On this platform a rewarded video is always ready (its
// reward still comes only through SDKManager.onAdClick), and interstitials are only logged.
using UnityEngine;

public class AdManager : Singleton<AdManager>
{
    /// <summary>
    /// Whether a rewarded video is loaded. Ad buttons pass true; the answer is the same either way.
    /// </summary>
    public bool IsRewardADReady(bool flag = false)
    {
        return true;
    }

    public void ShowInterAD()
    {
        Debug.Log("AdManager: interstitial ad");
    }
}
