// The herding field that the Simulation, FirstPerson_Herding and RLTS scenes share: containment
// area, walls, camera, path lines, and the herder agent, target and obstacle prefabs.
using System.IO;
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    // One layer per kind; Herd_Functions expects targets on 9 and fences on 11.
    public const int HerderLayer = 8, TargetLayer = 9, ObstacleLayer = 10, FenceLayer = 11, AreaLayer = 12;
    const float FieldHalfX = 75, FieldHalfZ = 50;

    /// <summary>The containment area at the origin and the walls around the field.</summary>
    static Transform Field()
    {
        GameObject area = Make("ContainmentArea");
        area.tag = "ContainmentArea";
        area.layer = AreaLayer;
        var trigger = area.AddComponent<BoxCollider>();
        trigger.size = new Vector3(20, 4, 20);
        trigger.isTrigger = true;
        area.AddComponent<Goal_Controller>();

        Transform walls = Make("Walls").transform;
        Wall(walls, new Vector3(FieldHalfX + 1, 1, 0), new Vector3(2, 4, FieldHalfZ * 2 + 4));
        Wall(walls, new Vector3(-FieldHalfX - 1, 1, 0), new Vector3(2, 4, FieldHalfZ * 2 + 4));
        Wall(walls, new Vector3(0, 1, FieldHalfZ + 1), new Vector3(FieldHalfX * 2 + 4, 4, 2));
        Wall(walls, new Vector3(0, 1, -FieldHalfZ - 1), new Vector3(FieldHalfX * 2 + 4, 4, 2));
        return area.transform;
    }

    static void Wall(Transform parent, Vector3 position, Vector3 size)
    {
        GameObject wall = Make("Wall", parent);
        wall.tag = "Wall";
        wall.layer = FenceLayer;
        wall.transform.position = position;
        wall.AddComponent<BoxCollider>().size = size;
    }

    static Camera BirdsEyeCamera()
    {
        Camera camera = Make<Camera>("BirdsEyeCamera");
        camera.transform.position = new Vector3(0, 100, 0);
        camera.enabled = false;
        return camera;
    }

    static LineRenderer[] PathLines(int count)
    {
        var lines = new LineRenderer[count];
        for (int i = 0; i < count; i++)
        {
            lines[i] = Make<LineRenderer>("HerderPath" + i);
            lines[i].enabled = false;
        }
        return lines;
    }

    static GameObject Prefab(string name, bool networked)
    {
        GameObject prefab = Engine.NewPrefab(name);
        if (networked) prefab.AddComponent<PhotonView>();
        PhotonNetwork.Prefabs[name] = prefab;
        return prefab;
    }

    /// <summary>A herder agent: body, field of view, DMP controller with its heading goal, target selector and head camera.</summary>
    static GameObject HerderAgentPrefab(bool networked, GameObject placed = null)
    {
        GameObject herder = placed ?? Prefab("HerderAgent", networked);
        herder.layer = HerderLayer;
        herder.AddComponent<Rigidbody>().useGravity = false;
        herder.AddComponent<SphereCollider>();
        var dmp = herder.AddComponent<Herder_DMPController>();
        dmp.headingGoal = Make("HeadingGoal", herder.transform).transform;
        var fov = herder.AddComponent<FieldOfView>();
        fov.viewRadius = 200;
        fov.viewAngle = 360;
        fov.herderMask = 1 << HerderLayer;
        fov.targetMask = 1 << TargetLayer;
        fov.obstacleMask = 1 << ObstacleLayer;
        fov.containmentAreaMask = 1 << AreaLayer;
        if (placed != null) return herder;
        herder.AddComponent<TargetSelector>();
        var head = herder.AddComponent<Herder_Head_DMPController>();
        head.playerCamera = Make<Camera>("HeadCamera", herder.transform);
        head.playerCamera.transform.localPosition = new Vector3(0, 0.7f, 0);
        head.HMD = head.playerCamera.gameObject;
        return herder;
    }

    /// <summary>A target: an empty root with the body (rigidbody, collider, movement), the head and the number label.</summary>
    static GameObject TargetPrefab(bool networked)
    {
        GameObject target = Prefab("Target", networked);
        GameObject body = Make("Body", target.transform);
        body.layer = TargetLayer;
        body.transform.localPosition = new Vector3(0, 1, 0);
        var rigidbody = body.AddComponent<Rigidbody>();
        rigidbody.drag = 0.5f;
        body.AddComponent<SphereCollider>();
        body.AddComponent<TargetMovement_Controller>();
        Make<TargetHead_Controller>("Head", target.transform).Body = body;
        Make<Text>("Label", target.transform);
        return target;
    }

    static GameObject ObstaclePrefab(bool networked)
    {
        GameObject obstacle = Prefab("Obstacle", networked);
        obstacle.layer = ObstacleLayer;
        obstacle.AddComponent<BoxCollider>().size = new Vector3(4, 2, 4);
        obstacle.AddComponent<ObstacleController>();
        return obstacle;
    }

    /// <summary>Whether the user keeps participant data for the experiments under Assets/ExperimentData.</summary>
    static bool HasParticipantData() => Directory.Exists(Path.Combine(Application.dataPath, "ExperimentData", "ExperimentA"));
}
