/*
 * Plays classic and stage modes end to end: scoring and collapse, stage loading and replay, clear
 * and fail outcomes, the review popup, achievements, and the leftover bonus that decides classic
 * levels. Stage boards are emptied by a small solver. Cells reads the board as 100 colour values,
 * Solve searches for an order of group taps that empties it, and TapSolution taps the first move,
 * waits and re-solves. FinishLeaving builds a board whose single tap leaves a chosen number of
 * lone blocks, to control the end-of-level bonus.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ModeTests : GameTest
{
	void PlayStageOne()
	{
		Boot();
		Assert.True(Commands.Click("OnClickTabStage"));
		Assert.True(Commands.Press("Level 1"));
		Host.Run(2);
	}

	static int[] Cells()
	{
		// Cells are read row-major from (0,0): index i is column i % 10 and row i / 10. An empty
		// cell gives 0 and colour index c gives c + 1, the same encoding as a stage file's Blocks.
		return Enumerable.Range(0, 100).Select(i => Commands.BlockAt(i % 10, i / 10)).Select(b => b == null ? 0 : b.colorIndex + 1).ToArray();
	}

	/// <summary>
	/// Board states already shown to have no full solution. The set is shared by every call and
	/// every test, so repeated positions are pruned.
	/// </summary>
	static readonly HashSet<string> dead = new HashSet<string>();

	/// <summary>
	/// cols holds one list per non-empty column, with row 0 first. The search is depth-first.
	/// Removing a group keeps each column's remaining cells in order, modelling the fall, and drops
	/// empty columns, modelling the close. The result is the tap list from this state: empty when
	/// the board is already clear, null when no group leads to an empty board.
	/// </summary>
	static List<(int x, int y)> Solve(List<List<int>> cols)
	{
		if (cols.All(c => c.Count == 0))
			return new List<(int, int)>();
		// Columns are joined with '/', so boards of different shapes never share a key.
		string key = string.Join("/", cols.Select(c => string.Concat(c)));
		if (dead.Contains(key))
			return null;
		HashSet<(int, int)> tried = new HashSet<(int, int)>();
		for (int x = 0; x < cols.Count; x++)
			for (int y = 0; y < cols[x].Count; y++)
			{
				HashSet<(int, int)> group = new HashSet<(int, int)>();
				Fill(cols, x, y, group);
				// Single blocks cannot be tapped. tried stops the same group being searched again
				// from another of its cells.
				if (group.Count < 2 || tried.Overlaps(group))
					continue;
				tried.UnionWith(group);
				List<(int x, int y)> rest = Solve(cols.Select((c, i) => c.Where((_, j) => !group.Contains((i, j))).ToList()).Where(c => c.Count > 0).ToList());
				if (rest != null)
					return rest.Prepend((x, y)).ToList();
			}
		dead.Add(key);
		return null;
	}

	static void Fill(List<List<int>> cols, int x, int y, HashSet<(int, int)> group)
	{
		// Four-way flood fill over equal colours. Add returning false stops a cell from being
		// revisited.
		if (group.Add((x, y)))
			foreach ((int i, int j) in new[] { (x - 1, y), (x + 1, y), (x, y - 1), (x, y + 1) })
				if (i >= 0 && i < cols.Count && j >= 0 && j < cols[i].Count && cols[i][j] == cols[x][y])
					Fill(cols, i, j, group);
	}

	static void TapSolution(bool all = true)
	{
		do
		{
			(int x, int y) = Solve(Enumerable.Range(0, 10).Select(x => Enumerable.Range(0, 10).Select(y => Commands.BlockAt(x, y)).TakeWhile(b => b != null).Select(b => b.colorIndex).ToList()).ToList())[0];
			Assert.True(Commands.Tap(x, y));
			Host.Run(2);
		} while (all && Cells().Any(c => c > 0));
	}

	void FinishLeaving(int left)
	{
		// The first row string holds left alternating 2 and 3 cells, and every other cell is 1.
		// Tapping (0,0) therefore clears all the 1s in one group and leaves exactly left blocks,
		// which form no group. The 9 s wait covers the end-of-level handling.
		Arrange(new[] { "2323232323".Substring(0, left) + new string('1', 10 - left) }.Concat(Enumerable.Repeat("1111111111", 9)).ToArray());
		Assert.True(Commands.Tap(0, 0));
		Host.Run(9);
	}

	// Classic start is logged by level; a tapped group of n scores 5·n², the blocks above fall and the empty column closes.
	[Fact]
	public void ClassicTapScoresGroupAndCollapsesBoard()
	{
		Play(GameMode.Classic);
		Assert.Contains(GoogleAnalyticsV4.events, e => e.SequenceEqual(new[] { "Start_Classic", "Stage_00001", "O_O" }));
		Arrange(Enumerable.Repeat("1234512345", 9).Append("1134512345").ToArray());
		Block fallen = Commands.BlockAt(1, 1);
		Assert.True(Commands.Tap(0, 5));
		Host.Run(3);
		// Column 0's ten 1s plus the neighbouring 1 in the last row string make a group of 11: 5 ×
		// 11² = 605.
		Assert.Equal(5 * 11 * 11, GameData.Instance.score);
		string screen = Commands.Screen();
		Assert.Contains("txtScore: 605", screen);
		Assert.Contains("board 9: . 3 4 5 1 2 3 4 5 .", screen);
		Assert.Contains("board 0: 2 3 4 5 1 2 3 4 5 .", screen);
		// The block at (1,1) drops one row as its column loses a cell, then shifts into the closed
		// column 0.
		Assert.Same(fallen, Commands.BlockAt(0, 0));
	}

	// Level 1 loads stage_1.json, Replay rebuilds it, and clearing it raises the stage and chests and shows ClearPopup; Play then opens the reached stage.
	[Fact]
	public void StageOneClearsRaisesProgressAndReplayRebuilds()
	{
		PlayStageOne();
		int[] stage = JsonUtility.FromJson<Stage>(Resources.Load<TextAsset>("Stages/stage_1").text).Blocks;
		Assert.Equal(stage, Cells());
		Assert.Contains("txtLevel: Stage 1", Commands.Screen());
		// A single solver tap, only to change the board before Replay.
		TapSolution(false);
		Assert.NotEqual(stage, Cells());
		Assert.True(Commands.Click("OnClickReplay"));
		Host.Run(2);
		Assert.Equal(stage, Cells());
		TapSolution();
		Assert.IsType<ClearPopup>(Commands.OpenPopups().Single());
		Assert.Equal(2, GameData.Instance.user.Stage);
		Assert.Equal(1, GameData.Instance.user.ChestCount);
		// The stage stored in prefs before Boot is the one Play opens.
		PlayerPrefs.SetInt(Define.STAGE, 3);
		Boot();
		Assert.True(Commands.Click("OnClickPlayStage"));
		Host.Run(2);
		Assert.Contains("txtLevel: Stage 3", Commands.Screen());
		Assert.Equal(JsonUtility.FromJson<Stage>(Resources.Load<TextAsset>("Stages/stage_3").text).Blocks, Cells());
	}

	// A locked level ignores a press; a stage left with blocks and no group fails without progress.
	[Fact]
	public void LockedLevelIgnoresPressAndStageWithLoneBlocksFails()
	{
		Boot();
		Assert.True(Commands.Click("OnClickTabStage"));
		Assert.True(Commands.Press("Level 2"));
		Host.Run(2);
		Assert.Equal("Main", Host.ActiveScene);
		Assert.True(Commands.Press("Level 1"));
		Host.Run(2);
		// last is the rightmost non-empty column and top is its highest block.
		int last = Enumerable.Range(0, 10).Last(x => Commands.BlockAt(x, 0) != null), top = Enumerable.Range(0, 10).Last(y => Commands.BlockAt(last, y) != null);
		Assert.True(top > 0 && Cells().Count(c => c > 0) > 2);
		foreach (Block block in Object.FindObjectsOfType<Block>().Where(b => b.isActive))
			block.Build(block.indexX == last && block.indexY >= top - 1 ? 2 : (block.indexX + block.indexY) % 2);
		typeof(GameManager).GetMethod("SortBlocksAsColorGroup", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(GameManager.Instance, null);
		Assert.True(Commands.Tap(last, top));
		Host.Run(2);
		Assert.IsType<FailPopup>(Commands.OpenPopups().Single());
		Assert.Equal(1, GameData.Instance.user.Stage);
		Assert.Equal(0, GameData.Instance.user.ChestCount);
		Assert.Contains(GoogleAnalyticsV4.events, e => e.SequenceEqual(new[] { "Fail_Stage", "Stage_00001", "O_O" }));
	}

	// A clear at REVIEW_POPUP_LEVEL opens ReviewPopup once per REVIEW_POPUP_ID, and Review opens the store page.
	[Fact]
	public void ReviewPopupOpensOncePerIdAndOpensReviewUrl()
	{
		RemoteSettings.Set("{\"REVIEW_POPUP_LEVEL\":1,\"REVIEW_POPUP_ID\":7}");
		PlayStageOne();
		TapSolution();
		Assert.IsType<ReviewPopup>(Commands.OpenPopups().Last());
		// The id is stored as soon as the popup shows, before Review is pressed.
		Assert.Equal(7, PlayerPrefs.GetInt(Define.KEY_REVIEWED_ID));
		Assert.True(Commands.Click("OnClickReview"));
		Host.Frame();
		Assert.Equal(new[] { Define.ReviewUrl }, Application.OpenedUrls);
		Assert.IsType<ClearPopup>(Commands.OpenPopups().Single());
		Assert.True(Commands.Click("OnClickReplay"));
		Host.Run(2);
		TapSolution();
		// With id 7 already stored, the second clear shows no review popup.
		Assert.DoesNotContain(Commands.OpenPopups(), p => p is ReviewPopup);
	}

	// A cleared stage 35 unlocks the 10, 20 and 30 achievements; a classic clear reports its score to the leaderboard and the server.
	[Fact]
	public void ClearsReportStageAchievementsAndClassicScore()
	{
		PlayStageOne();
		// Both the saved progress and the current stage are set to 35, so clearing the stage-1
		// board counts as stage 35.
		GameData.Instance.user.Stage = 35;
		GameData.Instance.stage = 35;
		TapSolution();
		Assert.Equal(new[] { Define.ACHIEVEMENT_STAGE_10, Define.ACHIEVEMENT_STAGE_20, Define.ACHIEVEMENT_STAGE_30 }, Social.reportedAchievements);
		Assert.Equal(36, GameData.Instance.user.Stage);
		Assert.True(Commands.Click("OnClickHome"));
		Host.Run(2);
		Assert.True(Commands.Click("OnClickPlayClassic"));
		Host.Run(3);
		FinishLeaving(0);
		// A full clear of 100 blocks scores 5 × 100² = 50000, plus the 2000 bonus for nothing
		// left.
		Assert.Equal(new[] { (Define.LEADER_BOARD_CLASSIC, 52000L) }, Social.reportedScores);
		lock (server.received)
			Assert.Equal(52000, (int)server.received["/analytics/log_classic_score"].Single()["score"]);
	}

	// The leftover bonus (2000 − 20·k², none at 10) is added before score ≥ target decides clear (targets 1500, 2500, 4000) or FailPopup.
	[Fact]
	public void LeftoverBonusDecidesClearOrFailAndTargetsRise()
	{
		RemoteSettings.Set("{\"ADS_PLAY_COUNT_LIMIT\":100}");
		Play(GameMode.Classic);
		GameData data = GameData.Instance;
		// Totals per step: with 0 left, 50000 + 2000 = 52000. With 3 left, 5 × 97² = 47045 plus
		// 2000 − 20 × 9 = 1820 adds 48865, giving 100865. With 10 left, 40500 and no bonus give
		// 141365.
		int[] left = { 0, 3, 10, 3 }, total = { 52000, 100865, 141365, 190230 }, next = { 1500, 2500, 4000 };
		for (int i = 0; i < 3; i++)
		{
			// The target equals the exact expected total, so each clear depends on the bonus being
			// counted before the comparison.
			data.targetScore = total[i];
			FinishLeaving(left[i]);
			Assert.Equal(total[i], data.score);
			Assert.Equal(i + 2, data.classicLevel);
			Assert.Equal(next[i], data.targetScore);
			Assert.Empty(Commands.OpenPopups());
		}
		// One point short of the target fails with no level change.
		data.targetScore = total[3] + 1;
		FinishLeaving(left[3]);
		Assert.Equal(total[3], data.score);
		Assert.Equal(4, data.classicLevel);
		Assert.IsType<FailPopup>(Commands.OpenPopups().Single());
	}
}
