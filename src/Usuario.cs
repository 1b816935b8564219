/*
 * Controls a networked avatar. Only the PhotonView owner's copy reads input: it moves by keyboard
 * axes in FixedUpdate, turns while the right mouse button is held, and animates the mouth while
 * talking. Start names the object after the owner's nickname and turns on the camera and audio
 * listener for the owner alone.
 */
using Photon.Pun;
using UnityEngine;

public class Usuario : MonoBehaviour
{
    public float velocidadMovimiento = 2;
    float x;
    float y;
    float verticalLookRotation;
    public float mouseSensitivity = 3f;
    bool isClickHeld;
    public Animator anim;
    public Camera Cam;
    public SkinnedMeshRenderer _head;
    public SkinnedMeshRenderer _teeth;
 public bool _isTalking;
    float blend = 1;
    bool blendIncrementa = true;
    public float blendSpeed = 2f;

    PhotonView _pv;

    void Start()
    {
        _pv = GetComponent<PhotonView>();
        gameObject.name = _pv.Owner.NickName;
        gameObject.tag = "Player";
        if (_pv.IsMine)
        {
            gameObject
                .transform
                .Find("CameraHolder/Camera")
                .GetComponent<Camera>()
                .enabled =
                true;
            gameObject
                .transform
                .Find("CameraHolder/Camera")
                .GetComponent<AudioListener>()
                .enabled =
                true;
        }
    }

    void Update()
    {
        if (!_pv.IsMine)
            return;
        if (Input.GetKeyDown(KeyCode.LeftShift))
        {
            // Pressing and releasing Shift switches between fixed speeds of 5 and 2, overriding
            // any inspector value.
            velocidadMovimiento = 5;
        }
        if (Input.GetKeyUp(KeyCode.LeftShift))
        {
            velocidadMovimiento = 2;
        }
        Look();
        Talk(_isTalking);
    }

    private void FixedUpdate()
    {
        if (!_pv.IsMine)
            return;
        // While talking, no movement is read and the animator keeps the last speeds it was given.
        if (!_isTalking)
        {
            x = Input.GetAxis("Horizontal");
            y = Input.GetAxis("Vertical");
            anim.SetFloat("VelX", x);
            anim.SetFloat("VelY", y);
            // Moves in local space, scaled by the physics step: y of 1 at speed 2 with a 0.02 s
            // step moves 0.04 units forward.
            transform.Translate(x * Time.deltaTime * velocidadMovimiento, 0,0);
            transform.Translate(0,0,y * Time.deltaTime * velocidadMovimiento);
        }
    }

    void Look()
    {
        if (Input.GetMouseButtonDown(1))
        {
            isClickHeld = true;
        }

        if (Input.GetMouseButtonUp(1))
        {
            isClickHeld = false;
        }

        if (isClickHeld)
        {
            transform.Rotate(
                Vector3.up
                    * (Input.GetAxisRaw("Mouse X")
                    * mouseSensitivity)
            );
            // Subtracting a negated value adds Mouse Y times sensitivity. The pitch is clamped to
            // -60..90 and applied as a negative X angle, so moving the mouse up tilts the camera
            // up.
            verticalLookRotation -=
                Input.GetAxisRaw("Mouse Y") * mouseSensitivity * -1;
            verticalLookRotation =
                Mathf.Clamp(verticalLookRotation, -60f, 90f);
            Cam.transform.localEulerAngles =
                Vector3.left * verticalLookRotation;
        }
    }

    void Talk(bool isTalking)
    {
        if (isTalking)
        {
            // The weight rises by blendSpeed until it reaches 100, then falls until it reaches 0.
            // From the stopped state of 0, the first call flips to rising and gives 2 at the
            // default speed.
            if (blend >= 100f || blend <= 0)
            {
                blendIncrementa = !blendIncrementa;
            }

            if (blendIncrementa)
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
            blend = 0;
            blendIncrementa = false;
        }
        _head.SetBlendShapeWeight(0, blend);
        _teeth.SetBlendShapeWeight(0, blend);
    }
}
