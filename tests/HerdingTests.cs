/*
 * Builds Simulation-scene situations by hand and checks how targets and herder agents react to
 * them. Scene loads a fresh scene, and Target and Herder instantiate the scene's prefabs at given
 * spots. Targets respond only after Activate, which runs after a short wait. A herder moves only
 * once runSimulation is set and ActivateHerderAgent is called; tests that skip this get a herder
 * that stands still.
 */
using UnityEngine;
using Xunit;

/// <summary>Targets and herder agents from the Simulation scene's prefabs, placed by hand.</summary>
public class HerdingTests
{
    static SimulationManager Scene()
    {
        Host.Start("Simulation");
        Host.Run("wait 0.1");
        // Forces normal time scale, so the timings asserted below hold whatever the scene had set.
        Time.timeScale = 1;
        return SimulationManager.instance;
    }

    static TargetMovement_Controller Target(SimulationManager sim, float x, float z, int number = 1)
    {
        // The controller sits on a child of the prefab instance, so later code reaches siblings
        // such as the head through transform.parent.
        var target = Object.Instantiate(sim.targetPrefab, new Vector3(x, 0, z), Quaternion.identity).GetComponentInChildren<TargetMovement_Controller>();
        target.targetNumber = number;
        target.runSimulation = true;
        return target;
    }

    /// <summary>Activates the targets after their Start, as the managers do.</summary>
    static void Activate(params TargetMovement_Controller[] targets)
    {
        Host.Run("wait 0.02");
        foreach (TargetMovement_Controller target in targets) target.ActivateTarget();
    }

    static Herder_DMPController Herder(SimulationManager sim, float x, float z, float heading)
    {
        // Spawned one unit up and yawed by heading degrees: 0 faces +z and 270 faces -x. Parenting
        // under sim.herders groups it with the scene's other herders.
        GameObject herder = Object.Instantiate(sim.herderAgentPrefab, new Vector3(x, 1, z), Quaternion.Euler(0, heading, 0));
        herder.transform.parent = sim.herders.transform;
        return herder.GetComponent<Herder_DMPController>();
    }

    [Fact]
    public void TargetFleesANearHerderStaysOutOfReachAndIsContainedInTheArea()
    {
        SimulationManager sim = Scene();
        // The herder is never activated, so it only stands at x 26 facing -x, 6 units from near.
        Herder(sim, 26, 0, 270);
        TargetMovement_Controller near = Target(sim, 20, 0), far = Target(sim, -40, 30), inArea = Target(sim, 3, 2), atWall = Target(sim, -74.6f, -30);
        Activate(near, far, inArea, atWall);
        Host.Run("wait 3");

        // near, spawned at x 20, must have run away from the herder past x 19.5.
        Assert.True(near.transform.position.x < 19.5f && near.targetRunning);
        // far, 66 units from the herder, stays where it was put; its y reads 1 although it was
        // spawned at 0.
        Assert.Equal(new Vector3(-40, 1, 30), far.transform.position);
        Assert.False(far.targetRunning || far.inContainmentArea);
        Assert.True(inArea.inContainmentArea && inArea.targetContained);
        Assert.False(near.targetContained);
        // atWall starts at x -74.6 and must be moving back toward +x.
        Assert.True(atWall.GetComponent<Rigidbody>().velocity.x > 0);
        Transform head = near.transform.parent.GetComponentInChildren<TargetHead_Controller>().transform;
        // The head follows the body, kept 0.01 above it.
        Assert.Equal(near.transform.position + new Vector3(0, 0.01f, 0), head.position);
    }

    [Fact]
    public void AgentPicksTheTargetClosestInBearingTurnsToItAndClosesIn()
    {
        SimulationManager sim = Scene();
        // From the herder at (40,0) facing +z, near lies along (-20,5), about 76° off its heading,
        // and other lies along (-60,-20), about 108° off, so near is the one picked.
        TargetMovement_Controller near = Target(sim, 20, 5, 1), other = Target(sim, -20, -20, 2);
        Herder_DMPController herder = Herder(sim, 40, 0, 0);
        Activate(near, other);
        herder.runSimulation = true;
        herder.ActivateHerderAgent();
        Host.Run("wait 0.5");

        Assert.Equal(near.transform, herder.GetComponent<TargetSelector>().currentTarget);
        float before = Vector3.Distance(herder.transform.position, herder.headingGoal.position);
        Host.Run("wait 2");
        // After 2 more seconds, the herder must be over 3 units closer to its heading goal than
        // before.
        Assert.True(Vector3.Distance(herder.transform.position, herder.headingGoal.position) < before - 3);
        Assert.NotEqual(Quaternion.identity, herder.GetComponent<Herder_Head_DMPController>().playerCamera.transform.localRotation);
    }

    [Fact]
    public void HeadCameraTurnsToTheTargetWhileTheBodyStands()
    {
        SimulationManager sim = Scene();
        TargetMovement_Controller target = Target(sim, 40, 20);
        Herder_DMPController herder = Herder(sim, 20, 20, 0);
        Host.Run("wait 0.02");
        // The target is set directly and the herder is never activated, so only the head should
        // turn. The target lies straight along +x, 90° off the body's forward.
        herder.currentTarget = target.transform;
        Host.Run("wait 10");
        Transform head = herder.GetComponent<Herder_Head_DMPController>().playerCamera.transform;
        Assert.True(Vector3.Angle(head.forward, target.transform.position - herder.transform.position) < 5);
        Assert.Equal(Quaternion.identity, herder.transform.rotation);
    }

    [Fact]
    public void AgentFollowsItsTargetOrderAndDropsAContainedTarget()
    {
        SimulationManager sim = Scene();
        TargetMovement_Controller first = Target(sim, 20, 5, 1), second = Target(sim, -20, -20, 2);
        Herder_DMPController herder = Herder(sim, 40, 0, 0);
        var selector = herder.GetComponent<TargetSelector>();
        Activate(first, second);
        // Each entry is a target number minus one, so 1 picks the target numbered 2. The -1
        // entries fill unused slots, and the selector follows the entries in order.
        selector.SetTargetOrderList(new[] { 1, 0, -1, -1, -1 });
        selector.runTargetOrder = true;
        herder.runSimulation = true;
        herder.ActivateHerderAgent();
        Host.Run("wait 0.5");
        Assert.Equal(second.transform, selector.currentTarget);
        Assert.True(Vector3.Angle(herder.transform.forward, second.transform.position - herder.transform.position) < 20);

        // (2,1,2) is inside the containment area, so the selector drops second and moves to the
        // next entry, 0, which is first.
        second.transform.position = new Vector3(2, 1, 2);
        Host.Run("wait 0.5");
        Assert.True(second.inContainmentArea);
        Assert.Equal(first.transform, selector.currentTarget);
    }
}
