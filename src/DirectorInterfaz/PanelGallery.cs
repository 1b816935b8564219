using System.Linq;
using UnityEngine;
using WebSocketSharp;
namespace DirectorInterfaz
{
    /// <summary>
    /// A panel taht handle a scene gallery
    /// </summary>
    public class PanelGallery : PanelBasic
    {
        [SerializeField] private ItemUI itemPrefab;
        private ParameterObjectUI _actualParamObjUI;
        private ISeteable _actualSet;
        /// <summary>
        /// function that clears the gallery
        /// </summary>
        public override void Clear()
        {
            _actualParamObjUI = null;
            _actualSet = null;
            foreach (Transform child in content)
            {
                Destroy(child.gameObject);
            }
        }
        /// <summary>
        /// function that does nothing in the gallery
        /// </summary>
        public override void Remove()
        {
        }
        /// <summary>
        /// function that links the actual panel with the param obj ui
        /// </summary>
        /// <param name="actualParam">the param obj ui where we want to link the panel</param>
        public void SetActualParameter(ParameterObjectUI actualParam)
        {
            // Opening the same parameter again keeps the current link. Any other parameter reloads
            // its folder.
            if (_actualParamObjUI != null && _actualParamObjUI == actualParam) return;
            _actualParamObjUI = actualParam;
            var path = actualParam.GetPath();
            LoadCustomPath(actualParam, path);
        }
        /// <summary>
        /// function that takes an object and sets in the param obj ui
        /// </summary>
        /// <param name="obj">the container object</param>
        private void SelectGalleryObject(Object obj)
        {
            // Assumes a target has been set; Clear sets it to null.
            _actualSet.Set(obj);
        }
        /// <summary>
        /// function that loads the gallery in a path
        /// </summary>
        /// <param name="seteableObj">the bind base with the gallery</param>
        /// <param name="path">the path where is going to be load data</param>
        public void LoadCustomPath(ISeteable seteableObj, string path)
        {
            _actualSet = seteableObj;
            // The text and action-selection panels are closed so that only the gallery stays open.
            dirController.SetTextArePanel(false);
            dirController.SetSelectActionPanel(false);
            // With an empty path the target is still set, but no items are listed.
            if (path.IsNullOrEmpty())
                return;
            var objs = Resources.LoadAll<Object>(path).ToList();
            foreach (var obj in objs)
            {
                var item = Instantiate(itemPrefab, content);
                item.SetupItem(null, obj);
                item.itemEvent = SelectGalleryObject;
            }
        }
    }
}
