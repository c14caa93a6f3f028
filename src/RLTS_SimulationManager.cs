/*
 * Runs an endless loop of automated herding trials. Each trial spawns a random number of targets,
 * plus obstacles when numberObstacles is positive, at random mirrored positions. It moves the
 * existing herder agents to random spots and starts everything after a 0.2 second delay. Every
 * physics step then counts toward a step limit, checks whether all targets are contained, writes
 * one data row and extends the herder path lines. A trial ends with reward +1 per herder when
 * every target is contained, or -1 on timeout. The spawned objects are then destroyed and the next
 * trial is set up at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using TMPro;
using System;
using System.IO;
using System.Globalization;
public class RLTS_SimulationManager : MonoBehaviour
{
    [Header("Herding Task Agents and Settings")]
    public GameObject herders;
    /// <summary>
    /// Not spawned here. The same agents are reused in every trial, and each needs
    /// Herder_DMPController and RL_TargetSelectionAgent components.
    /// </summary>
    public Transform[] herderAgents;
    private GameObject targetHerd;
    [SerializeField]
    private Rigidbody[] targetAgents;
    public int minNumberTargetAgents = 1;
    public int maxNumberTargetAgents = 3;
    [SerializeField]
    private int numberTargetAgents = 3;
    /// <summary>
    /// Together with maxInitialPosition, this bounds the absolute x and z of every spawn point. The
    /// signs are then flipped at random.
    /// </summary>
    public Vector3 minInitialPosition = new Vector3(20, 0, 15);
    public Vector3 maxInitialPosition = new Vector3(60, 0, 35);
    public float minInterTargetDistance = 15.0f;
    public float minHerderTargetDistance = 25.0f;

    public int numberObstacles;
    private GameObject Obstacles;
    [SerializeField]
    private Transform[] trObstacles;

    public Transform containmentZone;

    public GameObject herderAgentPrefab;
    public GameObject targetPrefab;
    public GameObject obstaclePrefab;

    [Header("Birdseye Camera Settings")]
    public Camera birdsEyeCamera;
    /// <summary>
    /// Indexed in step with herderAgents, so it needs at least as many entries.
    /// </summary>
    public LineRenderer[] herderPathLines;
    public bool drawHerderPaths = true;
    /// <summary>
    /// Number of points currently in each path line. All lines share this count, and 0 means the
    /// lines must be reseeded.
    /// </summary>
    private int linePosCount;

    public string sessionID = "rlts999";
    [Header("Run Settings")]
    private int trialIdentifier;
    
    private bool trialOn;
    private bool recordData;
    private string dataFilePath;
    private string fileHeader;
    /// <summary>
    /// Counted in FixedUpdate calls, not seconds. With a 0.02 s fixed step, 60000 steps last 1200
    /// s.
    /// </summary>
    public int maxTrialSteps = 60000;
    private float trialSteps;

    // Static singleton property
    public static RLTS_SimulationManager instance { get; private set; }
    void Awake()
    {
        // A duplicate removes only this component and leaves its GameObject in the scene.
        if (instance != null && instance != this)
        {
            Destroy(this);
            return;
        }
        instance = this;
    }

    void Start()
    {
        // start up the simulation
        recordData = false;
        birdsEyeCamera.enabled = true;
        // Data files go to OutData/RLTSData under the data path, and the folder is created if it
        // is absent.
        dataFilePath = Application.dataPath + "/OutData/RLTSData";
        if (!Directory.Exists(dataFilePath))
        {
            Directory.CreateDirectory(dataFilePath);
        }
        if (drawHerderPaths == true)
        {
            for (int i = 0; i < herderPathLines.Length; i++)
            {
                herderPathLines[i].enabled = true;
            }            
        }
               
        SetupTrial();
    }

    void FixedUpdate()
    {                
        // trialOn stays false during the 0.2 s gap between SetupTrial and StartTrial, so nothing
        // is counted, checked or logged then.
        if (trialOn)
        {         
            trialSteps++;
            // With the defaults, the limit is passed on step 60001, and StopTrial then sets up the
            // next trial within the same call.
            if(trialSteps > maxTrialSteps)
            {
                StopTrial(false);
                trialSteps = 0;
            }
            HerdContainedCheck();
            if (recordData == true)
            {
                // Writes one row per physics step, with columns in the order set by SetFileHeader.
                GetComponent<DataRecorder>().SaveData(GetDataString());
            }
            if(drawHerderPaths == true)
            {
                DrawHerderPaths();
            }
            
        }        
    }

    void DrawHerderPaths()
    {
        // Seeds each line with two copies of the current position so it can be drawn at once.
        // Later calls append one point each, so the counts go 2, 3, 4.
        if(linePosCount == 0)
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
                // positionCount equaled linePosCount before this increment, so index linePosCount
                // is the slot just added.
                herderPathLines[i].positionCount++;
                herderPathLines[i].SetPosition(linePosCount, herderAgents[i].transform.position);
                herderPathLines[i].SetPosition(linePosCount, herderAgents[i].transform.position);
            }
            linePosCount++;
        }
    }    
        
    public void SetupTrial()
    {
        // setup a new trial               
        numberTargetAgents = Random.Range(minNumberTargetAgents, maxNumberTargetAgents + 1);
        if (numberObstacles > 0)
        {
            SetupObstacles(numberObstacles);
        }
        // Targets are spawned before the herders because SetupHerderAgents hands each herder the
        // new TargetHerd object.
        if (numberTargetAgents > 0)
        {
            SetupTargets(numberTargetAgents);            
        }

        if (herderAgents.Length > 0)
        {
            SetupHerderAgents(herderAgents.Length);
        }
        // Incremented before the file is opened, so the first trial writes trialIdentifier01.
        trialIdentifier++;
        // Must follow the spawning, because the header's target and obstacle columns come from the
        // new arrays.
        InitializeDataFile();
        if (drawHerderPaths == true)
        {
            // Resetting to 0 makes DrawHerderPaths reseed the lines, which discards the previous
            // trial's path.
            linePosCount = 0;
            DrawHerderPaths();
        }
        StartCoroutine(OnStartTrial());
    } // end SetupTrial()

    IEnumerator OnStartTrial()
    {
        // Destroy completes at the end of a frame, so the objects removed by StopTrial are gone
        // before this wait ends.
        yield return new WaitForSeconds(0.2f);
        StartTrial();
    }

    public void StartTrial()
    {
        // start trial   
        trialOn = true;
        // Recording starts with the trial. StopTrial and HerdContainedCheck clear this flag when
        // they close the recorder.
        recordData = true;
        if (numberTargetAgents > 0)
        {
            ActivateTargets();
        }  
        if (herderAgents.Length > 0)
        {
            ActivateHerderAgents();
        }
    } // end StartTrial()

    public void StopTrial(bool success)
    {
        // stop trial
        trialOn = false;
        trialSteps = 0;
        // The check skips closing the recorder a second time when HerdContainedCheck has already
        // stopped it.
        if(recordData == true)
        {
            recordData = false;
            GetComponent<DataRecorder>().StopDataRecording();
        }
        
        for (int i = 0; i < herderAgents.Length; i++)
        {
            // deactivate herding agents
            herderAgents[i].gameObject.GetComponent<Herder_DMPController>().active = false;
            herderAgents[i].gameObject.GetComponent<RL_TargetSelectionAgent>().active = false;
            // Every herder gets the same reward: +1 when all targets were contained, -1 on
            // timeout. Its episode is ended afterwards.
            if (success == true)
            {
                herderAgents[i].gameObject.GetComponent<RL_TargetSelectionAgent>().SetReward(1);
            }
            else
            {
                herderAgents[i].gameObject.GetComponent<RL_TargetSelectionAgent>().SetReward(-1);
            }
            herderAgents[i].GetComponent<RL_TargetSelectionAgent>().EndEpisode();
        }
        // Herders are not destroyed. Only the spawned targets and obstacles are removed before the
        // next setup.
        if(numberTargetAgents > 0)
        {
            DestroyTargets();
        }
        if (numberObstacles > 0)
        {
            DestroyObstacles();
        }
        

        // The next trial is built inside this call, so trials run back to back with only the start
        // delay between them.
        SetupTrial();

        
    } // end StopTrial()

    public void SetupHerderAgents(int numHerders)
    {
        // place herder at random position and set its target threat
        for (int i = 0; i < numHerders; i++)
        {
            
            // Herders spawn at height 1, while targets and obstacles spawn at height 0.
            herderAgents[i].transform.position = SetRandomHerderPosition();
            herderAgents[i].GetComponent<RL_TargetSelectionAgent>().SetTargets(targetHerd);
            herderAgents[i].GetComponent<RL_TargetSelectionAgent>().containmentArea = containmentZone;
            
        }
    } // end SetupHerders()

    public void ActivateHerderAgents()
    {
        // activate all herder agents
        for (int i = 0; i < herderAgents.Length; i++)
        {
            herderAgents[i].gameObject.GetComponent<Herder_DMPController>().runSimulation = true;
            herderAgents[i].gameObject.GetComponent<Herder_DMPController>().ActivateHerderAgent();
            herderAgents[i].gameObject.GetComponent<RL_TargetSelectionAgent>().active = true;
        }
    } // end ActivateHerders()

    public void DestroyHerderAgents()
    {
        // destroy herder agents after trial is over
       // cleanup for the herding agents gameObjects has to happen here
        for (int i = 0; i < herderAgents.Length; i++)
        {                        
            Destroy(herderAgents[i].gameObject);
        }
        herderAgents = null;
        Destroy(herders.gameObject);
    } // end DestroyHerders()

    public Vector3 SetRandomHerderPosition()
    {
        Vector3 position = new Vector3(Random.Range(minInitialPosition.x, maxInitialPosition.x),1, Random.Range(minInitialPosition.z, maxInitialPosition.z));

        // Each sign flips with about even odds, which mirrors the spawn rectangle into all four
        // quadrants. With the defaults, (35, 1, 22) may become (-35, 1, -22). No point has an
        // absolute x below 20 or an absolute z below 15.
        if (Random.Range(-1.0f, 1.0f) < 0)
        {
            position.x = position.x * -1;
        }

        if (Random.Range(-1.0f, 1.0f) < 0)
        {
            position.z = position.z * -1;
        }

        return position;
    }
            
    public void SetupTargets(int numTargets)
    {
        // create empty gameObject in hierarchy to parent threats
        targetHerd = new GameObject();
        targetHerd.gameObject.name = "TargetHerd";

        targetAgents = new Rigidbody[numTargets];
        for (int i = 0; i < numTargets; i++)
        {            
            GameObject targetInstance = Instantiate(targetPrefab, SetRandomTargetPosition(), Quaternion.identity);
            // The next line reparents this Rigidbody's parent, so the prefab must carry its
            // Rigidbody below its root object.
            targetAgents[i] = targetInstance.GetComponentInChildren<Rigidbody>();
            targetAgents[i].transform.parent.SetParent(targetHerd.transform);
        }

    } // end SetupThreats()

    public void ActivateTargets()
    {
        // activate all target threats to start movement in trial timer loop
        for (int i = 0; i < targetAgents.Length; i++)
        {
            targetAgents[i].GetComponent<TargetMovement_Controller>().runSimulation = true;
            targetAgents[i].GetComponent<TargetMovement_Controller>().ActivateTarget();
        }
    } // end ActivateThreats()

    public void DestroyTargets()
    {
        // destroy threats after trial is over
        for (int i = 0; i < targetAgents.Length; i++)
        {
            Destroy(targetAgents[i].gameObject);
        }
        targetAgents = null;
        // Destroying TargetHerd afterwards also removes the prefab roots that are parented under
        // it.
        Destroy(targetHerd.gameObject);
    } // end DestroyThreats()

    public Vector3 SetRandomTargetPosition()
    {
        Vector3 position = new Vector3(Random.Range(minInitialPosition.x, maxInitialPosition.x), 0, Random.Range(minInitialPosition.z, maxInitialPosition.z));

        if (Random.Range(-1.0f, 1.0f) < 0)
        {
            position.x = position.x * -1;
        }

        if (Random.Range(-1.0f, 1.0f) < 0)
        {
            position.z = position.z * -1;
        }

        return position;
    }

    public void SetupObstacles(int numObstacles)
    {
        // create empty gameObject in hierarchy to parent threats
        Obstacles = new GameObject();
        Obstacles.gameObject.name = "Obstacles";

        trObstacles = new Transform[numObstacles];
        for (int i = 0; i < numObstacles; i++)
        {
            GameObject targetInstance = Instantiate(obstaclePrefab, SetRandomObstaclePosition(), Quaternion.identity);
            trObstacles[i] = targetInstance.transform;
            // Obstacles are parented by their root transform, whereas targets are parented through
            // their Rigidbody's parent.
            trObstacles[i].parent = Obstacles.transform;
        }

    } // end SetupObstacles()

    public void DestroyObstacles()
    {
        // destroy threats after trial is over
        for (int i = 0; i < trObstacles.Length; i++)
        {
            Destroy(trObstacles[i].gameObject);
        }
        trObstacles = null;
        Destroy(Obstacles.gameObject);
    } // end DestroyObstacles()

    public Vector3 SetRandomObstaclePosition()
    {
        Vector3 position = new Vector3(Random.Range(minInitialPosition.x, maxInitialPosition.x), 0, Random.Range(minInitialPosition.z, maxInitialPosition.z));

        if (Random.Range(-1.0f, 1.0f) < 0)
        {
            position.x = position.x * -1;
        }

        if (Random.Range(-1.0f, 1.0f) < 0)
        {
            position.z = position.z * -1;
        }

        return position;
    }

    public void HerdContainedCheck()
    {
        // check if all the target threats have entered the detinaion zone
        int numTargetsContained = 0;

        // With zero targets, the count of 0 meets the test below at once, so such a trial ends as
        // a success on its first checked step.
        for (int i = 0; i < numberTargetAgents; i++)
        {
            if (targetAgents[i].GetComponent<TargetMovement_Controller>().targetContained == true)
            {
                numTargetsContained++;
            }
        }

        // stop trial
        if (numTargetsContained >= numberTargetAgents)
        {
            // Recording stops here before StopTrial, which then finds recordData false and skips
            // its own stop.
            if (recordData == true)
            {
                recordData = false;
                GetComponent<DataRecorder>().StopDataRecording();
            }
                
            StopTrial(true);
        }
    }

    private void InitializeDataFile()
    {
        SetFileHeader();
        string fileName = "";
        // Date and time parts are joined without padding, so hour 1 minute 12 and hour 11 minute 2
        // both give 112. The trial number is padded to two digits, so 3 becomes 03.
        fileName = "FirstPersonHerding_" + sessionID + "_trialIdentifier" + trialIdentifier.ToString("00") + "_" + DateTime.Now.Year.ToString() + DateTime.Now.Month.ToString() + DateTime.Now.Day.ToString() + "_" + DateTime.Now.Hour.ToString() + DateTime.Now.Minute.ToString() + DateTime.Now.Second.ToString();
        GetComponent<DataRecorder>().InitializeDataRecording(fileName, dataFilePath + "/", fileHeader);
    }
    private void SetFileHeader()
    {        
        // initialize the data vectors
        string herders ="", targets = "", obstacles = "", containmentZone = "", time = "";
        
        if (herderAgents.Length > 0)
        {
            for (int i = 0; i < herderAgents.Length; i++)
            {
                // Seven columns per herder: position x, y, z and rotation quaternion x, y, z, w.
                herders += "hA" + i.ToString() + "x," + "hA" + i.ToString() + "y," + "hA" + i.ToString() + "z," + "hA" + i.ToString() + "xq," + "hA" + i.ToString() + "yq," + "hA" + i.ToString() + "zq," + "hA" + i.ToString() + "wq," ;
            }
        }

        targets = "";
        if(numberTargetAgents > 0)
        {
            for (int i = 0; i < targetAgents.Length; i++)
            {
                // Twelve columns per target: pose (7), velocity (3), the contained flag and the
                // running flag.
                targets += "t" + i.ToString() + "x," + "t" + i.ToString() + "y," + "t" + i.ToString() + "z," + "t" + i.ToString() + "xq," + "t" + i.ToString() + "yq," + "t" + i.ToString() + "zq," + "t" + i.ToString() + "wq," ;
                targets += "t" + i.ToString() + "xv," + "t" + i.ToString() + "yv," + "t" + i.ToString() + "zv,";

                targets += "t" + i.ToString() + "ct,";
                targets += "t" + i.ToString() + "run,";
            }
        }
        obstacles = "";
        if (numberObstacles > 0)
        {
            
            for (int i = 0; i < trObstacles.Length; i++)
            {
                obstacles += "ob" + i.ToString() + "x," + "ob" + i.ToString() + "y," + "ob" + i.ToString() + "z,";
            }
        }

        containmentZone = "cZxpos,cZy,cZz,";
        
        time = "time";

        // Each row has 7 columns per herder, 12 per target, 3 per obstacle, 3 for the zone and 1
        // for time. For example, 2 herders, 3 targets and 1 obstacle give 57 columns.
        // GetDataString must write them in this same order.
        fileHeader = herders + targets + obstacles + containmentZone + time;
    }
    private string GetDataString()
    {
        string herders = "", targets = "", obstacles = "", containmentZone = "", time = "";
       // record data in row for each time step
        if (herderAgents.Length > 0)
        {
            for (int i = 0; i < herderAgents.Length; i++)
            {
                // Invariant culture keeps '.' as the decimal mark, so numbers never clash with the
                // comma separator.
                herders += herderAgents[i].transform.position.x.ToString(CultureInfo.InvariantCulture) + "," + herderAgents[i].transform.position.y.ToString(CultureInfo.InvariantCulture) + "," + herderAgents[i].transform.position.z.ToString(CultureInfo.InvariantCulture) + "," + herderAgents[i].transform.rotation.x.ToString(CultureInfo.InvariantCulture) + "," + herderAgents[i].transform.rotation.y.ToString(CultureInfo.InvariantCulture) + "," + herderAgents[i].transform.rotation.z.ToString(CultureInfo.InvariantCulture) + "," + herderAgents[i].transform.rotation.w.ToString(CultureInfo.InvariantCulture) + ",";
            }
        }

        targets = "";
        if (numberTargetAgents>0)
        {
            for (int i = 0; i < targetAgents.Length; i++)
            {
                targets += targetAgents[i].transform.position.x.ToString(CultureInfo.InvariantCulture) + "," + targetAgents[i].transform.position.y.ToString(CultureInfo.InvariantCulture) + "," + targetAgents[i].transform.position.z.ToString(CultureInfo.InvariantCulture) + "," + targetAgents[i].transform.rotation.x.ToString(CultureInfo.InvariantCulture) + "," + targetAgents[i].transform.rotation.y.ToString(CultureInfo.InvariantCulture) + "," + targetAgents[i].transform.rotation.z.ToString(CultureInfo.InvariantCulture) + "," + targetAgents[i].transform.rotation.w.ToString(CultureInfo.InvariantCulture) + ",";
                targets += targetAgents[i].GetComponent<Rigidbody>().velocity.x.ToString(CultureInfo.InvariantCulture) + "," + targetAgents[i].GetComponent<Rigidbody>().velocity.y.ToString(CultureInfo.InvariantCulture) + "," + targetAgents[i].GetComponent<Rigidbody>().velocity.z.ToString(CultureInfo.InvariantCulture) + ",";

                // The booleans are written as True or False.
                targets += targetAgents[i].GetComponent<TargetMovement_Controller>().targetContained + ",";
                targets += targetAgents[i].GetComponent<TargetMovement_Controller>().targetRunning + ",";
            }
        }

        obstacles = "";
        if (numberObstacles > 0)
        {
            for (int i = 0; i < trObstacles.Length; i++)
            {
                obstacles += trObstacles[i].transform.position.x.ToString(CultureInfo.InvariantCulture) + "," + trObstacles[i].transform.position.y.ToString(CultureInfo.InvariantCulture) + "," + trObstacles[i].transform.position.z.ToString(CultureInfo.InvariantCulture) + ",";
            }
        }


        containmentZone = this.containmentZone.transform.position.x.ToString(CultureInfo.InvariantCulture) + "," + this.containmentZone.transform.position.y.ToString(CultureInfo.InvariantCulture) + "," + this.containmentZone.transform.position.z.ToString(CultureInfo.InvariantCulture) + "," ;

        // Seconds since the scene loaded. This is the only column without a trailing comma.
        time = Time.timeSinceLevelLoad.ToString(CultureInfo.InvariantCulture);

        return herders + targets + obstacles + containmentZone + time;
    }
}
