/*
 * Serializable shapes for JsonUtility: one chatbot reply with recipient and text, and a wrapper
 * holding an array of replies.
 */
using UnityEngine;


[System.Serializable]
public class MensajeEnviadoPorChatbot {
    public string recipient_id;
    public string text;

    public string getText(){
        return this.text;
    }
    public string getPlayerId(){
        return this.recipient_id;
    }
}

[System.Serializable]
public class WrappedMensajeEnviadoPorChatbot{
    public MensajeEnviadoPorChatbot[] messages;
}
