// Stand-in for the Unity player's input and display: passes typed commands on as taps, key
// presses and button clicks, and prints what the active scene shows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Commands
{
	public static List<DGPopup> OpenPopups()
	{
		DGPopup.GetPopupCount();
		return ((List<DGPopup>)typeof(DGPopup).GetField("popups", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).ToList();
	}

	public static Block BlockAt(int col, int row)
	{
		return UnityEngine.Object.FindObjectsOfType<Block>().FirstOrDefault(b => b.isActive && b.indexX == col && b.indexY == row);
	}

	/// <summary>Pointer down on the block in that board cell.</summary>
	public static bool Tap(int col, int row)
	{
		Block block = BlockAt(col, row);
		if (block != null)
			Host.PointerDown(block.gameObject);
		return block != null;
	}

	/// <summary>Pointer click on the active object of that name.</summary>
	public static bool Press(string name)
	{
		GameObject target = GameObject.Find(name);
		if (target != null)
			Host.Click(target);
		return target != null;
	}

	/// <summary>Clicks the button wired to the method on the top popup, else on the scene's objects; with an argument the top popup's method is called with it.</summary>
	public static bool Click(string method, string arg = null)
	{
		DGPopup top = OpenPopups().LastOrDefault();
		if (arg != null)
		{
			MethodInfo m = top == null ? null : top.GetType().GetMethod(method);
			if (m != null)
				m.Invoke(top, new object[] { Convert.ChangeType(arg, m.GetParameters()[0].ParameterType) });
			return m != null;
		}
		IEnumerable<Button> buttons = top != null ? ButtonsUnder(top.transform) : new Button[0];
		Button button = buttons.Concat(UnityEngine.Object.FindObjectsOfType<Button>()).FirstOrDefault(b => Enumerable.Range(0, b.onClick.GetPersistentEventCount()).Any(i => b.onClick.GetPersistentMethodName(i) == method));
		if (button != null)
			Host.Click(button.gameObject);
		return button != null;
	}

	static IEnumerable<Button> ButtonsUnder(Transform t)
	{
		return t.gameObject.activeInHierarchy ? new[] { t.GetComponent<Button>() }.Where(b => b != null).Concat(t.Cast<Transform>().SelectMany(ButtonsUnder)) : new Button[0];
	}

	/// <summary>Scrolls the ScrollRect of that object name to its bottom, as a user's drag does.</summary>
	public static bool Scroll(string name)
	{
		GameObject target = GameObject.Find(name);
		ScrollRect scroll = target == null ? null : target.GetComponent<ScrollRect>();
		if (scroll != null)
			scroll.verticalNormalizedPosition = 0;
		return scroll != null;
	}

	public static void Key(KeyCode key)
	{
		Input.ReleaseKey(key);
		Host.Frame();
	}

	static string Cell(Block block)
	{
		if (block == null)
			return ".";
		return block.itemType == ItemType.None ? (block.colorIndex + 1).ToString() : "HVCBSXOAZWL".Substring((int)block.itemType - 1, 1);
	}

	/// <summary>The scene as text: its texts, the main menu's panel in view, the open popups (top first), the board (row 9 on top), URLs opened and a quit.</summary>
	public static string Screen()
	{
		StringBuilder sb = new StringBuilder("scene: " + Host.ActiveScene + "\n");
		foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
			if (text.text != "" && text.name != "Text - Level" && text.GetComponentInParentBlock() == null)
				sb.AppendLine(text.name + ": " + text.text);
		MainScene main = MainScene.Instance;
		if (main != null)
			foreach (RectTransform panel in new[] { main.uiShop, main.uiClassic, main.uiStage, main.uiItem })
				if (Math.Abs(panel.anchoredPosition.x) < 1)
					sb.AppendLine("panel: " + panel.name);
		List<DGPopup> popups = OpenPopups();
		popups.Reverse();
		if (popups.Count > 0)
			sb.AppendLine("popups: " + string.Join(", ", popups.Select(p => p.GetType().Name)));
		Block[] live = UnityEngine.Object.FindObjectsOfType<Block>().Where(b => b.isActive).ToArray();
		if (GameManager.Instance != null)
			for (int row = Define.BOARD_SIZE_Y - 1; row >= 0; row--)
				sb.AppendLine("board " + row + ": " + string.Join(" ", Enumerable.Range(0, Define.BOARD_SIZE_X).Select(col => Cell(live.FirstOrDefault(b => b.indexX == col && b.indexY == row)))));
		foreach (string url in Application.OpenedUrls)
			sb.AppendLine("opened: " + url);
		if (Application.QuitRequested)
			sb.AppendLine("quit");
		return sb.ToString();
	}

	static Block GetComponentInParentBlock(this Component c)
	{
		for (Transform t = c.transform; t != null; t = t.parent)
			if (t.GetComponent<Block>() != null)
				return t.GetComponent<Block>();
		return null;
	}
}
