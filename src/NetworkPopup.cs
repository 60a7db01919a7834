/*
 * Popup with no behaviour beyond DGPopup; the back button simply calls Close.
 */
using UnityEngine;
using UnityEngine.UI;

public class NetworkPopup : DGPopup
{
    public override void Start()
    {
        base.Start();        
    }

    public override void Close()
    {
        base.Close();
    }

    public override void OnBackButtonPressed()
    {
        Close();
    }
}
