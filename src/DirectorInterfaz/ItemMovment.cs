using UnityEngine;
namespace DirectorInterfaz
{ 
    /// <summary>
    /// class that handles the behaviour of the threeview arms
    /// </summary>
    public class ItemMovment : MonoBehaviour
    {
        /// <summary>
        /// the movement speed of the arms
        /// </summary>
        public float moveSpeed = 10f;
        private Vector3 _lastMousePosition;
        private bool _select;
        /// <summary>
        /// function that setups the behaviour
        /// </summary>
        void Start()
        {
            _select = false;
        }
        /// <summary>
        /// function that handles the movement of the arms following the mouse position
        /// </summary>
        void Update()
        {
            // Dragging works only while the item is selected. The first frame of a press records
            // where it started, so there is no jump.
            if (!_select) return;
            if (Input.GetMouseButtonDown(0))
            {
                _lastMousePosition = Input.mousePosition;
            }
            else if (Input.GetMouseButton(0))
            {
                var delta = Input.mousePosition - _lastMousePosition;
                // Horizontal mouse movement drives world X and vertical mouse movement drives
                // world Z, so the item moves on the ground plane. For example, a delta of (2,1) at
                // speed 10 over 0.02 s moves it by (0.4, 0, 0.2).
                transform.position += new Vector3(delta.x, 0, delta.y) * moveSpeed * Time.deltaTime;
                _lastMousePosition = Input.mousePosition;
            }
        }
        /// <summary>
        /// function that turns on the movement
        /// </summary>
        public void Select()
        {
            _select = true;
        }
        /// <summary>
        /// function that turns off the movement
        /// </summary>
        public void DeSelect()
        {
            _select = false;
        }
    }
}
