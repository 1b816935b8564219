/*
 * Asset holding a list of audio clips; FormerlySerializedAs keeps data saved under the name
 * Musica.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(fileName = "QueueMusic", menuName = "ScriptableObjects/Queue Music", order = 0)]
public class MusicQueue : ScriptableObject
{
    [FormerlySerializedAs("Musica")] public List<AudioClip> musicList;
}
