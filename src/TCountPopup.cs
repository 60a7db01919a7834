/*
 * A popup whose back-button handler is empty, so the back key does nothing to it.
 */
using UnityEngine;
using UnityEngine.UI;
using DanielLochner.Assets.SimpleScrollSnap;
using UnityEngine.EventSystems;
using DG.Tweening;

public class TCountPopup : DGPopup
{
	public override void OnBackButtonPressed ()
	{
		// DO NOT ANYTHING
	}
}
