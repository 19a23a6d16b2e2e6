/*
 * Owns the list of skin tiles in the store and keeps their saved state and selection in step.
 * Start loads each skin's state from PlayerPrefs and selects the default skin when none is saved
 * as Selected. Unlock requests go either to a rewarded ad or to a non-consumable purchase, and
 * CompletePurchase unlocks the matching tile. PostSelect then leaves only the chosen skin
 * Selected, writing each change to PlayerPrefs before updating the tile.
 */
using WeldaTix;
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkinManager : MonoBehaviour
{
    public GameObject ProcessingPanel;
    public List<GameObject> _Skins = new List<GameObject>();

    public void Awake()
    {
        // Awake runs before any Start, so the IAP service holds a reference to this instance from
        // scene load.
        ServiceManager.GetService<IAPService>().SkinManager = this;
    }

    // Use this for initialization
    public void Start ()
    {
        bool skinSelected = false;
        Skin defaultSkin = null;
        foreach(GameObject i in _Skins)
        {
            Skin s = i.GetComponent<Skin>();
            // Each skin's saved int, stored under its SkinMapper.SkinMap key, is cast straight to
            // SkinState, so stored values must follow the enum's numbering.
            s.State = (SkinState)PlayerPrefs.GetInt(SkinMapper.SkinMap[s.SkinID]);
            s.ProcessState();
            if (s.SkinID == Skins.DEFAULT)
                defaultSkin = s;
            if (s.State == SkinState.Selected)
                skinSelected = true;
        }

        // If no saved state reads Selected, the default skin is saved and shown as Selected. This
        // relies on a tile with SkinID DEFAULT being in _Skins.
        if(!skinSelected)
        {
            PlayerPrefs.SetInt(SkinMapper.SkinMap[Skins.DEFAULT], (int)SkinState.Selected);
            defaultSkin.State = SkinState.Selected;
            defaultSkin.ProcessState();
        }
    }

    public void ProcessSkinUnlock(Skins id)
    {
        ProcessingPanel.SetActive(true);
        // Product ids containing "ad" are unlocked by a rewarded ad, and each of ad1 to ad4 sends
        // its own analytics event; any other id is bought as a non-consumable. For example NEON
        // maps to "ad1", so a finished ad calls CompletePurchase("ad1").
        if(SkinMapper.IapMapper[id].Contains("ad"))
        {
            if(SkinMapper.IapMapper[id].Equals("ad1"))
            {
                ServiceManager.GetService<AdService>().PlayRewardAd((bool success) =>
                {
                    if(success)
                    {
                        CompletePurchase(SkinMapper.IapMapper[id]);
                        Api.SendAnalyticsEvent("HexMerge_Store_Ad_Neon");
                    }
                });
            }

            if (SkinMapper.IapMapper[id].Equals("ad2"))
            {
                ServiceManager.GetService<AdService>().PlayRewardAd((bool success) =>
                {
                    if (success)
                    {
                        CompletePurchase(SkinMapper.IapMapper[id]);
                        Api.SendAnalyticsEvent("HexMerge_Store_Ad_Shadow");
                    }
                });
            }

            if (SkinMapper.IapMapper[id].Equals("ad3"))
            {
                ServiceManager.GetService<AdService>().PlayRewardAd((bool success) =>
                {
                    if (success)
                    {
                        CompletePurchase(SkinMapper.IapMapper[id]);
                        Api.SendAnalyticsEvent("HexMerge_Store_Ad_Wavey");
                    }
                });
            }

            if (SkinMapper.IapMapper[id].Equals("ad4"))
            {
                ServiceManager.GetService<AdService>().PlayRewardAd((bool success) =>
                {
                    if (success)
                    {
                        CompletePurchase(SkinMapper.IapMapper[id]);
                        Api.SendAnalyticsEvent("HexMerge_Store_Ad_Platform");
                    }
                });
            }
        }
        else
        {
            ServiceManager.GetService<IAPService>().BuyNonConsumable(SkinMapper.IapMapper[id]);
        }
    }

    public void CloseProcessingPanel()
    {
        ProcessingPanel.SetActive(false);
    }

    public void CompletePurchase(string id)
    {
        foreach (GameObject i in _Skins)
        {
            Skin s = i.GetComponent<Skin>();
            // Every tile whose product id equals id is unlocked. First its event counter goes up
            // by one and it is saved as Selected, so the store already holds it as selected before
            // Unlock runs PostSelect.
            if (SkinMapper.IapMapper[s.SkinID] == id)
            {
                string achievementId = SkinMapper.SkinEventMap[s.SkinID];
                ServiceManager.GetService<GooglePlayService>().IncrementEvent(achievementId, 1);
                PlayerPrefs.SetInt(SkinMapper.SkinMap[s.SkinID], (int)SkinState.Selected);
                s.Unlock();
                ProcessingPanel.SetActive(false);
            }
        }
    }

    public void PostSelect(Skins id)
    {
        foreach(GameObject i in _Skins)
        {
            Skin s = i.GetComponent<Skin>();
            // Each tile is checked on its own: any other Selected skin is saved as UnLocked and
            // unselected, and the chosen skin is saved as Selected. Select only changes an
            // UnLocked tile, so a skin that is already Selected stays as it is.
            if (s.State == SkinState.Selected && s.SkinID != id)
            {
                PlayerPrefs.SetInt(SkinMapper.SkinMap[s.SkinID], (int)SkinState.UnLocked);
                s.UnSelect();
            }
            if (s.SkinID == id)
            {
                PlayerPrefs.SetInt(SkinMapper.SkinMap[s.SkinID], (int)SkinState.Selected);
                s.Select();
            }
        }
    }
}
