// Stand-in for the Rasa chatbot REST server (the charlaTAN agents) that the chat panel,
// ActivateTalkPanel, posts to: POST http://localhost:<port>/webhooks/rest/webhook/?receiver=<agent>
// with {"sender": "...", "message": "..."}; the answer is a JSON array of {"recipient_id", "text"}.
//
// A message is an intent and its slot values, typed the way Rasa's REST channel takes them:
//     /intent{"slot": "value", ...}        (the {...} part may be left out)
// Like Rasa's tracker, each conversation (agent + sender) keeps the intents it got and its slots;
// a message's slots overwrite older values, a null value clears one. A message not of this form is
// not understood (there is no language model here): the answer is an empty array.
// The answer's text is a head and slots, "<head>|;name|value|;...|;", as the panel reads it:
// - for the building commands that the "Arquitecto" agent runs (AgileroomActionsHandler) the head
//   is the intent and the slots are the ones that command reads, e.g.
//   "agregar_piso|;id|casa|;cantidad|0|;tipo_room|Madera|;";
// - for any other intent the head is the conversation's intents as Rasa lists them, followed by a
//   space, "['saludo', 'pedir_ayuda'] " (what the panel reads in stories mode), and the slots are
//   all the conversation's slots.
// Run: dotnet run --project stubs/Rasa [-- <port>]   (port 5012 by default, where the panel posts)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using System.Web;

namespace Rasa
{
    public sealed class RasaServer : IDisposable
    {
        /// <summary>The slots each building command of AgileroomActionsHandler reads.</summary>
        private static readonly Dictionary<string, string[]> Commands = new Dictionary<string, string[]>
        {
            ["crear_building"] = new[] { "id", "posicionX", "posicionY", "posicionZ", "tipo_building", "tamanio_building" },
            ["cambiar_material"] = new[] { "id", "cantidad", "tipo_objeto", "material" },
            ["agregar_piso"] = new[] { "id", "cantidad", "tipo_room" },
            ["agregar_objeto"] = new[] { "id", "cantidad", "tipo_objeto", "nombre_objeto", "posicionX", "posicionY", "posicionZ" },
            ["agregar_puerta"] = new[] { "id", "cantidad", "nombre_objeto", "posicionX" },
            ["agregar_ventana"] = new[] { "id", "cantidad", "nombre_objeto", "posicionX", "posicionY" },
            ["comenzar_guion"] = new[] { "id" },
        };

        private class Tracker
        {
            public readonly List<string> Intents = new List<string>();
            public readonly Dictionary<string, string> Slots = new Dictionary<string, string>();
        }

        private static readonly JsonSerializerOptions Plain = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        private readonly TcpListener _listener;
        private readonly Dictionary<string, Tracker> _trackers = new Dictionary<string, Tracker>();
        public int Port { get; }

        /// <summary>Listens on localhost:port at once; requests are answered on a background thread.</summary>
        public RasaServer(int port = 5012)
        {
            Port = port;
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "Rasa stand-in" }.Start();
        }

        public void Dispose() => _listener.Stop();

        private void Serve()
        {
            while (true)
            {
                TcpClient client;
                try { client = _listener.AcceptTcpClient(); }
                catch (Exception) { return; } // stopped
                using (client)
                {
                    try { Answer(client.GetStream()); }
                    catch (Exception e) { Console.Error.WriteLine("Rasa stand-in: " + e.Message); }
                }
            }
        }

        /// <summary>Reads one HTTP request (request line, headers, a Content-Length body) and writes the answer.</summary>
        private void Answer(NetworkStream stream)
        {
            var head = new StringBuilder();
            while (!head.ToString().EndsWith("\r\n\r\n"))
            {
                int c = stream.ReadByte();
                if (c < 0) return;
                head.Append((char)c);
            }
            string[] lines = head.ToString().Split("\r\n");
            string[] requestLine = lines[0].Split(' ');
            string method = requestLine[0], target = requestLine.Length > 1 ? requestLine[1] : "/";
            int length = lines.Select(l => l.Split(':', 2)).Where(h => h.Length == 2 && h[0].Trim().Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
                .Select(h => int.Parse(h[1].Trim(), CultureInfo.InvariantCulture)).FirstOrDefault();
            var content = new byte[length];
            for (int read = 0; read < length;)
            {
                int n = stream.Read(content, read, length - read);
                if (n <= 0) return;
                read += n;
            }
            string path = target.Split('?')[0];
            string receiver = HttpUtility.ParseQueryString(target.Contains('?') ? target.Substring(target.IndexOf('?')) : "")["receiver"];

            int status = 200;
            string body;
            if (path.TrimEnd('/') != "/webhooks/rest/webhook")
            {
                status = 404;
                body = "{\"error\":\"not found\"}";
            }
            else if (method != "POST")
            {
                status = 405;
                body = "{\"error\":\"POST only\"}";
            }
            else
            {
                string sender, message;
                try
                {
                    using JsonDocument doc = JsonDocument.Parse(Encoding.UTF8.GetString(content));
                    sender = doc.RootElement.TryGetProperty("sender", out JsonElement s) ? s.GetString() ?? "" : "default";
                    message = doc.RootElement.GetProperty("message").GetString() ?? "";
                }
                catch (Exception)
                {
                    sender = message = null;
                }
                if (message == null)
                {
                    status = 400;
                    body = "{\"error\":\"expected {\\\"sender\\\", \\\"message\\\"}\"}";
                }
                else
                {
                    string text = Reply(receiver ?? "", sender, message);
                    Console.WriteLine($"[{receiver}] {sender}: {message} -> {text ?? "(no answer)"}");
                    body = text == null ? "[]" : JsonSerializer.Serialize(new[] { new { recipient_id = sender, text } }, Plain);
                }
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            string reason = status == 200 ? "OK" : status == 404 ? "Not Found" : status == 405 ? "Method Not Allowed" : "Bad Request";
            byte[] header = Encoding.ASCII.GetBytes($"HTTP/1.1 {status} {reason}\r\nContent-Type: application/json\r\nContent-Length: {bytes.Length}\r\nConnection: close\r\n\r\n");
            stream.Write(header, 0, header.Length);
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>The text answering the message in the conversation, or null when it is not understood.</summary>
        private string Reply(string receiver, string sender, string message)
        {
            message = message.Trim();
            if (!message.StartsWith("/") || message.Length < 2) return null;
            int brace = message.IndexOf('{');
            string intent = (brace < 0 ? message.Substring(1) : message.Substring(1, brace - 1)).Trim();
            var slots = new Dictionary<string, string>();
            if (brace >= 0)
            {
                try
                {
                    using JsonDocument doc = JsonDocument.Parse(message.Substring(brace));
                    foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                        slots[p.Name] = p.Value.ValueKind switch
                        {
                            JsonValueKind.String => p.Value.GetString(),
                            JsonValueKind.Null => null,
                            _ => p.Value.GetRawText(),
                        };
                }
                catch (Exception) { return null; }
            }
            if (intent.Length == 0 || intent.Any(char.IsWhiteSpace)) return null;

            lock (_trackers)
            {
                string key = receiver + "\n" + sender;
                if (!_trackers.TryGetValue(key, out Tracker tracker)) _trackers[key] = tracker = new Tracker();
                tracker.Intents.Add(intent);
                foreach (var slot in slots)
                {
                    if (slot.Value == null) tracker.Slots.Remove(slot.Key);
                    else tracker.Slots[slot.Key] = slot.Value;
                }

                var text = new StringBuilder();
                IEnumerable<string> names;
                if (Commands.TryGetValue(intent, out string[] read))
                {
                    text.Append(intent);
                    names = read.Where(tracker.Slots.ContainsKey);
                }
                else
                {
                    text.Append('[').Append(string.Join(", ", tracker.Intents.Select(i => "'" + i + "'"))).Append("] ");
                    names = tracker.Slots.Keys;
                }
                text.Append("|;");
                foreach (string name in names) text.Append(name).Append('|').Append(tracker.Slots[name]).Append("|;");
                return text.ToString();
            }
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 5012;
            using var server = new RasaServer(port);
            Console.WriteLine($"Rasa stand-in listening on http://localhost:{port}/webhooks/rest/webhook/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
