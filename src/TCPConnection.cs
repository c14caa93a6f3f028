/*
 * Keeps one line-based TCP connection to conHost:conPort. setupSocket opens the client, stream,
 * writer and reader and sets socketReady. Until socketReady is true, writeSocket and closeSocket
 * do nothing and readSocket returns "".
 */
using System;
using System.IO;
using System.Net.Sockets;
using UnityEngine;

public class TCPConnection : MonoBehaviour
{
    // the simulation server's address; both default to this machine
    public string conHost = "localhost";
    public int conPort = 25001;

    public bool socketReady = false;

    TcpClient mySocket;
    NetworkStream theStream;
    StreamWriter theWriter;
    StreamReader theReader;

    public void setupSocket()
    {
        try
        {
            // A failed connect is only logged, so socketReady stays false and later writes are
            // silently dropped.
            mySocket = new TcpClient(conHost, conPort);
            theStream = mySocket.GetStream();
            theWriter = new StreamWriter(theStream);
            theReader = new StreamReader(theStream);
            socketReady = true;
        }
        catch (Exception e)
        {
            Debug.Log("Socket error: " + e.Message);
        }
    }

    public void writeSocket(string theLine)
    {
        if (!socketReady)
            return;
        theWriter.Write(theLine + "\n");
        theWriter.Flush();
    }

    // returns "" when no line has come
    public string readSocket()
    {
        // DataAvailable only says that some bytes have come, so ReadLine can still wait for the
        // rest of the line.
        if (socketReady && theStream.DataAvailable)
            return theReader.ReadLine();
        return "";
    }

    public void closeSocket()
    {
        if (!socketReady)
            return;
        theWriter.Close();
        theReader.Close();
        mySocket.Close();
        socketReady = false;
    }
}
