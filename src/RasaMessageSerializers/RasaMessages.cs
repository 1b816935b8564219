/*
 * Serializable shapes for data from the Rasa chatbot: bot messages with their recipient, a wrapper
 * holding an array of them, a tracker's intent list, and slots. Slots arrive as a name/value list
 * and are turned into a dictionary for lookup by name.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
namespace RasaMessageSerializers
{
    
    [Serializable]
    public class MensajeEnviadoPorChatbot
    {
        public string recipient_id;
        public string text;

        public string getText() {
            return text;
        }

        public string getPlayerId() {
            return recipient_id;
        }
    }

    [Serializable]
    public class WrappedMensajeEnviadoPorChatbot
    {
        public MensajeEnviadoPorChatbot[] messages;
    }

    [Serializable]
    public class TrackerMessageFromRasa
    {
        public String[] intents;

        public String[] getIntents() {
            return intents;
        }

        public override string ToString()
        {
            // Intents are joined with ", ", so ["a","b"] prints "a, b".
            return String.Join(", ", intents);
        }
    }

    [Serializable]
    public class SlotsDictFromRasa
    {
        public Dictionary<string, string> slots = new Dictionary<string,string> ();
        /// <summary>
        /// Returns null rather than throwing when the slot is absent, and the crear_building
        /// command tests for that null to detect a missing argument.
        /// </summary>
        public string getValue(string name) {
            if (slots.ContainsKey(name))
            {
                return slots[name];
            }
            return null;
        }

        public override string ToString()
        {
            string a = "";

            foreach (KeyValuePair<string, string> entry in slots)
            {
                // Each entry becomes one line shaped like {"key":"value"}, with key and value
                // inserted as-is.
                a += "{\"" + entry.Key + "\":\"" + entry.Value + "\"}\n";
            }
            return a;
        }
    }

    [Serializable]
    public class SlotsListFromRasa
    {
        public SlotFromRasa[] slots;
        public override string ToString()
        {
            string a = "";
            foreach (var slot in slots)
            {
                a += slot.ToString() + "\n";
            }
            return a;
        }

        public SlotsDictFromRasa convertToDict(){
            SlotsDictFromRasa dict = new SlotsDictFromRasa();
            foreach (var item in slots)
            {
                // Indexer assignment means a repeated slot name keeps its last value instead of
                // throwing.
                dict.slots[item.getName()] = item.getValue();
            }
            return dict;
        }
    }

    [Serializable]
    public class SlotFromRasa
    {
        public string name;
        public string value;
        public string getName() {
            return name;
        }

        public string getValue() {
            return value;
        }

        public override string ToString()
        {
            return "{ " + getName() + " : " + getValue() + " }";
        }
    }
}
