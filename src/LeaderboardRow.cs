/*
 * Fills one leaderboard row's text fields from a RankModel. Rank and score use the "N0" format
 * with Define.numFormat, which adds group separators, so 12345 shows as "12,345" when that
 * provider uses commas.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardRow : MonoBehaviour {

	public Text txtRank;
	public Text txtName;
	public Text txtScore;

	void Start () {
	}

	public void SetData(RankModel rankData)
	{
		txtRank.text = rankData.rank.ToString("N0", Define.numFormat);
		txtName.text = rankData.name;
		txtScore.text = rankData.score.ToString("N0", Define.numFormat);
	}
}
