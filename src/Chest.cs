using UnityEngine;
using System;

/// <summary>
/// A chest of the pile, or the free or skull chest. The tables are indexed as [type, country] and
/// filled by GameUpdater from the database.
/// </summary>
public class Chest
{
	public enum Type
	{
		None = -1,
		Wood,
		Silver,
		Gold
	}

	public enum State
	{
		Locked,
		Unlocking,
		Unlocked,
		Regenerating
	}

	private const int kMaxType = 3;
	private const int kMaxCountry = (int)GameProgress.Countrys.LastIndex;

	public static int SKULL_CHEST_REQUIRED_STARS = 10;
	public static TimeSpan[] chest_open_times = new TimeSpan[kMaxType];
	public static TimeSpan[] chest_regeneration_times = new TimeSpan[kMaxType];
	public static int[,] chest_type_probability = new int[kMaxType, kMaxCountry];
	public static int[,] chest_gems_min = new int[kMaxType, kMaxCountry];
	public static int[,] chest_gems_max = new int[kMaxType, kMaxCountry];
	public static int[,] chest_gold_min = new int[kMaxType, kMaxCountry];
	public static int[,] chest_gold_max = new int[kMaxType, kMaxCountry];
	public static int[,] chest_card_amount = new int[kMaxType, kMaxCountry];
	public static int[,] chest_prices_in_store = new int[kMaxType, kMaxCountry];

	public Type mType;
	public State mState;
	/// <summary>
	/// When the chest was won, or when its unlock or regeneration started.
	/// </summary>
	public DateTime mDateObtained;
	public GameProgress.Countrys mCountryObtained;
	public int mSkullsCollected;

	/// <summary>
	/// The country is the last unlocked one, as the store prices it; a won chest gets its level's.
	/// </summary>
	public Chest(Type type)
	{
		mType = type;
		mCountryObtained = (GameProgress.Countrys)GameProgress.GetLastUnlockedCountry();
	}

	/// <summary>
	/// The whole open time while locked, what is left while unlocking or regenerating, zero once
	/// unlocked or when the time is up.
	/// </summary>
	public TimeSpan GetOpenTime()
	{
		TimeSpan t = TimeSpan.Zero;
		switch (mState)
		{
			case State.Locked:
				return chest_open_times[(int)mType];
			case State.Unlocking:
				t = mDateObtained + chest_open_times[(int)mType] - DateTime.Now;
				break;
			case State.Regenerating:
				t = mDateObtained + chest_regeneration_times[(int)mType] - DateTime.Now;
				break;
		}
		return t > TimeSpan.Zero ? t : TimeSpan.Zero;
	}

	/// <summary>
	/// One gem for every started 10 minutes still to wait.
	/// </summary>
	public int GetGemOpenCost()
	{
		return (int)Math.Ceiling(GetOpenTime().TotalMinutes / 10);
	}

	public Sprite GetSpriteClosed()
	{
		return ChestManager.self.tChestSpritesClosed[(int)mType];
	}
}
