/*
 * Each helper starts cmd.exe running a batch file from the Agilebots resources folder with quoted
 * paths, and keeps the Process handle in a field so the quit path can find it. The command script
 * is awaited and its handle released. Action servers are started in turn, one per folder and each
 * on its own port, and their handles stay in the list until quit. Killing goes through taskkill on
 * the whole process tree, so processes the batch files start end with them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Diagnostics;
using System.IO;

/// <summary>
/// At startup this runs the chatbot command script and one action server per agent folder. On quit,
/// or when its scene unloads, it kills them.
/// </summary>
public class charlaTAN_SERVER : MonoBehaviour
{
    Process charlatan = null;
    Process rasaToTrain;
    List<Process> rasaActions;
    string sourcePath;
    string targetPath;

    string _venvPath;
    string _charlaTan;

    private void Start()
    {
        // All paths hang off the current working directory; the two passed to the batch files get
        // backslashes for cmd.
        sourcePath = Path.Combine(Directory.GetCurrentDirectory(), "Assets", "Resources", "Agilebots");

        _venvPath = Path.Combine(Directory.GetCurrentDirectory(), "Assets", "Resources", "charlaTAN", "venv", "Scripts", "activate").Replace("/", "\\");
        _charlaTan = Path.Combine(Directory.GetCurrentDirectory(), "Assets", "Resources", "charlaTAN").Replace("/", "\\");
        targetPath = Path.Combine(Directory.GetCurrentDirectory(), "Assets", "Resources", "charlaTAN", "agents");

        rasaActions = new List<Process>();
        // Both coroutines start in the same frame; the action servers do not wait for the command
        // script to finish.
        StartCoroutine(RunRasa(sourcePath + "/runRasaCommands.bat"));
        StartCoroutine(RunRasaActions(targetPath));
    }

    IEnumerator RunRasa(string batchFilePath)
    {
        if (charlatan != null && !charlatan.HasExited)
        {
            KillProcess(charlatan.Id.ToString());
        }
        charlatan = new Process();
        charlatan.StartInfo.FileName = "cmd.exe";
        // The paths are quoted so that spaces survive cmd parsing; "call" keeps cmd from dropping
        // the first and last quote of a command that begins with one. The batch file receives the
        // venv activate path, then the charlaTAN folder.
        charlatan.StartInfo.Arguments = "/c call \"" + batchFilePath + "\" \"" + _venvPath + "\" \"" + _charlaTan + "\"";
        charlatan.StartInfo.UseShellExecute = true;
        charlatan.Start();
        // WaitUntil checks once per frame. Clearing the field afterwards keeps the quit path from
        // touching the disposed process.
        yield return new WaitUntil(() => charlatan.HasExited);
        charlatan.Dispose();
        charlatan = null;
        
    }

    IEnumerator RunRasaActions(string agentsPath)
    {
        var agentsDirs = Directory.GetDirectories(agentsPath);
        rasaActions = new List<Process>();
        var pos = 0;
        foreach (var agentDir in agentsDirs)
        {
            // Ports follow the order Directory.GetDirectories returns: with three agent folders
            // they are 5055, 5056 and 5057.
            yield return StartActionServer(pos, sourcePath + "/runRasaActions.bat", _venvPath, _charlaTan + "\\agents\\" + Path.GetFileName(agentDir));
            pos++;
        }
        
    }

    IEnumerator StartActionServer(int index, string batchFilePath, string venvPath, string agentPath)
    {
        if (rasaActions.Count - 1 == index && !rasaActions[index].HasExited)
        {
            KillProcess(rasaActions[index].Id.ToString());
        }
        // The new process lands at index only while the list holds exactly index entries, as it
        // does when RunRasaActions starts from an empty list.
        rasaActions.Add(new Process());
        rasaActions[index].StartInfo.FileName = "cmd.exe";
        rasaActions[index].StartInfo.Arguments = "/c call \"" + batchFilePath + "\" \"" + venvPath + "\" \"" + agentPath + "\" " + (5055 + index);
        rasaActions[index].StartInfo.UseShellExecute = true;
        rasaActions[index].Start();
        yield break;
        
    }

    /// <summary>
    /// Runs a training batch file with the agent name as its third argument, unquoted, waits for it
    /// to exit, then releases the handle.
    /// </summary>
    IEnumerator trainModelRasa(string batchFilePath, string agileName)
    {
        if (rasaToTrain == null) rasaToTrain = new Process();
        rasaToTrain.StartInfo.FileName = "cmd.exe";
        rasaToTrain.StartInfo.Arguments = "/c call \"" + batchFilePath + "\" \"" + _venvPath + "\" \"" + _charlaTan + "\" " + agileName;
        rasaToTrain.StartInfo.UseShellExecute = true;
        rasaToTrain.Start();
        yield return new WaitUntil(() => rasaToTrain.HasExited);
        rasaToTrain.Dispose();
        rasaToTrain = null;

    }



    private void KillProcess(string id)
    {
        var processKiller = new Process();
        processKiller.StartInfo.FileName = "taskkill";
        // /T takes the process's children with it and /F forces termination.
        processKiller.StartInfo.Arguments = "/F /T /PID " + id;
        processKiller.Start();
        // Blocks the main thread until taskkill returns.
        processKiller.WaitForExit();
        processKiller.Dispose();
    }

    // A scene that unloads destroys this without OnApplicationQuit.
    void OnDestroy()
    {
        OnApplicationQuit();
    }

    void OnApplicationQuit()
    {
        //destruir los procesos asociados
        if (charlatan != null && !charlatan.HasExited)
        {
            KillProcess(charlatan.Id.ToString());
        }
        // The list is still null if the object was destroyed before Start ran. On quit, both this
        // callback and OnDestroy run, and the second pass kills only processes still reported
        // running.
        if (rasaActions == null) return;
        foreach (var rasaAction in rasaActions)
        {
            if (rasaAction != null && !rasaAction.HasExited)
            {
                KillProcess(rasaAction.Id.ToString());
            }
        }
    }
}
