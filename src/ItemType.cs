public enum ItemType
{
	None,
	RocketH,
	RocketV,
	RocketC,
	Bomb,
	SuperBomb,
	BombRocket,
	ColorBomb,
	ColorBombRocket,
	ColorBombBomb,
	ColorBombAll,
	Brush
}
