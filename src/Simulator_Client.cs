/*
 * Receives trial settings over a TCP connection and turns each comma-separated message into trial,
 * herder, target, obstacle and model settings. Start opens the socket, Update polls it every
 * frame, and each non-empty message rebuilds every settings object and list. SendSimulationDone
 * writes "done" back while connected.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public class Simulator_Client : MonoBehaviour {

    private TCPConnection myTCP;

    public iniTrialInfo trialInfo;
	public List<iniHerderSettings> herderSettings;
	public List<iniTargetSettings> targetSettings;
	public List<iniObstacleSettings> obstacleSettings;
	public iniModelSettings modelSettings;

    private void OnEnable()
    {
        // A new connection component is added each time this component is enabled.
        myTCP = gameObject.AddComponent<TCPConnection>();
    }

    void Start()
    {
        ServerConnection();
    }

    void Update()
    {
        if(myTCP.socketReady == true)
        {
            string data = ServerInMessage();
            if (data != "")
            {
            Debug.Log("Rec data: " + data);
            // Expected field order: trial ID, condition, four counts, then 3 values per herder, 2
            // per target, 2 per obstacle and 16 model values; 2 herders, 7 targets and no
            // obstacles make 6 + 6 + 14 + 16 = 42 fields.
            string[] aData = data.Split(',');
			
			int d = 0;
			trialInfo = new iniTrialInfo();
			trialInfo.trialID = aData[d]; d++;
			trialInfo.cond_info = aData[d]; d++;
			// int.Parse and float.Parse throw on malformed numbers, and too few fields throw
			// IndexOutOfRangeException, leaving settings that were assigned earlier in place.
			trialInfo.num_players = int.Parse(aData[d]); d++;
			trialInfo.num_herderagents = int.Parse(aData[d]); d++;
			trialInfo.num_targets = int.Parse(aData[d]); d++;
			trialInfo.num_obstacles = int.Parse(aData[d]); d++;
			
			// The lists are replaced, not appended to, so each message fully redefines the trial.
			herderSettings = new List<iniHerderSettings>(trialInfo.num_herderagents);
			for(int i = 0; i < trialInfo.num_herderagents; i++)
			{
				iniHerderSettings newHerder = new iniHerderSettings();
				newHerder.xpos = float.Parse(aData[d], CultureInfo.InvariantCulture);	d++;
				newHerder.zpos = float.Parse(aData[d], CultureInfo.InvariantCulture); d++;
				newHerder.heading_angle = float.Parse(aData[d], CultureInfo.InvariantCulture); d++;
				herderSettings.Add(newHerder);
			}
			
			targetSettings = new List<iniTargetSettings>(trialInfo.num_targets);
			for(int i = 0; i < trialInfo.num_targets; i++)
			{
				iniTargetSettings newTarget = new iniTargetSettings();
				newTarget.xpos = float.Parse(aData[d], CultureInfo.InvariantCulture);	d++;
				newTarget.zpos = float.Parse(aData[d], CultureInfo.InvariantCulture); d++;
				targetSettings.Add(newTarget);
			}
			
			obstacleSettings = new List<iniObstacleSettings>(trialInfo.num_obstacles);
			for(int i = 0; i < trialInfo.num_obstacles; i++)
			{
				iniObstacleSettings newObstacle = new iniObstacleSettings();
				newObstacle.xpos = float.Parse(aData[d], CultureInfo.InvariantCulture);	d++;
				newObstacle.zpos = float.Parse(aData[d], CultureInfo.InvariantCulture); d++;
				obstacleSettings.Add(newObstacle);
			}
			
			modelSettings = new iniModelSettings();
			// Model values are read in this fixed order, so the sender must match it field for
			// field.
			modelSettings.offSet = float.Parse(aData[d], CultureInfo.InvariantCulture); d++;
			modelSettings.stopping_distance = float.Parse(aData[d], CultureInfo.InvariantCulture); d++;
			modelSettings.b = float.Parse(aData[d], CultureInfo.InvariantCulture); d++;
			modelSettings.k_g = float.Parse(aData[d], CultureInfo.InvariantCulture); d++;
			modelSettings.c1_g = float.Parse(aData[d], CultureInfo.InvariantCulture); d++;
			modelSettings.c2_g = float.Parse(aData[d], CultureInfo.InvariantCulture); d++;
			modelSettings.k_t = float.Parse(aData[d], CultureInfo.InvariantCulture); d++;
			modelSettings.c3_t = float.Parse(aData[d], CultureInfo.InvariantCulture); d++;
			modelSettings.c4_t = float.Parse(aData[d], CultureInfo.InvariantCulture); d++;
			modelSettings.c5_t = float.Parse(aData[d], CultureInfo.InvariantCulture); d++;
			modelSettings.k_c = float.Parse(aData[d], CultureInfo.InvariantCulture); d++;
			modelSettings.c6_c = float.Parse(aData[d], CultureInfo.InvariantCulture); d++;
			modelSettings.c7_c = float.Parse(aData[d], CultureInfo.InvariantCulture); d++;
			modelSettings.k_o = float.Parse(aData[d], CultureInfo.InvariantCulture); d++;
			modelSettings.c8_o = float.Parse(aData[d], CultureInfo.InvariantCulture); d++;
			modelSettings.c9_o = float.Parse(aData[d], CultureInfo.InvariantCulture); d++;
		
			// d now equals the number of fields consumed, which can be checked against the layout
			// above.
			Debug.Log("ini data line read - number of data fields = " + d);
			

            }  

        }
		

    }


    public void SendSimulationDone()
    {
        if(myTCP.socketReady == true)
        {
			Debug.Log("str bytes: "+Encoding.UTF8.GetByteCount("done"));
            ServerOutMessage("done");
        }

    }

    public void ServerConnection()
    {
        // Connects when no socket is ready; otherwise the same call disconnects.
        if (!myTCP.socketReady)
        {
            myTCP.setupSocket();
            if (myTCP.socketReady)
            {
                Debug.Log("Connection successful...");
            }
            else
            {
                Debug.Log("Could not connect!!!");
            }
        }
		else
		{
			myTCP.closeSocket();
			Debug.Log("Disconnect");
		}
    }

    public void CloseSeverConnection()
	{
		myTCP.closeSocket();
		Debug.Log("Disconnect");
	}

    private string ServerInMessage()
    {
        //reads message from the server
        string servMess = myTCP.readSocket();
        return servMess;
    }

    private void ServerOutMessage(string str)
    {
        //sends message to the server
        myTCP.writeSocket(str);
    }

}
