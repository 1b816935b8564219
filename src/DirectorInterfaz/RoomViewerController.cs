/*
 * Controls a camera that views a room. Start records the camera's position, angles and field of
 * view, plus the target's position. While the image pointer reports a click, Update pans with the
 * right button, orbits around the recorded target position with the left button, and zooms by
 * changing the field of view with the wheel. ResetView tweens all of these back with LeanTween and
 * resets the orbit angles.
 */
using UnityEngine;

namespace DirectorInterfaz
{
    public class RoomViewerController : MonoBehaviour
    {
        [Header("General Configs")]
        [SerializeField] private ImagePointer canvasView;
    
        [Header("Orbital Camera Configs")]
        [SerializeField] private Transform target;
        [SerializeField] private float speedTransition = 0.33f;
        [SerializeField] private float distance = 10f;
        [SerializeField] private float xSpeed = 250f;
        [SerializeField] private float ySpeed = 120f;
        [SerializeField] private float yMinLimit = -20f;
        [SerializeField] private float yMaxLimit = 80f;
    
        [Header("Zoom Camera Configs")]
        [SerializeField] private float zoomSpeed = 250f;
        [SerializeField] private float zoomMin = 30f;
        [SerializeField] private float zoomMax = 80f;
    
        private Vector3 _originalPosition;
        private Vector3 _originalTargetPosition;
        private Vector3 _originalAngles;
        private float _originalZoom;
        
        private float _x;
        private float _y;

        /// <summary>
        /// Taken from the same GameObject in Start, so this component needs a Camera beside it.
        /// </summary>
        private Camera _cam;
        
        private void Start()
        {
            _cam = gameObject.GetComponent<Camera>();
            
            _originalTargetPosition = target.position;
            _originalPosition = transform.position;
            _originalAngles = transform.eulerAngles;
            _originalZoom = _cam.fieldOfView;

            // The orbit starts from the current orientation: yaw comes from the y angle and pitch
            // from the x angle.
            _x = _originalAngles.y;
            _y = _originalAngles.x;
        }

        private void Update()
        {
            if (!canvasView.IsClicked()) return;
            
            if (Input.GetMouseButton(1))
            {
                float horizontal = Input.GetAxis("Mouse X");  
                float vertical = Input.GetAxis("Mouse Y");
            
                // Pans along world axes, not camera axes. The horizontal input is negated, so
                // dragging right moves the camera left.
                transform.position += new Vector3(-horizontal, vertical, 0);
            }

            if (Input.GetMouseButton(0))
            {
                // The 0.02 factor scales mouse motion. For example, a Mouse X value of 1 turns the
                // camera 250 * 0.02 = 5 degrees.
                _x += Input.GetAxis("Mouse X") * xSpeed * 0.02f;
                _y -= Input.GetAxis("Mouse Y") * ySpeed * 0.02f;

                _y = ClampAngle(_y, yMinLimit, yMaxLimit);
            
                var rotation = Quaternion.Euler(_y, _x, 0);
                // Orbits around the target's starting position, not its current one, and
                // recomputes the camera position from scratch, so an earlier pan offset is
                // discarded.
                var position = rotation * new Vector3(0.0f, 0.0f, -distance) + _originalTargetPosition;
            
                transform.rotation = rotation;
                transform.position = position;
            }

            // Scrolling up narrows the field of view. For example, one wheel step gives 250 * 0.01
            // = 2.5 degrees, clamped to 30 through 80.
            _cam.fieldOfView -= Input.mouseScrollDelta.y * zoomSpeed * 0.01f;
            _cam.fieldOfView = Mathf.Clamp(_cam.fieldOfView, zoomMin, zoomMax);
        }

        /// <summary>
        /// Wraps the angle once by 360 and then clamps it. For example, 400 becomes 40 and stays
        /// there, while -370 becomes -10.
        /// </summary>
        private float ClampAngle(float angle, float min, float max)
        {
            if (angle < -360f) angle += 360f;
            if (angle > 360f) angle -= 360f;
            return Mathf.Clamp (angle, min, max);
        }

        public void ResetView()
        {
            //Transiciones de zoom y posiciones
            LeanTween.value(_cam.fieldOfView, _originalZoom, speedTransition).setOnUpdate((value) =>
            {
                _cam.fieldOfView = value;
            });
            
            // Each tween lasts speedTransition seconds and runs alongside the field-of-view tween
            // started above.
            transform.LeanRotate(_originalAngles, speedTransition).setEaseInOutSine();
            transform.LeanMove(_originalPosition, speedTransition).setEaseInOutSine();
            target.LeanMove(_originalTargetPosition, speedTransition).setEaseInOutSine();

            //Cambio de variables esfericas para que no se note el cambio brusco
            _x = _originalAngles.y;
            _y = _originalAngles.x;
        }
    }
}
