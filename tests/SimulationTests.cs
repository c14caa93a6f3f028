/*
 * Runs saved trials of an experiment in the Simulation scene at time scale 20 and checks the trial
 * flow and the recorded CSV. The first test saves a single trial and reads its file back under a
 * decimal-comma culture. The second lets the session run on to the next trial and checks that
 * nothing is saved while saving is off.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SimulationTests
{
    [Fact]
    public void SingleSavedTrialOfExperimentBRunsToContainmentAndRecordsEveryStep()
    {
        // the CSV keeps dot decimals whatever the machine's culture
        using var decimalComma = new DecimalComma();
        Host.Start("Simulation");
        Host.Run("wait 0.1", "select ExperimentDropdown 1");
        Assert.Equal("text \"Number of Trials = 4\"", Host.Text("NumberOfTrialsText"));
        // Runs trial 3 of four, with saving on, as a single trial, at 20x speed.
        Host.Run("select TrialDropdown 3", "toggle SaveDataToggle on", "toggle SingleTrialToggle on", "slide TimeScaleSlider 20", "click StartButton", "wait 1");
        Assert.Null(Host.Text("StartButton"));
        Assert.Equal(1, GameObject.Find("Herders").transform.childCount);
        Assert.Equal(3, GameObject.Find("TargetHerd").transform.childCount);
        // Polls every 0.5 s for up to 60 s until StartButton reappears, which marks the end of the
        // trial.
        Host.RunUntil(() => Host.Text("StartButton") != null, 60, 0.5f);

        Assert.Equal("text \"Trial Number = 3\"", Host.Text("TrialNumberText"));
        Assert.True(GameObject.Find("HerderPath0").GetComponent<LineRenderer>().positionCount > 100);
        string file = Assert.Single(Directory.GetFiles(Path.Combine(Application.dataPath, "OutData", "SimulationData")));
        // Single trial 3 gets identifier 03 and order 03 in its file name.
        Assert.Contains("trialIdentifier03_trialOrder03", file);
        string[] lines = File.ReadAllLines(file);
        string[] header = lines[0].Split(',');
        Assert.Equal("hA0x", header[0]);
        // With three targets, the per-target columns end at t2.
        Assert.Equal(new[] { "t2ct", "t2run", "cZxpos", "cZy", "cZz", "time" }, header.Skip(header.Length - 6));
        float[] times = lines.Skip(1).Select(l => float.Parse(l.Split(',').Last(), CultureInfo.InvariantCulture)).ToArray();
        Assert.All(lines.Skip(1), l => Assert.Equal(header.Length, l.Split(',').Length));
        // Consecutive time values differ by 0.02 within three decimals, so there is one row per
        // step.
        Assert.All(times.Zip(times.Skip(1)), p => Assert.Equal(0.02f, p.Second - p.First, 3));
        string[] last = lines.Last().Split(',');
        // the last row is written the step before the last target's containment ends the trial
        Assert.True(new[] { "t0ct", "t1ct", "t2ct" }.Count(c => last[System.Array.IndexOf(header, c)] == "True") >= 2);
    }

    [Fact]
    public void WithoutSingleTrialTheSessionRunsOnToTheNextTrial()
    {
        Host.Start("Simulation");
        Host.Run("wait 0.1", "select ExperimentDropdown 1", "select TrialDropdown 3", "slide TimeScaleSlider 20", "click StartButton");
        // Reaching trial 4 without a click shows the session moved on by itself.
        Host.RunUntil(() => Host.Text("TrialNumberText") == "text \"Trial Number = 4\"", 60, 0.5f);
        Assert.Null(Host.Text("StartButton"));
        // EnumerateFiles throws on a missing folder, so the folder must exist but hold no file
        // while saving is off.
        Assert.False(Directory.EnumerateFiles(Path.Combine(Application.dataPath, "OutData", "SimulationData")).Any());
    }
}
