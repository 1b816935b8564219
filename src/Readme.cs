/*
 * ScriptableObject data: an icon, titles, a layout flag, an icon width limit and sections holding
 * heading, text, link text and URL.
 */
using UnityEngine;

public class Readme : ScriptableObject
{
    
    public Texture2D icon;
    public string title;
    public string titlesub;
    public Section[] sections;
    public bool loadedLayout;
    public float iconMaxWidth = 128f; 

    [System.Serializable]
     public class Section
    {
        public string heading, text, linkText, url;
    }
}
