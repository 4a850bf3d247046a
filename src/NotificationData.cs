/*
 * Asset holding one notification's content: a localized title and subtitle, foreground and
 * background sprites, and an FMOD sound event, all read by Notification.Initialize.
 */
using System;
using FMODUnity;
using UnityEngine;
using UnityEngine.Localization;

[Serializable]
[CreateAssetMenu(fileName = "NotificationData", menuName = "Notification")]
public class NotificationData : ScriptableObject
{
    [SerializeField]
    public LocalizedString _notificationTitle;
    [SerializeField]
    public LocalizedString _notificationSubtitle;
    [SerializeField]
    public Sprite _notificationSprite;
    [SerializeField]
    public Sprite _notificationSpritebg;
    [SerializeField]
    public EventReference _notificationSound;


}
