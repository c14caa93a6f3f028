/*
 * Loads trial setups from a comma-separated text file in the project's iniData folder.
 * ImportIniData must run first: it reads every line and returns how many trial lines there are.
 * GetIniData then parses one line, in a fixed field order, into trial info, human and agent herder
 * start poses, target and obstacle positions and, when agents exist, the herder model's gains. The
 * serializable settings classes hold the values, and their defaults apply to anything not read.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

[System.Serializable]
public class iniTrialInfo
{
    /// <summary>
    /// The trial ID and condition stay as the raw strings from the line.
    /// </summary>
    public string trialID = "1";
    public string cond_info = "999";
    public int trial_length = 60;

    public int num_players = 1;
    public int num_herderagents = 0;
    public int num_targets = 1;
    public int num_obstacles = 0;
}

[System.Serializable]
public class iniHerderSettings
{
    public float xpos;
    public float zpos;
    public float heading_angle;
}

[System.Serializable]
public class iniTargetSettings
{
    public float xpos;
    public float zpos;
}

[System.Serializable]
public class iniObstacleSettings
{
    public float xpos;
    public float zpos;
}

[System.Serializable]
public class iniModelSettings
{
    /// <summary>
    /// Herder_DMPController reads these values. offSet pushes the heading goal out from the origin,
    /// b damps turning, and the _g terms shape goal attraction. The _t, _c and _o terms weight
    /// steering around targets, containment areas and obstacles, and the _o set also covers other
    /// targets and herders.
    /// </summary>
    public float offSet = 6.5f;
    public float stopping_distance = 20.0f;

    public float b = 3.5f;
    public float k_g = 45.0f;
    public float c1_g = 0.1f;
    public float c2_g = 0.4f;

    public float k_t = 175.0f;
    public float c3_t = 1.25f;
    public float c4_t = 0.05f;
    public float c5_t = 0.6f;

    public float k_c = 50.0f;
    public float c6_c = 1.25f;
    public float c7_c = 0.05f;

    public float k_o = 50.0f;
    public float c8_o = 1.25f;
    public float c9_o = 0.05f;
}

public class iniDataReader : MonoBehaviour
{

    private string filePath;
    /// <summary>
    /// Lines from the last successful import, which GetIniData indexes into.
    /// </summary>
    private string[] iniFileLines;
    private bool iniDataImported = false;

    public iniTrialInfo trialInfo;
    public List<iniHerderSettings> herderPlayerSettings;
    public List<iniHerderSettings> herderAgentSettings;
    public List<iniTargetSettings> targetSettings;
    public List<iniObstacleSettings> obstacleSettings;
    public iniModelSettings modelSettings;

    public int ImportIniData(string iniFileName)
    {
        trialInfo = new iniTrialInfo();
        modelSettings = new iniModelSettings();

        int numTrialLines = 0;
        filePath = "iniData/" + iniFileName;

        try
        {
            // Read the text directly from the ini file
            string iniDataText;
            using (System.IO.StreamReader reader = new System.IO.StreamReader(Application.dataPath + "/" + filePath))
            {
                iniDataText = reader.ReadToEnd();
            }

            // Splits on newline only, so a trailing newline leaves an empty last element.
            iniFileLines = iniDataText.Split("\n"[0]);

            iniDataImported = true;

            // Counts the lines after the first, then drops a last line shorter than 2 characters.
            // Example: a header plus two trial lines ending in a newline split into 4 elements,
            // giving 3 and then 2.
            numTrialLines = iniFileLines.Length -1;

            if (iniFileLines[numTrialLines].Length < 2)
            {
                numTrialLines--;
            }
        }
        catch
        {
            // On a read failure the count stays 0 and iniFileLines keeps its previous contents.
            Debug.Log("!! ini file could not be read/found !!");
            iniDataImported = false;
        }

        return numTrialLines;
    }

    /// <summary>
    /// The cursor li reads fields in order: 7 trial fields, 3 per player, 3 per agent, 2 per
    /// target, 2 per obstacle, then 16 model values if agents exist. Example: 1 player, 1 agent, 2
    /// targets and no obstacles need 7 + 3 + 3 + 4 + 16 = 33 fields.
    /// </summary>
    public void GetIniData(int lineNum)
    {
        // Split the line from the text file into it's own array.
        string[] iniLine = iniFileLines[lineNum].Split(',');

        //assigns trial info
        int li = 0;
        trialInfo = new iniTrialInfo();

        trialInfo.trialID = iniLine[li++];
        trialInfo.cond_info = iniLine[li++]; 
        trialInfo.trial_length = int.Parse(iniLine[li++]);
        trialInfo.num_players = int.Parse(iniLine[li++]);
        trialInfo.num_herderagents = int.Parse(iniLine[li++]);
        trialInfo.num_targets = int.Parse(iniLine[li++]);
        trialInfo.num_obstacles = int.Parse(iniLine[li++]);

        //assigns human herder settings
        herderPlayerSettings = new List<iniHerderSettings>(trialInfo.num_players);
        // The counts read above decide how many groups follow, so a wrong count shifts every later
        // field.
        for(int hi=0; hi<trialInfo.num_players; hi++)
        {
            iniHerderSettings newHerderSettings = new iniHerderSettings();
            // The invariant culture makes '.' the decimal point whatever the system locale.
            newHerderSettings.xpos = float.Parse(iniLine[li++], CultureInfo.InvariantCulture);
            newHerderSettings.zpos = float.Parse(iniLine[li++], CultureInfo.InvariantCulture);
            newHerderSettings.heading_angle = float.Parse(iniLine[li++], CultureInfo.InvariantCulture);

            herderPlayerSettings.Add(newHerderSettings);
        }

        herderAgentSettings = new List<iniHerderSettings>(trialInfo.num_herderagents);
        for (int ai = 0; ai < trialInfo.num_herderagents; ai++)
        {
            iniHerderSettings newHerderSettings = new iniHerderSettings();
            newHerderSettings.xpos = float.Parse(iniLine[li++], CultureInfo.InvariantCulture);
            newHerderSettings.zpos = float.Parse(iniLine[li++], CultureInfo.InvariantCulture);
            newHerderSettings.heading_angle = float.Parse(iniLine[li++], CultureInfo.InvariantCulture);

            herderAgentSettings.Add(newHerderSettings);
        }

        //assigns target settings
        targetSettings = new List<iniTargetSettings>(trialInfo.num_targets);
        for(int ti=0; ti<trialInfo.num_targets; ti++)
        {
            iniTargetSettings newTargetSettings = new iniTargetSettings();
            newTargetSettings.xpos = float.Parse(iniLine[li++], CultureInfo.InvariantCulture);
            newTargetSettings.zpos = float.Parse(iniLine[li++], CultureInfo.InvariantCulture);

            targetSettings.Add(newTargetSettings);
        }

        //assigns obstacle settings
        obstacleSettings = new List<iniObstacleSettings>(trialInfo.num_obstacles);
        for (int oi = 0; oi < trialInfo.num_obstacles; oi++)
        {
            iniObstacleSettings newObstacleSettings = new iniObstacleSettings();
            newObstacleSettings.xpos = float.Parse(iniLine[li++], CultureInfo.InvariantCulture);
            newObstacleSettings.zpos = float.Parse(iniLine[li++], CultureInfo.InvariantCulture);

            obstacleSettings.Add(newObstacleSettings);
        }

        // assigns DMP settings when there are herder agents
        // Ignores model settings when there are no herder agens
        if (trialInfo.num_herderagents > 0)
        {
            modelSettings = new iniModelSettings();
            // The 16 values must follow this exact order, including stopping_distance and c5_t.
            modelSettings.offSet = float.Parse(iniLine[li++], CultureInfo.InvariantCulture);
            modelSettings.stopping_distance = float.Parse(iniLine[li++], CultureInfo.InvariantCulture);

            modelSettings.b = float.Parse(iniLine[li++], CultureInfo.InvariantCulture);
            modelSettings.k_g = float.Parse(iniLine[li++], CultureInfo.InvariantCulture);
            modelSettings.c1_g = float.Parse(iniLine[li++], CultureInfo.InvariantCulture);
            modelSettings.c2_g = float.Parse(iniLine[li++], CultureInfo.InvariantCulture);

            modelSettings.k_t = float.Parse(iniLine[li++], CultureInfo.InvariantCulture);
            modelSettings.c3_t = float.Parse(iniLine[li++], CultureInfo.InvariantCulture);
            modelSettings.c4_t = float.Parse(iniLine[li++], CultureInfo.InvariantCulture);
            modelSettings.c5_t = float.Parse(iniLine[li++], CultureInfo.InvariantCulture);

            modelSettings.k_c = float.Parse(iniLine[li++], CultureInfo.InvariantCulture);
            modelSettings.c6_c = float.Parse(iniLine[li++], CultureInfo.InvariantCulture);
            modelSettings.c7_c = float.Parse(iniLine[li++], CultureInfo.InvariantCulture);

            modelSettings.k_o = float.Parse(iniLine[li++], CultureInfo.InvariantCulture);
            modelSettings.c8_o = float.Parse(iniLine[li++], CultureInfo.InvariantCulture);
            modelSettings.c9_o = float.Parse(iniLine[li++], CultureInfo.InvariantCulture);
        }
    }
}
