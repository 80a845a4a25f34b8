/*
 * Shows or hides a loading overlay with an optional dimmed background, and fades the screen to
 * black through a CanvasGroup before loading a scene, then fades back. Awake hides the overlay.
 * OnEnable and the end of each fade both point the canvas at the current main camera, because a
 * scene load can replace it.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Indicator : DGSingleton<Indicator>
{
	public Canvas canvas;
	
    public GameObject indicator;
    public Image imgBlack;
    
	public CanvasGroup cgFade;
	
	public override void Awake()
    {
        base.Awake();
        Hide();
    }
    
    void OnEnable()
    {
        if (canvas != null)
        {
            canvas.worldCamera = Camera.main;
        }
    }

    public void Show(bool black = true)
    {
        if (indicator != null)
        {
            indicator.SetActive(true);
            imgBlack.enabled = black;
            // The tint is reset to alpha 50 of 255 on every Show, even when the image is disabled.
            imgBlack.color = new Color32(0, 0, 0, 50);
        }
    }

    public void Hide()
    {
        if (indicator != null)
        {
            indicator.SetActive(false);
        }
    }

    public void FadeScene(string sceneName, float delay = 0)
    {
        StartCoroutine(_fadeScene(sceneName, delay));
    }
    
    private IEnumerator _fadeScene(string sceneName, float delay)
    {
        yield return new WaitForSeconds(delay);
        cgFade.gameObject.SetActive(true);
        cgFade.alpha = 0;

        yield return cgFade.DOFade(1, 0.5f).WaitForCompletion();
        
        // LoadScene finishes on a later frame, so the new main camera is read in the fade-out's
        // completion callback, half a second later.
        SceneManager.LoadScene(sceneName);
        cgFade.DOFade(0, 0.5f).OnComplete(() =>
        {
            cgFade.gameObject.SetActive(false);
            if (canvas != null)
            {
                canvas.worldCamera = Camera.main;
            }
        });
    }

    public bool IsActive()
    {
        return indicator.activeSelf;
    }
}
