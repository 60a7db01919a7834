/*
 * A component with an empty OnEnable, so enabling it does nothing.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class StageBuilder : MonoBehaviour
{
    public void OnEnable()
    {
        
    }
}
