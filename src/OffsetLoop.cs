/*
 * Scrolls a material's texture vertically in fixed steps to play a strip of frames. Each step
 * waits duration/frame: frame 4 and duration 1 give offsets 0.25, 0.5, 0.75, 0 every 0.25 s.
 */
using UnityEngine;
using System.Collections;

public class OffsetLoop : MonoBehaviour {

	public Material material;
	public int frame;
	public float duration;

	int _currentFrame;

	// Use this for initialization
	void Start ()
	{
		StartCoroutine(coAnimate());
	}

	IEnumerator coAnimate()
	{
		yield return new WaitForSeconds(duration / frame);
		_currentFrame++;
		if (_currentFrame == frame)
		{
			_currentFrame = 0;
		}

		material.mainTextureOffset = new Vector2(0, (float)_currentFrame / (float)frame);

		// Starting a fresh coroutine after each step keeps the loop going.
		StartCoroutine(coAnimate());
	}
}
