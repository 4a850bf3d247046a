/*
 * Spawns notifications one at a time as children of the camera transform, placed at the camera
 * position with z set to 0. If one is already showing, a coroutine waits until the busy flag
 * clears and then calls ShowNotification again, so requests wait instead of overlapping.
 */
using System.Collections;
using UnityEngine;

public class NotificationManager : Singleton<NotificationManager>
{
    [SerializeField]
    Notification _notificationPrefab;

    private bool _showingNotification;

    public bool ShowingNotification { get => _showingNotification; set => _showingNotification = value; }
    public void ShowNotification(NotificationData data)
    {
        if (_showingNotification)
        {
            StartCoroutine(WaitForCurrentNotificationToDissapear(data));
            return;
        }

        Vector3 pos = CameraController.Instance.GetCameraPosition();
        // z is zeroed so the notification sits on the z = 0 plane rather than at the camera's
        // depth.
        pos.z = 0;
        Notification notification = Instantiate(_notificationPrefab, CameraController.Instance.GetCameraTransform());
        notification.transform.position = pos;
        notification.Data = data;
        notification.Initialize();
    }

    IEnumerator WaitForCurrentNotificationToDissapear( NotificationData data)
    {
        yield return new WaitUntil(() => _showingNotification == false);
        ShowNotification(data);
    }
}
