using UnityEngine;
namespace DirectorInterfaz
{
    /// <summary>
    /// abstract class that handles all the panels behaviour
    /// </summary>
    public abstract class Panel : MonoBehaviour
    {
        [Header("General Props")]
        [SerializeField] protected RectTransform main;
        [SerializeField] protected DirectorInterfazController dirController;
        /// <summary>
        /// function that defines behaviour to clear the panel
        /// </summary>
        public abstract void Clear();
        /// <summary>
        /// function that defines behaviour to remove the panel content
        /// </summary>
        public abstract void Remove();
        /// <summary>
        /// function that defines behaviour to open the panel
        /// </summary>
        public virtual void Open()
        {
            // The base open and close only toggle the main object. Subclasses may animate the size
            // instead.
            main.gameObject.SetActive(true);
        }
        /// <summary>
        /// function that defines behaviour to close the panel
        /// </summary>
        public virtual void Close()
        {
            main.gameObject.SetActive(false);
        }
        /// <summary>
        /// function that defines all the panel attributes
        /// </summary>
        /// <param name="dirController"></param>
        public void SetController(DirectorInterfazController dirController)
        {
            // This allows panels created at runtime to get the controller, since they are not
            // wired up in the scene.
            this.dirController = dirController;
        }
    }
}
