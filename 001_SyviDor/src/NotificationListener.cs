/*
 * Keeps a UI image in step with one notification type. Each timed callback asks the notification
 * service whether that type has pending notifications and shows either the notification sprite or
 * the idle sprite. The callback runs once in Start before being registered, and its id is kept so
 * OnDestroy can unregister it.
 */
using Assets.Scripts.Services;
using UnityEngine;
using UnityEngine.UI;

public class NotificationListener : MonoBehaviour
{
    [SerializeField]
    private NotificationType _listenType;
    [SerializeField]
    private Sprite _idleSprite;
    [SerializeField]
    private Sprite _notificationSprite;

    private NotificationService _notificationService;
    private TimedEventsService _timedEventsService;
    private Image _imageComponent;

    [SerializeField]
    private bool _hasNotifications;
    private int _callbackId;

    // Use this for initialization
    private void Start()
    {
        _notificationService = ServiceManager.GetService<NotificationService>();
        _timedEventsService = ServiceManager.GetService<TimedEventsService>();
        _imageComponent = gameObject.GetComponent<Image>();
        TimedCallback();
        _callbackId = _timedEventsService.RegisterTimedEvent(TimedCallback, 1);
    }
		
    private void TimedCallback()
    {
        _hasNotifications = _notificationService.HasNotifications(_listenType);
		
        if(_hasNotifications)
        {
            _imageComponent.sprite = _notificationSprite;
        }
        else
        {
            _imageComponent.sprite = _idleSprite;
        }
    }

    private void OnDestroy()
    {
        _timedEventsService.UnRegisterTimedEvent(_callbackId);
    }

    public void ClearNotifications()
    {
        // Does not change the sprite itself; the next timed callback picks up the change.
        _notificationService.RemoveNotification(_listenType);
    }
}
