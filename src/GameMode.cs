/// <summary>
/// None means nothing has been played yet.
/// </summary>
public enum GameMode
{
	None,
	Classic,
	Stage,
	Item
}
