/*
 * Popup that shows the combo count given to SetCombo, destroys itself one second after Start and
 * ignores the back button.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ComboPopup : DGPopup
{
    public Text txtCombo;

    public override void Start()
    {
        base.Start();
        Destroy(gameObject, 1);
    }

    public void SetCombo(int combo)
    {
        txtCombo.text = combo.ToString();
    }

    public override void OnBackButtonPressed()
    {
    }
}
