using UnityEngine;

namespace DirectorInterfaz
{
    /// <summary>
    /// class that handles all the panels data and behaviour for the director interface
    /// </summary>
    public abstract class IPanel
    {
        /// <summary>
        /// the main panel
        /// </summary>
        [Header("General Props")]
        [SerializeField] private RectTransform main;
        /// <summary>
        /// the content panel, where we have all the content
        /// </summary>
        [SerializeField] private RectTransform content;
        /// <summary>
        /// the main panels dimensions when it is open
        /// </summary>
        [SerializeField] private Vector2 openDimension;
        /// <summary>
        /// the main panels dimensions when it is closed
        /// </summary>
        [SerializeField] private Vector2 closeDimension;
        /// <summary>
        /// the time of the animation
        /// </summary>
        [SerializeField] private float timeAnimation = 0.25f;
        /// <summary>
        /// function that animates the panel to be opened
        /// </summary>
        public virtual void Open() { }
        /// <summary>
        /// function that animates the panel to be closed
        /// </summary>
        public virtual void Close() { }
        /// <summary>
        /// function that clear all the childes data
        /// </summary>
        public virtual void Clear() { }
        /// <summary>
        /// function that remove all the childes data
        /// </summary>
        public virtual void Remove() { }
    }
}
