/*
 * Sends a string as a JSON POST body and hands back the pending operation for the caller to await
 * or poll.
 */
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace Utils
{
    public class HttpUtil : MonoBehaviour
    {
        public const string SyntheticMessageURL = "http://127.0.0.1:5000/dispatcher/send-message";

        public static UnityWebRequestAsyncOperation SendPostMessage(string url, string message)
        {
            UnityWebRequest req = new UnityWebRequest(url, "POST");
            // The text is sent as UTF-8 exactly as given; nothing checks that it is valid JSON.
            byte[] postBytes = new UTF8Encoding().GetBytes(message);

            req.uploadHandler = new UploadHandlerRaw(postBytes);
            req.downloadHandler = new DownloadHandlerBuffer();
            req.SetRequestHeader("Content-Type", "application/json");

            return req.SendWebRequest();
        }
    }
}
