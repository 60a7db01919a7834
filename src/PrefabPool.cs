/*
 * Holds prefab references set in the Inspector so other code can reach them through the singleton
 * instead of loading them itself. It creates, reuses and releases nothing. The fields are grouped
 * into board and block pieces, obstacles, popups and particle effects.
 */
using I2.Loc;
using UnityEngine;

public class PrefabPool : DGSingleton<PrefabPool>
{
	public GameObject PREFAB_BOARD;
	public GameObject PREFAB_BOARD_CELL;
	public GameObject PREFAB_BLOCK;
	/// <summary>
	/// The three block-destroy variants are separate fields, and nothing in this class picks
	/// between them, so the caller chooses which one to spawn.
	/// </summary>
	public GameObject PREFAB_BLOCK_DESTROY_1;
	public GameObject PREFAB_BLOCK_DESTROY_2;
	public GameObject PREFAB_BLOCK_DESTROY_3;
	public GameObject PREFAB_HAMMER;
	public GameObject PREFAB_MISSION_OBJECT;

	// obstacle
	public GameObject PREFAB_OBSTACLE_ZOMBIE;
	public GameObject PREFAB_OBSTACLE_ZOMBIE_SPREAD;
	public GameObject PREFAB_OBSTACLE_ZOMBIE_FREEZER;
	public GameObject PREFAB_OBSTACLE_FLAT;
	public GameObject PREFAB_OBSTACLE_SPREAD;
	public GameObject PREFAB_OBSTACLE_COLOR_JAIL;
	public GameObject PREFAB_OBSTACLE_PRINCESS_JAIL;
	public GameObject PREFAB_OBSTACLE_CRYSTAL;
	public GameObject PREFAB_OBSTACLE_RAINBOW;
	public GameObject PREFAB_OBSTACLE_LOCKED;
	public GameObject PREFAB_OBSTACLE_PRINCESS;
	public GameObject PREFAB_OBSTACLE_CASTLE;
	public GameObject PREFAB_OBSTACLE_FREEZE;
	public GameObject PREFAB_OBSTACLE_ROPE;

	// popup
	public GameObject PREFAB_POPUP_SHOP;
	/// <summary>
	/// Nothing here checks that a field was assigned, so an empty slot shows up only when a caller
	/// tries to instantiate it.
	/// </summary>
	public GameObject PREFAB_POPUP_PAUSE;
	public GameObject PREFAB_POPUP_EXIT;
	public GameObject PREFAB_POPUP_SUPPORTER;
	public GameObject PREFAB_POPUP_PROMO;
	public GameObject PREFAB_POPUP_SETTING;
	public GameObject PREFAB_POPUP_REVIEW;
	public GameObject PREFAB_POPUP_ADS_PROMO;
	public GameObject PREFAB_POPUP_ADS_BUNDLE;
	public GameObject PREFAB_POPUP_COMBO;
	public GameObject PREFAB_POPUP_MISSION;
	public GameObject PREFAB_POPUP_ITEM_HAMMER;
	public GameObject PREFAB_POPUP_ITEM_REFRESH;
	public GameObject PREFAB_POPUP_EARN_ITEM;
	public GameObject PREFAB_POPUP_SHOP_HAMMER;
	public GameObject PREFAB_POPUP_SHOP_REFRESH;
	public GameObject PREFAB_POPUP_SHOP_HAMMER_OK;
	public GameObject PREFAB_POPUP_SHOP_REFRESH_OK;
    public GameObject PREFAB_POPUP_GOTCHA;
	public GameObject PREFAB_POPUP_STAGE_CLEAR;
	public GameObject PREFAB_POPUP_STAGE_FAILED;
	public GameObject PREFAB_POPUP_STAGE_FAILED_MOVE;
	/// <summary>
	/// Each numbered tutorial field holds its own prefab, and nothing in this class links the
	/// number suffix to a stage.
	/// </summary>
	public GameObject PREFAB_POPUP_TUTORIAL_1;
	public GameObject PREFAB_POPUP_TUTORIAL_3;
	public GameObject PREFAB_POPUP_TUTORIAL_5;
	public GameObject PREFAB_POPUP_TUTORIAL_7;
	public GameObject PREFAB_POPUP_TUTORIAL_8;
	public GameObject PREFAB_POPUP_TUTORIAL_12;
	public GameObject PREFAB_POPUP_TUTORIAL_15;
	public GameObject PREFAB_POPUP_TUTORIAL_21;
	public GameObject PREFAB_POPUP_TUTORIAL_36;
	public GameObject PREFAB_POPUP_TUTORIAL_41;
	public GameObject PREFAB_POPUP_TUTORIAL_51;
	public GameObject PREFAB_POPUP_TUTORIAL_61;
	public GameObject PREFAB_POPUP_TUTORIAL_251;

	/// <summary>
	/// Particle prefabs for a failure and for destroying particular obstacle kinds, matched by name
	/// to the obstacle fields above.
	/// </summary>
	public GameObject PREFAB_PARTICLE_FAIL;
	public GameObject PREFAB_PARTICLE_DESTROY_ICE;
	public GameObject PREFAB_PARTICLE_DESTROY_ZOMBIE_ARMOR;
	public GameObject PREFAB_PARTICLE_DESTROY_RAINBOW;
	public GameObject PREFAB_PARTICLE_DESTROY_JAIL;
	public GameObject PREFAB_PARTICLE_DESTROY_CRYSTAL;
	public GameObject PREFAB_PARTICLE_DESTROY_FLAT;

	public GameObject PREFAB_PARTICLE_BEAM;
	public GameObject PREFAB_PARTICLE_BEAM_TRAIL;

	public GameObject PREFAB_PARTICLE_CASTLE_FIRE;
	public GameObject PREFAB_PARTICLE_DESTROY_FREEZE;
	public GameObject PREFAB_PARTICLE_DESTROY_ROPE;

	/// <summary>
	/// The constructor does nothing; Unity fills the Inspector fields when it loads the component,
	/// not here.
	/// </summary>
	public PrefabPool()
	{
	}
}
