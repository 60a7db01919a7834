/*
 * Sets the EventSystem's drag threshold from a physical distance, so a drag needs the same finger
 * travel on any screen density.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EventSystemDragModifier : MonoBehaviour
{
    const float inchToCm = 2.54f;

    private EventSystem eventSystem;

    [SerializeField]private float dragThresholdCM = 0.5f;

	private void SetDragThreshold()
    {
        if (eventSystem != null)
        {
            // Centimetres become pixels by dpi divided by 2.54: 0.5 cm at 320 dpi gives 62.99,
            // truncated to 62.
            eventSystem.pixelDragThreshold = (int)(dragThresholdCM * Screen.dpi / inchToCm);
        }
    }

    private void Awake()
    {
        eventSystem = transform.GetComponent<EventSystem>();
        SetDragThreshold();
    }
}
