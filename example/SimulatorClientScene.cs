// The SimulatorClient scene: one object holding Simulator_Client, which adds its TCPConnection.
public static partial class Scenes
{
    static void SimulatorClient() => Make<Simulator_Client>("SimulatorClient");
}
