/*
 * Shows one entry of _paintings with its author. Whenever UIManager raises UIPageRightDown, it
 * dissolves the sprite out, advances CurrentPainting with wraparound, and dissolves the new one
 * in. The code that creates it sets CurrentPainting before Start and may read it back while the
 * preview exists.
 */
using AlleNex.Utilities;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Unity.Netcode;
using UnityEngine;

public class PaintingPreviewer : NetworkBehaviour
{
    [SerializeField, Header("Paintings")] private List<Painting> _paintings;

    [Header("Components")]
    [SerializeField] private SpriteRenderer _spriteRenderer;
    [SerializeField] private TextMeshPro _textMeshPro;
    [SerializeField, Header("Animation")] private float _transitionTime;

    private bool _repainting;

    public int CurrentPainting = 0;

    private void Awake()
    {
        UIManager.Instance.UIPageRightDown += Repaint;
    }

    private void Start()
    {
        _spriteRenderer.sprite = _paintings[CurrentPainting].sprite;
        _textMeshPro.text = _paintings[CurrentPainting].Author;
    }

    private void OnDestroy()
    {
        if (UIManager.Instance != null)
        {
            UIManager.Instance.UIPageRightDown -= Repaint;
        }
    }

    private void Repaint()
    {
        // Presses during a transition are ignored, so one press advances exactly one painting.
        if (_repainting) return;

        _repainting = true;
        StartCoroutine(ChangePainting());
    }

    private IEnumerator ChangePainting()
    {
        float t = 1;
        float animationLerp = 0;

        while (t > -1)
        {
            _spriteRenderer.material.SetFloat("_Disolve", t);

            // Unscaled time keeps the dissolve moving even when Time.timeScale is zero. The loop
            // ends once t reaches -1.
            animationLerp += Time.unscaledDeltaTime;
            t = Mathf.Lerp(1, -1, Mathp.Remap(animationLerp, 0, _transitionTime));
            yield return null;
        }
        t = -1;
        CurrentPainting++;

        // Example with three paintings: from index 2 it becomes 3 and wraps to 0.
        if(CurrentPainting >= _paintings.Count)
        {
            CurrentPainting = 0;
        }

        _spriteRenderer.sprite = _paintings[CurrentPainting].sprite;
        _textMeshPro.text = _paintings[CurrentPainting].Author;

        animationLerp = 0;
        while (t < 1)
        {
            _spriteRenderer.material.SetFloat("_Disolve", t);

            animationLerp += Time.unscaledDeltaTime;
            t = Mathf.Lerp(-1, 1, Mathp.Remap(animationLerp, 0, _transitionTime));
            yield return null;
        }

        // Each loop writes t before updating it, so the last computed value is never written; this
        // sets the end value of 1.
        _spriteRenderer.material.SetFloat("_Disolve", 1);
        _repainting = false;
    }
}
