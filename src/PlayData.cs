/*
 * Per-attempt play counters; moved is subtracted from the stage's move limit to get the moves
 * left.
 */
using UnityEngine;

public class PlayData
{
    public bool isCleared = false;

    public int blockLoadCount = 0;
	
	public int score = 0;  
    public int combo = 0;   
	public int moved = 0;  
}
