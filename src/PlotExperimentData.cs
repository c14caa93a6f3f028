/*
 * Lists a session's trial CSV files in a dropdown and draws herder trajectories from them as
 * LineRenderers under a parent object. InitializeSessionData fills filePaths, and each import
 * method reads the chosen file into iniFileLines and then calls PlotData. GetInitialStateOfHerder
 * reuses those lines and numberHerders, so an import must run before it. Rows with an index below
 * 250, and the last 250 rows, are skipped, and each herder takes seven columns per row.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using UnityEngine.UI;

public class PlotExperimentData : MonoBehaviour
{
    string filePath;
    string[] iniFileLines;
    List<string> filePaths = new List<string>();
    int numLines;
    int numberHerders;
    /// <summary>
    /// Row startOffSet is also the row used for the initial state.
    /// </summary>
    int startOffSet = 250;
    int endOffSet = 250;

    public GameObject PlotLinesParentObject;
    Material lineMaterial;
    /// <summary>
    /// Holds every renderer drawn since the last import, so the next import can destroy them.
    /// </summary>
    List<LineRenderer> Line = new List<LineRenderer>();

    [System.Serializable]
    public class InitialHerderInfo
    {
        public Vector3 initialPosition;
        public Quaternion initialRotation;
        public float initialHeadingAngle;

        public InitialHerderInfo(Vector3 initialPosition, Quaternion initialRotation, float initialHeadingAngle)
        {
            this.initialPosition = initialPosition;
            this.initialRotation = initialRotation;
            this.initialHeadingAngle = initialHeadingAngle;
        }
    }

    void Start()
    {
        lineMaterial = new Material(Shader.Find("Sprites/Default"));
    }

    public void InitializeSessionData(string expFolder, string sessionID)
    {
        string path = Application.dataPath + "/" + "ExperimentData/" + expFolder + "/" + sessionID + "/ExperimentData/";

        int i = 1;
        // The selection is saved before the options are rebuilt, so it can be restored afterwards.
        int currentTrialViewSelection = SimulationManager.instance.trialDropdown.value;

        SimulationManager.instance.trialDropdown.ClearOptions();
        // Option 0 is All Trials, so option k refers to filePaths[k-1].
        SimulationManager.instance.trialDropdown.options.Add(new Dropdown.OptionData("All Trials"));

        // list the file contents of a specific folder/directory without subfolders
        var info = new DirectoryInfo(path);
        var fileInfo = info.GetFiles("*.csv");
        // Names are sorted ordinally, so 10.csv comes before 2.csv, and the trial numbers follow
        // that order.
        System.Array.Sort(fileInfo, (a, b) => string.CompareOrdinal(a.Name, b.Name));
        filePaths.Clear();
        foreach (var file in fileInfo)
        {
            filePaths.Add(file.ToString());
            SimulationManager.instance.trialDropdown.options.Add(new Dropdown.OptionData(i.ToString()));
            i++;
        }

        SimulationManager.instance.trialDropdown.RefreshShownValue();

        // After N files i is N+1, so a saved index up to N is kept; with 3 files, index 3 stays
        // and index 4 does not.
        if (currentTrialViewSelection < i)
        {
            SimulationManager.instance.trialDropdown.value = currentTrialViewSelection;
        }
    }

    public void ImportTrialDataAllSessions(int trialIndex, int numHerders)
    {
        // clear old plot lines at start
        for (int l = 0; l < Line.Count; l++)
        {
            Destroy(Line[l].gameObject);
        }
        Line.Clear();

        numberHerders = numHerders;

        int numSessions = SimulationManager.instance.sessionIDs.Count;

        // Lines are cleared only once before this loop, so each session draws its herders' lines
        // for the same trial on top of the others.
        for (int i = 0; i < numSessions; i++)
        {
            // find all the files
            InitializeSessionData(SimulationManager.instance.experimentFolder, SimulationManager.instance.sessionIDs[i]);

            try
            {
                filePath = filePaths[trialIndex];
                string fileData;
                using (var streamReader = new StreamReader(filePath))
                {
                    fileData = streamReader.ReadToEnd();
                }

                iniFileLines = fileData.Split("\n"[0]);
                numLines = iniFileLines.Length;

                PlotData();

            }
            catch
            {
                // A missing file, an out-of-range trialIndex or an unparsable value is logged, and
                // the loop goes on to the next session.
                Debug.Log("!! Data file could not be read/found !!");
            }
        }
    }

    public void ImportTrialData(int trialIndex, int numHerders)
    {
        // clear old plot lines at start
        for (int l = 0; l < Line.Count; l++)
        {
            Destroy(Line[l].gameObject);
        }
        Line.Clear();

        numberHerders = numHerders;

        try
        {
            // Indexes filePaths directly, which is one below the matching dropdown option.
            filePath = filePaths[trialIndex];
            string fileData;
            using (var streamReader = new StreamReader(filePath))
            {
                fileData = streamReader.ReadToEnd();
            }
            // Splits on the newline character only, so each element holds one CSV row.
            iniFileLines = fileData.Split("\n"[0]);
            numLines = iniFileLines.Length;

            PlotData();

        }
        catch
        {
            Debug.Log("!! Data file could not be read/found !!");
        }
    }

    public void PlotData()
    {
        int offSetNum = 0;
        int trackPositions = 0;
        Vector3 newPosition;

        // Herder 0 is drawn red and the others blue; herder n reads x and z from columns 7n and
        // 7n+2, and y is fixed at 0.05.
        for (int n = 0; n < numberHerders; n++)
        {
            GameObject myLine = new GameObject();
            LineRenderer lr = myLine.AddComponent<LineRenderer>();
            myLine.transform.SetParent(PlotLinesParentObject.transform);
            lr.material = lineMaterial;

            // the first herder position should always be listed as red
            if (n == 0)
            {
                lr.startColor = Color.red;
                lr.endColor = Color.red;
            }
            else
            {
                lr.startColor = Color.blue;
                lr.endColor = Color.blue;
            }
            
            lr.startWidth = 0.05f;
            lr.endWidth = 0.05f;

            Line.Add(lr);

            for (int i = startOffSet; i < (numLines - endOffSet); i++)
            {
                string[] dataHere = iniFileLines[i].Split(","[0]);

                // The first row sets two identical points and each later row adds one, so 1000
                // lines give rows 250 to 749 and 501 points.
                if (i == startOffSet){

                    lr.positionCount = 2; 
                    newPosition = new Vector3(float.Parse(dataHere[0 + offSetNum], CultureInfo.InvariantCulture), 0.05f, float.Parse(dataHere[2 + offSetNum], CultureInfo.InvariantCulture));
                    lr.SetPosition(0, newPosition);
                    lr.SetPosition(1, newPosition);

                    trackPositions = 2;
                }
                else
                {
                    lr.positionCount++;
                    newPosition = new Vector3(float.Parse(dataHere[0 + offSetNum], CultureInfo.InvariantCulture), 0.05f, float.Parse(dataHere[2 + offSetNum], CultureInfo.InvariantCulture));
                    lr.SetPosition(trackPositions, newPosition);
                    trackPositions++;
                }
            }
            offSetNum += 7;
        }
    }

    public InitialHerderInfo[] GetInitialStateOfHerder()
    {
        InitialHerderInfo[] initialInfo = new InitialHerderInfo[numberHerders];

        string[] dataHereInitial = iniFileLines[startOffSet].Split(","[0]);
        // Row startOffSet + 5 supplies the end point for the heading and the rotation, whose x, y,
        // z and w come from columns 3 to 6 of each herder block.
        string[] dataHereFinal = iniFileLines[(startOffSet + 5)].Split(","[0]);

        int offSetNum = 0;

        for(int n = 0; n < numberHerders; n++)
        {
            Vector3 startPos = new Vector3(float.Parse(dataHereInitial[0 + offSetNum], CultureInfo.InvariantCulture), 0.05f, float.Parse(dataHereInitial[2 + offSetNum], CultureInfo.InvariantCulture));
            Vector3 endPos = new Vector3(float.Parse(dataHereFinal[0 + offSetNum], CultureInfo.InvariantCulture), 0.05f, float.Parse(dataHereFinal[2 + offSetNum], CultureInfo.InvariantCulture));

            Quaternion herderRotation = new Quaternion(float.Parse(dataHereFinal[3 + offSetNum], CultureInfo.InvariantCulture), float.Parse(dataHereFinal[4 + offSetNum], CultureInfo.InvariantCulture), float.Parse(dataHereFinal[5 + offSetNum], CultureInfo.InvariantCulture), float.Parse(dataHereFinal[6 + offSetNum], CultureInfo.InvariantCulture));

            Vector3 delta = endPos - startPos;

            // The heading is the signed angle in radians from the movement across those five rows
            // to this object's forward, about the up axis; moving along +x with forward +z gives
            // -90 degrees, about -1.571.
            float w = Mathf.Deg2Rad * Vector3.SignedAngle(delta, transform.forward, Vector3.up);

            initialInfo[n] = new InitialHerderInfo(startPos, herderRotation, w);
            offSetNum += 7;
        }

        return initialInfo;
    }
}
