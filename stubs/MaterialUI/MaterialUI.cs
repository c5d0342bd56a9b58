// Stand-in for the MaterialUI kit: the screen manager shows one child screen at a time; the nav
// drawer, menu arrow and selection box keep their state only.
using UnityEngine;

namespace MaterialUI
{
    public class ScreenManager : MonoBehaviour
    {
        /// <summary>Shows the child screen of that name and hides the others.</summary>
        public void Set(string screenName)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                GameObject screen = transform.GetChild(i).gameObject;
                screen.SetActive(screen.name == screenName);
            }
        }
    }

    public class NavDrawerConfig : MonoBehaviour
    {
        public bool isOpen { get; private set; }
        public void Open() { isOpen = true; }
        public void Close() { isOpen = false; }
    }

    public class MenuArrowAnim : MonoBehaviour
    {
        public bool showsArrow { get; private set; }
        public void Menu() { showsArrow = false; }
        public void Arrow() { showsArrow = true; }
    }

    public class SelectionBoxConfig : MonoBehaviour { }
}
