using UnityEngine;

/// <summary>
/// The player's progress and items, kept in PlayerPrefs under Define's keys.
/// </summary>
public class User
{
	/// <summary>
	/// The highest stage unlocked; a new player starts at 1.
	/// </summary>
	public int Stage
	{
		get { return PlayerPrefs.GetInt(Define.STAGE, 1); }
		set { PlayerPrefs.SetInt(Define.STAGE, value); }
	}

	public int GemCount
	{
		get { return PlayerPrefs.GetInt(Define.GEM_COUNT, 0); }
		set { PlayerPrefs.SetInt(Define.GEM_COUNT, value); }
	}

	public int ChestCount
	{
		get { return PlayerPrefs.GetInt(Define.CHEST_COUNT, 0); }
		set { PlayerPrefs.SetInt(Define.CHEST_COUNT, value); }
	}

	public int RocketHCount
	{
		get { return PlayerPrefs.GetInt(Define.ROCKET_H_COUNT, 0); }
		set { PlayerPrefs.SetInt(Define.ROCKET_H_COUNT, value); }
	}

	public int RocketVCount
	{
		get { return PlayerPrefs.GetInt(Define.ROCKET_V_COUNT, 0); }
		set { PlayerPrefs.SetInt(Define.ROCKET_V_COUNT, value); }
	}

	public int ColorBombCount
	{
		get { return PlayerPrefs.GetInt(Define.COLOR_BOMB_COUNT, 0); }
		set { PlayerPrefs.SetInt(Define.COLOR_BOMB_COUNT, value); }
	}

	public int BrushCount
	{
		get { return PlayerPrefs.GetInt(Define.BRUSH_COUNT, 0); }
		set { PlayerPrefs.SetInt(Define.BRUSH_COUNT, value); }
	}
}
