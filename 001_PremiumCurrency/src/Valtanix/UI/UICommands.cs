using System.Linq;
using UnityEngine;

namespace Valtanix.UI
{
    /// <summary>
    /// Shows and hides windows: the GameObject of that name among all loaded objects, active or
    /// not.
    /// </summary>
    public static class UICommands
    {
        public static void ShowWindow(string windowName)
        {
            SetWindowActive(windowName, true);
        }

        public static void HideWindow(string windowName)
        {
            SetWindowActive(windowName, false);
        }

        private static void SetWindowActive(string windowName, bool active)
        {
            GameObject window = Resources.FindObjectsOfTypeAll<GameObject>().FirstOrDefault(g => g.name == windowName);
            if (window == null)
            {
                Log.WarningFormat("Window '{0}' not found.", windowName);
                return;
            }

            window.SetActive(active);
        }
    }
}
