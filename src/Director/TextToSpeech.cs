/*
 * Generates speech clips with an external program and loads them into AudioClipManager on every
 * client. GenerateAudioClip waits until no request is pending, then sends GenerateAudioClipRPC to
 * all players; each client runs the program, waits for it to exit, loads the output file and adds
 * the clip. Other clients subscribe with the requester and notify it when done. The requester's
 * _generatingClip clears only when every subscriber has reported, or straight away if it is alone,
 * which ends its waiting loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using Photon.Pun;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Networking;
using Debug = UnityEngine.Debug;
using Photon.Realtime;

namespace Director
{
    public class TextToSpeech : MonoBehaviour {
        public enum Language{
            es,
            en,
            fr
        }
        public static string OutputFilePath;
        public List<AudioMixerGroup> genderMix = new List<AudioMixerGroup>();
        
        private Player originalExecutor;
        private List<Player> players = new List<Player>();
        private bool _generatingClip;
        private int _id;
        private PhotonView _pv;
        private AudioClipManager _clipManager;

        private string _pythonScriptPath;
        
        void Start ()
        {
            _generatingClip = false;
            // The instance ID is the base for output file numbers, so clips from different
            // instances get different names.
            _id = GetInstanceID();
            _pv = GetComponent<PhotonView>();
            _clipManager = GetComponent<AudioClipManager>();
            _pythonScriptPath = Path.Combine(Directory.GetCurrentDirectory(), "Assets", "Resources", "main.exe");
            OutputFilePath = Path.Combine(Directory.GetCurrentDirectory(), "Assets", "Resources", "TTS_Files");
        }
        
        public IEnumerator GenerateAudioClip(string msg, Language language, string genero)
        {
            do
            {
                // The do-while loop waits at least one second, even when nothing is pending.
                yield return new WaitForSeconds(1);
            } while (_generatingClip);
            _generatingClip = true;
            _pv.RPC("GenerateAudioClipRPC",RpcTarget.AllBuffered, PhotonNetwork.LocalPlayer,msg, language, genero);
            // The second loop waits until this request's subscribers have all reported.
            do
            {
                yield return new WaitForSeconds(1);
            } while (_generatingClip);
        }

        public void DeleteAudioClips()
        {
            _pv.RPC("DeleteAudioClipsRPC",RpcTarget.AllBuffered);
        }

        [PunRPC]
        public void Suscribe(Player suscriber)
        {
            players.Add(suscriber);
        }

        [PunRPC]
        public void GenerateAudioClipRPC(Player executor, string msg, Language language, string genero)
        {
            try
            {
                // Clients other than the requester register with it, so it knows whom to wait for.
                if (PhotonNetwork.LocalPlayer != executor)
                {
                    originalExecutor = executor;
                    _pv.RPC("Suscribe", executor, PhotonNetwork.LocalPlayer);
                }
                
                // The process is disposed once it has exited, in RegisterAudioClip.
                Process myProcess = new Process();
                {
                    myProcess.StartInfo.UseShellExecute = false;
                    myProcess.StartInfo.FileName = _pythonScriptPath;
                    myProcess.StartInfo.CreateNoWindow = true;
                    
                    // The id is the instance ID plus the number of clips already held. For
                    // example, 5000 with 2 clips gives output5002.wav.
                    int id = _id + _clipManager.GetAmountClips();
                    string gender = GetGender(genero);
                    string quotedMsg = QuoteArgument(msg);
                    // The arguments are the quoted message, the language name (such as es), the
                    // output folder, the id and MALE or FEMALE; only the message is escaped.
                    myProcess.StartInfo.Arguments = String.Format("{0} \"{1}\" \"{2}\" \"{3}\" \"{4}\"", quotedMsg, language,OutputFilePath,id, gender);

                    myProcess.Start();
                    string path = Path.Combine(OutputFilePath, $"output{id}.wav");
                    WaitUntil wait = new WaitUntil(() => myProcess.HasExited);
                    StartCoroutine(RegisterAudioClip(executor, path, genero, myProcess, wait));
                }
            }
            catch(Exception e)
            {
                // If starting the program fails, this client clears its flag and tells the others
                // it is done.
                _generatingClip = false;
                _pv.RPC("Notify", RpcTarget.Others, PhotonNetwork.LocalPlayer);
                Debug.Log(e.Message);
            }
        }

        [PunRPC]
        public void DeleteAudioClipsRPC()
        {
            foreach (string audio in Directory.GetFiles(OutputFilePath))
            {
                File.Delete(audio);
            }
            _clipManager.ClearClips();
        }

        /// <summary>
        /// Waits until the external tool exits, so its file is whole (or missing if it failed, and
        /// then no clip is added), then loads it with the decoder chosen by gender.
        /// </summary>
        private IEnumerator RegisterAudioClip(Player executor, String path, string genero, Process process, WaitUntil waitForExit)
        {
            yield return waitForExit;
            process.Dispose();
 
            AudioType type;
            // The decoder depends only on genero: exactly "Mujer" is read as MPEG, and any other
            // value as WAV.
            if (genero == "Mujer")
            {
                type = AudioType.MPEG;
            }
            else
            {
                type = AudioType.WAV;
            }
            using (var web = UnityWebRequestMultimedia.GetAudioClip(path, type))
            {
                yield return web.SendWebRequest();
                // A failed request or a null clip adds nothing, but the notification below still
                // happens.
                if (!web.isNetworkError && !web.isHttpError)
                {
                    AudioClip clip = DownloadHandlerAudioClip.GetContent(web);
                    if (clip != null)
                    {
                        _clipManager.AddClip(clip);
                    }
                }

            }

            // A subscriber reports to the requester; the requester clears its own flag here only
            // when no one else is in the room.
            if (PhotonNetwork.LocalPlayer != executor)
            {
                originalExecutor = null;
                _pv.RPC("Notify", executor, PhotonNetwork.LocalPlayer);
            }
            else if (PhotonNetwork.PlayerListOthers.Length == 0)
            {
                _generatingClip = false;
            }
            

        }
        
        [PunRPC]
        public void Notify(Player notifier)
        {
            // When the last subscriber reports, the requester is free to start the next clip.
            players.Remove(notifier);
            if (players.Count == 0)
            {
                _generatingClip = false;
            }
        }

        public bool IsActive()
        {
            return _generatingClip;
        }

        /// <summary>
        /// Quotes one argument in Windows command-line style. Backslashes before a quote are
        /// doubled, plus one to escape the quote, and trailing backslashes are doubled before the
        /// closing quote. For example, say "hi" becomes "say \"hi\"", and C:\dir\ becomes
        /// "C:\dir\\".
        /// </summary>
        private static string QuoteArgument(string arg)
        {
            if (string.IsNullOrEmpty(arg)) return "\"\"";
            StringBuilder sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in arg)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (c == '"')
                {
                    // N backslashes before a quote become 2N+1, so the quote stays literal.
                    sb.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    sb.Append('\\', backslashes);
                }
                sb.Append(c);
                backslashes = 0;
            }
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

        private string GetGender(string gender)
        {
            // Only these six exact spellings give MALE; anything else, including null, gives
            // FEMALE.
            if (gender == "hombre" || gender == "HOMBRE" || gender == "Hombre" || gender == "Male" || gender == "MALE" ||
                gender == "male")
            {
                return "MALE";
            }

            return "FEMALE";
        }
        
        private void OnDestroy()
        {
            // Output files are removed and the original requester is told this client is finished.
            foreach (string audio in Directory.GetFiles(OutputFilePath))
            {
                File.Delete(audio);
            }

            _pv.RPC("Notify", originalExecutor, PhotonNetwork.LocalPlayer);
        }

    }
}
