using UnityEngine;
using System;

/// <summary>
/// Holds the chests won (the pile WdwChest shows), the free chest and the skull chest, and moves
/// them on when their time is up.
/// </summary>
public class ChestManager : MonoBehaviour
{
	public static ChestManager self;

	private const int kMaxChestsInPile = 4; //!< One per chest slot of WdwChest
	private const Chest.Type kFreeChestType = Chest.Type.Wood;
	private const Chest.Type kSkullChestType = Chest.Type.Silver;

	public Chest[] chestPile = new Chest[kMaxChestsInPile];
	public Chest mFreeChest;
	public Chest mSkullChest;

	public Sprite[] tChestSpritesClosed;
	public Sprite tChestSpriteFreeBW;
	public Sprite tChestSpriteSkullBW;

	void Awake()
	{
		self = this;
	}

	/// <summary>
	/// Unlocking chests and the regenerated free chest become Unlocked; the regenerated skull chest
	/// is locked again and starts collecting stars from zero.
	/// </summary>
	void Update()
	{
		if (mFreeChest == null)
		{
			return;
		}
		// The free and skull chests give what the last unlocked country gives (the save keeps no country for them).
		mFreeChest.mCountryObtained = mSkullChest.mCountryObtained = (GameProgress.Countrys)GameProgress.GetLastUnlockedCountry();
		bool moved = MoveOn(mFreeChest, Chest.State.Regenerating, Chest.State.Unlocked);
		if (MoveOn(mSkullChest, Chest.State.Regenerating, Chest.State.Locked))
		{
			mSkullChest.mSkullsCollected = 0;
			moved = true;
		}
		for (int i = 0; i < chestPile.Length; i++)
		{
			moved |= MoveOn(chestPile[i], Chest.State.Unlocking, Chest.State.Unlocked);
		}
		if (moved && WdwChest.self != null && WdwChest.self.gameObject.activeSelf)
		{
			WdwChest.self.Refresh();
		}
	}

	bool MoveOn(Chest chest, Chest.State from, Chest.State to)
	{
		if (chest == null || chest.mState != from || chest.GetOpenTime() > TimeSpan.Zero)
		{
			return false;
		}
		chest.mState = to;
		return true;
	}

	/// <summary>
	/// The pile is emptied in place, since WdwChest keeps a reference to it.
	/// </summary>
	public void ResetAllProgress()
	{
		for (int i = 0; i < chestPile.Length; i++)
		{
			chestPile[i] = null;
		}
		mFreeChest = new Chest(kFreeChestType);
		mFreeChest.mState = Chest.State.Unlocked;
		mSkullChest = new Chest(kSkullChestType);
	}

	public static bool IsAnyChestUnlocking()
	{
		foreach (Chest c in self.chestPile)
		{
			if (c != null && c.mState == Chest.State.Unlocking)
			{
				return true;
			}
		}
		return false;
	}

	public static string GetChestName(Chest.Type type)
	{
		return LangManager.GetTranslation("CHEST_" + type);
	}

	public bool HasFreeSlots()
	{
		return Array.IndexOf(chestPile, null) >= 0;
	}

	/// <summary>
	/// The first empty slot gets a locked chest from the current level's country; with the pile
	/// full the chest is lost.
	/// </summary>
	public void WonChest(Chest.Type type)
	{
		int slot = Array.IndexOf(chestPile, null);
		if (slot >= 0)
		{
			chestPile[slot] = new Chest(type);
			chestPile[slot].mCountryObtained = GameProgress.CurrentLevelData().country;
		}
	}

	/// <summary>
	/// Stars count only while the skull chest is locked; reaching the required stars unlocks it.
	/// WdwChest flies the new stars from the level's map dot into the skull bar.
	/// </summary>
	public void AddStarsToSkullChest(int stars, int level)
	{
		if (mSkullChest.mState == Chest.State.Locked)
		{
			mSkullChest.mSkullsCollected += stars;
			if (mSkullChest.mSkullsCollected >= Chest.SKULL_CHEST_REQUIRED_STARS)
			{
				mSkullChest.mState = Chest.State.Unlocked;
			}
			WdwChest.self.mStarsToSkullChest = stars;
			WdwChest.self.mStarsToSkullChestLevel = level;
		}
	}
}
