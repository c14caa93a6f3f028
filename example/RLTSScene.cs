// The RLTS scene: RLTS_SimulationManager with its recorder, two herders placed under "Herders"
// (DMP controller in RLTS mode, RL target selection agent, field of view), their path lines, the
// field and the target and obstacle prefabs.
using UnityEngine;

public static partial class Scenes
{
    static void RLTS()
    {
        GameObject managerObject = Make("RLTSManager");
        var manager = managerObject.AddComponent<RLTS_SimulationManager>();
        managerObject.AddComponent<DataRecorder>();
        manager.containmentZone = Field();
        manager.birdsEyeCamera = BirdsEyeCamera();
        manager.herderPathLines = PathLines(2);
        manager.targetPrefab = TargetPrefab(false);
        manager.obstaclePrefab = ObstaclePrefab(false);

        manager.herders = Make("Herders");
        manager.herderAgents = new Transform[2];
        for (int i = 0; i < 2; i++)
        {
            GameObject herder = HerderAgentPrefab(false, Make("Herder" + i, manager.herders.transform));
            herder.GetComponent<Herder_DMPController>().RLTS = true;
            herder.GetComponent<Herder_DMPController>().herderNmmber = i;
            herder.AddComponent<RL_TargetSelectionAgent>();
            manager.herderAgents[i] = herder.transform;
        }
        for (int i = 0; i < 2; i++)
            manager.herderAgents[i].GetComponent<RL_TargetSelectionAgent>().otherHerders = new[] { manager.herderAgents[1 - i].GetComponent<Rigidbody>() };
    }
}
