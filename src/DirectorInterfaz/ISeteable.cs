using Object = UnityEngine.Object;

namespace DirectorInterfaz
{
    /// <summary>
    /// interface of the elements that receive an object chosen in the gallery
    /// </summary>
    public interface ISeteable
    {
        /// <summary>
        /// function that sets the chosen object
        /// </summary>
        /// <param name="obj">the chosen object</param>
        /// <param name="customPath">optional path that replaces the one built from the object</param>
        void Set(Object obj, string customPath = null);
    }
}
