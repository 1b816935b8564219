/*
 * Plain data types for JSON: outgoing chat and simulation requests, carrying an optional metadata
 * map or a start and end date range, and an incoming wrapper whose messages array holds reply
 * entries.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;
using Newtonsoft.Json;

#region  Jsons
public class PostMessage
{
    public string message;
    public string sender;
}

public class PostMessageChat{
    public string message;
    public string sender;
    public Dictionary<string, string> metadata;
}

[Serializable]
public class ParametersSim
{
    public string start_date;
    public string end_date;
}

[Serializable]
public class PostMessageSimulation
{
    public string recipient;
    public string action;
    public ParametersSim parameters;
}
#endregion


#region mensajes entrantes
[Serializable]
public class RecieveData 
{
    /// <summary>
    /// Field names are the JSON keys, so their spelling must match the incoming payload exactly.
    /// </summary>
    public string recipient_id;
    public string text;
    public string image;
    public string attachemnt;
    public string button;
    public string element;
    public string quick_replie;
}

[Serializable]
public class RootMessages
{
    public RecieveData[] messages;
}
#endregion
