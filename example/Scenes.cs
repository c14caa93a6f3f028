// The scenes that the scripts expect, built in code as the scene files would hold them: objects,
// components, inspector fields and the UI's wiring.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>Registers every scene; the participant build has MenuController.ExperimenterVersion off.</summary>
    public static void Register(bool participant = false)
    {
        participantBuild = participant;
        Engine.RegisterScene("Menu", Menu);
        Engine.RegisterScene("FirstPerson_Herding", FirstPersonHerding);
        Engine.RegisterScene("ThankYou_Scene", ThankYou);
        Engine.RegisterScene("RLTS", RLTS);
        Engine.RegisterScene("SimulatorClient", SimulatorClient);
        Engine.RegisterScene("Simulation", Simulation);
    }

    static GameObject Make(string name, Transform parent = null, bool active = true)
    {
        var g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent);
        g.SetActive(active);
        return g;
    }

    static T Make<T>(string name, Transform parent = null) where T : Component => Make(name, parent).AddComponent<T>();

    static TextMeshProUGUI Label(string name, Transform parent) => Make<TextMeshProUGUI>(name, parent);

    static void ThankYou()
    {
        Transform canvas = Make("Canvas").transform;
        var controller = Make<ThankYouController>("ThankYouController");
        controller.completedExperimentCodeText = Label("CompletedCodeText", canvas);
    }
}
