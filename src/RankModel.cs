using System;

[Serializable]
public class RankModel
{
	public int rank;
	public string name;
	public int score;
}
