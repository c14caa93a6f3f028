/*
 * Runs the RLTS scene, where ML-Agents herders earn rewards for containing targets, and checks
 * episode endings, rewards, per-trial CSV output and keyboard control. Start fixes the number of
 * targets by setting the minimum and maximum to the same value, then waits for the first trial.
 * Contain teleports a target into the area at rest, so a test can trigger containment when it
 * needs to.
 */
using System.IO;
using System.Linq;
using Unity.MLAgents;
using UnityEngine;
using Xunit;

public class RLTSTests
{
    static RLTS_SimulationManager Start(int targets)
    {
        Host.Start("RLTS");
        RLTS_SimulationManager manager = RLTS_SimulationManager.instance;
        manager.minNumberTargetAgents = manager.maxNumberTargetAgents = targets;
        Host.Run("wait 0.5");
        return manager;
    }

    static TargetMovement_Controller[] Targets() => GameObject.Find("TargetHerd").GetComponentsInChildren<TargetMovement_Controller>();

    static Agent Agent(int i) => GameObject.Find("Herder" + i).GetComponent<Agent>();

    static void Contain(TargetMovement_Controller target, float x = 2)
    {
        // (x,1,2) lies inside the containment area; passing different x values keeps two contained
        // targets apart.
        target.transform.position = new Vector3(x, 1, 2);
        // Velocity is cleared so the target does not coast back out of the area.
        target.GetComponent<Rigidbody>().velocity = Vector3.zero;
    }

    [Fact]
    public void AllTargetsContainedEndsTheEpisodeWithPlusOneAndEachTrialHasItsOwnFile()
    {
        // the CSV keeps dot decimals whatever the machine's culture
        using var decimalComma = new DecimalComma();
        Start(2);
        TargetMovement_Controller[] first = Targets();
        Contain(first[0]);
        Contain(first[1], -2);
        Host.Run("wait 0.1");

        // Both agents count one finished episode once every target is contained.
        Assert.All(new[] { 0, 1 }, i => Assert.Equal(1, Agent(i).CompletedEpisodes));
        Assert.True(Host.Logged("Herder0 episode 1 ended: reward 1, "));
        // A destroyed Unity object compares equal to null, so the old herd is gone and a new herd
        // of two has spawned.
        Assert.True(first[0] == null && Targets().Length == 2);
        Host.Run("wait 0.5");
        string[] files = Directory.GetFiles(Path.Combine(Application.dataPath, "OutData", "RLTSData")).OrderBy(f => f).ToArray();
        Assert.Equal(2, files.Length);
        Assert.Contains("trialIdentifier01", files[0]);
        Assert.Contains("trialIdentifier02", files[1]);
        string[] rows = File.ReadAllLines(files[0]);
        Assert.EndsWith("t1ct,t1run,cZxpos,cZy,cZz,time", rows[0]);
        Assert.True(rows.Length > 10);
        // A decimal-comma culture is active, so any number written with a comma would add a
        // column. Equal column counts in every row show the file keeps dot decimals.
        Assert.All(rows, l => Assert.Equal(rows[0].Split(',').Length, l.Split(',').Length));
    }

    [Fact]
    public void WithPathsOffAndNoPathLinesTheTrialStillStartsAndRecords()
    {
        Host.Start("RLTS");
        RLTS_SimulationManager.instance.drawHerderPaths = false;
        // With path drawing off and no path lines at all, the trial must still start.
        RLTS_SimulationManager.instance.herderPathLines = new LineRenderer[0];
        Host.Run("wait 0.5");
        string file = Assert.Single(Directory.GetFiles(Path.Combine(Application.dataPath, "OutData", "RLTSData")));
        Assert.True(File.ReadLines(file).Count() > 10);
    }

    [Fact]
    public void TrialPastMaxStepsEndsTheEpisodeWithMinusOne()
    {
        RLTS_SimulationManager manager = Start(1);
        // With only 10 steps allowed, the trial runs out before any target is contained.
        manager.maxTrialSteps = 10;
        Host.Run("wait 0.3");
        Assert.True(Host.Logged("Herder1 episode 1 ended: reward -1"));
        Assert.Equal(0, Targets().Count(t => t.targetContained));
    }

    [Fact]
    public void EnteringTheAreaAddsTwoTenthsAndLeavingTakesFourTenths()
    {
        Start(2);
        float before = Agent(0).GetCumulativeReward();
        Contain(Targets()[0]);
        Host.Run("wait 0.1");
        Assert.Equal(before + 0.2f, Agent(0).GetCumulativeReward(), 2);
        Targets()[0].transform.position = new Vector3(30, 1, 30);
        Host.Run("wait 0.1");
        // Entering adds 0.2 and leaving takes 0.4: before + 0.2 - 0.4 = before - 0.2.
        Assert.Equal(before - 0.2f, Agent(0).GetCumulativeReward(), 2);
        Assert.True(Host.Logged("Negative Uncontained Reward"));
    }

    [Fact]
    public void ArrowKeysSendTheHerderAfterTheFirstTargetOrToTheArea()
    {
        Start(2);
        var herder = GameObject.Find("Herder0").GetComponent<Herder_DMPController>();
        // Right picks target 0, Left picks target 1, Up picks the containment area and Down clears
        // the target.
        Host.Run("key RightArrow 0.5");
        Assert.Equal(Targets()[0].transform, herder.currentTarget);
        Host.Run("key LeftArrow 0.1");
        Assert.Equal(Targets()[1].transform, herder.currentTarget);
        Host.Run("key UpArrow 0.1");
        Assert.Equal(GameObject.Find("ContainmentArea").transform, herder.currentTarget);
        Host.Run("key DownArrow 0.1");
        Assert.Null(herder.currentTarget);
    }
}
