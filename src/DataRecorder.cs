/*
 * Writes CSV rows to one file at a time. Initializing opens the file in append mode and writes the
 * header, each save writes and flushes one row, and stopping or destroying the object closes the
 * file.
 */
using System.IO;
using UnityEngine;

public class DataRecorder : MonoBehaviour
{
    string filePath;
    StreamWriter fs;

    [System.NonSerialized]
    private bool recordData = false;

    public void InitializeDataRecording(string fileName, string path, string header)
    {
        // Calls made while a file is open are ignored, so stop recording before switching to
        // another file.
        if (!recordData)
        {
            fileName += ".csv";
            filePath = path + fileName;

            // Append mode means reusing a file name adds another header line below the existing
            // rows.
            fs = new StreamWriter(filePath, true);
            fs.WriteLine(header);
            recordData = true;
        }       
    }

    public void StopDataRecording()
    {
        if (recordData)
        {
            fs.Close();
            recordData = false;
        }
    }

    public void SaveData(string dataString)
    {
        if (recordData)
        {
            fs.WriteLine(dataString);
            fs.Flush();
        }
    }

    //when new trial is initialized kill current data recording
    void OnDestroy()
    {
        if(recordData)
        {
            fs.Close();
            recordData = false;
        }
    }

    int BoolToInt(bool state){
         return (state ? 1 : 0);
    }
}
