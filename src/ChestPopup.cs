using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Opens the ten collected chests for a gem award; onClose gets the gems awarded.
/// </summary>
public class ChestPopup : DGPopup {

	public Action<int> onClose;
	public Text txtGem;

	private int gemCount = 0;

	public ChestPopup() : base() { }

	/// <summary>
	/// The award is 5 to 25 gems in steps of 5; Random.Range excludes 6.
	/// </summary>
	public override void Start() {
		base.Start();
		DGSingleton<GameData>.Instance.user.ChestCount -= 10;
		gemCount = UnityEngine.Random.Range(1, 6) * 5;
		DGSingleton<GameData>.Instance.user.GemCount += gemCount;
		txtGem.text = gemCount.ToString("N0", Define.numFormat);
	}

	public override void Close() {
		if (onClose != null) {
			onClose(gemCount);
			onClose = null;
		}
		base.Close();
	}
}
