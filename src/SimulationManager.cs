/*
 * Runs batches of herding simulation trials. The experiment dropdown picks a trial table, which
 * iniDataReader loads, and OnStartSession works through the trials starting from the chosen
 * position. Each trial spawns obstacles, targets and herder agents, placed from that table or from
 * recorded participant data, waits half a scaled second and then activates them. While the trial
 * runs, FixedUpdate checks containment, appends a CSV row and extends the herder path lines. Once
 * every target is contained, StopTrial removes the spawned objects and either calls SetupTrial for
 * the next trial or reopens the session panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;
using System.IO;
using System.Globalization;
using UnityEngine.UI;
using TMPro;

public class SimulationManager : MonoBehaviour
{

	[Header("Run Settings")]
	[HideInInspector] public string iniFileName = "iniSimExperimentA.txt";
	[HideInInspector] public string experimentFolder = "ExperimentA";
	public string sessionID = "sim999";
	/// <summary>
	/// Holds session folder names in directory order; session dropdown entries from index 2 upward
	/// map to sessionIDs[index - 2].
	/// </summary>
	public List<string> sessionIDs = new List<string>(){};
    public bool drawHerderPaths = true;


    [Header("Herding Task Agents and Settings")]
    public GameObject herderAgentPrefab;
    public GameObject targetPrefab;
    public GameObject obstaclePrefab;

    public GameObject herders;
    Transform[] herderAgents;

    GameObject targetHerd;
    Rigidbody[] targetAgents;

    GameObject Obstacles;
    Transform[] trObstacles;

    
    public Transform containmentArea;


    [Header("Birdseye Camera Settings")]
    public Camera birdsEyeCamera;

    public LineRenderer[] herderPathLines;
    /// <summary>
    /// Number of points already written to each path line; zero tells DrawHerderPaths to start the
    /// lines afresh.
    /// </summary>
    int linePosCount;

	int numTrials;
	/// <summary>
	/// One-based position of the current trial within the run; trialIdentifier is the trial number
	/// looked up for that position in trialIndices.
	/// </summary>
	int trialOrder;
	int trialIdentifier;
	[Range(1,20)] public int timeScale = 10;
	bool trialOn;
	bool recordData;
	bool runAllTrials = true;
	string dataFilePath;
	string fileHeader;

	[HideInInspector] public iniDataReader inidataReader;

	/// <summary>
	/// Maps run position to trial number, filled as 1..numTrials, so for 4 trials it is {1, 2, 3,
	/// 4} and position 3 gives trial 3.
	/// </summary>
	int[] trialIndices;

	public static SimulationManager instance { get; private set; }
	
	private void Awake()
    {
        // Keeps a single instance; a duplicate destroys only this component, not its GameObject.
        if (instance != null && instance != this)
        {
            Destroy(this);
            return;
        }
        instance = this;
    }


	// Use this for initialization
	void Start()
	{
        Time.timeScale = timeScaleSilder.value;
        loadTSO = GetComponent<LoadParticipantTargetOrder>();
        newSessionPanel.SetActive(true);
        trialOrder = 0;
		recordData = false;
		inidataReader = GetComponent<iniDataReader>();
		birdsEyeCamera.enabled = true;
		// Output rows go under the project's data path; the folder is created if it is missing.
		dataFilePath = Application.dataPath + "/OutData/SimulationData";
		if(!Directory.Exists(dataFilePath))
		{
		    Directory.CreateDirectory (dataFilePath);
		}

		if(plotExpData == true)
		{
			// The plot controller is fetched only here, so later calls through
			// plotExpDataController depend on plotExpData being true at Start.
			plotExpDataController = GetComponent<PlotExperimentData>();
		}

		SetIniFileName();

		if(drawHerderPaths == true)
		{
			for(int i = 0; i < herderPathLines.Length; i++)
			{
				herderPathLines[i].enabled = true;
			}
		}


		startSessionButton.gameObject.SetActive(true);

	}

	public bool plotExpData;
	PlotExperimentData plotExpDataController;

	[Header("UI Settings")]
	public GameObject newSessionPanel;
	public Text numberOfTrialsText;
	public Button startSessionButton;
	public Dropdown experimentDropdown;
	public Dropdown sessionDropdown;
	public Dropdown trialDropdown;

	void SetIniFileName()
	{
		// Index 0 selects experiment A and 1 selects B; any other index keeps the previous file
		// name.
		switch(experimentDropdown.value)
		{
			case 0:
				iniFileName = "iniSimExperimentA.csv";
				break;
			case 1:
				iniFileName = "iniSimExperimentB.csv";
				break;
		}

		// The count returned by ImportIniData becomes the number of trials in a run.
		numTrials = inidataReader.ImportIniData(iniFileName);
		SetNumTrialsText(numTrials);
		trialIndices = Enumerable.Range(1, numTrials).ToArray(); 


		if(plotExpData == true)
		{
			// Get the sessions from the selected experiment folder
			switch(experimentDropdown.value)
			{
				case 0:
					experimentFolder = "ExperimentA";
					break;
				case 1:
					experimentFolder = "ExperimentB";
					break;
			}
			GetSessionFolders();
		}
		

	}

	/// <summary>
	/// Rebuilds the session dropdown from the experiment's subfolders, puts two fixed entries
	/// first, and selects "All Participant Data" by default.
	/// </summary>
	void GetSessionFolders()
    {
        string expFolder = Application.dataPath + "/ExperimentData/"+experimentFolder+"/";
        string[] directories = Directory.GetDirectories(expFolder, "*", SearchOption.TopDirectoryOnly);

        sessionIDs.Clear();
        sessionIDs = new List<string>();

        sessionDropdown.ClearOptions();
        sessionDropdown.options.Add (new Dropdown.OptionData("No Participant Data"));
        sessionDropdown.options.Add (new Dropdown.OptionData("All Participant Data"));

        foreach(string dir in directories)
        {
            // Strips the folder prefix so only the subfolder name remains, for example
            // ".../ExperimentA/S1" becomes "S1".
            string sessionName = dir.Replace(expFolder, "");
            sessionIDs.Add(sessionName);
            sessionDropdown.options.Add (new Dropdown.OptionData(sessionName));
        }

        sessionDropdown.value = 1;
        sessionDropdown.RefreshShownValue();

		plotExpData = true;
		// Reads sessionIDs[0], so at least one session folder must exist under the experiment
		// folder.
		plotExpDataController.InitializeSessionData(experimentFolder, sessionIDs[0]);
		sessionID = "sim_APS";


    }

	/// <summary>
	/// Value 0 turns plotting off, 1 uses all sessions, and n ≥ 2 uses sessionIDs[n - 2]; for
	/// example value 3 loads sessionIDs[1] and names output "sim_" plus that folder. The
	/// observed-order toggle is enabled only for a single session, because it loads that session's
	/// recorded order.
	/// </summary>
	public void OnSessionDropdownChanged()
	{
		if(sessionDropdown.value == 0)
		{
			plotExpData = false;
			observedTSPolicy.isOn = false;
			observedTSPolicy.interactable = false;
		}
		else
		{	
			plotExpData = true;
			if(sessionDropdown.value != 1)
			{
				plotExpDataController.InitializeSessionData(experimentFolder, sessionIDs[sessionDropdown.value-2]);
				sessionID = "sim_"+sessionIDs[sessionDropdown.value-2];
				observedTSPolicy.interactable = true;
			}
			else
			{
				plotExpDataController.InitializeSessionData(experimentFolder, sessionIDs[0]);
				sessionID = "sim_APS";
				observedTSPolicy.isOn = false;
				observedTSPolicy.interactable = false;
			}

		}
	}

	public void OnExperimentDropdownChanged()
	{
		SetIniFileName();
	}

    void SetNumTrialsText(int num)
    {
        // Also overwrites numTrials, so the label and the run length stay in step.
        numTrials = num;
        numberOfTrialsText.text = "Number of Trials = " + numTrials.ToString(); 
    }


	// This is the FixedUpdate for the main control for starting and ending the game!
	void FixedUpdate () {
		if(trialOn == true)
		{
			
			// Check if herd is contained!
			HerdContainedCheck();

			// Check for data recording!
			if(recordData == true)
			{
				// Writes one row per physics step while recording, with values in the same column
				// order that SetFileHeader wrote.
				GetComponent<DataRecorder>().SaveData(GetDataString());
			}

			// Draw herder paths
			if(drawHerderPaths == true)
			{   
				DrawHerderPaths();
			}

		}

	}

	void DrawHerderPaths()
	{
		if (herderAgents == null)
		{
			return;
		}

		// The first call puts two points at each herder's position, and each later call appends
		// one; after three calls every line has 4 points.
		if (linePosCount == 0)
		{
		    for (int i = 0; i < herderAgents.Length; i++)
		    {
		        herderPathLines[i].positionCount = 2;
		        herderPathLines[i].SetPosition(0, herderAgents[i].transform.position);
		        herderPathLines[i].SetPosition(1, herderAgents[i].transform.position);
		    }

		    linePosCount = 2;
		}
		else
		{
		    for (int i = 0; i < herderAgents.Length; i++)
		    {
		        herderPathLines[i].positionCount = herderPathLines[i].positionCount + 1;
		        // The new point goes at index linePosCount, which equals the line's positionCount
		        // before it was increased.
		        herderPathLines[i].SetPosition(linePosCount, herderAgents[i].transform.position);
		        herderPathLines[i].SetPosition(linePosCount, herderAgents[i].transform.position);
		    }

		    linePosCount = linePosCount + 1;
		}
	}

	public Slider timeScaleSilder;
	public TMP_Text trialNumber;
	public Toggle observedTSPolicy;
	LoadParticipantTargetOrder loadTSO;

    public void OnStartSession()
    {
        newSessionPanel.SetActive(false);
        // The trial dropdown value is used as the one-based start position, so values 0 and 1 both
        // start at the first trial.
        trialOrder = trialDropdown.value;
        if(trialOrder == 0)
        {
            trialOrder = 1;
        }
        Time.timeScale = timeScaleSilder.value;
		SetupTrial();
    }

	public void SetupTrial()
	{
		
        // trialOrder must be between 1 and numTrials, or the lookup in trialIndices goes out of
        // range.
        trialIdentifier = trialIndices[trialOrder-1];

		inidataReader.GetIniData(trialIdentifier);

		trialNumber.text = "Trial Number = " + inidataReader.trialInfo.cond_info;

		if(plotExpData == true)
		{
			if(sessionDropdown.value == 1)
			{
				// cond_info is parsed as an integer and made zero-based, so "5" becomes trial
				// index 4; text that is not an integer throws FormatException.
				plotExpDataController.ImportTrialDataAllSessions(int.Parse(inidataReader.trialInfo.cond_info)-1, inidataReader.trialInfo.num_herderagents);
			}
			else
			{
				plotExpDataController.ImportTrialData(int.Parse(inidataReader.trialInfo.cond_info)-1, inidataReader.trialInfo.num_herderagents);
			}
		}

        if (inidataReader.trialInfo.num_obstacles > 0)
        {
            SetupObstacles(inidataReader.trialInfo.num_obstacles);
	    }

	    if (inidataReader.trialInfo.num_targets > 0)
	    {
	        SetupTargets(inidataReader.trialInfo.num_targets);
	    }

	    if (inidataReader.trialInfo.num_herderagents > 0)
	    {
	        SetupHerderAgents(inidataReader.trialInfo.num_herderagents);
	    }

	    if (drawHerderPaths == true)
	    {
	        // Resetting the count makes DrawHerderPaths restart each line at the newly spawned
	        // herder positions.
	        linePosCount = 0;
	        DrawHerderPaths();
	    }

	    // The header is built from the spawned agent arrays, so the data file is set up only after
	    // all objects exist.
	    if(saveData.isOn == true)
	    {
		    InitializeDataFile();
	    }


        StartGameTrial();
    }

public Toggle singleTrial;
public Toggle saveData;

	void StartGameTrial()
	{
		StartCoroutine(OnStartTrial());
	}

	IEnumerator OnStartTrial()
	{
		// WaitForSeconds uses scaled time, so at a time scale of 10 the pause lasts about 0.05
		// real seconds.
		yield return new WaitForSeconds(0.5f);

		StartTrial();
	}

	public void StartTrial()
	{
		
		
		trialOn = true;
		if(saveData.isOn == true)
	    {
		    // Recording starts here rather than in SetupTrial, so rows begin only once agents are
		    // about to be activated.
		    recordData = true;
	    }

        if(inidataReader.trialInfo.num_targets > 0)
        {
		    ActivateTargets();
        }
		
        if(inidataReader.trialInfo.num_herderagents > 0)
        {
		    ActivateHerderAgents();
        }

	}

	public void StopTrial()
	{
		trialOn = false;
		// Recording stops before agents are destroyed, because GetDataString reads their
		// transforms.
		if(recordData == true)
		{
		    recordData = false;
		    GetComponent<DataRecorder>().StopDataRecording();
		}

            
        if(inidataReader.trialInfo.num_herderagents > 0)
        {
		    DestroyHerderAgents();
        }
		
        if(inidataReader.trialInfo.num_targets > 0)
        {
		    DestroyTargets();
        }

        if(inidataReader.trialInfo.num_obstacles > 0)
        {
		    DestroyObstacles();
        }

        // With 4 trials, the session ends after position 4 finishes; with singleTrial on, it ends
        // after the first trial.
        if(trialOrder >= numTrials || singleTrial.isOn == true)
        {
           EndGameSession();
        }
        else
        {
            trialOrder = trialOrder+1;
		    // The next trial is set up right away, in the same call that tore down the previous
		    // one.
		    SetupTrial();
        }
	}

    public void EndGameSession()
    {
        trialOrder = 0;
	    newSessionPanel.SetActive(true);

    }

	public void SetupHerderAgents(int numHerders)
	{

		PlotExperimentData.InitialHerderInfo[] initialHerderInfo = new PlotExperimentData.InitialHerderInfo[numHerders];
		// When one participant session is selected, herders start from that session's recorded
		// positions and rotations; otherwise they start from the ini table.
		if(plotExpData == true && sessionDropdown.value != 1)
		{
			initialHerderInfo = GetComponent<PlotExperimentData>().GetInitialStateOfHerder();
		}

		herderAgents = new Transform[numHerders];
		for(int i = 0; i < numHerders; i++)
		{
		    GameObject newHerderAgent;
			if(plotExpData == true && sessionDropdown.value != 1)
			{         
			    newHerderAgent = Instantiate(herderAgentPrefab, initialHerderInfo[i].initialPosition, initialHerderInfo[i].initialRotation);
			}
			else
			{
			    // Height is fixed at 1, and the heading is a rotation about the vertical axis in
			    // degrees.
			    newHerderAgent = Instantiate(herderAgentPrefab, new Vector3(inidataReader.herderAgentSettings[i].xpos, 1f, inidataReader.herderAgentSettings[i].zpos), Quaternion.Euler(0, inidataReader.herderAgentSettings[i].heading_angle, 0));
			}

			herderAgents[i] = newHerderAgent.transform;
			herderAgents[i].transform.parent = herders.transform;
            herderAgents[i].GetComponent<Herder_DMPController>().modelSettings = inidataReader.modelSettings;

			herderAgents[i].GetComponent<Herder_DMPController>().herderNmmber = i;

			// This is the observed target selection policy data
			// And observed target selection policy toggle selected
			if(observedTSPolicy.isOn == true)
			{
				// The sessionIDs[value - 2] lookup is valid only when a single session is
				// selected, which is the only case in which OnSessionDropdownChanged leaves this
				// toggle interactable.
				int[] tso = loadTSO.GetParticipantTargetOrderData(experimentFolder, sessionIDs[sessionDropdown.value-2], trialIdentifier);
				herderAgents[i].GetComponent<TargetSelector>().SetTargetOrderList(tso);
				herderAgents[i].GetComponent<TargetSelector>().runTargetOrder = true;

			}
			
		}

	}

	public void ActivateHerderAgents()
	{
		for(int i = 0; i < herderAgents.Length; i++)
		{
		    herderAgents[i].gameObject.GetComponent<Herder_DMPController>().runSimulation = true;
		    herderAgents[i].gameObject.GetComponent<Herder_DMPController>().ActivateHerderAgent();
		}
	}

	public void DestroyHerderAgents()
	{
		for(int i = 0; i < herderAgents.Length; i++)
		{
			Destroy(herderAgents[i].gameObject);
		}

		herderAgents = null;
	}
	
	public void SetupTargets(int numTargets)
	{

        // A fresh container is created per trial and destroyed in DestroyTargets.
        targetHerd = new GameObject();
        targetHerd.gameObject.name = "TargetHerd";

		targetAgents = new Rigidbody[numTargets];
		for(int i = 0; i < numTargets; i++)
		{
		    GameObject newTargetAgent = Instantiate(targetPrefab, new Vector3(inidataReader.targetSettings[i].xpos, 0f, inidataReader.targetSettings[i].zpos), Quaternion.identity);
		    
            // The prefab's Rigidbody sits on a child object, so its parent, the prefab root, is
            // the object moved under TargetHerd.
            targetAgents[i] = newTargetAgent.GetComponentInChildren<Rigidbody>();
            targetAgents[i].transform.parent.SetParent(targetHerd.transform);
            
            // targetNumber is one-based, while the label text shows the zero-based index.
            targetAgents[i].gameObject.GetComponent<TargetMovement_Controller>().targetNumber = i+1;
            targetAgents[i].gameObject.transform.parent.GetComponentInChildren<Text>().text = i.ToString();
		}
	}

	public void ActivateTargets()
	{
		for(int i = 0; i < targetAgents.Length; i++)
		{
		    targetAgents[i].gameObject.GetComponent<TargetMovement_Controller>().runSimulation = true;
		    targetAgents[i].gameObject.GetComponent<TargetMovement_Controller>().ActivateTarget();
		}
	}

	public void DestroyTargets()
	{
		for(int i = 0; i < targetAgents.Length; i++)
		{
			Destroy(targetAgents[i].gameObject);
		}

		targetAgents = null;

        // Destroying the container also removes the prefab roots left under it.
        Destroy(targetHerd.gameObject);
	}

	public void SetupObstacles(int numObstacles)
	{
        Obstacles = new GameObject();
        Obstacles.gameObject.name = "Obstacles";

		trObstacles = new Transform[numObstacles];
		for(int i = 0; i < numObstacles; i++)
		{
		    GameObject newObstacle = Instantiate(obstaclePrefab, new Vector3(inidataReader.obstacleSettings[i].xpos, 1f, inidataReader.obstacleSettings[i].zpos), Quaternion.identity);
		    trObstacles[i] = newObstacle.transform;
			trObstacles[i].parent = Obstacles.transform;
		}
	}

	public void DestroyObstacles()
	{
		for(int i = 0; i < trObstacles.Length; i++)
		{
			Destroy(trObstacles[i].gameObject);
		}

		trObstacles = null;
        // Removes the obstacle container created in SetupObstacles.
        Destroy(Obstacles.gameObject);
	}

	/// <summary>
	/// Counts contained targets each step. With zero targets the count 0 already meets the total of
	/// 0, so the trial stops on its first physics step.
	/// </summary>
	public void HerdContainedCheck()
	{
		int containedCount = 0;

		for(int i=0; i<inidataReader.trialInfo.num_targets; i++)
		{
			if(targetAgents[i].GetComponent<TargetMovement_Controller>().targetContained == true)
			{
				containedCount += 1;
			}
		}
		// If this is satisfied, the round or game is over!
		if(containedCount >= inidataReader.trialInfo.num_targets)
		{

			// Stop data recording
			if(recordData == true)
			{
				// Clearing recordData here means StopTrial skips its own call to
				// StopDataRecording.
				recordData = false;
				GetComponent<DataRecorder>().StopDataRecording();
			}
		    
            StopTrial();
		}
	}

	private void InitializeDataFile()
	{
		SetFileHeader();
		string fileName = "";
        // Pads the trial identifier and order to two digits, for example
        // "_trialIdentifier03_trialOrder12", and appends the current local time parts without
        // padding.
        fileName = "FirstPersonHerding_" + sessionID + "_trialIdentifier"+trialIdentifier.ToString("00")+"_trialOrder"+trialOrder.ToString("00")+"_"+System.DateTime.Now.Year.ToString()+System.DateTime.Now.Month.ToString()+System.DateTime.Now.Day.ToString()+"_"+System.DateTime.Now.Hour.ToString()+System.DateTime.Now.Minute.ToString()+System.DateTime.Now.Second.ToString();

		GetComponent<DataRecorder>().InitializeDataRecording(fileName, dataFilePath+"/", fileHeader);
	}

	private void SetFileHeader()
	{
		// There are 7 columns per herder, 12 per target, 3 per obstacle, 3 for the containment
		// area and 1 for time; 2 herders and 5 targets give 14 + 60 + 3 + 1 = 78 columns.
		string herderAgentsFileHeader = "";
		if(inidataReader.trialInfo.num_herderagents > 0)
		{
			for(int i = 0; i < herderAgents.Length; i++)
			{
				herderAgentsFileHeader = herderAgentsFileHeader + "hA"+i.ToString()+"x,"+"hA"+i.ToString()+"y,"+"hA"+i.ToString()+"z,"+
														 "hA"+i.ToString()+"xq,"+"hA"+i.ToString()+"yq,"+"hA"+i.ToString()+"zq,"+"hA"+i.ToString()+"wq,";
			}
		}

		string targetAgentsFileHeader = "";
		if(inidataReader.trialInfo.num_targets > 0)
		{
			for(int i = 0; i < targetAgents.Length; i++)
			{
				targetAgentsFileHeader = targetAgentsFileHeader + "t"+i.ToString()+"x,"+"t"+i.ToString()+"y,"+"t"+i.ToString()+"z,"+
						 								 	  "t"+i.ToString()+"xq,"+"t"+i.ToString()+"yq,"+"t"+i.ToString()+"zq,"+"t"+i.ToString()+"wq,";
						 							 	  
				targetAgentsFileHeader = targetAgentsFileHeader + "t"+i.ToString()+"xv,"+"t"+i.ToString()+"yv,"+"t"+i.ToString()+"zv,";
				targetAgentsFileHeader = targetAgentsFileHeader + "t"+i.ToString()+"ct,";
				targetAgentsFileHeader = targetAgentsFileHeader + "t"+i.ToString()+"run,";
			}
		}

		string obstacleAgentsFileHeader = "";
		if(inidataReader.trialInfo.num_obstacles > 0)
		{
			for(int i = 0; i < trObstacles.Length; i++)
			{
				obstacleAgentsFileHeader = obstacleAgentsFileHeader + "ob"+i.ToString()+"x,"+"ob"+i.ToString()+"y,"+"ob"+i.ToString()+"z,";
			}
		}

		string containAreaFileHeader = "";
		containAreaFileHeader = "cZxpos,cZy,cZz,";

		string timeFileHeader = "";
		timeFileHeader = "time";

		fileHeader = herderAgentsFileHeader + targetAgentsFileHeader + obstacleAgentsFileHeader + containAreaFileHeader + timeFileHeader;
	}

	private string GetDataString()
	{
		string herderAgentsFileData = "";
		// Values follow the header's column order exactly and use invariant culture, so decimals
		// always use a point.
		if(inidataReader.trialInfo.num_herderagents > 0)
		{
			for(int i = 0; i < herderAgents.Length; i++)
			{
				herderAgentsFileData = herderAgentsFileData + herderAgents[i].transform.position.x.ToString(CultureInfo.InvariantCulture) +","+ herderAgents[i].transform.position.y.ToString(CultureInfo.InvariantCulture) +","+ herderAgents[i].transform.position.z.ToString(CultureInfo.InvariantCulture) +","+
															  herderAgents[i].transform.rotation.x.ToString(CultureInfo.InvariantCulture) +","+ herderAgents[i].transform.rotation.y.ToString(CultureInfo.InvariantCulture) +","+ herderAgents[i].transform.rotation.z.ToString(CultureInfo.InvariantCulture) +","+ herderAgents[i].transform.rotation.w.ToString(CultureInfo.InvariantCulture) +",";
			}
		}

		string targetAgentsFileData = "";
		if(inidataReader.trialInfo.num_targets > 0)
		{
			for(int i = 0; i < targetAgents.Length; i++)
			{
				targetAgentsFileData = targetAgentsFileData + targetAgents[i].transform.position.x.ToString(CultureInfo.InvariantCulture) +","+ targetAgents[i].transform.position.y.ToString(CultureInfo.InvariantCulture) +","+ targetAgents[i].transform.position.z.ToString(CultureInfo.InvariantCulture) +","+
							  			 targetAgents[i].transform.rotation.x.ToString(CultureInfo.InvariantCulture) +","+ targetAgents[i].transform.rotation.y.ToString(CultureInfo.InvariantCulture) +","+ targetAgents[i].transform.rotation.z.ToString(CultureInfo.InvariantCulture) +","+ targetAgents[i].transform.rotation.w.ToString(CultureInfo.InvariantCulture) +",";
				targetAgentsFileData = targetAgentsFileData + targetAgents[i].GetComponent<Rigidbody>().velocity.x.ToString(CultureInfo.InvariantCulture) +","+ targetAgents[i].GetComponent<Rigidbody>().velocity.y.ToString(CultureInfo.InvariantCulture) +","+ targetAgents[i].GetComponent<Rigidbody>().velocity.z.ToString(CultureInfo.InvariantCulture) +",";
				// Flags are written as "True" or "False".
				targetAgentsFileData = targetAgentsFileData + targetAgents[i].GetComponent<TargetMovement_Controller>().targetContained +",";
				targetAgentsFileData = targetAgentsFileData + targetAgents[i].GetComponent<TargetMovement_Controller>().targetRunning +",";
			}
		}

		string obstacleAgentsFileData = "";
		if(inidataReader.trialInfo.num_obstacles > 0)
		{
			for(int i = 0; i < trObstacles.Length; i++)
			{
				obstacleAgentsFileData = obstacleAgentsFileData + trObstacles[i].transform.position.x.ToString(CultureInfo.InvariantCulture) +","+ trObstacles[i].transform.position.y.ToString(CultureInfo.InvariantCulture) +","+ trObstacles[i].transform.position.z.ToString(CultureInfo.InvariantCulture) +",";
			}
		}

		string containAreaFileData = "";
		containAreaFileData = containmentArea.transform.position.x.ToString(CultureInfo.InvariantCulture)+","+containmentArea.transform.position.y.ToString(CultureInfo.InvariantCulture)+","+containmentArea.transform.position.z.ToString(CultureInfo.InvariantCulture)+",";

		string timeFileData = "";
		// Seconds since the scene loaded, in scaled time.
		timeFileData = Time.timeSinceLevelLoad.ToString(CultureInfo.InvariantCulture);
		
		

		return herderAgentsFileData+targetAgentsFileData+obstacleAgentsFileData+containAreaFileData+timeFileData;
	}

}
