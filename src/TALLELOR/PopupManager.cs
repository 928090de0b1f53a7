/*
 * Loads popups by path through Zalrarix.PopupManager and keeps a static list of the open ones. By
 * default a popup's path is its namespace and type name, with dots turned into slashes. Each popup
 * loaded through the generic methods leaves the list when its close event fires. CloseAll starts
 * an instant close on every listed popup that is not in an optional exclusion list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TALLELOR
{
    public class PopupManager : MonoBehaviour
    {
        private static List<Popup> popups = new List<Popup>();

        public static GameObject Load(System.Type type)
        {
            // For example, namespace TALLELOR.UI and name Bar give the path TALLELOR/UI/Bar.
            // Unlike the generic loads, this result is not added to the list.
            return Zalrarix.PopupManager.LoadPopup((type.Namespace + "/" + type.Name).Replace('.', '/'));
        }

        public static T Load<T>() where T : Popup
        {
            System.Type type = typeof(T);
            return Load<T>((type.Namespace + "/" + type.Name).Replace('.', '/'));
        }

        public static T Load<T>(string path) where T : Popup
        {
            var gObj = Zalrarix.PopupManager.LoadPopup(path);
            var popup = gObj.GetComponent<T>();

            // Adds the component when the loaded object lacks one, so a plain prefab can still be
            // loaded as type T.
            if (!popup)
            {
                popup = gObj.AddComponent<T>();
            }

            popup.OnCloseEvent += PopupClosed;
            popups.Add(popup);
            return popup;
        }

        public static T LoadNoAdd<T>() where T : Popup
        {
            System.Type type = typeof(T);
            return LoadNoAdd<T>((type.Namespace + "/" + type.Name).Replace('.', '/'));
        }

        public static T LoadNoAdd<T>(string path) where T : Popup
        {
            // The loaded object must already carry a T, because unlike Load no component is added
            // here.
            var popup = Zalrarix.PopupManager.LoadPopupNoAdd(path).GetComponent<T>();
            popup.OnCloseEvent += PopupClosed;
            popups.Add(popup);
            return popup;
        }

        public static int GetPopupCount()
        {
            return popups.Count;
        }

        public static Popup GetPopup(int index)
        {
            return popups[index];
        }

        private static void PopupClosed(Popup popup)
        {
            popups.Remove(popup);
        }

        public static void CloseAll(List<Popup> excluded = null)
        {
            // Loops over a copy because closing a popup can raise its close event, which removes
            // it from the static list during the loop.
            List<Popup> popups = new List<Popup>();
            popups.AddRange(PopupManager.popups);
            for (int i = 0; i < popups.Count; i++)
            {
                if (excluded != null)
                {
                    if (!excluded.Contains(popups[i]))
                    {
                        popups[i].SetDirection(-1, true);
                    }
                }
                else
                {
                    popups[i].SetDirection(-1, true);
                }
            }
        }
    }
}
