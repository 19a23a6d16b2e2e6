/*
 * Invokes registered callbacks on whole-second intervals. A one-second countdown driven by frame
 * time gates the check, and on each expiry every callback whose interval divides the truncated
 * elapsedTime is called.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Assets.Scripts.Services
{
    public class TimedEventsService : IHostedService
    {
        private List<TimedEventDetail> _timedCallbacks;
        private float _TimedEventTick;
        private int _idCount;
        private const float _TickSpeed = 1f;
        public TimedEventsService()
        {}

        public void Initialise(GameObject gameObject)
        {
            _timedCallbacks = new List<TimedEventDetail>();
            _TimedEventTick = _TickSpeed;
            _idCount = 0;
        }
    
        public void Update(float elapsedTime)
        {
            _TimedEventTick -= Time.deltaTime;

            if (_TimedEventTick > 0.0f)
            {
                return;
            }

            foreach(var eventDetail in _timedCallbacks)
            {
                // With interval 5 and elapsedTime 10.7, 10 % 5 == 0 fires the call. An interval of
                // 0 throws DivideByZeroException, and registering or unregistering inside a
                // callback breaks the foreach.
                if ((int)elapsedTime % eventDetail.Interval == 0)
                {
                    eventDetail.Call();
                }
            }
            // Adding keeps the overshoot, so a countdown at -0.02 becomes 0.98.
            _TimedEventTick += _TickSpeed;
        }

        public int RegisterTimedEvent(TimedEvenCallback callback, int interval)
        {
            _timedCallbacks.Add(new TimedEventDetail 
            {
                 Id = ++_idCount,
                 Call = callback, 
                 Interval = interval
            } );
            // Ids start at 1 and are never reused.
            return _idCount;
        }

        public void UnRegisterTimedEvent(int id)
        {
             _timedCallbacks.Remove(_timedCallbacks.Single(x => x.Id == id));
        }
    }
}
