using System.Collections;
using UnityEngine;

/// <summary>
/// Sprites that fade out for good the first time a penguin enters the trigger. The fade is saved at
/// once under "&lt;gameObject.name&gt;_faded", and a faded one is removed on load; a guest asks the
/// host, whose answer (PlayerManager.LoadClientFadeOutClientRPC) removes it the same way.
/// </summary>
public class FadeOutSprites : MonoBehaviour
{
    public SpriteRenderer[] _spriteRenderers;
    [SerializeField] private float _fadeTime = 1f;

    private bool _fading;

    private void Awake()
    {
        SaveSystem.OnLoad.AddListener(LoadFaded);
        SaveSystem.OnLoadClient.AddListener(LoadClientFaded);
    }

    private void OnDestroy()
    {
        SaveSystem.OnLoad.RemoveListener(LoadFaded);
        SaveSystem.OnLoadClient.RemoveListener(LoadClientFaded);
    }

    private void LoadFaded()
    {
        if (SaveSystem.KeyExist(gameObject.name + "_faded") && SaveSystem.LoadData<bool>(gameObject.name + "_faded"))
            Remove();
    }

    private void LoadClientFaded()
    {
        PlayerManager.Instance.LoadClientFadeOutServerRPC(gameObject.name);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Layer 9 = penguins.
        if (_fading || collision.gameObject.layer != 9) return;
        StartCoroutine(FadeOut());
    }

    private IEnumerator FadeOut()
    {
        _fading = true;
        SaveSystem.SaveData(gameObject.name + "_faded", true);
        for (float t = 0; t < _fadeTime; t += Time.deltaTime)
        {
            foreach (SpriteRenderer spriteRenderer in _spriteRenderers)
            {
                Color color = spriteRenderer.color;
                color.a = 1 - t / _fadeTime;
                spriteRenderer.color = color;
            }
            yield return null;
        }
        Remove();
    }

    private void Remove()
    {
        foreach (SpriteRenderer spriteRenderer in _spriteRenderers)
            Destroy(spriteRenderer.gameObject);
        Destroy(gameObject);
    }
}
