/*
 * Writes made-up participant recordings and target-order policies into a fresh Assets folder,
 * loads the Simulation scene, and checks the replay and plotting options. Start writes four trial
 * files and one policy file for each of two sessions before the scene loads, so the dropdowns can
 * find them. Each test then picks a session and trial, presses Start, and inspects the plot lines
 * under PlotLines and the agents under Herders.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The Simulation scene with participant data of the test's own under Assets/ExperimentData.</summary>
public class ParticipantDataTests
{
    // lines 250 to 351 of 602 (header, rows, trailing empty line), the first drawn twice
    const int Rows = 600;

    /// <summary>Two sessions of Experiment A, a file a trial (herder 0 walks along x from 10 * trial, herder 1 stays at z -20), and their target orders.</summary>
    static void Start(string unreadable = null)
    {
        string assets = Host.Fresh();
        foreach (string session in new[] { "sessionAAAA_", "sessionBBBB_" })
        {
            string folder = Directory.CreateDirectory(Path.Combine(assets, "ExperimentData", "ExperimentA", session, "ExperimentData")).FullName;
            // Trials are written out of order. Each file name pairs the trial identifier with
            // order 5 minus trial, so trial 3 becomes trialOrder02.
            foreach (int trial in new[] { 3, 1, 4, 2 })
            {
                // Row r of trial t puts herder 0 at (10t + 0.01r, 1, 0.02r) with a quaternion
                // yawed 90° about y, and keeps herder 1 fixed at (-5,1,-20). The time column
                // equals herder 0's z.
                var lines = Enumerable.Range(0, Rows).Select(r => $"{10 * trial + r * 0.01f},1,{r * 0.02f},0,0.7071068,0,0.7071068,-5,1,-20,0,1,0,0,{r * 0.02f}");
                string path = Path.Combine(folder, $"FirstPersonHerding_{session}_trialIdentifier0{trial}_trialOrder0{5 - trial}.csv");
                File.WriteAllText(path, "p0x,p0y,p0z,p0xq,p0yq,p0zq,p0wq,p1x,p1y,p1z,p1xq,p1yq,p1zq,p1wq,time\n"
                    + string.Join("\n", session + trial == unreadable ? lines.Select(l => "x" + l) : lines) + "\n");
            }
            string policies = Directory.CreateDirectory(Path.Combine(assets, "ExperimentData", "TSPolicies", "ExperimentA")).FullName;
            File.WriteAllText(Path.Combine(policies, "ExperimentA_ActualTargetPolicy_" + session + ".csv"),
                "trial,session,o0,o1,o2,o3,o4,o5,o6,o7,o8,o9\n" + string.Join("\n", Enumerable.Range(1, 4).Select(t => $"{t},0,4,3,2,1,0,0,1,2,3,4")) + "\n");
        }
        Engine.LoadScene("Simulation");
        Host.Run("wait 0.1");
    }

    static LineRenderer[] Plots() => GameObject.Find("PlotLines").GetComponentsInChildren<LineRenderer>();

    /// <summary>
    /// No dropdown order is assumed; the index is looked up by the option's text.
    /// </summary>
    static int Session(string name) => Commands.Find<Dropdown>("SessionDropdown").options.FindIndex(o => o.text == name);

    [Fact]
    public void DropdownsListTheSessionsAndTrialFiles()
    {
        Start();
        Assert.Equal(new[] { "All Participant Data", "No Participant Data", "sessionAAAA_", "sessionBBBB_" },
            Commands.Find<Dropdown>("SessionDropdown").options.Select(o => o.text).OrderBy(t => t));
        Assert.Equal(new[] { "All Trials", "1", "2", "3", "4" }, Commands.Find<Dropdown>("TrialDropdown").options.Select(o => o.text));
    }

    [Fact]
    public void ASessionsTrialPlotsEachHerderFromThatTrialsFileAndStartsTheAgentsThere()
    {
        Start();
        Host.Run($"select SessionDropdown {Session("sessionBBBB_")}", "select TrialDropdown 2", "toggle SingleTrialToggle on", "click StartButton", "wait 0.02");

        LineRenderer[] plots = Plots();
        Assert.Equal(2, plots.Length);
        Assert.Equal(new[] { Color.red, Color.blue }.Select(c => c.ToString()), plots.Select(p => p.startColor.ToString()));
        // 600 rows make 602 lines, and the plotted slice keeps Rows + 3 - 500 = 103 points.
        Assert.All(plots, p => Assert.Equal(Rows + 3 - 500, p.positionCount));
        // Trial 2's plot starts at row 249: x = 20 + 2.49 = 22.49 and z = 4.98, drawn at height
        // 0.05.
        Assert.Equal(new Vector3(20 + 249 * 0.01f, 0.05f, 249 * 0.02f), plots[0].GetPosition(0));
        Assert.Equal(new Vector3(-5, 0.05f, -20), plots[1].GetPosition(10));
        Transform[] herders = GameObject.Find("Herders").GetComponentsInChildren<Herder_DMPController>().Select(h => h.transform).ToArray();
        Assert.Equal(plots[0].GetPosition(0), herders[0].position);
        // Herder 0 takes on the 90° yaw from the file.
        Assert.Equal(90, herders[0].eulerAngles.y, 2);
    }

    [Fact]
    public void AllParticipantDataPlotsEverySessionAndAnUnreadableFileIsSkipped()
    {
        Start(unreadable: "sessionAAAA_3");
        // Index 1 of the session dropdown is the all-sessions entry here, and trial 3 of
        // sessionAAAA_ is the unreadable file.
        Host.Run("select SessionDropdown 1", "select TrialDropdown 3", "toggle SingleTrialToggle on", "click StartButton", "wait 0.02");

        Assert.True(Host.Logged("!! Data file could not be read/found !!"));
        // Only sessionBBBB_'s trial 3 is left, giving its two herders' plots of 103 points each.
        Assert.Equal(2, Plots().Count(p => p.positionCount == Rows + 3 - 500));
        Assert.Equal(new Vector3(40, 1, 0), GameObject.Find("Herders").transform.GetChild(0).position);
        Host.Run("wait 1");
        Assert.True(GameObject.Find("Herders").GetComponentInChildren<TargetSelector>().currentTarget != null);
    }

    [Fact]
    public void ObservedPolicyChasesTargetsInTheParticipantsOrder()
    {
        Start();
        Host.Run($"select SessionDropdown {Session("sessionAAAA_")}", "toggle ObservedPolicyToggle on", "select TrialDropdown 1", "toggle SingleTrialToggle on", "click StartButton", "wait 0.7");

        TargetSelector[] selectors = GameObject.Find("Herders").GetComponentsInChildren<TargetSelector>();
        Assert.All(selectors, s => Assert.True(s.runTargetOrder));
        Assert.Equal(new[] { 4, 3, 2, 1, 0, 0, 1, 2, 3, 4 }, selectors[0].targetOrder);
        // Entries are target numbers minus one, so the first entry, 4, makes herder 0 chase target
        // 5, while herder 1 chases target 1.
        Assert.Equal(5, selectors[0].currentTarget.GetComponent<TargetMovement_Controller>().targetNumber);
        Assert.Equal(1, selectors[1].currentTarget.GetComponent<TargetMovement_Controller>().targetNumber);
    }
}
