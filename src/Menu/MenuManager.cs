/*
 * Shows one menu panel at a time: Start maps six fixed names to their panels, and OpenMenu hides
 * the current panel and shows the requested one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Menu
{
    public class MenuManager : MonoBehaviour
    {
        [SerializeField] GameObject loadingMenu;
        [SerializeField] GameObject titleMenu;
        [SerializeField] GameObject createProjectMenu;
        [SerializeField] GameObject errorMenu;
        [SerializeField] GameObject optionsMenu;
        [SerializeField] GameObject avatarMenu;

        Dictionary<string, GameObject> _menus;

        string _activeMenu = "loading";

        void Start()
        {
            _menus = new Dictionary<string, GameObject> { 
                { "loading", loadingMenu },
                { "title", titleMenu },
                { "crearProy", createProjectMenu },
                { "error", errorMenu },
                { "options", optionsMenu },
                { "avatar", avatarMenu }
            };
        }

        public void OpenMenu(string menuName)
        {
            // Tracking starts at "loading", so the first call hides the loading panel; menuName
            // must be one of the six keys.
            _menus[_activeMenu].SetActive(false);
            _activeMenu = menuName;
            _menus[_activeMenu].SetActive(true);
        }
    }
}
