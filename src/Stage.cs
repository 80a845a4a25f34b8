using System;

/// <summary>
/// A stage file: 100 cells, row-major, row 0 at the bottom; 0 an empty cell, 1 to 5 a colour.
/// </summary>
[Serializable]
public class Stage
{
	public int[] Blocks;
}
