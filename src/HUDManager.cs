using Extentions;
using TMPro;
using UnityEngine;

/// <summary>
/// In-game HUD. It shows the boss-stage countdown as whole seconds left, rounded up.
/// </summary>
public class HUDManager : StaticInstance<HUDManager>
{
    [SerializeField] private GameObject _countDown;
    [SerializeField] private TMP_Text _countDownText;

    public void EnableAndDisableCountDown(bool value)
    {
        _countDown.SetActive(value);
    }

    public void SetCountDown(Countdown countdown)
    {
        _countDownText.text = Mathf.CeilToInt(countdown.RemainingTime).ToString();
    }
}
