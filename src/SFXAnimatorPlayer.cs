/*
 * Passes the given effect name straight to the shared sound-effect manager.
 */
using UnityEngine;

public class SFXAnimatorPlayer : MonoBehaviour
{

    public void PlaySound(string filename)
    {
        DGSingleton<SFXManager>.Instance.PlayEffect(filename);
    }

}
