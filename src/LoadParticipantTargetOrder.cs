/*
 * Reads a participant's recorded target order for one trial from a per-session CSV file and
 * returns it as a flat int array. TargetOrderInfo holds the parsed row, and only its targetOrder
 * array is returned.
 */
using System.Globalization;
using UnityEngine;

public class TargetOrderInfo
{
    public int trialID;
    public int num_herders;
    public int num_targets;
    public int[] targetOrder;

    public TargetOrderInfo(int trialID, int num_herders, int num_targets) {
        this.trialID = trialID;
        this.num_herders = num_herders;
        this.num_targets = num_targets;

        // A flat array of num_herders * num_targets entries, for example 2 * 5 = 10.
        targetOrder = new int[num_herders * num_targets];
    }
}

public class LoadParticipantTargetOrder : MonoBehaviour
{
    public int[] GetParticipantTargetOrderData(string expFolder, string sessionID, int trialID)
    {
        string csvText;
        using (System.IO.StreamReader reader = new System.IO.StreamReader(Application.dataPath + "/ExperimentData/TSPolicies/" + expFolder + "/" + expFolder + "_ActualTargetPolicy_" + sessionID + ".csv"))
        {
            csvText = reader.ReadToEnd();
        }
        string[] splitText = csvText.Split("\n"[0]);

        // trialID indexes the split lines directly, starting from 0 at the file's first line.
        string[] lineSections = splitText[trialID].Split(',');
        if(expFolder=="ExperimentB")
        {
            // ExperimentB rows hold 1 herder and 3 targets in columns 1 to 3. Each value is read
            // as a float and truncated, so "2.0" becomes 2.
            TargetOrderInfo participantTargetOrderInfo = new TargetOrderInfo((int)float.Parse(lineSections[0], CultureInfo.InvariantCulture), 1, 3);

            participantTargetOrderInfo.targetOrder[0] = (int)float.Parse(lineSections[1], CultureInfo.InvariantCulture);
            participantTargetOrderInfo.targetOrder[1] = (int)float.Parse(lineSections[2], CultureInfo.InvariantCulture);
            participantTargetOrderInfo.targetOrder[2] = (int)float.Parse(lineSections[3], CultureInfo.InvariantCulture);

            return participantTargetOrderInfo.targetOrder;
        }
        else
        {
            // Other experiments hold 2 herders by 5 targets in columns 2 to 11. Column 1 is
            // skipped, and these fields must be plain integers.
            TargetOrderInfo participantTargetOrderInfo = new TargetOrderInfo((int)float.Parse(lineSections[0], CultureInfo.InvariantCulture), 2, 5);

            participantTargetOrderInfo.targetOrder[0] = int.Parse(lineSections[2]);
            participantTargetOrderInfo.targetOrder[1] = int.Parse(lineSections[3]);
            participantTargetOrderInfo.targetOrder[2] = int.Parse(lineSections[4]);
            participantTargetOrderInfo.targetOrder[3] = int.Parse(lineSections[5]);
            participantTargetOrderInfo.targetOrder[4] = int.Parse(lineSections[6]);
            participantTargetOrderInfo.targetOrder[5] = int.Parse(lineSections[7]);
            participantTargetOrderInfo.targetOrder[6] = int.Parse(lineSections[8]);
            participantTargetOrderInfo.targetOrder[7] = int.Parse(lineSections[9]);
            participantTargetOrderInfo.targetOrder[8] = int.Parse(lineSections[10]);
            participantTargetOrderInfo.targetOrder[9] = int.Parse(lineSections[11]);

            return participantTargetOrderInfo.targetOrder;
        }
    }
}
