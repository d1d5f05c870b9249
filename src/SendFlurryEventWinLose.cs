using UnityEngine;

public class SendFlurryEventWinLose : MonoBehaviour
{
    /// <summary>
    /// A win or lose suffix is appended directly with no separator, so "Level " with isWin true
    /// becomes "Level WW". Nothing is sent without LANRIDORFlurry.Instance.
    /// </summary>
    public void SetStringEvent(string strEvent, bool isWin)
    {
        if (LANRIDORFlurry.Instance)
        {
            LANRIDORFlurry.Instance.pSetEventStr(strEvent + (isWin ? "WW" : "LW"));
        }
    }

    public void SetMoreGamesEvent(bool isWin)
    {
        if (LANRIDORFlurry.Instance)
        {
            LANRIDORFlurry.Instance.pSetEventStr("Tap More Games " + (isWin ? "WW" : "LW"));
        }
    }

    public void SetRateAppEvent(bool isWin)
    {
        if (LANRIDORFlurry.Instance)
        {
            LANRIDORFlurry.Instance.pSetEventStr("Tap Rate App " + (isWin ? "WW" : "LW"));
        }
    }

    public void SerMainMenuEvent(bool isWin)
    {
        if (LANRIDORFlurry.Instance)
        {
            LANRIDORFlurry.Instance.pSetEventStr("Tap Main Menu " + (isWin ? "WW" : "LW"));
        }
    }
}
