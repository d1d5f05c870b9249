using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads the named game parameters (CAGE_BONUS and the like) from the cloud balance sheet named by
/// paramsSheetName, as BotsStatsLoader loads the mob sheet.
/// </summary>
public class ParamsLoader : MonoBehaviour
{
    private static ParamsLoader _instance;

    [Header("Sheets:")]
    public string paramsSheetName = "params";

    public Dictionary<string, float> ParamsStats = new Dictionary<string, float>();

    /// <summary>
    /// Null when the scene has no loader; callers fall back to their defaults.
    /// </summary>
    public static ParamsLoader Instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<ParamsLoader>();
            return _instance;
        }
    }

    private void Awake()
    {
        _instance = this;
        Init();
    }

    public void Init()
    {
        paramsSheetName = paramsSheetName.Trim();

        if (paramsSheetName.Length > 0)
        {
            VarsCloudData[] vars = LANRIDORCloud.ReadSheet<VarsCloudData>(GBNHZinit.CloudBalanceId, paramsSheetName);

            if (vars != null)
            {
                for (int i = 0; i < vars.Length; i++)
                {
                    ParamsStats[vars[i].name] = vars[i].value;
                }
            }
        }
    }
}
