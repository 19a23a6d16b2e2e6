/*
 * Hosts the game's services for the whole session. The first manager's Awake creates one instance
 * of each service keyed by its concrete type, initialises them all with its own game object and
 * keeps that object across scene loads. Update forwards seconds since level load to every service
 * each frame, and GetService gives any script typed access.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Services;
using SyviDor.Service;

public class ServiceManager : MonoBehaviour
{
    public static ServiceManager instance;
    private static Dictionary<Type, IHostedService> _hostedServices = null;
    
    private void Awake()
    {
        // A second manager destroys its object and leaves the map to the first.
        if(instance == null ) { instance = this;  }
        else if(instance != this) { Destroy(gameObject); return; }
        _hostedServices = new Dictionary<Type, IHostedService>();
        _hostedServices.Add(typeof(AdService),new AdService());
        _hostedServices.Add(typeof(SyviDorService), new SyviDorService());
        _hostedServices.Add(typeof(NotificationService), new NotificationService());
        _hostedServices.Add(typeof(TimedEventsService), new TimedEventsService());
        _hostedServices.Add(typeof(GooglePlayService), new GooglePlayService()); 
        _hostedServices.Add(typeof(AchievementService), new AchievementService());
        _hostedServices.Add(typeof(IAPService), new IAPService());
        _hostedServices.Add(typeof(ContentService), new ContentService());
        _hostedServices.Add(typeof(PlayerService), new PlayerService());
        _hostedServices.Add(typeof(HighscoreService), new HighscoreService());
        _hostedServices.Add(typeof(MusicService), new MusicService());
        _hostedServices.Add(typeof(SfxService), new SfxService());
        _hostedServices.Add(typeof(SoundControllerService), new SoundControllerService());
   
        // Every service is created before any is initialised, so a service can fetch another
        // inside Initialise; whether the other's state is loaded yet depends on this loop's order.
        foreach(var service in _hostedServices.Values)
        {
            service.Initialise(gameObject);
        }
        DontDestroyOnLoad(gameObject);
    }
  
   void Update()
    {
       foreach(var service in _hostedServices.Values)
        {
            service.Update(Time.timeSinceLevelLoad);
        }
    }

    public static T GetService<T>()
    {
        // Before Awake the map is null and this throws NullReferenceException. An unregistered
        // type throws KeyNotFoundException, and T must be the registered concrete type.
        return (T)_hostedServices[typeof(T)]; 
    }

    private void onAppLovinEventReceived(string ev)
    {
        GetService<AdService>().onAppLovinEventReceived(ev);
    }
   
}
