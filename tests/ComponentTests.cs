/*
 * Exercises scripts one at a time. Each test builds a fresh scene around a single component, lets
 * the host run a short wait, then calls the component's public methods or simulated UI events. It
 * checks the resulting positions, texts and log lines. Built resets the host, creates the
 * component on a new GameObject named after its type, and hands it to a wiring callback inside
 * Engine.Build, where a test adds the children and references the script needs.
 */
using System.Linq;
using Photon.Chat.Demo;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Components that a scene or another script uses through their public calls or Unity's messages.</summary>
public class ComponentTests
{
    /// <summary>
    /// The assignment inside the call sets component before wire runs, so the callback and the
    /// caller see the same instance, and everything wire creates is made within that one build.
    /// </summary>
    static T Built<T>(System.Action<T> wire) where T : Component
    {
        Host.Fresh();
        T component = null;
        Engine.Build(() => wire(component = new GameObject(typeof(T).Name).AddComponent<T>()));
        return component;
    }

    [Fact]
    public void HerdFunctionsCountShowHidePlaceAndCollectTheHerdsBodies()
    {
        GameObject herd = null;
        Herd_Functions functions = Built<Herd_Functions>(f =>
        {
            f.herd = herd = new GameObject("Herd");
            for (int i = 0; i < 3; i++)
            {
                GameObject body = new GameObject("Animal" + i);
                body.transform.SetParent(herd.transform);
                // Position is set after SetParent, so it is a world position; the herd sits at the
                // origin, so the animals start at x = 0, 10 and 20.
                body.transform.position = new Vector3(i * 10, 1, 0);
                body.layer = 9;
                body.AddComponent<Rigidbody>();
                body.AddComponent<SphereCollider>();
                body.AddComponent<TargetMovement_Controller>();
            }
        });
        Host.Run("wait 0.02");
        TargetMovement_Controller[] animals = herd.GetComponentsInChildren<TargetMovement_Controller>();
        // All three animals are counted, but none is active after the first short wait.
        Assert.Equal((3, 0), (functions.NumberOfAnimals(), functions.NumberOfActiveAnimals()));

        functions.DisplayAllAnimals(true);
        functions.DisplayAnimal(1, false);
        Assert.Equal(2, functions.NumberOfActiveAnimals());
        // A hidden animal is parked at y = 100 with its x and z kept, and a shown one stands at y
        // = 0.5.
        Assert.Equal(new Vector3(10, 100, 0), animals[1].transform.position);
        Assert.Equal(new Vector3(20, 0.5f, 0), animals[2].transform.position);
        Vector3 centre = functions.GetHerdCOM();
        // Only x and z are checked: with the animals at x = 0 and 20 shown and the hidden one at
        // 10, the centre's x comes to 10.
        Assert.Equal((10f, 0f), (centre.x, centre.z));
        functions.DisplayAnimal(1, true);
        Assert.Equal((3, 0.5f), (functions.NumberOfActiveAnimals(), animals[1].transform.position.y));

        functions.MoveAnimalToLocation(0, new Vector3(1, 7, 1));
        functions.MoveAnimalToLocation(1, new Vector3(-1, 7, 1));
        functions.MoveAnimalToLocation(2, new Vector3(0, 7, -1));
        // Each move keeps the requested x and z but puts the animal at y = 0.5, whatever y was
        // asked for.
        Assert.Equal(new Vector3(1, 0.5f, 1), animals[0].transform.position);
        GameObject goal = new GameObject("Goal");
        goal.transform.localScale = new Vector3(8, 1, 8);
        // The goal, scaled to 8 by 8 at the origin, has all three animals within one unit of its
        // centre; moving one to z = -10 must make the check fail.
        Assert.True(functions.HerdCollected_InTarget(goal));
        functions.MoveAnimalToLocation(2, new Vector3(0, 0, -10));
        Assert.False(functions.HerdCollected_InTarget(goal));

        functions.SetRandomAnimalPositions(new Vector3(-20, 0, -20), new Vector3(20, 0, 20), 5);
        Vector3[] placed = animals.Select(a => a.transform.position).ToArray();
        Assert.All(placed, p => Assert.True(Mathf.Abs(p.x) <= 20 && Mathf.Abs(p.z) <= 20));
        // Each pair is measured once, position i against those after it, giving three distances
        // that must all exceed the spacing of 5.
        Assert.All(placed.SelectMany((p, i) => placed.Skip(i + 1).Select(q => Vector3.Distance(p, q))), d => Assert.True(d > 5));
        Assert.Equal(0, functions.NumberOfActiveAnimals());

        // with no animal active the centre is the origin, and an animal is still moved near it
        Assert.Equal(Vector3.zero, functions.GetHerdCOM());
        functions.MoveRandomAnimal(0.1f, 0.3f);
        // At least one animal must end near the origin, within 0.7 in x and 0.35 in z.
        Assert.Contains(animals, a => Mathf.Abs(a.transform.position.x) < 0.7f && Mathf.Abs(a.transform.position.z) < 0.35f);
    }

    [Fact]
    public void ChatSettingsCopyTheAppSettingsDroppingBestRegionAndDefaultServer()
    {
        var settings = new AppSettings { AppIdChat = "chat", AppVersion = "1", FixedRegion = "eu", Server = "ns.local", Port = 70000, ProxyServer = "proxy" };
        var chat = settings.GetChatSettings();
        // A port of 70000 does not fit a ushort and comes out as 70000 - 65536 = 4464.
        Assert.Equal(("chat", "1", "eu", "ns.local", (ushort)4464, "proxy"), (chat.AppIdChat, chat.AppVersion, chat.FixedRegion, chat.Server, chat.Port, chat.ProxyServer));

        chat = new AppSettings { AppIdChat = "chat" }.GetChatSettings();
        Assert.Equal(("chat", null, null), (chat.AppIdChat, chat.FixedRegion, chat.Server));
    }

    [Fact]
    public void ChannelSelectorShowsItsChannelAndAClickAsksChatGuiToShowIt()
    {
        ChatGui gui = null;
        ChannelSelector selector = Built<ChannelSelector>(s =>
        {
            // The label is a child of the selector, so GetComponentInChildren finds its Text.
            new GameObject("Label").AddComponent<Text>().transform.SetParent(s.transform);
            gui = new GameObject("ChatGui").AddComponent<ChatGui>();
            gui.CurrentChannelText = gui.gameObject.AddComponent<Text>();
        });
        selector.SetChannel("region");
        Assert.Equal("region", selector.GetComponentInChildren<Text>().text);
        selector.OnPointerClick(new PointerEventData());
        Assert.Equal("region", gui.CurrentChannelText.text);
    }

    [Fact]
    public void AppIdCheckerWarnsUntilAChatAppIdIsSet()
    {
        ChatAppIdCheckerUI checker = Built<ChatAppIdCheckerUI>(c => c.Description = c.gameObject.AddComponent<Text>());
        Host.Run("wait 0.02");
        Assert.StartsWith("<Color=Red>WARNING:</Color>", checker.Description.text);
        // Setting the chat app id in the shared server settings must clear the warning by the next
        // wait.
        PhotonNetwork.PhotonServerSettings.AppSettings.AppIdChat = "chat";
        Host.Run("wait 0.02");
        Assert.Equal("", checker.Description.text);
    }

    [Fact]
    public void SandboxLogsBothBearingsTheirDifferenceAndTheGlobalAngleEachStep()
    {
        Transform b = null;
        Built<sandbox>(s =>
        {
            (s.sphereA = new GameObject("A").transform).position = new Vector3(1, 0, -1);
            (b = s.sphereB = new GameObject("B").transform).position = new Vector3(-1, 0, 1);
            s.origin = new GameObject("Origin").transform;
        });
        Host.Run("wait 0.02");
        string[] log = Engine.Log.ToArray();
        // One wait gives four lines: A's bearing, B's bearing, their difference, and the global
        // direction with its angle.
        Assert.Equal(4, log.Length);
        Assert.Equal(45, float.Parse(log[0].Substring(3)), 3);
        Assert.Equal(-135, float.Parse(log[1].Substring(3)), 3);
        // The bearings 45 and -135 are 180 apart; the difference line has a six-character prefix,
        // and the bearing lines a three-character one.
        Assert.Equal(180, float.Parse(log[2].Substring(6)), 3);
        // gDir is B - A = (-1 - 1, 0, 1 - (-1)) = (-2, 0, 2), and 0.785 is π/4 in radians.
        Assert.StartsWith("gDir: (-2.00, 0.00, 2.00)    gAngle: 0.785", log[3]);

        b.position = new Vector3(1, 0, 1);
        Host.Run("wait 0.02");
        // The second wait logs from index 4; with B at (1, 0, 1) its bearing becomes 135, which is
        // 90 from A's 45.
        Assert.Equal(135, float.Parse(Engine.Log[5].Substring(3)), 3);
        Assert.Equal(90, float.Parse(Engine.Log[6].Substring(6)), 3);
    }
}
