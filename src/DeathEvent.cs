/*
 * Reports an AI character's death to MissionManager as kill progress. Awake hooks Death to the
 * v_AIController's onDead event when such a controller exists.
 */
using Invector;
using Invector.Utils;

using UnityEngine;

public class DeathEvent : MonoBehaviour
{
    public MobType mobType = MobType.ZOMBIE;

    Invector.v_AIController aiController;

    void Awake()
    {
        aiController = GetComponent<v_AIController>();
        if (aiController)
        {
            aiController.onDead.AddListener(Death);
        }
    }

    public void Death(GameObject obj)
    {
        if (MissionManager.Instance)
        {
            // STALKER counts toward KILL_STALKER and ZOMBIE toward KILL_ZOMBIE; ANOTHER reports
            // nothing.
            switch (mobType)
            {
                case MobType.STALKER:
                    {
                        MissionManager.Instance.CheckMissionComplete(MissionType.KILL_STALKER);
                        break;
                    }
                case MobType.ZOMBIE:
                    {
                        MissionManager.Instance.CheckMissionComplete(MissionType.KILL_ZOMBIE);
                        break;
                    }
                case MobType.ANOTHER: break;
            }
        }
    }
}
