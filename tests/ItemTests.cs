/*
 * Exercises block items and boosters by driving the game through GameTest's Boot, Play and Arrange
 * helpers together with Commands and Host. Each test lays out a board, taps blocks with
 * Commands.Tap, advances simulated time with Host.Run or Host.Frame, and then checks which blocks
 * are still active, which item types they carry and which counters changed. Clears is the shared
 * check: it snapshots every live block against a predicate before a tap, and afterwards expects
 * exactly the blocks that matched to be inactive. ColorCombo follows a colour-bomb combo frame by
 * frame, pairing each converted block with a newly created beam.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ItemTests : GameTest
{
	/// <summary>
	/// Ten row strings handed to Arrange. Several tests depend on the groups this exact layout
	/// forms at fixed coordinates, so changing a digit changes which item appears where.
	/// </summary>
	static readonly string[] Runs = { "1111111113", "2233445522", "1111111155", "4455223344", "1111112233", "2233445522", "1111134455", "4455223344", "1111552233", "2233445522" };

	static List<Block> Live()
	{
		// Only active blocks are returned. Cleared Block objects still exist in the scene, which
		// is why Clears can read isActive on them after the tap.
		return UnityEngine.Object.FindObjectsOfType<Block>().Where(b => b.isActive).ToList();
	}

	static IEnumerable<GameObject> Beams()
	{
		// The result is materialised so a caller can diff a snapshot taken before a tap against
		// one taken after. Beams are recognised by GameObject name only.
		return Host.Objects.Where(g => g.name == "TrailBeam").ToList();
	}

	/// <summary>
	/// Seeds the four booster counts on the user before the classic game starts, then waits 3
	/// seconds for the board to settle. The Click must succeed, or the test fails here.
	/// </summary>
	void StartWith(int rocketH, int rocketV, int colorBomb, int brush)
	{
		Boot();
		User user = GameData.Instance.user;
		user.RocketHCount = rocketH;
		user.RocketVCount = rocketV;
		user.ColorBombCount = colorBomb;
		user.BrushCount = brush;
		Assert.True(Commands.Click("OnClickPlayClassic"));
		Host.Run(3);
	}

	static void Tap(Block b)
	{
		Assert.True(Commands.Tap(b.indexX, b.indexY));
	}

	static void Clears(Block at, Func<Block, bool> hit)
	{
		// The snapshot is taken first, so its keys are fixed before the tap and blocks that move
		// into the area afterwards are not judged. Each value is hit(block) evaluated at this
		// moment.
		Dictionary<Block, bool> was = Live().ToDictionary(k => k, hit);
		Tap(at);
		// After 1.6 s, every key whose predicate was true must be inactive and every other key
		// must be active. The extra 2 s that follow let the board settle before the next step.
		Host.Run(1.6f);
		Assert.All(was, p => Assert.Equal(!p.Value, p.Key.isActive));
		Host.Run(2);
	}

	static Func<Block, bool> Near(Block at, int r)
	{
		// Square neighbourhood: r = 1 gives the 3x3 around the block and r = 2 the 5x5. The
		// coordinates are captured now, so the predicate keeps pointing at the original cell even
		// if the block moves.
		int x = at.indexX, y = at.indexY;
		return k => Math.Abs(k.indexX - x) <= r && Math.Abs(k.indexY - y) <= r;
	}

	static void Combo(int x, int y, ItemType a, int nx, int ny, ItemType b, Func<Block, bool> hit)
	{
		// Places two items on neighbouring cells and taps the first. The predicate must describe
		// the combined clear area.
		Commands.BlockAt(x, y).SetItem(a);
		Commands.BlockAt(nx, ny).SetItem(b);
		Clears(Commands.BlockAt(x, y), hit);
	}

	static void ColorCombo(Block bomb, Block other, ItemType type, params ItemType[] made)
	{
		bomb.SetItem(ItemType.ColorBomb);
		other.SetItem(type);
		// Targets are taken after both items are set and exclude the bomb itself.
		List<Block> targets = Live().Where(k => k.colorIndex == bomb.colorIndex && k != bomb).ToList();
		List<GameObject> old = Beams().ToList();
		List<Block> order = new List<Block>();
		Tap(bomb);
		// Over 80 frames, each target is appended on the first frame its itemType leaves None,
		// which records the conversion order.
		for (int f = 0; f < 80; f++)
		{
			Host.Frame();
			order.AddRange(targets.Where(k => k.itemType != ItemType.None).Except(order));
		}
		Assert.Equal(targets.Count, order.Count);
		Assert.All(order, k => Assert.Contains(k.itemType, made));
		// The n-th converted block must sit exactly where the n-th new beam sits, so conversions
		// and beams must appear in the same order.
		Assert.Equal(order.Select(k => k.transform.localPosition), Beams().Except(old).Select(g => g.transform.localPosition));
		Host.Run(4);
	}

	// Item mode: a group of 5 turns the tapped block into a rocket, scores the other 4, and the rocket clears its line.
	// An item links no group: blocks of its colour on either side of it stay when tapped.
	[Fact]
	public void GroupOfFiveMakesRocketThatClearsItsLine()
	{
		Play(GameMode.Item);
		Commands.BlockAt(1, 0).SetItem(ItemType.Bomb);
		Arrange(Runs.Take(9).Append("2224445522").ToArray());
		Tap(Commands.BlockAt(0, 0));
		Host.Run(1);
		Assert.Equal(0, GameData.Instance.score);
		Arrange(Runs);
		Block rocket = Commands.BlockAt(2, 3);
		List<Block> group = Enumerable.Range(0, 5).Select(c => Commands.BlockAt(c, 3)).ToList();
		Tap(rocket);
		Host.Run(2);
		// Either orientation is accepted. h records which one, so the final Clears checks row 3 or
		// column 2 accordingly.
		Assert.Contains(rocket.itemType, new[] { ItemType.RocketH, ItemType.RocketV });
		Assert.True(rocket.isActive);
		Assert.Equal(4, group.Count(b => !b.isActive));
		// 80 = 4 scored blocks × 20; the block that became the rocket stays active and is not
		// among them.
		Assert.Equal(80, GameData.Instance.score);
		bool h = rocket.itemType == ItemType.RocketH;
		Clears(rocket, k => h ? k.indexY == 3 : k.indexX == 2);
	}

	// Item thresholds: hints and items for groups of 4, 5, 6, 8 and 9; a bomb clears 3x3, a colour bomb its colour.
	[Fact]
	public void GroupSizesSetHintsAndItemsThatClearTheirAreas()
	{
		Play(GameMode.Item);
		Arrange(Runs);
		SpritePool sp = SpritePool.Instance;
		Assert.Same(sp.spBlocks[0], Commands.BlockAt(3, 1).imgBlock.sprite);
		Assert.Same(sp.spBlockRockets[0], Commands.BlockAt(4, 3).imgBlock.sprite);
		Assert.Same(sp.spBlockBombs[0], Commands.BlockAt(5, 5).imgBlock.sprite);
		Assert.Same(sp.spBlockBombs[0], Commands.BlockAt(7, 7).imgBlock.sprite);
		Assert.Same(sp.spBlockColorBombs[0], Commands.BlockAt(8, 9).imgBlock.sprite);
		Assert.Same(sp.spBlocks[1], Commands.BlockAt(0, 0).imgBlock.sprite);
		Block[] tapped = new[] { 9, 7, 5, 1 }.Select(r => Commands.BlockAt(1, r)).ToArray();
		foreach (Block b in tapped)
		{
			Tap(b);
			Host.Run(2);
		}
		// The expected items follow the tap order: rows 9, 7, 5, then 1.
		Assert.Equal(new[] { ItemType.ColorBomb, ItemType.Bomb, ItemType.Bomb, ItemType.None }, tapped.Select(b => b.itemType));
		// The last group is below the item threshold, so its tapped block is cleared like the
		// rest.
		Assert.Equal(new[] { true, true, true, false }, tapped.Select(b => b.isActive));
		// Both bombs go off before the colour bomb. Near captures each bomb's position at call
		// time.
		Clears(tapped[2], Near(tapped[2], 1));
		Clears(tapped[1], Near(tapped[1], 1));
		Clears(tapped[0], k => k.colorIndex == 0);
	}

	// Combos: two bombs clear 5x5, two rockets a row and a column (a second linked rocket of one type stays and moves with its column), bomb and rocket three rows and three columns.
	[Fact]
	public void RocketAndBombCombosClearTheirAreas()
	{
		Play(GameMode.Item);
		Arrange(Runs);
		Combo(5, 4, ItemType.Bomb, 6, 4, ItemType.Bomb, Near(Commands.BlockAt(5, 4), 2));
		Block extra = Commands.BlockAt(9, 9);
		extra.SetItem(ItemType.RocketV);
		Combo(8, 8, ItemType.RocketH, 8, 9, ItemType.RocketV, k => k.indexX == 8 || k.indexY == 8);
		// Column 8 and row 8 are cleared, so extra moves from (9,9) one column left and one row
		// down to (8,8) and is still the same object.
		Assert.Same(extra, Commands.BlockAt(8, 8));
		// Bomb plus rocket makes a plus shape three cells wide: rows 0–2 and columns 0–2 across
		// the whole board.
		Combo(1, 1, ItemType.Bomb, 2, 1, ItemType.RocketH, k => Math.Abs(k.indexX - 1) <= 1 || Math.Abs(k.indexY - 1) <= 1);
	}

	// Colour bomb combos: each block of its colour becomes the item where a beam ends; two colour bombs clear the board.
	[Fact]
	public void ColorBombCombosTurnItsColourIntoItemsEachWhereItsBeamEnds()
	{
		Play(GameMode.Item);
		Arrange("5122331122", "3411223311", "2233115233", "1122331422", "3311253311", "2233412233", "1122331142", "3314223311", "2233112233", "1122331125");
		ColorCombo(Commands.BlockAt(4, 4), Commands.BlockAt(5, 4), ItemType.RocketH, ItemType.RocketH, ItemType.RocketV);
		// Any remaining block of colour index 4 with indexY above 0 is used, so the cell at indexY
		// − 1 exists for the bomb.
		Block five = Live().First(k => k.colorIndex == 4 && k.indexY > 0);
		ColorCombo(five, Commands.BlockAt(five.indexX, five.indexY - 1), ItemType.Bomb, ItemType.Bomb);
		Commands.BlockAt(0, 0).SetItem(ItemType.ColorBomb);
		Commands.BlockAt(0, 1).SetItem(ItemType.ColorBomb);
		List<Block> all = Live();
		// Tapping the second colour bomb must leave none of the blocks that were live before the
		// tap.
		Assert.True(Commands.Tap(0, 1));
		Host.Run(1);
		Assert.DoesNotContain(all, b => b.isActive);
	}

	// Boosters: at 0 BundleShop opens, else the item fires on the tapped block and the count drops; the brush recolours, Back or the brush button cancels.
	[Fact]
	public void BoosterFiresOnTappedBlockAndBrushRecolours()
	{
		// One horizontal rocket, no colour bombs and two brushes, so the colour-bomb button falls
		// through to the shop.
		StartWith(1, 0, 0, 2);
		GameManager gm = GameManager.Instance;
		Assert.True(Commands.Click("OnClickItemColorBomb"));
		Assert.IsType<BundleShop>(Commands.OpenPopups().Last());
		Commands.Key(KeyCode.Escape);
		Assert.Empty(Commands.OpenPopups());
		Assert.True(Commands.Click("OnClickItemRocketH"));
		Assert.True(gm.objRocketHSelect.activeSelf);
		Block rocket = Commands.BlockAt(4, 3);
		// The rocket booster clears row 3. rocket still refers to the tapped block, which now
		// carries RocketH.
		Clears(rocket, k => k.indexY == 3);
		Assert.Equal(ItemType.RocketH, rocket.itemType);
		Assert.Equal(0, GameData.Instance.user.RocketHCount);
		Assert.False(gm.objRocketHSelect.activeSelf || gm.objRocketHCount.activeSelf);
		Block b0 = Commands.BlockAt(0, 0);
		int colour = b0.colorIndex;
		Assert.True(Commands.Click("OnClickItemBrush"));
		// With the brush selected, a tap opens the picker instead of clearing.
		Tap(b0);
		Assert.IsType<BrushPickerPopup>(Commands.OpenPopups().Last());
		Commands.Key(KeyCode.Escape);
		Assert.Empty(Commands.OpenPopups());
		Assert.False(gm.objBrushSelect.activeSelf);
		Assert.Equal(colour, b0.colorIndex);
		Assert.Equal(2, GameData.Instance.user.BrushCount);
		Assert.True(Commands.Click("OnClickItemBrush"));
		Tap(b0);
		// Pressing the brush button while the picker is open cancels it, as Back does. The next
		// press selects the brush again.
		Assert.True(Commands.Click("OnClickItemBrush"));
		Assert.True(Commands.Click("OnClickItemBrush"));
		Tap(b0);
		// The next colour index modulo 5 always differs from the current one. Only this confirmed
		// recolour spends a brush.
		Assert.True(Commands.Click("OnClickColor", ((colour + 1) % 5).ToString()));
		Host.Run(1);
		Assert.Equal((colour + 1) % 5, b0.colorIndex);
		Assert.Equal(1, GameData.Instance.user.BrushCount);
		Assert.Empty(Commands.OpenPopups());
		Assert.False(gm.objBrushSelect.activeSelf);
	}

	// Each booster pressed twice is deselected and the next tap is a plain tap.
	[Fact]
	public void BoosterPressedTwiceIsDeselected()
	{
		StartWith(1, 1, 1, 1);
		Arrange(Runs);
		GameManager gm = GameManager.Instance;
		// selects and buttons are parallel arrays indexed by i.
		GameObject[] selects = { gm.objRocketHSelect, gm.objRocketVSelect, gm.objColorBombSelect, gm.objBrushSelect };
		string[] buttons = { "OnClickItemRocketH", "OnClickItemRocketV", "OnClickItemColorBomb", "OnClickItemBrush" };
		for (int i = 0; i < 4; i++)
		{
			Assert.True(Commands.Click(buttons[i]));
			Assert.True(selects[i].activeSelf);
			Assert.True(Commands.Click(buttons[i]));
			Assert.False(selects[i].activeSelf);
			// Cells (0,0), (2,0), (4,0) and (6,0). Each tap must clear a plain group and leave no
			// item.
			Block b = Commands.BlockAt(2 * i, 0);
			Tap(b);
			Host.Run(2);
			Assert.False(b.isActive);
			Assert.Equal(ItemType.None, b.itemType);
			Assert.Empty(Commands.OpenPopups());
		}
		User user = GameData.Instance.user;
		// None of the select-and-deselect cycles spent a booster.
		Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { user.RocketHCount, user.RocketVCount, user.ColorBombCount, user.BrushCount });
	}
}
