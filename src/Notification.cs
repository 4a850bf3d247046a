/*
 * Shows one notification. Creating it sets the manager's busy flag, and Initialize copies the
 * sprites, the localized title and subtitle, and the sound event from Data into its components.
 * DestroyNotification clears the flag before removing the object.
 */
using FMODUnity;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Localization.Components;

public class Notification : MonoBehaviour
{
    public NotificationData Data;


    [SerializeField]
    LocalizeStringEvent _title;
    [SerializeField]
    LocalizeStringEvent _subTitle;
    [SerializeField]
    SpriteRenderer _sprite;
    [SerializeField]
    SpriteRenderer _spritebg;
    [SerializeField]
    StudioEventEmitter _emitter;

    private void Awake()
    {
        NotificationManager.Instance.ShowingNotification = true;

    }
    public void DestroyNotification()
    {
        NotificationManager.Instance.ShowingNotification = false;
        Destroy(gameObject);
    }
    /// <summary>
    /// Data must be assigned before this call, since every field is read from it.
    /// </summary>
    public void Initialize()
    {

        _sprite.sprite = Data._notificationSprite;
        _spritebg.sprite = Data._notificationSpritebg;
        _title.StringReference = Data._notificationTitle;
        _title.RefreshString();
        _subTitle.StringReference = Data._notificationSubtitle;
        _subTitle.RefreshString();
        _emitter.EventReference = Data._notificationSound;
    }
}
