/*
 * Reward display: Show caps each count and then activates that many randomly chosen icons from
 * each serialized list. The back button is ignored.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class EarnItemPopup : DGPopup
{
    public List<GameObject> gems;
    public List<GameObject> hammers;
    public List<GameObject> refreshes;

    public void Show(int gemCount, int hammerCount, int refreshCount)
    {
        // These are display caps, not granted amounts: a grant of 60 gems, 9 hammers and 9
        // refreshes shows 50, 2 and 2 icons. Each list needs at least the capped number of objects
        // for the loops below.
        gemCount = Mathf.Min(gemCount, 50);
        hammerCount = Mathf.Min(hammerCount, 2);
        refreshCount = Mathf.Min(refreshCount, 2);

        if(gemCount > 0)
        {
            // A shuffled copy picks random icons without reordering the serialized list.
            List<GameObject> list = new List<GameObject>(gems);
            DGMisc.Shuffle(list);
            for(int i = 0; i < gemCount; ++i)
            {
                list[i].SetActive(true);
            }
            // The sound plays only when gems are shown.
            DGSingleton<SFXManager>.Instance.PlayEffect("Earn Coin", 0.4f);
        }

        if(hammerCount > 0)
        {
            List<GameObject> list = new List<GameObject>(hammers);
            DGMisc.Shuffle(list);
            for (int i = 0; i < hammerCount; ++i)
            {
                list[i].SetActive(true);
            }
        }

        if (refreshCount > 0)
        {
            List<GameObject> list = new List<GameObject>(refreshes);
            DGMisc.Shuffle(list);
            for (int i = 0; i < refreshCount; ++i)
            {
                list[i].SetActive(true);
            }
        }
    }

    public override void OnBackButtonPressed()
    {
    }
}
