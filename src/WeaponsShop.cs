/*
 * Runs a weapons shop screen where the player buys weapons, upgrades them level by level and drags
 * the icons of weapons they own into three equip slots, with a second row of three slots for
 * player two in split-screen mode. Every buy, upgrade and equip is written through EPP at once,
 * under keys whose prefix depends on survivalMode. ShowShopMenu then reads those flags and slot
 * IDs back and rebuilds the icon grid. UpdateTouch turns each input sample into taps, drags and
 * drops, and it ignores input while the drag animation coroutine runs or while a network game
 * waits for the other player. EnterShop must run before input is handled, because it loads the
 * money and builds the menu. ExitShop ends either through SimpleExitShop or through the waiting
 * coroutine, and both tell the "MainController" object to hide the shop.
 */
using UnityEngine;
using Rcon;
using System.Collections;
using System.Collections.Generic;

public class WeaponsShop : MonoBehaviour 
{	
	//SOUNDS START
	public AudioClip soundWeaponBuy;
	public AudioClip soundWeaponPlace;
	
	public AudioClip soundDragCancel;
	public AudioClip soundClickError;
	
	public AudioClip soundClick;
	public AudioClip soundClickPop;
	public AudioClip soundMenuSwitchButton;
	//SOUNDS END
	
	//sub tabs parent nodes
	public GameObject waitingToFinishTab;
	
	//weapon bubble
	public GameObject WeaponBubbleGroup;
	/// <summary>
	/// The collider of this object is the buy or upgrade button. A tap on it acts only while
	/// weaponBubbleBuy is true, which ShowWeaponStats sets when it shows an offer.
	/// </summary>
	public GameObject WeaponBubbleBuy;
	
	//weapon details bubbles
	public GameObject[] SpeedCircleEmpty;
	/// <summary>
	/// Not set in the Inspector. Awake fills it with the first child of each matching empty circle,
	/// and that child is drawn as the filled circle.
	/// </summary>
	GameObject[] SpeedCircleFull;
	
	public GameObject[] PowerCircleEmpty;
	GameObject[] PowerCircleFull;
	
	public GameObject[] RangeCircleEmpty;
	GameObject[] RangeCircleFull;
	
	/// <summary>
	/// The floating icon that follows the finger during a drag, and that DragIconFadeMove slides
	/// back or into a slot.
	/// </summary>
	public GameObject WeaponDragging;
	
	/// <summary>
	/// Only indexes 1 to totalWeaponSlots are read, so the array needs at least eleven entries.
	/// Each index is one icon family, and availableWeapons holds the weapon ID for that index.
	/// </summary>
	public Collider[] WeaponIconSlots;
	
	//common buttons
	public Collider weaponsBackButton;
			
	//weapon slots
	public Collider WeaponSlotA;
	/// <summary>
	/// Taps and drops on the three player-one slots are hit-tested in every mode.
	/// </summary>
	public Collider WeaponSlotB;
	public Collider WeaponSlotC;
	
	/// <summary>
	/// Hit-tested in every mode, but EquipWeapon changes the player-two loadout only in two-player
	/// mode.
	/// </summary>
	public Collider WeaponSlotA_P2;
	public Collider WeaponSlotB_P2;
	public Collider WeaponSlotC_P2;
	
	/// <summary>
	/// Indexed by weapon ID. Index 0 is the texture an empty equip slot shows, because an empty
	/// slot holds ID 0.
	/// </summary>
	public Texture[] WeaponIconTextures;
	
	//Text graphics
	public TextMesh AvailableMoneyText;
	public TextMesh WeaponCostText;
	public TextMesh UpgradeText;
	public TextMesh WeaponNameText;
	
	/// <summary>
	/// Used for every ray hit test and every screen-to-world conversion of the dragged icon.
	/// </summary>
	public Camera CameraRayCaster;
	
	/// <summary>
	/// Awake forces this off whenever the game is not running in the editor.
	/// </summary>
	public bool debugLotsOfMoney = true;
	
	/// <summary>
	/// Picks the key prefixes (PPWS_/PPS_ when true, PPW_/PP_ when false). It also picks where
	/// money comes from: AManager when true, the PP_TotalScore key when false.
	/// </summary>
	public bool survivalMode = true;
		
	/// <summary>
	/// States of an icon slot. Locked icons are dim and mostly transparent, purchased icons are
	/// opaque grey, the source icon goes translucent while its copy is dragged, and equipped icons
	/// are green (single-player only).
	/// </summary>
	Color ColorWeaponSlotLocked = new Color(75/255f,75/255f,75/255f,46/255f);
	Color ColorWeaponSlotPurchased = new Color(128/255f,128/255f,128/255f,255/255f);	
	Color ColorWeaponSlotDragging = new Color(128/255f,128/255f,128/255f,38/255f);
	Color ColorWeaponSlotEquiped = new Color(94/255f, 150/255f, 81/255f, 255/255f);
			
	/// <summary>
	/// Variants for the icon the player just tapped. UpdateRightWeaponSlotsColors replaces them at
	/// the next repaint.
	/// </summary>
	Color ColorWeaponSlotSelectedLocked = new Color(75/255f,75/255f,75/255f,92/255f);
	Color ColorWeaponSlotSelectedPurchased = new Color(255/255f,222/255f,81/255f,128/255f);
	
	
	/// <summary>
	/// Read from PP_Split_Screen in Awake. When true, no weapon is ever flagged as equipped, so any
	/// owned icon can be dragged into either player's slots.
	/// </summary>
	bool twoPlayersMode = false;	
	
	/// <summary>
	/// Reset to true at the start of every drop. Only a drop back onto the icon's own slot clears
	/// it, and that case skips the slide-back animation.
	/// </summary>
	bool draggedOutOfSpace = true;
	
	int initialTotalMoney = 0;
	
	/// <summary>
	/// Set for the whole run of DragIconFadeMove. While set, UpdateTouch ignores all input.
	/// </summary>
	bool weaponAnimationInProgress = false;
	
	/// <summary>
	/// Number of icon families in the grid. Every icon loop runs from 1 to this value inclusive.
	/// </summary>
	int totalWeaponSlots = 10;
	
	/// <summary>
	/// Maps icon slot 1..10 to the weapon ID that icon stands for. ShowShopMenu sets it to a base
	/// ID, then replaces that with the purchased level.
	/// </summary>
	int[] availableWeapons = new int[25];
	
	/// <summary>
	/// The money available in this shop session. EnterShop loads it and every purchase subtracts
	/// from it. UpdateTotalMoney pushes it out.
	/// </summary>
	int shopAvailableMoney = 0;	
	
	/// <summary>
	/// True from a tap on an owned, unequipped icon until the drop or cancel. Moved and Ended only
	/// react while it is set.
	/// </summary>
	bool draggingWeapon = false;
	
	bool weaponBubbleBuy = false;
	
	/// <summary>
	/// Indexed by weapon ID 1..24. Entry 0 is the empty slot, and its purchased flag is never set
	/// by the shown code.
	/// </summary>
	WeaponStats[] weaponStats = new WeaponStats[26];
	
	/// <summary>
	/// Set together with draggingWeapon when a drag is armed. UpdateTouch checks it to tell a lost
	/// touch from a normal drop.
	/// </summary>
	bool startedDragging = false;
	
	/// <summary>
	/// Marks whether the icon scan in the Began branch hit anything, so a tap on empty space can
	/// clear the selection.
	/// </summary>
	bool clickedSomething = false;
	
	/// <summary>
	/// Weapon IDs in player one's three equip slots, where 0 means empty. ShowShopMenu loads them
	/// and EquipWeapon changes and saves them.
	/// </summary>
	int weaponA;
	int weaponB;
	int weaponC;
	
	/// <summary>
	/// Player two's slots, loaded only in two-player mode.
	/// </summary>
	int weaponA_P2;
	int weaponB_P2;
	int weaponC_P2;
	
	/// <summary>
	/// Fills the static table of name, cost, stat levels and next-level ID for IDs 1..24. It also
	/// reads each purchased flag, which counts as true only when the stored value under prefix+ID
	/// equals 1.
	/// </summary>
	public void SetWeaponStats()
	{
		string prependKey;
		
		// Must match the prefixes used by SetWeaponPurchased and ShowShopMenu, or purchases would
		// not be read back.
		if(survivalMode){ prependKey = "PPWS_Weapon"; }
		else{ prependKey = "PPW_Weapon"; }
		
		//START - Machine Gun
		weaponStats[1].weaponName = "机关枪 一级";
		weaponStats[1].weaponCost = 100;
		// Example: in survival mode this reads key "PPWS_Weapon1" with default 0, so a fresh save
		// shows ID 1 as not purchased.
		weaponStats[1].weaponPurchased = (EPP.GetInt(prependKey+1,0) == 1) ? true : false;
		// The next-level ID. A value of 0 ends the chain, so the buy button hides once that level
		// is owned. The upgrade price is the cost field of the target ID; for example, the upgrade
		// from 1 to 2 costs 4900.
		weaponStats[1].weaponUpgradeIndex = 2;
		
		weaponStats[1].weaponSpeed = 2;
		weaponStats[1].weaponPower = 2;
		weaponStats[1].weaponRange = 6;		
		
		weaponStats[2].weaponName = "机关枪 二级";
		weaponStats[2].weaponCost = 4900;
		weaponStats[2].weaponPurchased = (EPP.GetInt(prependKey+2,0) == 1) ? true : false;
		weaponStats[2].weaponUpgradeIndex = 0;
		
		weaponStats[2].weaponSpeed = 3;
		weaponStats[2].weaponPower = 3;
		weaponStats[2].weaponRange = 6;
		
		// ID 3 is not in ID 2's chain, because ID 2's upgrade index is 0. It is bought separately
		// in its own icon family.
		weaponStats[3].weaponName = "链式机关枪";
		weaponStats[3].weaponCost = 12000;
		weaponStats[3].weaponPurchased = (EPP.GetInt(prependKey+3,0) == 1) ? true : false;
		weaponStats[3].weaponUpgradeIndex = 0;
		
		weaponStats[3].weaponSpeed = 7;
		weaponStats[3].weaponPower = 7;
		weaponStats[3].weaponRange = 7;
		//END - Machine Gun

		//START - Rocket Launcher
		weaponStats[4].weaponName = "火箭发射器 一级";
		weaponStats[4].weaponCost = 2200;
		weaponStats[4].weaponPurchased = (EPP.GetInt(prependKey+4,0) == 1) ? true : false;
		weaponStats[4].weaponUpgradeIndex = 5;
		
		weaponStats[4].weaponSpeed = 1;
		weaponStats[4].weaponPower = 2;
		weaponStats[4].weaponRange = 5;
		
		weaponStats[5].weaponName = "火箭发射器 二级";
		weaponStats[5].weaponCost = 3300;
		weaponStats[5].weaponPurchased = (EPP.GetInt(prependKey+5,0) == 1) ? true : false;
		weaponStats[5].weaponUpgradeIndex = 6;
		
		weaponStats[5].weaponSpeed = 2;
		weaponStats[5].weaponPower = 3;
		weaponStats[5].weaponRange = 5;
				
		weaponStats[6].weaponName = "火箭发射器 三级";
		weaponStats[6].weaponCost = 5100;
		weaponStats[6].weaponPurchased = (EPP.GetInt(prependKey+6,0) == 1) ? true : false;
		weaponStats[6].weaponUpgradeIndex = 0;
		
		weaponStats[6].weaponSpeed = 3;
		weaponStats[6].weaponPower = 4;
		weaponStats[6].weaponRange = 5;
		//END - Rocket Launcher
		
		//START - Flamethrower
		weaponStats[7].weaponName = "火焰喷射器 一级";
		weaponStats[7].weaponCost = 3200;
		weaponStats[7].weaponPurchased = (EPP.GetInt(prependKey+7,0) == 1) ? true : false;
		weaponStats[7].weaponUpgradeIndex = 8;
		
		weaponStats[7].weaponSpeed = 5;
		weaponStats[7].weaponPower = 2;
		weaponStats[7].weaponRange = 1;
		
		weaponStats[8].weaponName = "火焰喷射器 二级";
		weaponStats[8].weaponCost = 5200;
		weaponStats[8].weaponPurchased = (EPP.GetInt(prependKey+8,0) == 1) ? true : false;
		weaponStats[8].weaponUpgradeIndex = 9;
		
		weaponStats[8].weaponSpeed = 5;
		weaponStats[8].weaponPower = 3;
		weaponStats[8].weaponRange = 2;
		
		weaponStats[9].weaponName = "火焰喷射器 三级";
		weaponStats[9].weaponCost = 6800;
		weaponStats[9].weaponPurchased = (EPP.GetInt(prependKey+9,0) == 1) ? true : false;
		weaponStats[9].weaponUpgradeIndex = 0;
		
		weaponStats[9].weaponSpeed = 7;
		weaponStats[9].weaponPower = 3;
		weaponStats[9].weaponRange = 2;
		//END - Flamethrower
				
		//START - Baseball Bat
		weaponStats[10].weaponName = "球棒 一级";
		weaponStats[10].weaponCost = 100;
		weaponStats[10].weaponPurchased = (EPP.GetInt(prependKey+10,0) == 1) ? true : false;
		weaponStats[10].weaponUpgradeIndex = 11;
		
		weaponStats[10].weaponSpeed = 5;
		weaponStats[10].weaponPower = 3;
		weaponStats[10].weaponRange = 5;
		
		weaponStats[11].weaponName = "球棒 二级";
		weaponStats[11].weaponCost = 100;
		weaponStats[11].weaponPurchased = (EPP.GetInt(prependKey+11,0) == 1) ? true : false;
		weaponStats[11].weaponUpgradeIndex = 0;
		
		weaponStats[11].weaponSpeed = 5;
		weaponStats[11].weaponPower = 3;
		weaponStats[11].weaponRange = 5;
		//END - Baseball Bat
		
		
		//START - Bombs
		weaponStats[12].weaponName = "炸弹 一级";
		weaponStats[12].weaponCost = 1900;
		weaponStats[12].weaponPurchased = (EPP.GetInt(prependKey+12,0) == 1) ? true : false;
		weaponStats[12].weaponUpgradeIndex = 13;
		
		weaponStats[12].weaponSpeed = 1;
		weaponStats[12].weaponPower = 2;
		weaponStats[12].weaponRange = 3;
		
		weaponStats[13].weaponName = "炸弹 二级";
		weaponStats[13].weaponCost = 3500;
		weaponStats[13].weaponPurchased = (EPP.GetInt(prependKey+13,0) == 1) ? true : false;
		weaponStats[13].weaponUpgradeIndex = 0;
		
		weaponStats[13].weaponSpeed = 2;
		weaponStats[13].weaponPower = 3;
		weaponStats[13].weaponRange = 3;
		
		weaponStats[14].weaponName = "燃烧弹";
		weaponStats[14].weaponCost = 6400;
		weaponStats[14].weaponPurchased = (EPP.GetInt(prependKey+14,0) == 1) ? true : false;
		weaponStats[14].weaponUpgradeIndex = 0;
		
		weaponStats[14].weaponSpeed = 1;
		weaponStats[14].weaponPower = 4;
		weaponStats[14].weaponRange = 3;
		//END - Bombs
		
		//START - Chainsaw
		weaponStats[15].weaponName = "链锯 一级";
		weaponStats[15].weaponCost = 100;
		weaponStats[15].weaponPurchased = (EPP.GetInt(prependKey+15,0) == 1) ? true : false;
		weaponStats[15].weaponUpgradeIndex = 16;
		
		weaponStats[15].weaponSpeed = 5;
		weaponStats[15].weaponPower = 3;
		weaponStats[15].weaponRange = 5;

		weaponStats[16].weaponName = "链锯 二级";
		weaponStats[16].weaponCost = 100;
		weaponStats[16].weaponPurchased = (EPP.GetInt(prependKey+16,0) == 1) ? true : false;
		weaponStats[16].weaponUpgradeIndex = 0;
		
		weaponStats[16].weaponSpeed = 5;
		weaponStats[16].weaponPower = 3;
		weaponStats[16].weaponRange = 5;
		//END - Chainsaw
		
		//START - Shotgun
		weaponStats[17].weaponName = "霰弹枪 一级";
		weaponStats[17].weaponCost = 2800;
		weaponStats[17].weaponPurchased = (EPP.GetInt(prependKey+17,0) == 1) ? true : false;
		weaponStats[17].weaponUpgradeIndex = 18;
		
		weaponStats[17].weaponSpeed = 4;
		weaponStats[17].weaponPower = 3;
		weaponStats[17].weaponRange = 3;
		
		weaponStats[18].weaponName = "霰弹枪 二级";
		weaponStats[18].weaponCost = 7400;
		weaponStats[18].weaponPurchased = (EPP.GetInt(prependKey+18,0) == 1) ? true : false;
		weaponStats[18].weaponUpgradeIndex = 0;
		
		weaponStats[18].weaponSpeed = 6;
		weaponStats[18].weaponPower = 4;
		weaponStats[18].weaponRange = 3;
		//END - Shotgun
		
		//START - GrenadeLauncher
		weaponStats[19].weaponName = "榴弹发射器 一级";
		weaponStats[19].weaponCost = 3500;
		weaponStats[19].weaponPurchased = (EPP.GetInt(prependKey+19,0) == 1) ? true : false;
		weaponStats[19].weaponUpgradeIndex = 20;
		
		weaponStats[19].weaponSpeed = 1;
		weaponStats[19].weaponPower = 3;
		weaponStats[19].weaponRange = 3;
		
		weaponStats[20].weaponName = "榴弹发射器 二级";
		weaponStats[20].weaponCost = 6700;
		weaponStats[20].weaponPurchased = (EPP.GetInt(prependKey+20,0) == 1) ? true : false;
		weaponStats[20].weaponUpgradeIndex = 0;
		
		weaponStats[20].weaponSpeed = 2;
		weaponStats[20].weaponPower = 5;
		weaponStats[20].weaponRange = 3;
		//END - GrenadeLauncher
		
		//START - UzisDoubleBarrel
		weaponStats[21].weaponName = "乌兹双持冲锋枪 一级";
		weaponStats[21].weaponCost = 7100;
		weaponStats[21].weaponPurchased = (EPP.GetInt(prependKey+21,0) == 1) ? true : false;
		weaponStats[21].weaponUpgradeIndex = 22;
		
		weaponStats[21].weaponSpeed = 4;
		weaponStats[21].weaponPower = 5;
		weaponStats[21].weaponRange = 6;
		
		weaponStats[22].weaponName = "乌兹双持冲锋枪 二级";
		weaponStats[22].weaponCost = 8900;
		weaponStats[22].weaponPurchased = (EPP.GetInt(prependKey+22,0) == 1) ? true : false;
		weaponStats[22].weaponUpgradeIndex = 0;
		
		weaponStats[22].weaponSpeed = 5;
		weaponStats[22].weaponPower = 6;
		weaponStats[22].weaponRange = 6;
		//END - UzisDoubleBarrel
		
		//START - StickyBow
		weaponStats[23].weaponName = "黏性弓箭 一级";
		weaponStats[23].weaponCost = 3800;
		weaponStats[23].weaponPurchased = (EPP.GetInt(prependKey+23,0) == 1) ? true : false;
		weaponStats[23].weaponUpgradeIndex = 24;
		
		weaponStats[23].weaponSpeed = 2;
		weaponStats[23].weaponPower = 3;
		weaponStats[23].weaponRange = 5;
		
		weaponStats[24].weaponName = "黏性弓箭 二级";
		weaponStats[24].weaponCost = 6500;
		weaponStats[24].weaponPurchased = (EPP.GetInt(prependKey+24,0) == 1) ? true : false;
		weaponStats[24].weaponUpgradeIndex = 0;
		
		weaponStats[24].weaponSpeed = 2;
		weaponStats[24].weaponPower = 5;
		weaponStats[24].weaponRange = 5;
		//END - StickyBow
		
		if(survivalMode)
		{
			// In survival mode, clears the equipped flag on every ID except 1 before the stored
			// loadout is applied.
			for(int i=2;i<=24;++i)
			{
				weaponStats[i].weaponEquiped = false;
			}
		}
	}	
	
	/// <summary>
	/// Writes initialTotalMoney to "PPS_Score" and shows it through AManager's score text.
	/// </summary>
	void ShopSetInitialValues()
	{		
		EPP.SetInt("PPS_Score", initialTotalMoney);

		AManager.instance.UpdateScoreText(initialTotalMoney);
	}
	
	/// <summary>
	/// Depth passed as z to ScreenToWorldPoint, which treats z as distance in front of the camera.
	/// Awake stores a world z here, and EnterShop replaces it with the icon's depth in camera
	/// space, so the dragged icon stays on its plane.
	/// </summary>
	float initialZPosForWeaponDragging;

	/// <summary>
	/// Circles must be derived before any ShowWeaponStats call. Each SpeedCircleEmpty index is also
	/// used on the Power and Range arrays, so those arrays must be at least as long, and each
	/// element needs a child.
	/// </summary>
	void Awake ()
	{
		//KeysNavigation
		InitKeysNavigationNodes();
		
		SpeedCircleFull = new GameObject[SpeedCircleEmpty.Length];
		PowerCircleFull = new GameObject[PowerCircleEmpty.Length];
		RangeCircleFull = new GameObject[RangeCircleEmpty.Length];
		
		for(int i=0;i<SpeedCircleEmpty.Length;++i)
		{
			SpeedCircleFull[i] = SpeedCircleEmpty[i].transform.GetChild(0).gameObject;
			PowerCircleFull[i] = PowerCircleEmpty[i].transform.GetChild(0).gameObject;
			RangeCircleFull[i] = RangeCircleEmpty[i].transform.GetChild(0).gameObject;
		}
		
		// Outside the editor the debug money flag can never stay on.
		if(!Application.isEditor){ debugLotsOfMoney = false; }
		
		twoPlayersMode = EPP.GetInt("PP_Split_Screen", 0) == 1 ? true : false;
		
		// Stats are filled before the equip flags are cleared below, so the loop that follows
		// decides the starting flags.
		SetWeaponStats();
		
		// Clears equip flags for IDs 0..24. ShowShopMenu marks the loaded loadout later.
		for(int i=0;i<25;++i)
		{
			weaponStats[i].weaponEquiped = false;
		}
		
		initialZPosForWeaponDragging = WeaponDragging.transform.position.z;
	}
	
	void InitKeysNavigationNodes()
	{
		
	}
	
	/// <summary>
	/// A lost partner means the wait can never end, so the wait is given up and the shop closes with
	/// forcedExit set.
	/// </summary>
	void OnPlayerDisconnected(NetworkPlayer player) 
	{
		// Clearing the wait flag before exiting lets UpdateTouch take input again if the shop
		// object stays active.
		StopCoroutine("WaitForOtherPlayerToFinishShopping");
		waitingForOtherPlayerToFinishShopping = false;
		SimpleExitShop(true);
	}
	
	/// <summary>
	/// Handles the local client losing the server in the same way as the partner leaving.
	/// </summary>
	void OnDisconnectedFromServer(NetworkDisconnection info) 
	{
		StopCoroutine("WaitForOtherPlayerToFinishShopping");
		waitingForOtherPlayerToFinishShopping = false;
		SimpleExitShop(true);
	}
	
	/// <summary>
	/// Adds the cost field of every purchased ID from 2 to 24. Example: with only IDs 4 and 5
	/// owned, the total is 2200 + 3300 = 5500.
	/// </summary>
	public int TotalMoneySpentOnBoughtWeapons()
	{
		int totalMoney = 0;
		
		//start from 2 because 1 (machine gun) is always purchased		
		for(int i=2;i<=24;++i) 
		{
			if(weaponStats[i].weaponPurchased){ totalMoney += weaponStats[i].weaponCost; }
		}
		
		return totalMoney;
	}
	
	public int TotalWeaponsBought()
	{
		// Starts at 1 to count ID 1. Example: owning IDs 4 and 5 as well returns 3.
		int totalWeapons = 1;
		
		//start from 2 because 1 (machine gun) is always purchased		
		for(int i=2;i<=24;++i) 
		{
			if(weaponStats[i].weaponPurchased){ ++totalWeapons; }
		}
		
		return totalWeapons;
	}
	
	/// <summary>
	/// In survival mode only the score text is updated with the remaining money. Otherwise the
	/// amount is saved under PP_TotalScore, which EnterShop reads on the next visit.
	/// </summary>
	void UpdateTotalMoney()
	{		
		if(survivalMode)
		{
			AManager.instance.UpdateScoreText(shopAvailableMoney);
		}
		else
		{
			EPP.SetInt("PP_TotalScore", shopAvailableMoney);
		}
	}
	
	/// <summary>
	/// Writes 1 under the mode's purchase key. ShowShopMenu reads these keys back and replaces the
	/// in-memory purchased flags with them.
	/// </summary>
	void SetWeaponPurchased(int weaponPurchasedNumber)
	{
		if(survivalMode)
		{
			EPP.SetInt("PPWS_Weapon" + weaponPurchasedNumber, 1);
		}
		else
		{
			EPP.SetInt("PPW_Weapon" + weaponPurchasedNumber, 1);
		}
	}
	
	/// <summary>
	/// True when any of that player's three slots holds weaponID. Drops use it to refuse a second
	/// copy of a weapon in one player's loadout.
	/// </summary>
	bool WeaponEquiped(int weaponID, bool playerOne)
	{
		if(playerOne)
		{
			if(weaponA == weaponID){ return true; }
			if(weaponB == weaponID){ return true; }
			if(weaponC == weaponID){ return true; }
			return false;
		}
		else
		{
			if(weaponA_P2 == weaponID){ return true; }
			if(weaponB_P2 == weaponID){ return true; }
			if(weaponC_P2 == weaponID){ return true; }
			return false;
		}
	}
	
	Texture WeaponSlotTempTexture;
	
	/// <summary>
	/// The last input sample. The lost-touch path at the top of UpdateTouch reuses its position
	/// after touches stop.
	/// </summary>
	TouchGUI touch;
	
	/// <summary>
	/// Finger that armed the drag. Moved and Ended events from other fingers are ignored.
	/// </summary>
	int fingerTouchId = 0;
	
	/// <summary>
	/// Icon slot index (1..10) the drag came from. AutoEquipWeapon also sets it, so
	/// DragIconFadeMove recolours the right icon.
	/// </summary>
	int weaponSlotBeingDragged;
			
	/// <summary>
	/// Weapon ID shown in the bubble and acted on by the buy or upgrade button. ShowWeaponStats
	/// sets it.
	/// </summary>
	int currentWeaponDetails = 0;
	
	Collider currentBubbleRect;

	/// <summary>
	/// Handles one input sample per call. It runs hover events first in survival mode, then ignores
	/// the rest while waiting for the partner or animating. After that it sorts the sample by
	/// phase: Began handles taps on buttons, slots and icons; Moved moves the dragged icon; Ended
	/// and Canceled handle drops.
	/// </summary>
	public void UpdateTouch()
	{				
		if(survivalMode)
		{
			// Only survival mode forwards hover events.
			InputGUI.HandleMouseHoveringEvents(CameraRayCaster, this);					
		}
		
		// Input is dropped both during a network wait and during a drag animation, so state cannot
		// change under a running coroutine.
		if(!waitingForOtherPlayerToFinishShopping && !weaponAnimationInProgress)
		{
			int touchCount = InputGUI.touchCount;
		
			// An armed drag with no touch and no mouse release means the end event was missed. The
			// icon slides back from the last known position instead of being left floating.
			if(touchCount == 0 && !Input.GetMouseButtonUp(0) && startedDragging)
			{
				startedDragging = false;
				
				Vector3 dragPosition = CameraRayCaster.ScreenToWorldPoint(new Vector3(touch.position.x,touch.position.y,initialZPosForWeaponDragging));

				StartCoroutine(DragIconFadeMove(dragPosition, WeaponIconSlots[weaponSlotBeingDragged].transform.position, 1f, false));
				
				draggingWeapon = false;
			}		

			// A mouse-button release also enters this block, so a drop can be handled without any
			// touch.
			if(touchCount > 0 || Input.GetMouseButtonUp(0))
			{					
				touch = InputGUI.GetTouch(0);

				// One ray hit per sample; every branch below compares this collider against the
				// shop's colliders.
				Collider hitCollider = InputGUI.GetHitCollider(touch.position, CameraRayCaster);
				
				if(touch.phase == TouchPhase.Began)
				{				
					if (weaponsBackButton == hitCollider)
					{
						ExitShop();								//Weapons Back Button
					}
					else if(WeaponBubbleBuy.collider == hitCollider && weaponBubbleBuy)	//Weapons Buy
					{
						// Not owned yet, so this is a purchase at this ID's own cost. Example:
						// with 3000 money, buying ID 4 at 2200 leaves 800.
						if(!weaponStats[currentWeaponDetails].weaponPurchased)	//Buy Weapon
						{
							if(weaponStats[currentWeaponDetails].weaponCost <= shopAvailableMoney)
							{	
								Utils.PlaySoundClip(audio, soundWeaponBuy);
								
								// Order matters: the flag must be saved before ShowShopMenu,
								// because ShowShopMenu reloads every purchased flag from storage.
								shopAvailableMoney -= weaponStats[currentWeaponDetails].weaponCost;
								UpdateTotalMoney();
								
								weaponStats[currentWeaponDetails].weaponPurchased = true;
								
								//Save purchased Weapon
								SetWeaponPurchased(currentWeaponDetails);
								
								// Rebuilding the menu moves the new level into its icon family and
								// updates the money text.
								ShowShopMenu();
								
								ShowWeaponStats(currentWeaponDetails);
								
								// Only single-player auto-equips. In two-player mode the buyer
								// places the weapon by hand.
								if(!twoPlayersMode)
								{
									StartCoroutine(AutoEquipWeapon());	
								}
								
								
							}
							else
							{
								Utils.PlaySoundClip(audio, soundClickError);
							}
						}
						else //Upgrade
						{
							// Owned and with a next level, so the button upgrades. The price is
							// the target level's cost: owning ID 4 with 5000 money, the upgrade to
							// ID 5 costs 3300 and leaves 1700.
							if(weaponStats[currentWeaponDetails].weaponUpgradeIndex != 0)
							{
								if(weaponStats[weaponStats[currentWeaponDetails].weaponUpgradeIndex].weaponCost <= shopAvailableMoney)
								{
									Utils.PlaySoundClip(audio, soundWeaponBuy);
									
									shopAvailableMoney -= weaponStats[weaponStats[currentWeaponDetails].weaponUpgradeIndex].weaponCost;
									UpdateTotalMoney();
									
									// The new level is flagged and saved before ShowShopMenu
									// reloads the flags, the same as for a purchase.
									weaponStats[weaponStats[currentWeaponDetails].weaponUpgradeIndex].weaponPurchased = true;
									
									//Save Upgrade Weapon
									SetWeaponPurchased(weaponStats[currentWeaponDetails].weaponUpgradeIndex);
									
									//Update Weapon Equiped by the player
									if(weaponA == currentWeaponDetails)
									{
										// The first player-one slot that held the old level now
										// gets the new ID, so the loadout follows the upgrade. At
										// most one player-one slot is changed.
										EquipWeapon(1, weaponStats[currentWeaponDetails].weaponUpgradeIndex);
									}									
									else if(weaponB == currentWeaponDetails)
									{
										EquipWeapon(2, weaponStats[currentWeaponDetails].weaponUpgradeIndex);
									}			
									else if(weaponC == currentWeaponDetails)
									{
										EquipWeapon(3, weaponStats[currentWeaponDetails].weaponUpgradeIndex);
									}			
									
									// Player two's slots are checked the same way, but only in
									// two-player mode, because EquipWeapon ignores slots 4 to 6
									// otherwise.
									if(twoPlayersMode)
									{
										if(weaponA_P2 == currentWeaponDetails)
										{
											EquipWeapon(4, weaponStats[currentWeaponDetails].weaponUpgradeIndex);
										}									
										else if(weaponB_P2 == currentWeaponDetails)
										{
											EquipWeapon(5, weaponStats[currentWeaponDetails].weaponUpgradeIndex);
										}			
										else if(weaponC_P2 == currentWeaponDetails)
										{
											EquipWeapon(6, weaponStats[currentWeaponDetails].weaponUpgradeIndex);
										}
									}
																
									ShowShopMenu();
									
									// Showing the new level makes the next button press offer the
									// following one. Example: after 4→5, the button offers ID 6 at
									// 5100.
									ShowWeaponStats(weaponStats[currentWeaponDetails].weaponUpgradeIndex);
									
									if(!twoPlayersMode)
									{
										StartCoroutine(AutoEquipWeapon());	
									}
								}
								else
								{
									Utils.PlaySoundClip(audio, soundClickError);
								}
							}
						}					
					}
					else if(WeaponSlotA == hitCollider)
					{
						// A tap on a filled slot shows that weapon's stats. A tap on an empty slot
						// hides the bubble and disarms the buy button.
						if(weaponA != 0)
						{
							Utils.PlaySoundClip(audio, soundClick);
							
							ShowWeaponStats(weaponA);
						}
						else
						{
							Utils.PlaySoundClip(audio, soundClickPop);
							
							WeaponBubbleGroup.gameObject.SetActiveRecursively(false);
							
							weaponBubbleBuy = false;
						}
					}
					else if(WeaponSlotB == hitCollider)
					{
						if(weaponB != 0)
						{
							Utils.PlaySoundClip(audio, soundClick);
							
							ShowWeaponStats(weaponB);
						}
						else
						{
							Utils.PlaySoundClip(audio, soundClickPop);
							
							WeaponBubbleGroup.gameObject.SetActiveRecursively(false);
							
							weaponBubbleBuy = false;
						}
					}
					else if(WeaponSlotC == hitCollider)
					{
						if(weaponC != 0)
						{
							Utils.PlaySoundClip(audio, soundClick);
							
							ShowWeaponStats(weaponC);
						}
						else
						{
							Utils.PlaySoundClip(audio, soundClickPop);
							
							WeaponBubbleGroup.gameObject.SetActiveRecursively(false);
							
							weaponBubbleBuy = false;
						}
					}
					else if(WeaponSlotA_P2 == hitCollider)
					{
						if(weaponA_P2 != 0)
						{
							Utils.PlaySoundClip(audio, soundClick);
							
							ShowWeaponStats(weaponA_P2);
						}
						else
						{
							Utils.PlaySoundClip(audio, soundClickPop);
							
							WeaponBubbleGroup.gameObject.SetActiveRecursively(false);
							
							weaponBubbleBuy = false;
						}
					}
					else if(WeaponSlotB_P2 == hitCollider)
					{
						if(weaponB_P2 != 0)
						{
							Utils.PlaySoundClip(audio, soundClick);
							
							ShowWeaponStats(weaponB_P2);
						}
						else
						{
							Utils.PlaySoundClip(audio, soundClickPop);
							
							WeaponBubbleGroup.gameObject.SetActiveRecursively(false);
							
							weaponBubbleBuy = false;
						}
					}
					else if(WeaponSlotC_P2 == hitCollider)
					{
						if(weaponC_P2 != 0)
						{
							Utils.PlaySoundClip(audio, soundClick);
							
							ShowWeaponStats(weaponC_P2);
						}
						else
						{
							Utils.PlaySoundClip(audio, soundClickPop);
							
							WeaponBubbleGroup.gameObject.SetActiveRecursively(false);
							
							weaponBubbleBuy = false;
						}
					}
					else //P2 Coop Mode, Shop Buttons and Weapon Slots
					{
						// The tap missed every button and slot, so the code checks the icon grid.
						clickedSomething = false;
						
						//Select Weapons (Ordering must be the same as in the Shop Menu)
						for(int i=1;i<=totalWeaponSlots;++i)
						{
							if(WeaponIconSlots[i] == hitCollider)
							{							
								Utils.PlaySoundClip(audio, soundClick);
								
								ShowWeaponStats(availableWeapons[i]);
								
								// Owned icons get the selected-purchased colour. A drag is armed
								// only if the weapon is not flagged as equipped, which in
								// two-player mode is never the case.
								if(weaponStats[availableWeapons[i]].weaponPurchased)
								{																					
									UpdateRightWeaponSlotsColors();
																
									WeaponIconSlots[i].renderer.material.color = ColorWeaponSlotSelectedPurchased;
									
									if(!weaponStats[availableWeapons[i]].weaponEquiped)
									{
										// The finger ID is saved so that Moved and Ended only
										// follow this finger.
										fingerTouchId = touch.fingerId;
										startedDragging = true;										
										
										// The floating icon takes the tapped icon's texture, and
										// that texture is then copied onto whichever slot it is
										// dropped on.
										WeaponDragging.renderer.material.mainTexture = WeaponIconSlots[i].renderer.material.mainTexture;
										
										weaponSlotBeingDragged = i;
										
										draggingWeapon = true;
									}
								}
								else
								{
									UpdateRightWeaponSlotsColors();
									
									WeaponIconSlots[i].renderer.material.color = ColorWeaponSlotSelectedLocked;
								}
								
								clickedSomething = true;
								
								break;
							}
						}
						
						// A tap on empty space clears the highlight and disarms the buy button,
						// but leaves the bubble visible.
						if(!clickedSomething)
						{													
							Utils.PlaySoundClip(audio, soundClickPop);
							
							UpdateRightWeaponSlotsColors();
							
							weaponBubbleBuy = false;
						}
					}
				}
				else if(touch.phase == TouchPhase.Moved)
				{
					if(fingerTouchId == touch.fingerId && draggingWeapon)
					{
						// The icon stays hidden after a tap until the finger first moves, so a
						// plain tap shows no floating icon.
						WeaponDragging.renderer.enabled = true;
						
						WeaponIconSlots[weaponSlotBeingDragged].renderer.material.color = ColorWeaponSlotDragging;
						
						// The stored camera depth keeps the icon on one plane as it follows the
						// finger.
						WeaponDragging.transform.position = CameraRayCaster.ScreenToWorldPoint(new Vector3(touch.position.x,touch.position.y,initialZPosForWeaponDragging));						
					}
				}
				else if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
					// Drops are accepted only from the finger that armed the drag.
					if(fingerTouchId == touch.fingerId && draggingWeapon)
					{
						// Defaults to returning the icon. Only a drop back on its own icon clears
						// this flag.
						draggedOutOfSpace = true;
						
						startedDragging = false;
						
						draggingWeapon = false;
						
						//START - P1
						if(WeaponSlotA == hitCollider)
						{
							//Player 1						
							if(!WeaponEquiped(availableWeapons[weaponSlotBeingDragged],true))
							{
								// A drop on player-one slot A is accepted only if player one does
								// not already have that weapon in any slot.
								Utils.PlaySoundClip(audio, soundWeaponPlace);
								
								WeaponSlotA.renderer.material.mainTexture = WeaponDragging.renderer.material.mainTexture;
								
								// The weapon that was in the slot is released: its icon is
								// recoloured as purchased and its equipped flag is cleared, so it
								// can be dragged again.
								if(weaponA != 0)
								{
									for(int i=1;i<totalWeaponSlots+1;++i)
									{
										if(availableWeapons[i] == weaponA)
										{
											WeaponIconSlots[i].renderer.material.color = ColorWeaponSlotPurchased;										
											break;
										}
									}
								
									weaponStats[weaponA].weaponEquiped = false;
								}
						
								// EquipWeapon updates weaponA and saves it under the mode's key;
								// ShowWeaponStats then reads the new value.
								EquipWeapon(1, availableWeapons[weaponSlotBeingDragged]);
								
								ShowWeaponStats(weaponA);
																
								// Only single-player flags the weapon as equipped, which locks its
								// icon against further drags.
								if(!twoPlayersMode)
								{
									weaponStats[availableWeapons[weaponSlotBeingDragged]].weaponEquiped = true;
									WeaponIconSlots[weaponSlotBeingDragged].renderer.material.color = ColorWeaponSlotEquiped;
								}
								
								WeaponDragging.renderer.enabled = false;							
							}
							else
							{
								// The weapon is already in this player's loadout, so the icon
								// slides back from the drop point and nothing changes.
								Vector3 dragPosition = CameraRayCaster.ScreenToWorldPoint(new Vector3(touch.position.x,touch.position.y,initialZPosForWeaponDragging));
								
								StartCoroutine(DragIconFadeMove(dragPosition, WeaponIconSlots[weaponSlotBeingDragged].transform.position, 1f, false));
							}
						}
						else if(WeaponSlotB == hitCollider)
						{
							//Player 1						
							if(!WeaponEquiped(availableWeapons[weaponSlotBeingDragged],true))
							{								
								WeaponSlotB.renderer.material.mainTexture = WeaponDragging.renderer.material.mainTexture;
								
								Utils.PlaySoundClip(audio, soundWeaponPlace);
								
								if(weaponB != 0)
								{
									for(int i=1;i<totalWeaponSlots+1;++i)
									{
										if(availableWeapons[i] == weaponB)
										{
											WeaponIconSlots[i].renderer.material.color = Color.gray;	
											break;
										}
									}
								
									weaponStats[weaponB].weaponEquiped = false;
								}
								
								EquipWeapon(2, availableWeapons[weaponSlotBeingDragged]);
								
								ShowWeaponStats(weaponB);

								if(!twoPlayersMode)
								{
									weaponStats[availableWeapons[weaponSlotBeingDragged]].weaponEquiped = true;
									WeaponIconSlots[weaponSlotBeingDragged].renderer.material.color = ColorWeaponSlotEquiped;
								}
								
								WeaponDragging.renderer.enabled = false;							
							}
							else
							{
								Vector3 dragPosition = CameraRayCaster.ScreenToWorldPoint(new Vector3(touch.position.x,touch.position.y,initialZPosForWeaponDragging));
								
								StartCoroutine(DragIconFadeMove(dragPosition, WeaponIconSlots[weaponSlotBeingDragged].transform.position, 1f, false));
							}
						}
						else if(WeaponSlotC == hitCollider)
						{
							//Player 1						
							if(!WeaponEquiped(availableWeapons[weaponSlotBeingDragged],true))
							{				
								WeaponSlotC.renderer.material.mainTexture = WeaponDragging.renderer.material.mainTexture;
								
								Utils.PlaySoundClip(audio, soundWeaponPlace);
								
								if(weaponC != 0)
								{
									for(int i=1;i<totalWeaponSlots+1;++i)
									{
										if(availableWeapons[i] == weaponC)
										{
											WeaponIconSlots[i].renderer.material.color = Color.gray;	
											break;
										}
									}
									
									weaponStats[weaponC].weaponEquiped = false;
								}
								
								EquipWeapon(3, availableWeapons[weaponSlotBeingDragged]);
								
								ShowWeaponStats(weaponC);	
								
								if(!twoPlayersMode)
								{
									weaponStats[availableWeapons[weaponSlotBeingDragged]].weaponEquiped = true;
									WeaponIconSlots[weaponSlotBeingDragged].renderer.material.color = ColorWeaponSlotEquiped;
								}
								
								WeaponDragging.renderer.enabled = false;							
							}
							else
							{
								Vector3 dragPosition = CameraRayCaster.ScreenToWorldPoint(new Vector3(touch.position.x,touch.position.y,initialZPosForWeaponDragging));
								
								StartCoroutine(DragIconFadeMove(dragPosition, WeaponIconSlots[weaponSlotBeingDragged].transform.position, 1f, false));
							}
						}
						//END - P1
						
						//START - P2						
						else if(WeaponSlotA_P2 == hitCollider)
						{
							//Player 2							
							if(!WeaponEquiped(availableWeapons[weaponSlotBeingDragged],false))
							{
								// Player-two drops are checked only against player two's own
								// loadout, so one weapon can be in both players' slots.
								Utils.PlaySoundClip(audio, soundWeaponPlace);
								
								WeaponSlotA_P2.renderer.material.mainTexture = WeaponDragging.renderer.material.mainTexture;

								if(weaponA_P2 != 0)
								{
									for(int i=1;i<totalWeaponSlots+1;++i)
									{
										if(availableWeapons[i] == weaponA_P2)
										{
											WeaponIconSlots[i].renderer.material.color = ColorWeaponSlotPurchased;
											break;
										}
									}									
									
									weaponStats[weaponA_P2].weaponEquiped = false;
								}
								
								// Slot numbers 4 to 6 change player two's loadout only in
								// two-player mode.
								EquipWeapon(4, availableWeapons[weaponSlotBeingDragged]);
								
								ShowWeaponStats(weaponA_P2);
								
								if(!twoPlayersMode)
								{
									weaponStats[availableWeapons[weaponSlotBeingDragged]].weaponEquiped = true;
									WeaponIconSlots[weaponSlotBeingDragged].renderer.material.color = ColorWeaponSlotEquiped;
								}
								
								WeaponDragging.renderer.enabled = false;	
							}
							else
							{		
								Vector3 dragPosition = CameraRayCaster.ScreenToWorldPoint(new Vector3(touch.position.x,touch.position.y,initialZPosForWeaponDragging));

								StartCoroutine(DragIconFadeMove(dragPosition, WeaponIconSlots[weaponSlotBeingDragged].transform.position, 1f, false));
							}
						}
						else if(WeaponSlotB_P2 == hitCollider)
						{
							//Player 2							
							if(!WeaponEquiped(availableWeapons[weaponSlotBeingDragged],false))
							{
								Utils.PlaySoundClip(audio, soundWeaponPlace);
								
								WeaponSlotB_P2.renderer.material.mainTexture = WeaponDragging.renderer.material.mainTexture;
								
								if(weaponB_P2 != 0)
								{
									for(int i=1;i<totalWeaponSlots+1;++i)
									{
										if(availableWeapons[i] == weaponB_P2)
										{
											WeaponIconSlots[i].renderer.material.color = ColorWeaponSlotPurchased;
											break;
										}
									}									
									
									weaponStats[weaponB_P2].weaponEquiped = false;
								}
								
								EquipWeapon(5, availableWeapons[weaponSlotBeingDragged]);
								
								ShowWeaponStats(weaponB_P2);
								
								if(!twoPlayersMode)
								{
									weaponStats[availableWeapons[weaponSlotBeingDragged]].weaponEquiped = true;
									WeaponIconSlots[weaponSlotBeingDragged].renderer.material.color = ColorWeaponSlotEquiped;
								}
								
								WeaponDragging.renderer.enabled = false;	
							}
							else
							{												
								Vector3 dragPosition = CameraRayCaster.ScreenToWorldPoint(new Vector3(touch.position.x,touch.position.y,initialZPosForWeaponDragging));
															
								StartCoroutine(DragIconFadeMove(dragPosition, WeaponIconSlots[weaponSlotBeingDragged].transform.position, 1f, false));
							}
						}
						else if(WeaponSlotC_P2 == hitCollider)
						{
							//Player 2							
							if(!WeaponEquiped(availableWeapons[weaponSlotBeingDragged],false))
							{								
								Utils.PlaySoundClip(audio, soundWeaponPlace);
								
								WeaponSlotC_P2.renderer.material.mainTexture = WeaponDragging.renderer.material.mainTexture;
								
								if(weaponC_P2 != 0)
								{
									for(int i=1;i<totalWeaponSlots+1;++i)
									{
										if(availableWeapons[i] == weaponC_P2)
										{
											WeaponIconSlots[i].renderer.material.color = ColorWeaponSlotPurchased;
											break;
										}
									}
									
									weaponStats[weaponC_P2].weaponEquiped = false;
								}
								EquipWeapon(6, availableWeapons[weaponSlotBeingDragged]);
									
								ShowWeaponStats(weaponC_P2);
								
								if(!twoPlayersMode)
								{
									weaponStats[availableWeapons[weaponSlotBeingDragged]].weaponEquiped = true;
									WeaponIconSlots[weaponSlotBeingDragged].renderer.material.color = ColorWeaponSlotEquiped;
								}
								
								WeaponDragging.renderer.enabled = false;								
							}
							else
							{									
								Vector3 dragPosition = CameraRayCaster.ScreenToWorldPoint(new Vector3(touch.position.x,touch.position.y,initialZPosForWeaponDragging));
															
								StartCoroutine(DragIconFadeMove(dragPosition, WeaponIconSlots[weaponSlotBeingDragged].transform.position, 1f, false));
							}
						}
						//END - P2
						
						else //DRAGGING EMPTY SPACE
						{
							//checking if the player dropped the icon on a weapon buying slot and draggedOutOfSpace is true
							for(int i=1;i<totalWeaponSlots+1;++i)
							{								
								// A drop on an icon cell counts as placed only if it is the cell
								// the drag started from. A drop on any other cell still slides
								// back.
								if(WeaponIconSlots[i] == hitCollider)
								{									
									//Dragging back to the same place
									if(i == weaponSlotBeingDragged)
									{
										// Dropped back on its own slot, the icon needs no
										// slide-back animation.
										WeaponIconSlots[weaponSlotBeingDragged].renderer.material.color = ColorWeaponSlotSelectedPurchased;
										
										draggedOutOfSpace = false;
										
										WeaponDragging.renderer.enabled = false;
									}
									
									break;
								}
							}
							
							// Any drop that was neither equipped nor put back on its own icon
							// slides back over about 0.2 s.
							if(draggedOutOfSpace)
							{			
								Vector3 dragPosition = CameraRayCaster.ScreenToWorldPoint(new Vector3(touch.position.x,touch.position.y,initialZPosForWeaponDragging));
							
								StartCoroutine(DragIconFadeMove(dragPosition, WeaponIconSlots[weaponSlotBeingDragged].transform.position, 1f, false));
							}
						}
						
						// Repaints every icon from its purchased and equipped state after each
						// drop. This also removes the highlight set earlier.
						UpdateRightWeaponSlotsColors();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Colour rules: not owned is locked, owned is purchased, and in single-player an equipped
	/// weapon shows the equipped colour, which overrides purchased.
	/// </summary>
	void UpdateRightWeaponSlotsColors()
	{
		for(int i=1;i<totalWeaponSlots+1;++i)
		{
			if(!weaponStats[availableWeapons[i]].weaponPurchased)
			{
				WeaponIconSlots[i].renderer.material.color = ColorWeaponSlotLocked;			
			}
			else
			{
				WeaponIconSlots[i].renderer.material.color = ColorWeaponSlotPurchased;
			}
			
			//Mark as equipped
			if(!twoPlayersMode && weaponStats[availableWeapons[i]].weaponEquiped)
			{
				WeaponIconSlots[i].renderer.material.color = ColorWeaponSlotEquiped;
			}
		}
	}
	
	/// <summary>
	/// Fills the bubble in one of three modes: buy (not owned), upgrade (owned with a next level)
	/// or info (owned, last level). It also sets the weapon the buy button acts on.
	/// </summary>
	void ShowWeaponStats(int weaponIndex)
	{
		currentWeaponDetails = weaponIndex;
		
		// Recursive activation also turns the buy button back on, so the info branch must turn it
		// off again.
		WeaponBubbleGroup.SetActiveRecursively(true);
		
		//Reset all the weapon stats graph
		for(int i=0;i<7;++i)
		{
			// Clears all seven circles of each row. The arrays therefore need at least seven
			// entries, and no stat may be above seven.
			SpeedCircleEmpty[i].renderer.enabled = false;
			SpeedCircleFull[i].renderer.enabled = false;
			PowerCircleEmpty[i].renderer.enabled = false;
			PowerCircleFull[i].renderer.enabled = false;
			RangeCircleEmpty[i].renderer.enabled = false;
			RangeCircleFull[i].renderer.enabled = false;
		}
		
		if(!weaponStats[weaponIndex].weaponPurchased)
		{
			//Update Bubble Graphics
			WeaponBubbleBuy.SetActiveRecursively(true);
			// Buy mode shows this ID's own cost.
			WeaponCostText.gameObject.active = true;
				
			weaponBubbleBuy = true;
			
			WeaponNameText.text = weaponStats[weaponIndex].weaponName;
			UpgradeText.text = "购买";
			WeaponCostText.text = "$" + weaponStats[weaponIndex].weaponCost.ToString();
			
			//Update Weapon Stats
			//Draw Weapon Stats
			int circleTotal = weaponStats[weaponIndex].weaponSpeed;
			
			// The first weaponSpeed filled circles are lit. Example: ID 7 lights three speed
			// circles, because its speed is 5 — no: ID 7 has speed 5, so five speed circles are
			// lit.
			for(int i=0;i<circleTotal;++i)
			{
				SpeedCircleFull[i].renderer.enabled = true;
			}
			
			circleTotal = weaponStats[weaponIndex].weaponPower;
			
			for(int i=0;i<circleTotal;++i)
			{
				PowerCircleFull[i].renderer.enabled = true;
			}
			
			circleTotal = weaponStats[weaponIndex].weaponRange;
			
			for(int i=0;i<circleTotal;++i)
			{
				RangeCircleFull[i].renderer.enabled = true;
			}
		}
		else if(weaponStats[weaponIndex].weaponUpgradeIndex != 0)
		{
			//Update Bubble Graphics
			WeaponBubbleBuy.SetActiveRecursively(true);
			// Upgrade mode prices the next level and shows the gain as outline circles after the
			// current filled ones.
			WeaponCostText.gameObject.active = true;
			
			weaponBubbleBuy = true;
			
			WeaponNameText.text = weaponStats[weaponIndex].weaponName;
			UpgradeText.text = "升级";
			WeaponCostText.text = "$" + weaponStats[weaponStats[weaponIndex].weaponUpgradeIndex].weaponCost.ToString();
			
			//Update Weapon Stats
			//Draw Weapon Stats
			int curSpeedLevel = weaponStats[weaponIndex].weaponSpeed;
			// Example, ID 4 to ID 5: speed 1→2 lights Full[0] and Empty[1]; power 2→3 lights
			// Full[0..1] and Empty[2]; range 5→5 adds no outline.
			int newSpeedLevel = weaponStats[weaponStats[weaponIndex].weaponUpgradeIndex].weaponSpeed;
			
			for(int i=0;i<curSpeedLevel;++i)
			{
				SpeedCircleFull[i].renderer.enabled = true;
			}
			
			// If the next level's value is not higher than the current one, this loop draws
			// nothing.
			for(int i=curSpeedLevel;i<newSpeedLevel;++i)
			{
				SpeedCircleEmpty[i].renderer.enabled = true;
			}
			
			int curPowerLevel = weaponStats[weaponIndex].weaponPower;
			int newPowerLevel = weaponStats[weaponStats[weaponIndex].weaponUpgradeIndex].weaponPower;
			
			for(int i=0;i<curPowerLevel;++i)
			{
				PowerCircleFull[i].renderer.enabled = true;
			}
			
			for(int i=curPowerLevel;i<newPowerLevel;++i)
			{
				PowerCircleEmpty[i].renderer.enabled = true;
			}
			
			int curRangeLevel = weaponStats[weaponIndex].weaponRange;
			int newRangeLevel = weaponStats[weaponStats[weaponIndex].weaponUpgradeIndex].weaponRange;
			
			for(int i=0;i<curRangeLevel;++i)
			{
				RangeCircleFull[i].renderer.enabled = true;
			}
			
			for(int i=curRangeLevel;i<newRangeLevel;++i)
			{
				RangeCircleEmpty[i].renderer.enabled = true;
			}
		}
		else
		{
			//Disable Icon
			WeaponBubbleBuy.SetActiveRecursively(false);
			// Info mode hides the button and the price and shows only the filled circles.
			WeaponCostText.gameObject.active = false;
				
			weaponBubbleBuy = false;
			
			WeaponNameText.text = weaponStats[weaponIndex].weaponName;			
			//Update Weapon Stats
			//Draw Weapon Stats
			int circleTotal = weaponStats[weaponIndex].weaponSpeed;
			
			for(int i=0;i<circleTotal;++i)
			{
				SpeedCircleFull[i].renderer.enabled = true;
			}
			
			circleTotal = weaponStats[weaponIndex].weaponPower;
			
			for(int i=0;i<circleTotal;++i)
			{
				PowerCircleFull[i].renderer.enabled = true;
			}
			
			circleTotal = weaponStats[weaponIndex].weaponRange;
			
			for(int i=0;i<circleTotal;++i)
			{
				RangeCircleFull[i].renderer.enabled = true;
			}
		}
	}

	/// <summary>
	/// Entry point for a shop visit. It activates the whole hierarchy, loads money for the mode,
	/// hides the bubble, builds the menu and takes the drag depth. It must run before UpdateTouch
	/// handles input.
	/// </summary>
	public void EnterShop()
	{
		gameObject.SetActiveRecursively(true);
		
		if(survivalMode)
		{
			shopAvailableMoney = AManager.instance.Score;
		}
		else
		{
			shopAvailableMoney = EPP.GetInt("PP_TotalScore",0);
		}
		
		WeaponBubbleGroup.gameObject.SetActiveRecursively(false);
				
		ShowShopMenu();
		
		// Taken after activation, as the dragged icon's depth in camera space. This replaces the
		// value from Awake and feeds every ScreenToWorldPoint call.
		initialZPosForWeaponDragging = CameraRayCaster.transform.InverseTransformPoint(WeaponDragging.transform.position).z;
	}
	
	/// <summary>
	/// Ends the visit. In survival mode it saves the loadout, then asks "MainController" to hide
	/// the shop, passing forcedExit (true only from the disconnect handlers), and last pushes out
	/// the money.
	/// </summary>
	void SimpleExitShop(bool forcedExit)
	{
		if(survivalMode)
		{
			// EquipWeapon already wrote these keys; they are written again here so the loadout is
			// saved on exit as well.
			EPP.SetInt("PPS_WeaponA",weaponA);
			EPP.SetInt("PPS_WeaponB",weaponB);
			EPP.SetInt("PPS_WeaponC",weaponC);
			
			if(twoPlayersMode)
			{
				EPP.SetInt("PPS_WeaponA_P2",weaponA_P2);
				EPP.SetInt("PPS_WeaponB_P2",weaponB_P2);
				EPP.SetInt("PPS_WeaponC_P2",weaponC_P2);
			}
		}

		GameObject mainController = GameObject.Find("MainController");
		
		if(mainController)
		{
			// The receiver is optional, so a controller without the handler does not raise an
			// error.
			mainController.SendMessage("HideWeaponsShop", forcedExit,SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			Debug.LogError("Main Controller not found when going back from Weapons Shop");
		}
		
		UpdateTotalMoney();
	}
	
	/// <summary>
	/// Waits frame by frame until LevelStatus reports that the other player is done, then exits
	/// normally.
	/// </summary>
	IEnumerator WaitForOtherPlayerToFinishShopping()
	{
		waitingForOtherPlayerToFinishShopping = true;
		
		while(!levelStatus.otherPlayerFinishedShopping)
		{
			yield return null;
		}

		// The shared flag is cleared so the next shop visit waits again.
		levelStatus.otherPlayerFinishedShopping = false;
		
		waitingForOtherPlayerToFinishShopping = false;
		
		SimpleExitShop(false);
	}
	
	/// <summary>
	/// Looked up lazily on the first network exit and kept for later exits.
	/// </summary>
	LevelStatus levelStatus;
	
	/// <summary>
	/// While true, UpdateTouch ignores input. The coroutine, or a disconnect handler, clears it.
	/// </summary>
	bool waitingForOtherPlayerToFinishShopping;
	
	public void ExitShop()
	{
		// Outside survival mode the shop closes at once, with no network wait.
		if(!survivalMode)
		{
			SimpleExitShop(false);
			return;
		}

		// In a network survival game, this side reports that it is done, shows the waiting tab,
		// hides the back button and bubble, and waits for the partner.
		if(Utils.IsNetworkGame)
		{					
			if(levelStatus == null)
			{
				levelStatus = (LevelStatus) FindObjectOfType(typeof(LevelStatus));
			}
			
			levelStatus.StartOtherPlayerFinishedShoppingRPC();
			
			// The UI swap happens only if a waiting tab is assigned; the wait starts either way.
			if(waitingToFinishTab)
			{
				waitingToFinishTab.SetActiveRecursively(true);
				
				weaponsBackButton.gameObject.SetActiveRecursively(false);
				WeaponBubbleGroup.gameObject.SetActiveRecursively(false);
			}
			
			// Started by name so a disconnect can stop it by name.
			StartCoroutine("WaitForOtherPlayerToFinishShopping");
		}
		else	
		{
			SimpleExitShop(false);
		}
	}
	
	/// <summary>
	/// Slots 1 to 3 are player one's A, B and C, and slots 4 to 6 are player two's, which are
	/// ignored unless in two-player mode. Each accepted call sets the field and saves it under the
	/// mode's key. Any other slot number does nothing.
	/// </summary>
	void EquipWeapon(int slot, int weaponType)
	{
		switch(slot)
		{
			case 1: 
				weaponA = weaponType; 
				
				if(survivalMode)
				{
					EPP.SetInt("PPS_WeaponA",weaponA);
				}
				else
				{
					EPP.SetInt("PP_WeaponA",weaponA);
				}
				break;
				
			case 2:	
				weaponB = weaponType; 
				
				if(survivalMode)
				{
					EPP.SetInt("PPS_WeaponB",weaponB);
				}
				else
				{
					EPP.SetInt("PP_WeaponB",weaponB);
				}
				break;
				
			case 3:	
				weaponC = weaponType; 
				
				if(survivalMode)
				{
					EPP.SetInt("PPS_WeaponC",weaponC);
				}
				else
				{
					EPP.SetInt("PP_WeaponC",weaponC);
				}
				break;
				
			case 4: 
				if(twoPlayersMode)
				{
					weaponA_P2 = weaponType;
					
					if(survivalMode)
					{
						EPP.SetInt("PPS_WeaponA_P2",weaponA_P2);
					}
					else
					{
						EPP.SetInt("PP_WeaponA_P2",weaponA_P2);
					}
				}
				break;
				
			case 5:	
				if(twoPlayersMode)
				{
					weaponB_P2 = weaponType; 
					
					if(survivalMode)
					{
						EPP.SetInt("PPS_WeaponB_P2",weaponB_P2);
					}
					else
					{
						EPP.SetInt("PP_WeaponB_P2",weaponB_P2);
					}
				}
				break;
				
			case 6:	
				if(twoPlayersMode)
				{
					weaponC_P2 = weaponType;
					
					if(survivalMode)
					{
						EPP.SetInt("PPS_WeaponC_P2",weaponC_P2);
					}
					else
					{
						EPP.SetInt("PP_WeaponC_P2",weaponC_P2);
					}
				}
				
				break;
		}
	}
	
	
	/// <summary>
	/// Rebuilds the whole grid from storage: purchased flags, loadouts, slot textures, the
	/// icon-to-weapon mapping, icon colours and the money text. It runs on entry and after every
	/// purchase or upgrade.
	/// </summary>
	public void ShowShopMenu()
	{		
		if(waitingToFinishTab)
		{
			waitingToFinishTab.SetActiveRecursively(false);
		}
				
		// Hides any floating icon left over from a drag.
		WeaponDragging.renderer.enabled = false;
		
		if(survivalMode)
		{
			// These flags replace the in-memory ones, which is why purchases are saved before this
			// runs.
			for(int i=1;i<25;++i)
			{
				weaponStats[i].weaponPurchased = (EPP.GetInt("PPWS_Weapon" + i, 0) == 1) ? true : false;
			}
		}
		else
		{
			for(int i=1;i<25;++i)
			{
				weaponStats[i].weaponPurchased = (EPP.GetInt("PPW_Weapon" + i, 0) == 1) ? true : false;
			}
		}		
		
		if(survivalMode)
		{
			// Defaults with no saved data: slot A holds ID 1 and slots B and C are empty (0).
			weaponA = EPP.GetInt("PPS_WeaponA",1);
			weaponB = EPP.GetInt("PPS_WeaponB",0);
			weaponC = EPP.GetInt("PPS_WeaponC",0);
			
			if(twoPlayersMode)
			{
				weaponA_P2 = EPP.GetInt("PPS_WeaponA_P2",1);
				weaponB_P2 = EPP.GetInt("PPS_WeaponB_P2",0);
				weaponC_P2 = EPP.GetInt("PPS_WeaponC_P2",0);
			}
		}
		else
		{
			weaponA = EPP.GetInt("PP_WeaponA",1);
			weaponB = EPP.GetInt("PP_WeaponB",0);
			weaponC = EPP.GetInt("PP_WeaponC",0);
			
			if(twoPlayersMode)
			{
				// In non-survival mode, player two falls back to player one's saved slot when it
				// has no saved value of its own.
				weaponA_P2 = EPP.GetInt("PP_WeaponA_P2",EPP.GetInt("PP_WeaponA",1));
				weaponB_P2 = EPP.GetInt("PP_WeaponB_P2",EPP.GetInt("PP_WeaponB",0));
				weaponC_P2 = EPP.GetInt("PP_WeaponC_P2",EPP.GetInt("PP_WeaponC",0));
			}
		}
		
		if(!twoPlayersMode)
		{
			//Mark as equipped
			weaponStats[weaponA].weaponEquiped = true;
			weaponStats[weaponB].weaponEquiped = true;
			weaponStats[weaponC].weaponEquiped = true;
		}
		
		// Textures are indexed by the slot's weapon ID, so an empty slot (0) shows texture 0.
		WeaponSlotA.renderer.material.mainTexture = WeaponIconTextures[weaponA];
		WeaponSlotB.renderer.material.mainTexture = WeaponIconTextures[weaponB];
		WeaponSlotC.renderer.material.mainTexture = WeaponIconTextures[weaponC];
		
		if(twoPlayersMode)
		{
			WeaponSlotA_P2.renderer.material.mainTexture = WeaponIconTextures[weaponA_P2];
			WeaponSlotB_P2.renderer.material.mainTexture = WeaponIconTextures[weaponB_P2];
			WeaponSlotC_P2.renderer.material.mainTexture = WeaponIconTextures[weaponC_P2];
		}
		
		// Base IDs shown for families with nothing purchased. For those families the icon texture
		// is not changed here.
		availableWeapons[1] = Cnst.W_MACHINEGUN_L1;
		availableWeapons[2] = Cnst.W_BOMB_L1;
		availableWeapons[3] = Cnst.W_MOLOTOV;
		availableWeapons[4] = Cnst.W_SHOTGUN_L1;
		availableWeapons[5] = Cnst.W_UZIS_L1;
		availableWeapons[6] = Cnst.W_FLAME_THROWER_L1;
		availableWeapons[7] = Cnst.W_ROCKET_LAUNCHER_L1;
		availableWeapons[8] = Cnst.W_GRENADE_LAUNCHER_L1;
		availableWeapons[9] = Cnst.W_STICKY_BOW_L1;
		availableWeapons[10] = Cnst.W_CHAINGUN;
		
		// Purchased IDs are visited in ascending order. When several IDs map to the same icon
		// slot, the last one visited sets that slot's ID and texture.
		for(int i=1;i<25;++i)
		{
			if(weaponStats[i].weaponPurchased)
			{
				// The switch decides which icon family each weapon ID belongs to. An ID not listed
				// here never appears in the grid.
				switch(i)
				{
					case Cnst.W_MACHINEGUN_L1: //machine gun
						WeaponIconSlots[1].renderer.material.mainTexture = WeaponIconTextures[i];
						availableWeapons[1] = i;
					break;
				
					case Cnst.W_MACHINEGUN_L2:
						WeaponIconSlots[1].renderer.material.mainTexture = WeaponIconTextures[i];
						availableWeapons[1] = i;
					break;
					
					case Cnst.W_CHAINGUN:
						WeaponIconSlots[10].renderer.material.mainTexture = WeaponIconTextures[i];
						availableWeapons[10] = i;
					break;
				
					case Cnst.W_ROCKET_LAUNCHER_L1:
						WeaponIconSlots[7].renderer.material.mainTexture = WeaponIconTextures[i];
						availableWeapons[7] = i;
					break;
				
					case Cnst.W_ROCKET_LAUNCHER_L2:
						WeaponIconSlots[7].renderer.material.mainTexture = WeaponIconTextures[i];
						availableWeapons[7] = i;
					break;
				
					case Cnst.W_ROCKET_LAUNCHER_L3:
						WeaponIconSlots[7].renderer.material.mainTexture = WeaponIconTextures[i];
						availableWeapons[7] = i;
					break;
					
					case Cnst.W_FLAME_THROWER_L1:
						WeaponIconSlots[6].renderer.material.mainTexture = WeaponIconTextures[i];
						availableWeapons[6] = i;
					break;
				
					case Cnst.W_FLAME_THROWER_L2:
						WeaponIconSlots[6].renderer.material.mainTexture = WeaponIconTextures[i];
						availableWeapons[6] = i;
					break;
				
					case Cnst.W_FLAME_THROWER_L3:
						WeaponIconSlots[6].renderer.material.mainTexture = WeaponIconTextures[i];
						availableWeapons[6] = i;
					break;
					
					case Cnst.W_BASEBALL_BAT_L1:
						WeaponIconSlots[1].renderer.material.mainTexture = WeaponIconTextures[i];
						availableWeapons[1] = i;
					break;
				
					case Cnst.W_BASEBALL_BAT_L2:
						WeaponIconSlots[1].renderer.material.mainTexture = WeaponIconTextures[i];
						availableWeapons[1] = i;
					break;
					
					case Cnst.W_BOMB_L1:
						WeaponIconSlots[2].renderer.material.mainTexture = WeaponIconTextures[i];
						availableWeapons[2] = i;
					break;
				
					case Cnst.W_BOMB_L2:
						WeaponIconSlots[2].renderer.material.mainTexture = WeaponIconTextures[i];
						availableWeapons[2] = i;
					break;
					
					case Cnst.W_MOLOTOV:
						WeaponIconSlots[3].renderer.material.mainTexture = WeaponIconTextures[i];
						availableWeapons[3] = i;
					break;
					
					case Cnst.W_CHAINSAW_L1:
						WeaponIconSlots[4].renderer.material.mainTexture = WeaponIconTextures[i];
						availableWeapons[4] = i;
					break;
				
					case Cnst.W_CHAINSAW_L2:
						WeaponIconSlots[4].renderer.material.mainTexture = WeaponIconTextures[i];
						availableWeapons[4] = i;
					break;
				
					case Cnst.W_SHOTGUN_L1:
						WeaponIconSlots[4].renderer.material.mainTexture = WeaponIconTextures[i];
						availableWeapons[4] = i;
					break;
				
					case Cnst.W_SHOTGUN_L2:
						WeaponIconSlots[4].renderer.material.mainTexture = WeaponIconTextures[i];
						availableWeapons[4] = i;
					break;
					
					case Cnst.W_GRENADE_LAUNCHER_L1:
						WeaponIconSlots[8].renderer.material.mainTexture = WeaponIconTextures[i];
						availableWeapons[8] = i;
					break;
				
					case Cnst.W_GRENADE_LAUNCHER_L2:
						WeaponIconSlots[8].renderer.material.mainTexture = WeaponIconTextures[i];
						availableWeapons[8] = i;
					break;
					
					case Cnst.W_UZIS_L1:
						WeaponIconSlots[5].renderer.material.mainTexture = WeaponIconTextures[i];
						availableWeapons[5] = i;
					break;
				
					case Cnst.W_UZIS_L2:
						WeaponIconSlots[5].renderer.material.mainTexture = WeaponIconTextures[i];
						availableWeapons[5] = i;
					break;
					
					case Cnst.W_STICKY_BOW_L1:
						WeaponIconSlots[9].renderer.material.mainTexture = WeaponIconTextures[i];
						availableWeapons[9] = i;
					break;
				
					case Cnst.W_STICKY_BOW_L2:
						WeaponIconSlots[9].renderer.material.mainTexture = WeaponIconTextures[i];
						availableWeapons[9] = i;
					break;
				}
			}
		}
		
		// Same colour rules as UpdateRightWeaponSlotsColors, applied right after the mapping
		// changes.
		for(int i=1;i<totalWeaponSlots+1;++i)
		{
			if(!weaponStats[availableWeapons[i]].weaponPurchased)
			{
				WeaponIconSlots[i].renderer.material.color = ColorWeaponSlotLocked;
			}
			else
			{
				WeaponIconSlots[i].renderer.material.color = ColorWeaponSlotPurchased;
			}
			
			//Mark as equipped
			if(!twoPlayersMode && weaponStats[availableWeapons[i]].weaponEquiped)
			{
				WeaponIconSlots[i].renderer.material.color = ColorWeaponSlotEquiped;
			}
		}
		
		// Shows the money left for this session.
		AvailableMoneyText.text = "$" + shopAvailableMoney.ToString();
	}
	
	/// <summary>
	/// After a single-player purchase or upgrade, slides the weapon shown in the bubble into slot B
	/// if it is empty, or else slot C, then equips it. Slot A is never filled automatically, and
	/// nothing happens when both B and C are taken.
	/// </summary>
	IEnumerator AutoEquipWeapon()
	{
		if(!weaponStats[currentWeaponDetails].weaponEquiped)
		{
			//AutoEquip
			int weaponSlotBeingDragged = -1;
			// Looks for the icon cell that now holds the bought ID. If ShowShopMenu did not map it
			// to any cell, the index stays -1 and nothing is equipped.
			for(int i=1;i<totalWeaponSlots+1;++i)
			{
				if(availableWeapons[i] == currentWeaponDetails && weaponStats[currentWeaponDetails].weaponEquiped == false)
				{
					weaponSlotBeingDragged = i;
					break;
				}
			}
			
			if(weaponSlotBeingDragged != -1)
			{
				// The local index is copied into the field so DragIconFadeMove recolours the right
				// icon when it finishes.
				this.weaponSlotBeingDragged = weaponSlotBeingDragged;
				
				if(weaponB == 0)
				{
					WeaponDragging.renderer.material.mainTexture = WeaponIconSlots[weaponSlotBeingDragged].renderer.material.mainTexture;
					
					WeaponDragging.transform.position = WeaponIconSlots[weaponSlotBeingDragged].transform.position;
					
					WeaponDragging.renderer.enabled = true;

					// Waits for the slide to finish, so the slot texture and the equip change
					// happen only after the icon arrives. UpdateTouch is blocked the whole time.
					yield return StartCoroutine(DragIconFadeMove(WeaponIconSlots[weaponSlotBeingDragged].transform.position, WeaponSlotB.transform.position, 1f, true));
					
					Utils.PlaySoundClip(audio, soundWeaponPlace);
							
					WeaponSlotB.renderer.material.mainTexture = WeaponDragging.renderer.material.mainTexture;
							
					// Saves the new slot B value, and ShowWeaponStats then shows what is now in
					// slot B.
					EquipWeapon(2, availableWeapons[weaponSlotBeingDragged]);
							
					ShowWeaponStats(weaponB);
					
					// Flags the weapon as equipped in single-player, so its icon can no longer be
					// dragged.
					if(!twoPlayersMode)
					{
						weaponStats[availableWeapons[weaponSlotBeingDragged]].weaponEquiped = true;
					}
				}
				else if(weaponC == 0)
				{
					WeaponDragging.renderer.material.mainTexture = WeaponIconSlots[weaponSlotBeingDragged].renderer.material.mainTexture;
					
					WeaponDragging.transform.position = WeaponIconSlots[weaponSlotBeingDragged].transform.position;
					
					WeaponDragging.renderer.enabled = true;
					
					yield return StartCoroutine(DragIconFadeMove(WeaponIconSlots[weaponSlotBeingDragged].transform.position, WeaponSlotC.transform.position, 1f, true));	
					
					Utils.PlaySoundClip(audio, soundWeaponPlace);
							
					WeaponSlotC.renderer.material.mainTexture = WeaponDragging.renderer.material.mainTexture;
							
					EquipWeapon(3, availableWeapons[weaponSlotBeingDragged]);
							
					ShowWeaponStats(weaponC);
					
					if(!twoPlayersMode)
					{
						weaponStats[availableWeapons[weaponSlotBeingDragged]].weaponEquiped = true;
					}
					
				}
			}
		}
		yield return null;	
	}
	
	/// <summary>
	/// Slides WeaponDragging from startPosition to endPosition and then hides it. Input is blocked
	/// for the whole slide. When the slide ends, the source icon turns equipped (auto-equip,
	/// single-player only) or purchased (any slide-back).
	/// </summary>
	IEnumerator DragIconFadeMove(Vector3 startPosition, Vector3 endPosition, float timerFade, bool autoEquip)
	{
		weaponAnimationInProgress = true;
		
		// The drag-cancel sound plays for every slide, including auto-equip slides.
		Utils.PlaySoundClip(audio, soundDragCancel);
		
		yield return null;
		
		// cTime counts down from timerFade by 5 per second. With timerFade 1 the slide lasts about
		// 0.2 s, about 12 frames at 60 fps.
		float cTime = timerFade;
		
		float fadeTimerIncrement = 5f;
		
		while(cTime > 0f)
		{
			cTime -= fadeTimerIncrement * Time.deltaTime;
				
			// The lerp runs from end to start with weight cTime/timerFade, so the weight falls
			// from 1 to 0 and the icon moves from start to end. Vector3.Lerp clamps the weight, so
			// a final negative cTime still lands exactly on endPosition.
			Vector3 currentPos = Vector3.Lerp(endPosition, startPosition, cTime/timerFade);
				
			WeaponDragging.transform.position = currentPos;
				
			yield return null;
		}
		
		// Hidden once it arrives; the target slot or icon now shows the texture.
		WeaponDragging.renderer.enabled = false;
				
		if(autoEquip)
		{
			if(!twoPlayersMode)
			{
				WeaponIconSlots[weaponSlotBeingDragged].renderer.material.color = ColorWeaponSlotEquiped;
			}
		}
		else
		{
			// A slide-back returns the source icon to the purchased colour.
			WeaponIconSlots[weaponSlotBeingDragged].renderer.material.color = ColorWeaponSlotPurchased;
		}
		
		// Clearing this lets UpdateTouch take input again.
		weaponAnimationInProgress = false;
	}
}
