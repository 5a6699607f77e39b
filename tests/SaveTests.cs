/*
 * Round-trips game state through SaveManager slots. Each test sets EPP keys, saves to a slot,
 * changes the keys, loads the slot back, and checks which keys were restored and which were left
 * as they were.
 */
using UnityEngine;
using Rcon;
using Xunit;

/// <summary>
/// Saving to a slot and loading it back, through SaveManager and the EPP keys.
/// </summary>
[Collection("Engine")]
public class SaveTests
{
	public SaveTests()
	{
		Play.Fresh();
	}

	[Fact]
	public void MercenarySlotRestoresMoneyAndBoughtWeapons()
	{
		EPP.SetInt("PP_Arcade", 1);
		EPP.SetInt("PP_Lives", 5);
		EPP.SetInt("PP_WeaponA", 7);
		EPP.SetInt("PP_TotalMoneyEarned", 1200);
		EPP.SetInt("PPW_Weapon7", 1);
		SaveManager.SaveOnSlot(2, false, false, false);

		// The live keys are overwritten, so only a load from slot 2 can bring the saved values
		// back.
		EPP.SetInt("PP_Lives", 1);
		EPP.SetInt("PP_WeaponA", 0);
		EPP.SetInt("PP_TotalMoneyEarned", 0);
		EPP.SetInt("PPW_Weapon7", 0);
		SaveManager.LoadFromSlot(2, false, false);

		// Saving also marks the slot as used, and loading sets PP_GameInProgress.
		Assert.Equal(1, EPP.GetInt("PP_SaveSlot2", 0));
		Assert.Equal(5, EPP.GetInt("PP_Lives", 0));
		Assert.Equal(7, EPP.GetInt("PP_WeaponA", 0));
		Assert.Equal(1200, EPP.GetInt("PP_TotalMoneyEarned", 0));
		Assert.Equal(1, EPP.GetInt("PPW_Weapon7", 0));
		Assert.Equal(1, EPP.GetInt("PP_GameInProgress", 0));
	}

	[Fact]
	public void ArcadeSlotLeavesTheShopKeysAlone()
	{
		EPP.SetInt("PP_Arcade", 0);
		SaveManager.SaveOnSlot(3, false, true, false);
		// These keys are set only after the save, so they keep 800 and 1 only if loading this slot
		// leaves the shop keys untouched.
		EPP.SetInt("PP_TotalMoneyEarned", 800);
		EPP.SetInt("PPW_Weapon5", 1);
		SaveManager.LoadFromSlot(3, false, false);

		Assert.Equal(800, EPP.GetInt("PP_TotalMoneyEarned", 0));
		Assert.Equal(1, EPP.GetInt("PPW_Weapon5", 0));
	}
}
