// The Simulation scene: SimulationManager with its recorder, ini reader, participant plotting and
// target-order loader, its start panel, the field and the prefabs.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Unlike in the first-person scene, the prefabs here are built without a PhotonView and handed
    /// to the manager as objects, not names.
    /// </summary>
    static void Simulation()
    {
        GameObject managerObject = Make("SimulationManager");
        var manager = managerObject.AddComponent<SimulationManager>();
        managerObject.AddComponent<iniDataReader>();
        managerObject.AddComponent<DataRecorder>();
        managerObject.AddComponent<PlotExperimentData>().PlotLinesParentObject = Make("PlotLines");
        managerObject.AddComponent<LoadParticipantTargetOrder>();
        // Plotting is on only when an ExperimentData/ExperimentA folder exists under
        // Application.dataPath.
        manager.plotExpData = HasParticipantData();

        manager.herders = Make("Herders");
        manager.containmentArea = Field();
        manager.birdsEyeCamera = BirdsEyeCamera();
        // Two disabled path lines, HerderPath0 and HerderPath1.
        manager.herderPathLines = PathLines(2);
        manager.herderAgentPrefab = HerderAgentPrefab(false);
        manager.targetPrefab = TargetPrefab(false);
        manager.obstaclePrefab = ObstaclePrefab(false);

        Transform canvas = Make("Canvas").transform;
        manager.trialNumber = Label("TrialNumberText", canvas);
        // This panel is left active, so its controls can be used as soon as the scene loads, while
        // the start button inside it stays hidden.
        GameObject panel = manager.newSessionPanel = Make("NewSessionPanel", canvas.transform);
        manager.numberOfTrialsText = Make<Text>("NumberOfTrialsText", panel.transform);
        // Options are appended in order, so index 0 is "Experiment A". In the trial dropdown, 0 is
        // "All Trials" and 1 to 4 are the trial numbers.
        manager.experimentDropdown = Options(Make<Dropdown>("ExperimentDropdown", panel.transform), "Experiment A", "Experiment B");
        manager.sessionDropdown = Options(Make<Dropdown>("SessionDropdown", panel.transform), "No Participant Data");
        manager.trialDropdown = Options(Make<Dropdown>("TrialDropdown", panel.transform), "All Trials", "1", "2", "3", "4");
        // Range 1 to 20, starting at the manager's own timeScale.
        manager.timeScaleSilder = Make<Slider>("TimeScaleSlider", panel.transform);
        manager.timeScaleSilder.minValue = 1;
        manager.timeScaleSilder.maxValue = 20;
        manager.timeScaleSilder.value = manager.timeScale;
        manager.saveData = Make<Toggle>("SaveDataToggle", panel.transform);
        manager.singleTrial = Make<Toggle>("SingleTrialToggle", panel.transform);
        manager.observedTSPolicy = Make<Toggle>("ObservedPolicyToggle", panel.transform);
        // Not interactable, so a toggle command on it throws and is reported as an error.
        manager.observedTSPolicy.interactable = false;
        manager.startSessionButton = Make<Button>("StartButton", panel.transform);
        manager.startSessionButton.gameObject.SetActive(false);

        // The new index is discarded; the handlers are called with no argument.
        manager.experimentDropdown.onValueChanged.AddListener(_ => manager.OnExperimentDropdownChanged());
        manager.sessionDropdown.onValueChanged.AddListener(_ => manager.OnSessionDropdownChanged());
        manager.startSessionButton.onClick.AddListener(manager.OnStartSession);
    }

    /// <summary>
    /// Returns the same dropdown, so creating it, filling its options and assigning it fit in one
    /// statement.
    /// </summary>
    static Dropdown Options(Dropdown dropdown, params string[] options)
    {
        foreach (string option in options) dropdown.options.Add(new Dropdown.OptionData(option));
        return dropdown;
    }
}
