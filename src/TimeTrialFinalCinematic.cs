/*
 * Fills the end-of-run display with the run time and a sprite for medal number 1 to 4.
 */
using TMPro;
using UnityEngine;

public class TimeTrialFinalCinematic : MonoBehaviour
{
    public void SetCinematicValues(int medal)
    {
        // With format 00, 1 minute, 5 seconds and 42 ms shows "01:05:42", while 305 ms shows all
        // three digits, "01:05:305".
        _time.text = $"{StaticInstance<Timer>.Instance.RunTimer.Minutes:00}:{StaticInstance<Timer>.Instance.RunTimer.Seconds:00}:{StaticInstance<Timer>.Instance.RunTimer.Milliseconds:00}";

        switch (medal)
        {
            case 1: _medalRenderer.sprite = _bronzeMedal; break;
            case 2: _medalRenderer.sprite = _silverMedal; break;
            case 3: _medalRenderer.sprite = _goldMedal; break;
            case 4: _medalRenderer.sprite = _platinumMedal; break;
            // Any other medal value leaves the previous sprite in place; the time text is still
            // written.
            default: return;
        }
    }

    [SerializeField]
    private TextMeshProUGUI _time;

    [SerializeField]
    private SpriteRenderer _medalRenderer;
    [SerializeField]
    private Sprite _bronzeMedal;
    [SerializeField]
    private Sprite _silverMedal;
    [SerializeField]
    private Sprite _goldMedal;
    [SerializeField]
    private Sprite _platinumMedal;
}
