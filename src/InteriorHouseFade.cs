/*
 * Cross-fades two groups of igloo art when a body on layer 9 enters or leaves a trigger. Start
 * sets the resting look: tilemaps and _insideHouseRenderer opaque, and _outsideHouseRenderer
 * transparent. Entry fades the first two groups out, fades the outside renderers in and disables
 * the tilemaps' colliders; exit reverses both. _showing records which state was last requested, so
 * repeated enter or exit events start no second fade.
 */
using FMODUnity;
using AlleNex.Penguins;
using AlleNex.Utilities;
using System.Collections;
using UnityEngine;
using UnityEngine.Tilemaps;

public class InteriorHouseFade : MonoBehaviour
{
    /// <summary>
    /// True after an entry fade starts and false after an exit fade starts.
    /// </summary>
    private bool _showing;

    [SerializeField]
    private Tilemap[] _tileMaps;

    [SerializeField]
    private SpriteRenderer[] _insideHouseRenderer;

    [SerializeField]
    private SpriteRenderer[] _outsideHouseRenderer;

    [SerializeField]
    private StudioEventEmitter _enterIglooSound;

    [SerializeField]
    private StudioEventEmitter _exitIglooSound;

    [SerializeField]
    private float _fadeTime;

    private void Start()
    {
        // The resting state matches the values that FadeSprites(0, 1) ends on.
        foreach (var tilemap in _tileMaps)
        {
            Color color = tilemap.color;
            color.a = 1;
            tilemap.color = color;
        }

        foreach (var render in _insideHouseRenderer)
        {
            Color color = render.color;
            color.a = 1;
            render.color = color;
        }

        foreach (var render in _outsideHouseRenderer)
        {
            Color color = render.color;
            color.a = 0;
            render.color = color;
        }
	}

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.layer != 9)
            return;

        if (!_showing)
        {
            _showing = true;
            StartCoroutine(FadeSprites(1, 0));

            if (_enterIglooSound != null)
                _enterIglooSound.Play();
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
		// Exit ignores colliders without a Rigidbody2D and kinematic bodies, then applies the same
		// layer 9 filter as entry.
		collision.TryGetComponent(out Rigidbody2D rigid);

        if (rigid == null)
            return;

        if (collision.GetComponent<Rigidbody2D>().bodyType == RigidbodyType2D.Kinematic)
            return;

        if (collision.gameObject.layer != 9)
            return;

        if (_showing)
        {
            _showing = false;
            StartCoroutine(FadeSprites(0, 1));

            if (_exitIglooSound != null)
                _exitIglooSound.Play();
        }
    }

    /// <summary>
    /// Fades tilemaps and inside renderers from startAlpha to endAlpha, and outside renderers the
    /// opposite way, as a cross-fade. Tilemap colliders are switched before the fade begins.
    /// </summary>
    private IEnumerator FadeSprites(int startAlpha, int endAlpha)
    {
        float t = 0;

        // Colliders switch before the first frame of the fade: they are disabled when the tilemaps
        // fade out and enabled when they fade back in.
        if (startAlpha == 1)
        {
            foreach (var tilemap in _tileMaps)
            {
                if (tilemap.TryGetComponent(out TilemapCollider2D collider))
                {
                    collider.enabled = false;
                }
            }
        }
        else
        {
            foreach (var tilemap in _tileMaps)
            {
                if (tilemap.TryGetComponent(out TilemapCollider2D collider))
                {
                    collider.enabled = true;
                }
            }
        }

        // t grows before it is used, so the first frame is already partly faded, and the loop runs
        // once more after t passes _fadeTime. With _fadeTime 0.5 and frames of 0.2, t is 0.2, 0.4
        // and 0.6. Mathf.Lerp clamps a factor above 1, so the last frame sets endAlpha exactly.
        while (t <= _fadeTime)
        {
            t += Time.deltaTime;

            foreach (var tilemap in _tileMaps)
            {
                Color color = tilemap.color;
                color.a = Mathf.Lerp(startAlpha, endAlpha, Mathp.Remap(t, 0, _fadeTime));
                tilemap.color = color;
            }

            foreach (var render in _insideHouseRenderer)
            {
                Color color = render.color;
                color.a = Mathf.Lerp(startAlpha, endAlpha, Mathp.Remap(t, 0, _fadeTime));
                render.color = color;
            }

            foreach (var render in _outsideHouseRenderer)
            {
                Color color = render.color;
                // The arguments are swapped so the outside renderers fade opposite to the tilemaps
                // and inside renderers.
                color.a = Mathf.Lerp(endAlpha, startAlpha, Mathp.Remap(t, 0, _fadeTime));
                render.color = color;
            }

            yield return null;
        }
    }
}
