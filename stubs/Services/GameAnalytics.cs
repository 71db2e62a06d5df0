// Stands in for the game's analytics SDK wrapper: each event is written to the log.
using UnityEngine;

public class GameAnalytics : Singleton<GameAnalytics>
{
    public void Log_Event(string name)
    {
        Debug.Log("GameAnalytics: " + name);
    }

    public void Log_Event(string name, int value, string paramName)
    {
        Debug.Log("GameAnalytics: " + name + " " + paramName + "=" + value);
    }

    /// <summary>
    /// An ad offer was shown to the player.
    /// </summary>
    public void Log_AD_DisPlay(ADType type)
    {
        Log_Event("AD_DisPlay_" + type);
    }
}
