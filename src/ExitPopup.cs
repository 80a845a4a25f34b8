using UnityEngine;

/// <summary>
/// Asks before leaving the game: the confirm button quits, Back closes.
/// </summary>
public class ExitPopup : DGPopup {

	public ExitPopup() : base() { }

	public void OnClickQuit() {
		Application.Quit();
	}
}
