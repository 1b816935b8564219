/*
 * Displays the given text in the talk panel as a bot message of type "text", ignoring the slots.
 */
using UnityEngine;

namespace Handlers
{
    public class HandleText : ResponseHandler
    {
        ActivateTalkPanel _talkPanel;
        public HandleText(ActivateTalkPanel talkPanel){
            _talkPanel = talkPanel;
        }
        public void execute(string texto, RasaMessageSerializers.SlotsDictFromRasa slots){
            //enviar un texto al panel del chatbot
            _talkPanel.UpdateDisplay("bot", texto, "text");
        }
    }
}
