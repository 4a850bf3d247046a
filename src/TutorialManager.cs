/*
 * Fades a tutorial sprite out once anything enters this trigger, then destroys the sprite's object
 * and this one.
 */
using System.Collections;
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;
    public float fadeTime;

    private bool _fading;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!_fading)
            StartCoroutine(FadeOutObject());
    }


    private IEnumerator FadeOutObject()
    {
        _fading = true;
        float timer = 0;
        do
        {
            Color colorImage = Color.white;
            // The timer grows by frame time, so alpha goes from 1 to 0 over about one second.
            colorImage.a = Mathf.Lerp(1, 0, timer);
            spriteRenderer.color = colorImage;

            timer += Time.deltaTime;

            yield return null;
        } while (timer < 1);

        Destroy(spriteRenderer.gameObject); 

        Destroy(gameObject);
    }
}
