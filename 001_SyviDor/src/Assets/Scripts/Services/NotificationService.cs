/*
 * Keeps a separate list of NotificationDetial entries for each of three notification types, so
 * callers can queue, check for and clear notifications by type. Initialise must run before any
 * other call, because it creates the dictionary and its lists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Services
{
    public class NotificationService : IHostedService
    {
        private Dictionary<NotificationType, List<NotificationDetial>> _notificationQueue;
        public NotificationService()
        {
        }
        public void Initialise(GameObject gameObject)
        {
             _notificationQueue = new Dictionary<NotificationType, List<NotificationDetial>>();
             _notificationQueue[NotificationType.Achievement] = new List<NotificationDetial>();
             _notificationQueue[NotificationType.Highscore] = new List<NotificationDetial>();
             _notificationQueue[NotificationType.Settings] = new List<NotificationDetial>();
        }

        /// <summary>
        /// Returns the zero-based index of the entry just added: after Add the list is never empty,
        /// so the third entry of a type gets 2. A type with no list from Initialise throws
        /// KeyNotFoundException.
        /// </summary>
        public int AddNotification(NotificationType type, NotificationDetial detail)
        {
            _notificationQueue[type].Add(detail);
            return _notificationQueue[type].Count > 0 ? _notificationQueue[type].Count - 1 : 0;
        }

        public  void RemoveNotification(NotificationType type )
        {
            _notificationQueue[type].Clear();
        }
        
        public  bool HasNotifications(NotificationType type)
        {
            return _notificationQueue[type].Count >0 ? true: false;
        }

        public void Update(float elapsedTime)
        {
           
        }
    }
}
