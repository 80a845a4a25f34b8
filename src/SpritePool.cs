/*
 * Holds shared sprites and materials for lookup through the singleton. LevelButton uses
 * spLevelLock for locked levels and spLevel, at index (level-1)%5, for the rest.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpritePool : DGSingleton<SpritePool>
{
    public List<Sprite> spBackgrounds;
    public List<Sprite> spBlocks;
    public List<Sprite> spBlockRockets;
    public List<Sprite> spBlockBombs;
    public List<Sprite> spBlockColorBombs;
    public List<Material> matBlockDestroys;
    public Sprite spLevelLock;
    public List<Sprite> spLevel;
    public List<Sprite> spChestItems;
    public Sprite spAppleGame;
    public Sprite spGoogleGame;
}
