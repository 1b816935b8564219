using UnityEngine.EventSystems;

namespace DirectorInterfaz
{
    /// <summary>
    /// interface of the ui elements that handle the eventsystem pointer and report its state
    /// </summary>
    public interface IPointerObject : IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IPointerClickHandler, IPointerEnterHandler
    {
        /// <summary>
        /// function that returns if the object is clicked
        /// </summary>
        bool IsClicked();
        /// <summary>
        /// function that returns if the pointer is over the object
        /// </summary>
        bool IsOvered();
    }
}
