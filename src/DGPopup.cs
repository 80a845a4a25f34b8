using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the game's popups. Open popups form a stack: Create pushes, Close pops, and the back
/// button goes to the top one.
/// </summary>
public class DGPopup : MonoBehaviour
{
	private static List<DGPopup> popups = new List<DGPopup>();

	private bool isClosed = false;

	public DGPopup() { }

	public static T Create<T>(GameObject prefab, Transform parent) where T : DGPopup
	{
		GameObject obj = Instantiate(prefab, parent);
		T popup = obj.GetComponent<T>();
		popups.Add(popup);
		return popup;
	}

	/// <summary>
	/// Popups destroyed with their scene leave the stack here.
	/// </summary>
	public static int GetPopupCount()
	{
		popups.RemoveAll(popup => popup == null);
		return popups.Count;
	}

	public static void BackButtonPressed()
	{
		if (GetPopupCount() > 0)
			popups[popups.Count - 1].OnBackButtonPressed();
	}

	public virtual void Start() {
	}

	public virtual void Close() {
		if (isClosed)
			return;
		isClosed = true;
		popups.Remove(this);
		Destroy(gameObject);
	}

	public virtual void OnBackButtonPressed() {
		Close();
	}
}
