/*
 * Plays the shared button sound whenever this object gets a pointer click. If the object has no
 * Button, every click plays it; if the Button component is disabled, the click is silent.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonClickSound : MonoBehaviour, IPointerClickHandler
{
    Button button;

    void Start ()
    {
        button = GetComponent<Button>();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if(button != null)
        {
            if(button.enabled)
            {
                DGSingleton<SFXManager>.Instance.PlayButtonEffect();
            }
        }
        else
        {
            DGSingleton<SFXManager>.Instance.PlayButtonEffect();
        }
    }
}
