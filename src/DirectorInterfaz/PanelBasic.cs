using UnityEngine;
namespace DirectorInterfaz
{
    /// <summary>
    /// class that handles a basic panel
    /// </summary>
    public class PanelBasic : Panel
    {
        [SerializeField] protected RectTransform content;
        /// <summary>
        /// function that clear all the childs in the panel
        /// </summary>
        public override void Clear()
        {
            // Clear only hides children while Remove destroys them. Destroy takes effect at the
            // end of the frame, so the loop is not disturbed.
            foreach (Transform child in content)
            {
                child.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// function that destroys all the childs in the panel
        /// </summary>
        public override void Remove()
        {
            foreach (Transform child in content)
            {
                Destroy(child.gameObject);
            }
        }
        /// <summary>
        /// function that returns the content panel data
        /// </summary>
        /// <returns></returns>
        public RectTransform GetContent()
        {
            return content;
        }
    }
}
