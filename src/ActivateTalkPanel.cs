using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using UnityEngine.Networking;
using System;
using StorysUtils;
using Handlers;
using System.Linq;
using RasaMessageSerializers;
using Photon.Pun;

// Se activa un canvas para hablar si estamos cerca de un agente y damos click al boton correspondiente
public class ActivateTalkPanel : MonoBehaviour
{
    /// <summary>
    /// Static, so the player and agent claim is shared by every agent. While it is set, other
    /// agents ignore entering players.
    /// </summary>
    private static GameObject _player;
    private static GameObject _agileBot = null;

    private bool _isTalking = false;
    protected Animator animator;

    private Canvas _chat;
    private Canvas _buttonActivateChat;

    private GameObject _contentDisplayObject;
    private InputField _input;
    private Button _openChatButton;
    private Button _closeChatButton;
    private Button _sendButton;
    private GameObject botBubble;
    private GameObject userBubble;
    private int allMessagesHeight = 15;
    // padding que tendra cada mensaje
    private const int _messagePadding = 15;

    private bool _isButtonClicked = false;
    public bool increaseContentObjectHeight = false;
    public bool receiveMessage = false;
    public bool isMale;

    //Handlers
    private ResponseHandler _responseHandler;

    private string _url = "http://localhost:5012/webhooks/rest/webhook/?receiver=";
    public string agilebot_charlatan = "";

    // Storys utils
    public bool areStoriesInUnity = false;
    private StorysManager _storysManager = new StorysManager();


    void Start()
    {
        // Only a claim whose agent is gone (its scene unloaded) is cleared: the claim is empty after
        // the scene loads, and an agent spawned later leaves a live claim as it is.
        if (_agileBot == null) _player = null;
        _isTalking = false;
        // Load Prefabs to display in Messages
        botBubble = Resources.Load<GameObject>("Chat Bubbles/BotBubble");
        userBubble = Resources.Load<GameObject>("Chat Bubbles/UserBubble");

        animator = GetComponent<Animator>();
        // Only the agent named "Arquitecto" routes replies through the actions handler. Other
        // agents show the reply text directly.
        if (gameObject.name == "Arquitecto")
        {
            _responseHandler = new AgileroomActionsHandler(this);
        }


        // This trigger sphere, radius 1.5 and centred 1 unit up, drives OnTriggerEnter and
        // OnTriggerExit.
        SphereCollider playerDetect = gameObject.AddComponent<SphereCollider>();
        playerDetect.center = new Vector3(0, 1.0f, 0);
        playerDetect.radius = 1.5f;
        playerDetect.isTrigger = true;

        GameObject talkTemplate = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/ChatTemplates/ChatTemplateUI"), gameObject.transform);

        _chat = talkTemplate.transform.Find("Canvas_Chat").gameObject.GetComponent<Canvas>();
        _buttonActivateChat = talkTemplate.transform.Find("Canvas_Talk_Panel").gameObject.GetComponent<Canvas>();

        displayButton(false);
        displayChat(false);

        _openChatButton = _buttonActivateChat.gameObject.transform.Find("Talk_Panel").gameObject.GetComponent<Button>();
        _openChatButton.onClick.AddListener(buttonClicked);

        _closeChatButton = _chat.gameObject.transform.Find("ScrollView/ButtonClose").gameObject.GetComponent<Button>();
        _closeChatButton.onClick.AddListener(deactivateChat);

        _sendButton = _chat.gameObject.transform.Find("Send").gameObject.GetComponent<Button>();
        _sendButton.onClick.AddListener(sendMessageToRasa);
        // Sending stays disabled until activateChat opens the chat.
        _sendButton.interactable = false;

        _contentDisplayObject = _chat.gameObject.transform.Find("ScrollView/Viewport/Content").gameObject;

        _input = _chat.gameObject.transform.Find("InputField").gameObject.GetComponent<InputField>();
    }
    void Update()
    {
        // While chatting, the click flag stays set. It is cleared only by deactivateChat.
        if (_isTalking)
        {
            return;
        }
        // Se espera por la activacion de la conversacion
        if (_player && isButtonClicked())
        {
            activateChat();
        }
    }

    // Activa la conversacion
    private void activateChat()
    {
        displayButton(false);
        displayChat(true);
        // The player object must carry a Usuario component.
        _player.GetComponent<Usuario>()._isTalking = true;
        _isTalking = true;
        _sendButton.interactable = true;
    }

    // Desactiva la converscion
    public void deactivateChat()
    {
        displayButton(true);
        // The claimed player stays set, so the next Update would reopen the chat unless the click
        // flag is cleared here.
        resetButtonState();
        displayChat(false);
        _player.GetComponent<Usuario>()._isTalking = false;
        _isTalking = false;
        _sendButton.interactable = false;
    }

    //Detecta si el jugador local esta cerca del agente
    protected virtual void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player") && _player == null && other.GetComponent<PhotonView>().IsMine)
        {
            _player = other.gameObject;
            _agileBot = gameObject;
            displayButton(true);
        }
    }
    protected virtual void OnTriggerExit(Collider other)
    {
        // Only the agent that claimed the player releases it. An open chat keeps the claim even
        // after the player walks away.
        if (other.CompareTag("Player") && other.gameObject == _player && gameObject.GetInstanceID() == _agileBot.GetInstanceID() && !_isTalking)
        {
            displayButton(false);
            _player = null;
            _agileBot = null;
        }
    }

    private void buttonClicked()
    {
        _isButtonClicked = true;
    }

    private void displayButton(bool state)
    {
        _buttonActivateChat.enabled = state;
    }
    private void displayChat(bool state)
    {
        _chat.enabled = state;
    }
    private bool isButtonActive()
    {
        return _buttonActivateChat.enabled;
    }
    private bool isChatActive()
    {
        return _chat.enabled;
    }
    private bool isButtonClicked()
    {
        return _isButtonClicked;
    }
    private void resetButtonState()
    {
        _isButtonClicked = false;
    }

    public virtual void UpdateDisplay(string sender, string message, string messageType)
    {
        GameObject chatBubble = CreateChatBubble(sender, message);

        AddChatComponent(chatBubble, message, sender);

        // Positioning needs the bubble's final size, so it runs in a coroutine on the bubble
        // object.
        StartCoroutine(
            SetChatBubblePosition(chatBubble.transform.parent.GetComponent<RectTransform>(), sender)
            );
    }

    /**
     * In this method the chat bubble is created (that already contains the required paddings)
     */
    protected virtual GameObject CreateChatBubble(string sender, string message)
    {
        GameObject chatBubble;
        int padding_left,
            padding_right;

        // Any sender other than "user" gets bot styling.
        if (sender == "user")
        {
            // Instantiate the chat bubble game object and set the content display object as the parent
            chatBubble = GameObject.Instantiate(userBubble);
            chatBubble.transform.SetParent(_contentDisplayObject.transform, false);
            // Set up variables that will be modified to fir bot messages
            padding_left = 10;
            padding_right = 20;
        }
        else
        {
            // Instantiate the chat bubble game object and set the content display object as the parent
            chatBubble = GameObject.Instantiate(botBubble);
            chatBubble.transform.SetParent(_contentDisplayObject.transform, false);
            // Set up variables that will be modified to fir bot messages
            padding_left = 20;
            padding_right = 10;
        }

        // Add an automatic content fitter, to automatically adjust the size based on the inner text
        ContentSizeFitter contentFitter = chatBubble.AddComponent<ContentSizeFitter>();
        contentFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
        contentFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

        // Add the padding to the chat bubble
        VerticalLayoutGroup layout = chatBubble.AddComponent<VerticalLayoutGroup>();
        layout.padding = new RectOffset(padding_left, padding_right, 5, 5);
        layout.childAlignment = TextAnchor.MiddleCenter;

        // This is the object with the actual chat text
        return chatBubble.transform.GetChild(0).gameObject;
    }

    /**
     * In this method we add the chat panel to the text in order to display the message
     */
    protected virtual void AddChatComponent(GameObject chatBubbleObject, string message, string sender)
    {
        // Here we set the maximum width of the panel, to add padding to the panel
        int columnWidth = (int)Math.Ceiling((_contentDisplayObject.transform.GetComponent<RectTransform>().rect.width - 40) / 10d);
        Text chatPanel = chatBubbleObject.AddComponent<Text>();

        // This panel contains the text with the message to be displayed
        chatPanel.font = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
        chatPanel.fontSize = 18;
        chatPanel.alignment = TextAnchor.MiddleLeft;

        // Add a new line to the text every time it exceeds the column width
        if (message.Length > columnWidth)
        {
            string[] words = message.Split(' ');

            System.Text.StringBuilder str = new System.Text.StringBuilder();
            string line = "";

            foreach (var word in words)
            {
                if ((line + word).Length > columnWidth)
                {
                    str.AppendLine(line);
                    line = "";
                }

                line += string.Format("{0} ", word);
            }

            if (line.Length > 0)
                str.AppendLine(line);

            message = str.ToString();
        }

        chatPanel.text = message;
    }

    /**
     * In this method we set the position of the chat bubble, the reason this is a coroutine is because we have
     * to wait for the change of the inner text to update the size of the bubble
     */
    protected virtual IEnumerator SetChatBubblePosition(RectTransform chatBubblePos, string sender)
    {
        // Waits until ContentSizeFitter has sized the bubble before sizeDelta.y is read.
        yield return new WaitForEndOfFrame();

        // Senders other than "user" or "bot" stay at x 0. The running height starts at 15, so a
        // 40-high first bubble moves it to 70 and is placed at y -70.
        int messagePosX = 0;
        // Set up the position in the X (horizontal) axis based on the sender
        if (sender == "user")
        {
            messagePosX = -20;
        }
        else if (sender == "bot")
        {
            messagePosX = 20;
        }
        // Update the height with which every new message will be placed
        allMessagesHeight += _messagePadding + (int)chatBubblePos.sizeDelta.y;

        // Set the position in the Y (vertical) axis
        chatBubblePos.anchoredPosition3D = new Vector3(messagePosX, -allMessagesHeight, 0f);

        // Past 340, the content grows to the running height plus padding and scrolls to the
        // bottom.
        if (allMessagesHeight > 340)
        {
            // Increase the height of the content object, this will place the messages higher on the main textarea
            RectTransform contentRect = _contentDisplayObject.GetComponent<RectTransform>();
            contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x, allMessagesHeight + _messagePadding);

            _contentDisplayObject.transform.GetComponentInParent<ScrollRect>().verticalNormalizedPosition = 0f;
        }
    }

    public void changeInputField(string mensaje)
    {
        _input.text = mensaje;
    }
    public void enabledInputField(bool status)
    {
        _input.enabled = status;
    }
    // Enviar el mensaje actual al chatbot Rasa, para obtener una respuesta
    public void sendMessageToRasa()
    {
        // The text is read before the field is cleared. It is echoed as a user bubble before the
        // request is sent, even when empty.
        string theMessageToSend = _input.text;
        changeInputField("");
        // The sender id is the nickname stored in PlayerPrefs. It is an empty string if the key
        // was never saved.
        string recipient_id = PlayerPrefs.GetString("nickname");

        PostMessage postReq = new PostMessage { sender = recipient_id, message = theMessageToSend };
        string jsonBody = JsonUtility.ToJson(postReq);
        UpdateDisplay("user", theMessageToSend, "text");
        StartCoroutine(PostRequest(_url + agilebot_charlatan, jsonBody));
    }

    private IEnumerator PostRequest(string url, string jsonBody)
    {
        using UnityWebRequest request = new UnityWebRequest(url, "POST");
        System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
        byte[] bodyRaw = encoding.GetBytes(jsonBody);
        request.uploadHandler = new UploadHandlerRaw(bodyRaw);
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json");
        // Connection errors and HTTP error statuses stop here.
        yield return request.SendWebRequest();
        if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
            Debug.Log("Error While Sending: " + request.error);
        else
        {
            string request_result = request.downloadHandler.text;

            // JsonUtility cannot read a top-level array, so the reply array is wrapped under
            // "messages".
            WrappedMensajeEnviadoPorChatbot messages = JsonUtility.FromJson<WrappedMensajeEnviadoPorChatbot>("{\"messages\":" + request_result + "}");
            if (messages.messages.Length < 1)
            {
                Debug.Log("Se recibió una respuesta pero está vacía");
                UpdateDisplay("bot", "No puedo formularte una respuesta acorde, disculpame", "text");
            }
            else
            {
                // Only the first message is used. The text is read as "head|;name|value|;…", with
                // the displayed part before the first "|".
                string text = messages.messages[0].getText();

                SlotsDictFromRasa SlotsDict = parseSlots(text).convertToDict();
                if (areStoriesInUnity == true)
                {
                    // Requires a "|" in the text. Everything up to one character before it is read
                    // as the intent list, with single quotes turned into double quotes.
                    string trackerMessageStr = text.Substring(0, text.IndexOf("|") - 1);
                    string trackerMessageFixed = "{\"intents\":" + trackerMessageStr.Replace("'", "\"") + "}";
                    TrackerMessageFromRasa trackerMessage = JsonUtility.FromJson<TrackerMessageFromRasa>(trackerMessageFixed);
                    // The utterance, "<handler> <rest>", is run by HandleAction: "text ..." is shown,
                    // "agileroom ..." builds.
                    new HandleAction(this).execute(_storysManager.getUtter(trackerMessage.getIntents()), SlotsDict);
                }

                // Return textual response messages here

                else if (_responseHandler != null)
                {
                    // The handler receives only the text before the first "|". Without a handler,
                    // the full raw text, slots included, is shown.
                    _responseHandler.execute(text.Substring(0, text.IndexOf("|")), SlotsDict);
                }
                else
                {
                    UpdateDisplay("bot", text, "text");
                }
            }
        }

    }

    private SlotsListFromRasa parseSlots(string text)
    {
        string result = "{\"slots\": [";
        var listOfSlots = text.Split(new[] { "|;" }, StringSplitOptions.None);
        string[] listOfPropSlots = listOfSlots.Skip(1).ToArray();
        // Slots are read only when at least two parts follow the first "|;". For
        // "hola|;color|rojo|;", the trailing empty part ends the loop.
        if (listOfPropSlots.Length > 1)
        {
            foreach (var slot in listOfPropSlots)
            {
                if (slot == "")
                {
                    break;
                }
                // Each slot must contain a "|", or indexing [1] throws.
                string slotName = slot.Split('|')[0].Replace("\\", "\\\\").Replace("\"", "\\\"");
                string slotValue = slot.Split('|')[1].Replace("\\", "\\\\").Replace("\"", "\\\"");
                result += "{\"name\":\"" + slotName + "\",\"value\":\"" + slotValue + "\"},";
            }
            //We remove the last comma
            result = result.Substring(0, result.Length - 1);
        }
        result += "]}";
        return JsonUtility.FromJson<SlotsListFromRasa>(result);
    }
}
