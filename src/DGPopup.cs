/*
 * Base of every popup, with the stack of open popups the back key works on. Create instantiates a
 * popup prefab under a parent and puts it on the stack; a popup placed in a scene joins the stack at
 * its Start. Only popups that are shown and not destroyed count, newest last, and Close takes the
 * popup off the stack and destroys it.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class DGPopup : MonoBehaviour
{
    private static List<DGPopup> popups = new List<DGPopup>();

    public static T Create<T>(GameObject prefab, Transform parent) where T : DGPopup
    {
        T popup = Instantiate(prefab, parent).GetComponent<T>();
        Register(popup);
        return popup;
    }

    public static int GetPopupCount()
    {
        return GetShownPopups().Count;
    }

    public static void BackButtonPressed()
    {
        List<DGPopup> shown = GetShownPopups();
        if (shown.Count > 0)
        {
            shown[shown.Count - 1].OnBackButtonPressed();
        }
    }

    public static T FindPopup<T>() where T : DGPopup
    {
        List<DGPopup> shown = GetShownPopups();
        for (int i = shown.Count - 1; i >= 0; i--)
        {
            if (shown[i] is T)
            {
                return (T)shown[i];
            }
        }
        return null;
    }

    private static void Register(DGPopup popup)
    {
        if (!popups.Contains(popup))
        {
            popups.Add(popup);
        }
    }

    private static List<DGPopup> GetShownPopups()
    {
        // Popups destroyed by other means (a timed Destroy, a scene load) leave the stack here.
        popups.RemoveAll(p => p == null);
        return popups.FindAll(p => p.gameObject.activeInHierarchy);
    }

    public virtual void Start()
    {
        Register(this);
    }

    public virtual void Close()
    {
        popups.Remove(this);
        Destroy(gameObject);
    }

    public abstract void OnBackButtonPressed();
}
