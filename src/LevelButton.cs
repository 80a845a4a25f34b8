/*
 * Styles a level-select button by comparing its level with the user's reached Stage, and starts
 * that level on click. Levels above Stage get the lock sprite and a grey label, and the others
 * cycle through spLevel. The level equal to Stage also gets a PREFAB_LAST_LEVEL child centred on
 * it. Clicking an unlocked level sets stage mode and the level in GameData, then fades to the game
 * scene.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LevelButton : MonoBehaviour, IPointerClickHandler {

    public int level;
	void Start () {
	    if (level > DGSingleton<GameData>.Instance.user.Stage)
	    {
	        var image = GetComponent<Image>();
	        if (image != null)
	        {
	            image.sprite = DGSingleton<SpritePool>.Instance.spLevelLock;
	        }
	        var textLevel = transform.Find("Text - Level");
	        if (textLevel != null)
	        {
	            var txt = textLevel.GetComponent<Text>();
	            if (txt != null)
	            {
	                txt.color = new Color32(159, 159, 159, 255);
	            }
	        }
	    }
	    else
	    {
	        var image = GetComponent<Image>();
	        if (image != null)
	        {
	            // Sprites repeat every five levels, so spLevel needs at least five entries. For
	            // example, level 7 uses index (7-1)%5 = 1.
	            image.sprite = DGSingleton<SpritePool>.Instance.spLevel[(level - 1) % 5];
	        }
	    }
	    
	    if (level == DGSingleton<GameData>.Instance.user.Stage)
	    {
	        GameObject newObj = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_LAST_LEVEL, transform) ;
	        newObj.transform.localPosition = Vector3.zero;
	    }
	}

    public void OnPointerClick(PointerEventData eventData)
    {
        if (level <= DGSingleton<GameData>.Instance.user.Stage)
        {
            DGSingleton<GameData>.Instance.gameMode = GameMode.Stage;
            DGSingleton<GameData>.Instance.stage = level;
            DGSingleton<Indicator>.Instance.FadeScene(Define.SCENE_GAME, 0);
        }
    }
}
