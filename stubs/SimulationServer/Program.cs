// Stand-in for the simulation server that Simulator_Client takes its trials from: it listens on
// this machine, sends the trial lines of a file (a header line, then a trial a line) to each client,
// one after each "done" it reads, and prints what it receives.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;

public static class SimulationServer
{
    public static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.WriteLine("usage: dotnet run --project stubs/SimulationServer -- <trial file> [port, default 25001]");
            return 2;
        }
        var listener = new TcpListener(IPAddress.Loopback, args.Length > 1 ? int.Parse(args[1]) : 25001);
        listener.Start();
        Console.WriteLine("listening on " + listener.LocalEndpoint);
        while (true) Serve(listener.AcceptTcpClient(), File.ReadAllLines(args[0]).Skip(1).Where(l => l.Trim() != "").ToArray(), Console.WriteLine);
    }

    /// <summary>Sends the first trial, then the next after each "done", until the client closes.</summary>
    public static void Serve(TcpClient client, string[] trials, Action<string> print)
    {
        using (client)
        using (var reader = new StreamReader(client.GetStream()))
        using (var writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\n" })
        {
            int next = 0;
            print("client connected");
            writer.WriteLine(trials[next++]);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                print("received: " + line);
                if (line != "done") continue;
                if (next < trials.Length) writer.WriteLine(trials[next++]);
                else print("no more trials");
            }
            print("client closed");
        }
    }
}
