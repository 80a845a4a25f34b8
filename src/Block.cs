/*
 * Represents one tile on a UI grid, holding a color index, grid coordinates and an optional item
 * prefab drawn over its image. Build stores the color index, which SetHint and SetItem then use to
 * pick color-specific sprites and prefabs from the pools. Matched and CombinedItem clear isActive
 * at once, then remove the object after a delayed tween, while pointer presses go straight to
 * GameManager.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Block : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public Animator anim;

	public bool isActive = true;

	public bool isItemPerform;

	public int colorIndex;

	public Image imgBlock;

	public Text txtScore;

	public ParticleSystem particleDestroy;

	public bool isGrouped;

	public int indexX;

	public int indexY;

	public ItemType itemType;

	public GameObject objItem;

	public int score;

	private void Start()
	{
	}

	public void Build(int colorIndex)
	{
		this.colorIndex = colorIndex;
		// With an item present, only a color bomb is rebuilt, because its prefab is indexed by
		// color; other items keep their prefab, and the base sprite is left alone.
		if (objItem != null)
		{
			if (itemType == ItemType.ColorBomb)
			{
				UnityEngine.Object.Destroy(this.objItem);
				this.objItem = UnityEngine.Object.Instantiate<GameObject>(DGSingleton<PrefabPool>.Instance.PREFAB_ITEM_COLOR_BOMB[colorIndex], base.transform);
				this.objItem.transform.localPosition = Vector3.zero;
			}
		}
		else
		{
			imgBlock.sprite = DGSingleton<SpritePool>.Instance.spBlocks[colorIndex];
		}
		// The destroy burst's material is also chosen by color, so the particles match the tile.
		ParticleSystemRenderer particleRenderer = this.particleDestroy.GetComponent<ParticleSystemRenderer>();
		if (particleRenderer != null)
		{
			particleRenderer.material = DGSingleton<SpritePool>.Instance.matBlockDestroys[colorIndex];
		}
	}

	/// <summary>
	/// isActive drops immediately, so the block counts as cleared while the delay is still running;
	/// the score is stored on the field for the delayed callback to read.
	/// </summary>
	public void Matched(float delay, int _score = 0)
	{
		this.isActive = false;
		this.score = _score;
		DOVirtual.DelayedCall(delay, delegate
		{
			this.imgBlock.gameObject.SetActive(false);
			if (this.particleDestroy != null)
			{
				this.particleDestroy.gameObject.SetActive(true);
			}
			// The popup moves to the main score text over 1 second and fades over 0.2 seconds
			// after a 0.8 second delay, so both tweens end together at 1.0 seconds.
			if (this.score > 0 && DGSingleton<GameData>.Instance.gameMode != GameMode.Stage)
			{
				this.txtScore.gameObject.SetActive(true);
				this.txtScore.text = this.score.ToString("N0", Define.numFormat);
				this.txtScore.rectTransform.DOMove(GameManager.Instance.txtScore.transform.position, 1f, false).SetEase(Ease.InBack);
				this.txtScore.DOFade(0f, 0.2f).SetDelay(0.8f);
			}
			// The 3 second delay leaves time for the particles and the score popup before the
			// object goes.
			UnityEngine.Object.Destroy(base.gameObject, 3f);
			if (this.itemType == ItemType.None)
			{
				// Range with integer bounds excludes the maximum, so this picks BLOCK_1 or
				// BLOCK_2.
				DGSingleton<SFXManager>.Instance.PlayEffect(string.Format("BLOCK_{0}", UnityEngine.Random.Range(1, 3)), 0f);
			}
		});
	}

	/// <summary>
	/// The block slides onto the target's local position in 0.2 seconds and is destroyed when the
	/// tween completes.
	/// </summary>
	public void CombinedItem(Block targetBlock)
	{
		this.isActive = false;
		this.transform.DOLocalMove(targetBlock.transform.localPosition, 0.2f, false).OnComplete(delegate
		{
			UnityEngine.Object.Destroy(base.gameObject);
		});
	}

	/// <summary>
	/// Only plain blocks show hints. None restores the normal sprite, and both rocket directions
	/// share one sprite set.
	/// </summary>
	public void SetHint(ItemType type)
	{
		if (this.itemType == ItemType.None)
		{
			if (type == ItemType.None)
			{
				this.imgBlock.sprite = DGSingleton<SpritePool>.Instance.spBlocks[this.colorIndex];
			}
			else if (type == ItemType.RocketH)
			{
				this.imgBlock.sprite = DGSingleton<SpritePool>.Instance.spBlockRockets[this.colorIndex];
			}
			else if (type == ItemType.RocketV)
			{
				this.imgBlock.sprite = DGSingleton<SpritePool>.Instance.spBlockRockets[this.colorIndex];
			}
			else if (type == ItemType.Bomb)
			{
				this.imgBlock.sprite = DGSingleton<SpritePool>.Instance.spBlockBombs[this.colorIndex];
			}
			else if (type == ItemType.ColorBomb)
			{
				this.imgBlock.sprite = DGSingleton<SpritePool>.Instance.spBlockColorBombs[this.colorIndex];
			}
		}
	}

	/// <summary>
	/// The base image is made fully transparent rather than deactivated, so the item prefab spawned
	/// as a child shows in its place.
	/// </summary>
	public void SetItem(ItemType type)
	{
		this.itemType = type;
		if (type == ItemType.RocketH)
		{
			this.imgBlock.color = new Color(0f, 0f, 0f, 0f);
			this.objItem = UnityEngine.Object.Instantiate<GameObject>(DGSingleton<PrefabPool>.Instance.PREFAB_ITEM_ROCKET_H, base.transform);
		}
		else if (type == ItemType.RocketV)
		{
			this.imgBlock.color = new Color(0f, 0f, 0f, 0f);
			this.objItem = UnityEngine.Object.Instantiate<GameObject>(DGSingleton<PrefabPool>.Instance.PREFAB_ITEM_ROCKET_V, base.transform);
		}
		else if (type == ItemType.Bomb)
		{
			this.imgBlock.color = new Color(0f, 0f, 0f, 0f);
			this.objItem = UnityEngine.Object.Instantiate<GameObject>(DGSingleton<PrefabPool>.Instance.PREFAB_ITEM_BOMB, base.transform);
		}
		else if (type == ItemType.ColorBomb)
		{
			this.imgBlock.color = new Color(0f, 0f, 0f, 0f);
			this.objItem = UnityEngine.Object.Instantiate<GameObject>(DGSingleton<PrefabPool>.Instance.PREFAB_ITEM_COLOR_BOMB[this.colorIndex], base.transform);
		}
		this.objItem.transform.localPosition = Vector3.zero;
	}

	public void HideItem(float delay)
	{
		// The null check runs when HideItem is called, not when the delay fires.
		if (this.objItem != null)
		{
			DOVirtual.DelayedCall(delay, delegate
			{
				this.objItem.SetActive(false);
			});
		}
	}

	public void AnimateShakeOnce()
	{
		this.anim.Play("Block Shake Once");
	}

	public void AnimateShakeLoop()
	{
		this.anim.Play("Block Shake Loop");
	}

	public void AnimateHit()
	{
		this.anim.Play("Block Shake Hit");
		// The hit effect is parented to the block, so destroying the block removes it too.
		GameObject objHit = UnityEngine.Object.Instantiate<GameObject>(DGSingleton<PrefabPool>.Instance.PREFAB_LASER_HIT, base.transform);
		objHit.transform.localPosition = Vector3.zero;
	}

	public void AnimateHitRocket()
	{
		this.anim.Play("Block Shake Hit");
		GameObject objHit = UnityEngine.Object.Instantiate<GameObject>(DGSingleton<PrefabPool>.Instance.PREFAB_LASER_HIT_ITEM, base.transform);
		objHit.transform.localPosition = Vector3.zero;
	}

	public void AnimateStop()
	{
		this.anim.Play("Default");
	}

	/// <summary>
	/// Only presses are handled. Releases do nothing.
	/// </summary>
	public void OnPointerDown(PointerEventData eventData)
	{
		GameManager.Instance.OnBlockTouched(this);
	}

	public void OnPointerUp(PointerEventData eventData)
	{
	}
}
