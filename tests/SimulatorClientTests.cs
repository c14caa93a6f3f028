/*
 * Serves trial lines to the SimulatorClient scene over a loopback TCP socket and checks how the
 * client parses them and answers. Client points TCPConnection at the given port before any wait
 * lets the scene's loop run. StepUntil advances the loop and sleeps briefly between steps so the
 * socket thread can deliver.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

public class SimulatorClientTests
{
    const string Model = "6.5,20,3.5,45,0.1,0.4,175,1.25,0.05,0.6,50,1.25,0.05,50,1.25,0.07";

    static Simulator_Client Client(int port)
    {
        Host.Start("SimulatorClient");
        Commands.Find<TCPConnection>(null).conPort = port;
        return Commands.Find<Simulator_Client>(null);
    }

    static void StepUntil(Func<bool> done)
    {
        // At most 200 steps of 0.02 s, which is 4 s of game time.
        for (int i = 0; i < 200 && !done(); i++)
        {
            Host.Run("wait 0.02");
            Thread.Sleep(10);
        }
        Assert.True(done());
    }

    [Fact]
    public void ParsesTheServersTrialLineAndAnswersDoneForTheNext()
    {
        // the server sends dot decimals whatever the client machine's culture
        using var decimalComma = new DecimalComma();
        // Port 0 lets the system pick a free port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var received = new ConcurrentQueue<string>();
        // The first line holds trial 7, condition 12, a field the test does not check, then 2
        // herders, 3 targets and 1 obstacle. Then come x, z and heading for each herder, x and z
        // for each target and obstacle, and finally Model. The second line has one herder, one
        // target and no obstacles.
        string[] trials = { "7,12,1,2,3,1,40,0,270,-40,5,90,20,10,-20,15,5,25,30,-30," + Model, "8,13,1,1,1,0,0,40,180,15,15," + Model };
        new Thread(() => SimulationServer.Serve(listener.AcceptTcpClient(), trials, received.Enqueue)) { IsBackground = true }.Start();

        Simulator_Client client = Client(((IPEndPoint)listener.LocalEndpoint).Port);
        StepUntil(() => client.trialInfo?.trialID == "7");
        Assert.Equal(("12", 2, 3, 1), (client.trialInfo.cond_info, client.trialInfo.num_herderagents, client.trialInfo.num_targets, client.trialInfo.num_obstacles));
        Assert.Equal((-40f, 5f, 90f), (client.herderSettings[1].xpos, client.herderSettings[1].zpos, client.herderSettings[1].heading_angle));
        Assert.Equal((5f, 25f), (client.targetSettings[2].xpos, client.targetSettings[2].zpos));
        Assert.Equal((30f, -30f), (client.obstacleSettings[0].xpos, client.obstacleSettings[0].zpos));
        // offSet, k_t and c9_o are the first, seventh and last values of Model.
        Assert.Equal((6.5f, 175f, 0.07f), (client.modelSettings.offSet, client.modelSettings.k_t, client.modelSettings.c9_o));

        // The done command makes the client answer done, and the server then sends the next line.
        Host.Run("done");
        StepUntil(() => client.trialInfo.trialID == "8");
        Assert.Contains("received: done", received);
        // Trial 8's single target replaces the earlier three.
        Assert.Single(client.targetSettings);
        listener.Stop();
    }

    [Fact]
    public void WithNoServerTheSocketStaysClosed()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        // Stopping the listener leaves a known port with nothing listening on it.
        listener.Stop();
        Client(port);
        Host.Run("wait 0.1");
        Assert.False(Commands.Find<TCPConnection>(null).socketReady);
        Assert.True(Host.Logged("Could not connect!!!"));
    }
}
