/*
 * One colored line of a piece or cell, shown through imgBlock. ActiveLine shows it in a color
 * group. InActiveLine clears it, keeping the removed group in lastColorGroup until a delayed
 * callback fires. That callback may spawn a destroy effect sized by lineType and tinted with the
 * old color, unless CancelAnimate ran in between.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BlockLine : MonoBehaviour
{
    public enum BlockLineType
    {
        Big,
        Mid,
        Small
    }

    public GameObject parentObject;
    public Image imgBlock;
    public BlockLineType lineType;

    [HideInInspector]
    public bool isActiveBlock;
    [HideInInspector]
    public int colorGroup = -1;
    [HideInInspector]
    public int lastColorGroup = -1;

    /// <summary>
    /// Set by CancelAnimate, cleared by each InActiveLine and read when the delayed callback fires.
    /// </summary>
    bool isAnimateCancelled = false;

    public void ActiveLine(int group, Color color)
    {
        isActiveBlock = true;
        imgBlock.color = color;
        imgBlock.gameObject.SetActive(true);
        colorGroup = group;
    }

    public void InActiveLine(bool animate = true, float delay=0f)
    {
        isActiveBlock = false;

        // The color is captured now because the effect spawns later, and the image may be
        // reactivated with a new color before then.
        Color color = imgBlock.color;
        lastColorGroup = colorGroup;
        colorGroup = -1;
        isAnimateCancelled = false;

        // With delay 0 the image hides at once. With a positive delay, hiding waits for the
        // callback and is skipped if ActiveLine reactivated the line first.
        if(delay == 0)
        {
            imgBlock.gameObject.SetActive(false);
        }

        // The trailing true makes the delay run on unscaled time, so a changed Time.timeScale does
        // not stretch it.
        DOVirtual.DelayedCall(delay, () =>
        {
            lastColorGroup = -1;
            if(delay > 0 && !isActiveBlock)
            {
                imgBlock.gameObject.SetActive(false);
            }
            if (animate && !isAnimateCancelled)
            {
                GameObject prefab = null;
                if(lineType == BlockLineType.Small)
                {
                    prefab = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_BLOCK_DESTROY_1, transform.parent);
                }
                else if(lineType == BlockLineType.Mid)
                {
                    prefab = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_BLOCK_DESTROY_2, transform.parent);
                }
                else if (lineType == BlockLineType.Big)
                {
                    prefab = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_BLOCK_DESTROY_3, transform.parent);
                }
                prefab.transform.localPosition = Vector3.zero;
                BlockDestroyEffect effect = prefab.GetComponent<BlockDestroyEffect>();
                effect.particle.startColor = color;
                // The spawned effect removes itself after 3 seconds.
                Destroy(prefab, 3f);
            }
        }, true);
    }

    public void CancelAnimate()
    {
        isAnimateCancelled = true;
    }
}
