/*
 * Moves the head and teeth blend shapes while the AudioSource plays, stepping the weight by
 * blendSpeed each LateUpdate and reversing it at the bounds. When the audio stops, the weight
 * resets to 0.
 */
using UnityEngine;

public class TalkAnimation : MonoBehaviour
{
    AudioSource _audio;


    [SerializeField]
    private SkinnedMeshRenderer _head;
    [SerializeField] 
    private SkinnedMeshRenderer _teeth;

    float blend = 1f;
    bool blendIncrementa = true;
    public float blendSpeed = 10;
    private void Awake()
    {
        _audio = gameObject.GetComponent<AudioSource>();
        // Awake replaces any serialized references with the children found by these names.
        _head = transform.Find("Wolf3D_Head").GetComponent<SkinnedMeshRenderer>();
        _teeth = transform.Find("Wolf3D_Teeth").GetComponent<SkinnedMeshRenderer>();

    }

    private void LateUpdate()
    {
        Talk(_audio.isPlaying);

    }
    void Talk(bool isTalking)
    {
        if (isTalking == true)
        {
            // Bounds are checked before stepping, so with speed 10 from 1 the weight runs 1,
            // 11…101, then 91…1, -9, 1. After silence, 0 flips to increasing.
            if (blend >= 100f || blend <= 0f)
            {
                blendIncrementa = !blendIncrementa;
            }

            if (blendIncrementa == true)
            {
                blend += blendSpeed;
            }
            else
            {
                blend -= blendSpeed;
            }
        }
        else
        {
            blend = 0f;
            blendIncrementa = false;
        }
        _head.SetBlendShapeWeight(0, blend);
        // The teeth always trail the head by 20 weight units.
        _teeth.SetBlendShapeWeight(0, blend - 20f);
    }
}
