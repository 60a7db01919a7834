/*
 * Holds colours, beam materials and sprites set in the Inspector for stage buttons, zombies, items
 * and other UI, shared through the singleton.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpritePool : DGSingleton<SpritePool>
{
	public Color[] blockColors;
	public List<Material> matBeam;

	public Sprite 			spStageClear;
	public Sprite 			spStageCurrent;

	public List<Sprite> 	spJailCount;
	public Sprite 			spZombie;
	public Sprite 			spArmorZombie;
	public Sprite			spRopeZombie;
	public Sprite			spRopeArmorZombie;


	public Sprite 			spGameGoogle;
	public Sprite 			spGameApple;
	public Sprite 			spGem;
	public Sprite 			spItemHammer;
	public Sprite 			spItemRefresh;

	public SpritePool()
	{
	}
}
