using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using TMPro;
using System;
using System.Linq;
using Random = UnityEngine.Random;
using System.Transactions;
using System.Threading.Tasks;
using UnityEngine.UI;

public class GameManager : MonoBehaviourPunCallbacks
{
    [Header("Players")]
    public string playerPrefabLocation;
    public Transform[] spawnPoints;
    [HideInInspector] public PlayerController[] players;
    private int playersInGame;

    [Header("Herding Task Agents and Settings")]
    public GameObject herders;
    private Transform[] herderAgents;
    public GameObject targetHerd;
    private Rigidbody[] targetAgents;
    public GameObject Obstacles;
    private Transform[] trObstacles;
    public Transform containmentZone;

    public string herderAgentPrefab;
    public string targetPrefab;
    public string obstaclePrefab;

    [Header("Birdseye Camera Settings")]
    public Camera birdsEyeCamera;

    [Header("Run Settings")]
    public string iniFileName;
    private int numTrials;
    private int trialOrder;
    private int trialIdentifier;
    private bool trialOn = false;
    private bool recordData = false;
    private string dataFilePath;
    private string fileHeader;
    public string sessionID = "session999";

    private iniDataReader inidataReader;
    private int[] randomizedIndices;

    [Header("UI Settings")]
    public GameObject newSessionPanel;
    public Text numberOfTrialsText;
    public Button startSessionButton;
    public GameObject resetPanel;
    public GameObject sessionOverPanel;
    public GameObject ControlInstructions;

    public static GameManager instance
    {
        get;
        private set;
    }

    void Awake()
    {
        // make sure the instance is empty
        // if it's not and the current instance isn't this, then it's a duplicate
        // destroy it
        if (instance != null && instance != this)
        {
            Destroy(this);
        }
        else
        {
            instance = this;
        }
        // set the new session panel to be visible
        newSessionPanel.SetActive(true);
    }

    void Start()
    {
        // initialize the player array - size = # of players
        players = new PlayerController[PhotonNetwork.PlayerList.Length];
        // every client announces itself to all clients (buffered)
        // once all clients are in the game, each client spawns its own player
        instance.photonView.RPC("ImInGame", RpcTarget.AllBuffered);

        if (!PhotonNetwork.IsMasterClient)
        {
            return;
        }
        // initialize trial starting point - trials aren't started until newSession startbutton is clicked
        trialOrder = 0;
        recordData = false;

        // initialize the ini data reader
        inidataReader = GetComponent<iniDataReader>();

        // Set birdseye camera to enabled
        birdsEyeCamera.enabled = true;
        
        // Get out data filepath
        dataFilePath = Application.dataPath + "/OutData/ExperimentData";
        // check if OutData directory exists; if not, then create it
        if (!Directory.Exists(dataFilePath)) { Directory.CreateDirectory(dataFilePath); }

        // Get the network session string and then get the appropriate number of trials from it
        sessionID = NetworkManager.instance.sessionString;
        iniFileName = NetworkManager.instance.iniFileName;
        numTrials = inidataReader.ImportIniData(iniFileName);

        // Show the button panel to start the session with this # of trials
        instance.photonView.RPC("SetNumTrialsText", RpcTarget.AllBuffered, numTrials);
        startSessionButton.gameObject.SetActive(true);

        // Randomize the order of the trials
        int[] ar = Enumerable.Range(1, numTrials).ToArray();
        randomizedIndices = TestTrainShuffle(ar);
    }

    [PunRPC]
    private void SetNumTrialsText(int num)
    {
        numTrials = num;
        numberOfTrialsText.text = "Number of Trials = " + numTrials.ToString();
    }


    // These are RPC(remote prodecure call) functions since they are called accross the network
    // We will keep track of whether or not all the players are in the game
    [PunRPC]
    void ImInGame()
    {
        playersInGame++;

        // when all the players are in the game, spawn them all in
        if (playersInGame == PhotonNetwork.PlayerList.Length)
        {
            SpawnPlayer();
        }
    }

    void SpawnPlayer()
    {
        // instantiate the player accross the network and get the PlayerController component from the spawned player
        PlayerController playerCtrl = PhotonNetwork.Instantiate(playerPrefabLocation, spawnPoints[PhotonNetwork.LocalPlayer.ActorNumber - 1].position, Quaternion.identity).GetComponent<PlayerController>();
        
        // Initialize player    
        playerCtrl.photonView.RPC("Initialize", RpcTarget.All, PhotonNetwork.LocalPlayer);
    }

    private void FixedUpdate()
    {
        if (!PhotonNetwork.IsMasterClient)
        {
            return;
        }
        if (trialOn)
        {
            // check if herd is contained in containment zone.
            HerdContainedCheck();

            // record data if recordData is enabled
            if (recordData)
            {
                GetComponent<DataRecorder>().SaveData(GetDataString());
            }
        }
    }

    public void OnStartSession()
    {
        // should only be run by the master client
        if (!PhotonNetwork.IsMasterClient)
        {
            return;
        }
        
        // Set up a trial 
        SetupTrial();
    }

    public void SetupTrial()
    {
        if (!PhotonNetwork.IsMasterClient)
        {
            return;
        }
        
        // setup the new trial
        trialOrder++;
        trialIdentifier = randomizedIndices[trialOrder-1];
        inidataReader.GetIniData(trialIdentifier);

        // Setup obstacles
        if (inidataReader.trialInfo.num_obstacles > 0)
        {
            SetupObstacles(inidataReader.trialInfo.num_obstacles);
        }

        // setup targets
        if (inidataReader.trialInfo.num_targets > 0)
        {
            SetupTargets(inidataReader.trialInfo.num_targets);
        }

        // Setup herder agents
        if (inidataReader.trialInfo.num_herderagents > 0)
        {
            SetupHerderAgents(inidataReader.trialInfo.num_herderagents); 
        }

        // Setup data file
        InitializeDataFile();

        // Start the trial on all clients
        instance.photonView.RPC("StartGameTrial", RpcTarget.All);
    }

    [PunRPC]
    void StartGameTrial()
    {
        // this is called from SetupTrial
        // Show the Reset Panel to indicate that a new trial is about to start
        // Trigger coroutine
        StartCoroutine(OnStartTrial());
    }

    IEnumerator OnStartTrial()
    {
        newSessionPanel.SetActive(false);
        resetPanel.SetActive(true);
        yield return new WaitForSeconds(2.0f);
        resetPanel.SetActive(false);
        ControlInstructions.SetActive(true);
        StartTrial();
    }

    public void StartTrial()
    {
        // Set trial to on
        trialOn = true;

        // => this should only be done by the master client as we only need to 
        // call these functions once since they are synchronized using PUN
        if (!PhotonNetwork.IsMasterClient)
        {
            return;
        }
        
        // Activate players
        ActivatePlayers();
        
        // begin recording data
        recordData = true;

        // Activate Targets
        if (inidataReader.trialInfo.num_targets > 0)
        {
            ActivateTargets();
        }

        // Activate herder agents
        if (inidataReader.trialInfo.num_herderagents > 0)
        {
            ActivateHerderAgents();
        }

    }

    [PunRPC]
    public void StopTrial()
    {
        // sets trial-on to false to prevent data recording
        trialOn = false;
        ControlInstructions.SetActive(false);

        // if this isn't the master client then don't do the rest of the part
        if (!PhotonNetwork.IsMasterClient)
        {
            return;
        }
        
        // Stop recording if not already stopped
        if (recordData) 
        {
            recordData = false;
            GetComponent<DataRecorder>().StopDataRecording();  // Call the public function StopDataRecording to stop the recording.
        }
        // Modify the visibility of the players
        DeactivatePlayers();
        
        // Destroy herder agents
        if (inidataReader.trialInfo.num_herderagents > 0)
        {
            DestroyHerderAgents();
        }
        
        // Destroy targets
        if (inidataReader.trialInfo.num_targets > 0) 
        {
            DestroyTargets();
        }
        
        // Destroy obstacles
        if (inidataReader.trialInfo.num_obstacles > 0)
        {
            DestroyObstacles();
        }
        
        // Setup another trial, if trialOrder < numTrials, 
        //  else end the session with a message
        if (trialOrder >= numTrials)
        {
            photonView.RPC("EndGameSession", RpcTarget.All);
        }
        else
        {
            SetupTrial();
        }
        
    }

    [PunRPC]
    public void EndGameSession()
    {
        StartCoroutine(OnEndGameSession());
    }
    IEnumerator OnEndGameSession()
    {
        // Show the session over panel
        sessionOverPanel.SetActive(true);
        yield return new WaitForSeconds(4.0f);
        sessionOverPanel.SetActive(false);
        ExitToThankYouScene();
    }

    [PunRPC]
    void ExitToThankYouScene()
    {
        NetworkManager.instance.ChangeScene("ThankYou_Scene");
    }
    public void ActivatePlayers()        // THIS IS NON-RPC
    {
        // this should only be run by the master client
        
        // Activate players
        for (int numPlayer = 0; numPlayer < players.Length; numPlayer++)
        {
            players[numPlayer].photonView.RPC("ActivatePlayer", RpcTarget.All, 
                                new Vector3(inidataReader.herderPlayerSettings[numPlayer].xpos, 1f,
                                            inidataReader.herderPlayerSettings[numPlayer].zpos),
                                Quaternion.Euler(0f, inidataReader.herderPlayerSettings[numPlayer].heading_angle, 0f));
        }

    }

    public void DeactivatePlayers()    // THIS IS NON-RPC
    {
        // Deactivate players
        for (int numPlayer = 0; numPlayer < players.Length; numPlayer++)
        {
            players[numPlayer].photonView.RPC("DeactivatePlayer", RpcTarget.All);   
        }
    }



    public void SetupHerderAgents(int numHerders) // THIS IS NON-RPC
    {
        // Setup herder agents array
        herderAgents = new Transform[numHerders];

        // Create herder agents
        for (int numHerder = 0; numHerder < numHerders; numHerder++)
        {
            // Instantiate herder to network
            GameObject herderAgent = PhotonNetwork.Instantiate(herderAgentPrefab,
                                        new Vector3(inidataReader.herderAgentSettings[numHerder].xpos, 1f,
                                                    inidataReader.herderAgentSettings[numHerder].zpos),
                                        Quaternion.Euler(0f, inidataReader.herderAgentSettings[numHerder].heading_angle, 0f));
            
            // Get the transform component of the game object
            herderAgents[numHerder] = herderAgent.transform;
            
            // Parent game object to herders
            herderAgents[numHerder].transform.parent = herders.transform;

            // Set specific modelSettings for the herder
            herderAgents[numHerder].GetComponent<Herder_DMPController>().modelSettings = inidataReader.modelSettings;

        }
    }

    public void ActivateHerderAgents()
    {
        // Activate herder agents
        for (int numHerder = 0; numHerder < herderAgents.Length; numHerder++)
        {
            herderAgents[numHerder].gameObject.GetComponent<Herder_DMPController>().ActivateHerderAgent();
        }
    }

    public void DestroyHerderAgents() // THIS IS NON-RPC
    {
        // Destroy the agents
        for (int numHerder = 0; numHerder < herderAgents.Length; numHerder++)
        {
            // Destroy herder agent
            PhotonNetwork.Destroy(herderAgents[numHerder].gameObject);
            
        }

        herderAgents = null;
    }
    
    public void SetupTargets(int numTargets)
    {
        // Setup target array
        targetAgents = new Rigidbody[numTargets];
        
        // Create targets
        for (int numTarget = 0; numTarget < numTargets; numTarget++)
        {
            // Instantiate target in network
            GameObject targetAgent = PhotonNetwork.Instantiate(targetPrefab,
                                        new Vector3(inidataReader.targetSettings[numTarget].xpos, 0f,
                                                    inidataReader.targetSettings[numTarget].zpos),
                                        Quaternion.identity);
            
            // Get the rigidbody component of the game object (the first child)
            targetAgents[numTarget] = targetAgent.GetComponentInChildren<Rigidbody>();   
            
            // Parent game object to core Herd
            targetAgents[numTarget].transform.parent.SetParent(targetHerd.transform); 
            
            // Set the target number of the target controller
            targetAgents[numTarget].gameObject.GetComponent<TargetMovement_Controller>().targetNumber = numTarget+1;
        }
        
    }

    public void ActivateTargets()
    {
        // Activate targets
        for (int numTarget = 0; numTarget < targetAgents.Length; numTarget++)
        {
            targetAgents[numTarget].gameObject.GetComponent<TargetMovement_Controller>().ActivateTarget();
        }
    }

    public void DestroyTargets() // THIS IS NON-RPC
    {
        // Destroy the agents
        for (int numTarget = 0; numTarget < targetAgents.Length; numTarget++)
        {
            // Destroy targets
            PhotonNetwork.Destroy(targetAgents[numTarget].gameObject);
        }

        targetAgents = null;
    }

    public void SetupObstacles(int numObstacles)
    {
        // Setup obstacle array
        trObstacles = new Transform[numObstacles];
        
        // Create obstacles
        for (int numObstacle = 0; numObstacle < numObstacles; numObstacle++)
        {
            // Instantiate obstacle in network
            GameObject tempObstacle = PhotonNetwork.Instantiate(obstaclePrefab,
                                        new Vector3(inidataReader.obstacleSettings[numObstacle].xpos, 1f,
                                                    inidataReader.obstacleSettings[numObstacle].zpos),
                                        Quaternion.identity);
            
            // Get the transform component of the game object
            trObstacles[numObstacle] = tempObstacle.transform;
            
            // Parent game object to Obstacles
            trObstacles[numObstacle].parent = Obstacles.transform; 
            
        }
        
    }

    public void DestroyObstacles() // THIS IS NON-RPC
    {
        // Destroy the obstacles
        for (int numObstacle = 0; numObstacle < trObstacles.Length; numObstacle++)
        {
            // Destroy obstacle
            PhotonNetwork.Destroy(trObstacles[numObstacle].gameObject);
            
        }

        trObstacles = null;
    }


    public void HerdContainedCheck()
    {
        // check if targets are fully contained for this trial
        // so count the number of targets contained and compare to expected number of targets
        // here inidataReader.trialInfo.num_targets is the number of expected number of targets
        int numTargetsContained = 0;
        for (int numTarget = 0; numTarget < inidataReader.trialInfo.num_targets; numTarget++)
        {
            if (targetAgents[numTarget].GetComponent<TargetMovement_Controller>().targetContained)
            {
                numTargetsContained++;
            }
        }

        if (numTargetsContained >= inidataReader.trialInfo.num_targets)
        {
            // stop recording, if not stopped already
            if (recordData)
            {
                recordData = false;
                GetComponent<DataRecorder>().StopDataRecording();
            }
            
            // Stop the trial
            instance.photonView.RPC("StopTrial", RpcTarget.All);
        }
    }
    

    /*****************************************/
    /* Begin functions for saving data to file */
    /*****************************************/

    void InitializeDataFile()
    {
        // Set File Header
        SetFileHeader();

        // Set Output Filename
        string outputFilename = "";
        outputFilename = "FirstPersonHerding_" + sessionID.ToString()
                            + "_trialIdentifier" + trialIdentifier.ToString("00")
                            + "_trialOrder" + trialOrder.ToString("00")
                            + "_"  + DateTime.Now.Year.ToString()
                            + DateTime.Now.Month.ToString() 
                            + DateTime.Now.Day.ToString() + "_" 
                            + DateTime.Now.Hour.ToString()
                            + DateTime.Now.Minute.ToString()
                            + DateTime.Now.Second.ToString();

        
        // Initialize the recording
        GetComponent<DataRecorder>().InitializeDataRecording(outputFilename, dataFilePath+"/", fileHeader);
    }

    private void SetFileHeader()
    {
        string playerFileHeader = "";
        if (inidataReader.trialInfo.num_players > 0)
        {
            for (int numPlayer = 0; numPlayer < players.Length; numPlayer++)
            {
                playerFileHeader = playerFileHeader + "p"+numPlayer.ToString() 
                                    +"x,p"+numPlayer.ToString() 
                                    +"y,p"+numPlayer.ToString() 
                                    +"z,p"+numPlayer.ToString() 
                                    +"xq,p"+numPlayer.ToString() 
                                    +"yq,p"+numPlayer.ToString()
                                    +"zq,p"+numPlayer.ToString() 
                                    +"wq,";
            }
        }
        
        // Create header data
        // herder positions
        string herderFileHeader = "";
        if (inidataReader.trialInfo.num_herderagents > 0)
        {
            for (int numHerder = 0; numHerder < herderAgents.Length; numHerder++)
            {
                herderFileHeader = herderFileHeader + "hA"+numHerder.ToString() 
                                   +"x,hA"+numHerder.ToString() 
                                   +"y,hA"+numHerder.ToString() 
                                   +"z,hA"+numHerder.ToString() 
                                   +"xq,hA"+numHerder.ToString() 
                                   +"yq,hA"+numHerder.ToString() 
                                   +"zq,hA"+numHerder.ToString() 
                                   +"wq,";
            }
        }
        
        // target positions
        string targetFileHeader = "";
        if (inidataReader.trialInfo.num_targets > 0)
        {
            for (int numTarget = 0; numTarget < targetAgents.Length; numTarget++)
            {
                targetFileHeader = targetFileHeader + "t"+numTarget.ToString() 
                                   +"x,t"+numTarget.ToString() 
                                   +"y,t"+numTarget.ToString() 
                                   +"z,t"+numTarget.ToString() 
                                   +"xq,t"+numTarget.ToString() 
                                   +"yq,t"+numTarget.ToString() 
                                   +"zq,t"+numTarget.ToString() 
                                   +"wq,";
                
                targetFileHeader = targetFileHeader + "t"+numTarget.ToString() 
                                   +"xv,t"+numTarget.ToString() 
                                   +"yv,t"+numTarget.ToString() 
                                   +"zv,";
                
                targetFileHeader = targetFileHeader + "t"+numTarget.ToString() + "ct,";
                
                targetFileHeader = targetFileHeader + "t"+numTarget.ToString() + "run,";
            }
        }
        
        // obstacle positions
        string obstacleFileHeader = "";
        if (inidataReader.trialInfo.num_obstacles > 0)
        {
            for (int numObstacle = 0; numObstacle < trObstacles.Length; numObstacle++)
            {
                obstacleFileHeader = obstacleFileHeader + "ob"+numObstacle.ToString() 
                                   +"x,ob"+numObstacle.ToString() 
                                   +"y,ob"+numObstacle.ToString() 
                                   +"z,";
            }
        }
        
        // goal positions
        string goalFileHeader = "cZxpos,cZy,cZz,";

        // time
        string timeFileHeader = "time";
        
        // full header
        fileHeader = playerFileHeader + herderFileHeader + targetFileHeader + obstacleFileHeader + goalFileHeader + timeFileHeader;
        
    }

    // Create data line
    string GetDataString()
    {
        // player positions - for each player
        string playerDataLine = "";
        if (inidataReader.trialInfo.num_players > 0)
        {
            for (int numPlayer = 0; numPlayer < players.Length; numPlayer++)
            {
                playerDataLine = playerDataLine + players[numPlayer].transform.position.x.ToString(CultureInfo.InvariantCulture) + "," 
                                 + players[numPlayer].transform.position.y.ToString(CultureInfo.InvariantCulture) + ","
                                 + players[numPlayer].transform.position.z.ToString(CultureInfo.InvariantCulture) + ","
                                 + players[numPlayer].transform.rotation.x.ToString(CultureInfo.InvariantCulture) + ","
                                 + players[numPlayer].transform.rotation.y.ToString(CultureInfo.InvariantCulture) + ","
                                 + players[numPlayer].transform.rotation.z.ToString(CultureInfo.InvariantCulture) + ","
                                 + players[numPlayer].transform.rotation.w.ToString(CultureInfo.InvariantCulture) + ",";
                
            }
        }
        
        // update herder positions - for each herder
        string herderDataLine = "";
        if (inidataReader.trialInfo.num_herderagents > 0)
        {
            for (int numHerder = 0; numHerder < herderAgents.Length; numHerder++)
            {
                herderDataLine = herderDataLine + herderAgents[numHerder].transform.position.x.ToString(CultureInfo.InvariantCulture) + "," 
                                 + herderAgents[numHerder].transform.position.y.ToString(CultureInfo.InvariantCulture) + ","
                                 + herderAgents[numHerder].transform.position.z.ToString(CultureInfo.InvariantCulture) + ","
                                 + herderAgents[numHerder].transform.rotation.x.ToString(CultureInfo.InvariantCulture) + ","
                                 + herderAgents[numHerder].transform.rotation.y.ToString(CultureInfo.InvariantCulture) + ","
                                 + herderAgents[numHerder].transform.rotation.z.ToString(CultureInfo.InvariantCulture) + ","
                                 + herderAgents[numHerder].transform.rotation.w.ToString(CultureInfo.InvariantCulture) + ",";
                
            }
        }
        
        // target positions - for each target
        string targetDataLine = "";
        if (inidataReader.trialInfo.num_targets > 0)
        {
            for (int numTarget = 0; numTarget < targetAgents.Length; numTarget++)
            {
                targetDataLine = targetDataLine + targetAgents[numTarget].transform.position.x.ToString(CultureInfo.InvariantCulture) + "," 
                                 + targetAgents[numTarget].transform.position.y.ToString(CultureInfo.InvariantCulture) + ","
                                 + targetAgents[numTarget].transform.position.z.ToString(CultureInfo.InvariantCulture) + ","
                                 + targetAgents[numTarget].transform.rotation.x.ToString(CultureInfo.InvariantCulture) + ","
                                 + targetAgents[numTarget].transform.rotation.y.ToString(CultureInfo.InvariantCulture) + ","
                                 + targetAgents[numTarget].transform.rotation.z.ToString(CultureInfo.InvariantCulture) + ","
                                 + targetAgents[numTarget].transform.rotation.w.ToString(CultureInfo.InvariantCulture) + ",";
                
                // target velocities
                targetDataLine = targetDataLine + targetAgents[numTarget].GetComponent<Rigidbody>().velocity.x.ToString(CultureInfo.InvariantCulture) + "," 
                                 + targetAgents[numTarget].GetComponent<Rigidbody>().velocity.y.ToString(CultureInfo.InvariantCulture) + ","
                                 + targetAgents[numTarget].GetComponent<Rigidbody>().velocity.z.ToString(CultureInfo.InvariantCulture) + ",";
                
                // target contained or not
                targetDataLine = targetDataLine + 
                                 targetAgents[numTarget].GetComponent<TargetMovement_Controller>().targetContained
                                                 + ",";
                
                // check if this target is running
                targetDataLine = targetDataLine + 
                                 targetAgents[numTarget].GetComponent<TargetMovement_Controller>().targetRunning
                                                 + ",";
            }
        }
        
        // obstacle positions - for each obstacle
        string obstacleDataLine = "";
        if (inidataReader.trialInfo.num_obstacles > 0)
        {
            for (int numObstacle = 0; numObstacle < trObstacles.Length; numObstacle++)
            {
                obstacleDataLine = obstacleDataLine + trObstacles[numObstacle].transform.position.x.ToString(CultureInfo.InvariantCulture) + "," 
                                 + trObstacles[numObstacle].transform.position.y.ToString(CultureInfo.InvariantCulture) + ","
                                 + trObstacles[numObstacle].transform.position.z.ToString(CultureInfo.InvariantCulture) + ",";
                
            }
        }
        
        // goal position
        string conZoneDataLine = containmentZone.transform.position.x.ToString(CultureInfo.InvariantCulture) + "," 
                                 + containmentZone.transform.position.y.ToString(CultureInfo.InvariantCulture) + ","
                                 + containmentZone.transform.position.z.ToString(CultureInfo.InvariantCulture) + ",";

        // time
        string timeDataLine = Time.timeSinceLevelLoad.ToString(CultureInfo.InvariantCulture);
        
        // combine all the data into one line
        string dataLine = playerDataLine + herderDataLine + targetDataLine + obstacleDataLine + conZoneDataLine + timeDataLine;
        return dataLine;
    }
    
    int[] TestTrainShuffle(int[] deck)
    {
        // the first quarter of the trials are test trials
        int numTestTrials = deck.Length / 4;
        
        // shuffle the test trials
        int[] randTest = Shuffle(deck[..numTestTrials]);

        // shuffle the remaining training trials
        int[] randTrain = Shuffle(deck[numTestTrials..]);
        
        // concatenate the test and train shuffled trials
        int[] combinedArr = randTest.Concat(randTrain).ToArray();
        
        return combinedArr;
    }
    
    int[] Shuffle(int[] deck)
    {
        for (int i = 0; i < deck.Length; i++)
        {
            int temp = deck[i];
            int randomIndex = Random.Range(i, deck.Length);
            deck[i] = deck[randomIndex];
            deck[randomIndex] = temp;
        }
        
        return deck;   
    }
    
    /*****************************************/
    /* END functions for saving data to file */
    /*****************************************/
    
}
