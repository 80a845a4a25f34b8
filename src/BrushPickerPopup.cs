using System;
using UnityEngine;

/// <summary>
/// Colour picker for the brush booster, standing over the block it recolours.
/// </summary>
public class BrushPickerPopup : DGPopup {

	private Action<int> onPick;
	private Action onCancel;

	public BrushPickerPopup() : base() { }

	public void Init(int colorIndex, float y, Action<int> onPick, Action onCancel) {
		this.onPick = onPick;
		this.onCancel = onCancel;
		transform.localPosition = new Vector3(transform.localPosition.x, y);
	}

	/// <summary>
	/// Called by the five colour buttons with a colour index from 0 to 4.
	/// </summary>
	public void OnClickColor(int color) {
		if (onPick != null)
			onPick(color);
	}

	public override void OnBackButtonPressed() {
		if (onCancel != null)
			onCancel();
	}
}
