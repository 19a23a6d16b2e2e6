using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using SyviDor.Service;
using WeldaTix;

/// <summary>
/// Sells the skins whose store ids do not take the ad path. Results go to the SkinManager of the
/// open store scene, which sets itself here in its Awake.
/// </summary>
internal class IAPService : IHostedService, IStoreListener
{
    /// <summary>
    /// Analytics event sent for each store id once its purchase completes.
    /// </summary>
    private static readonly Dictionary<string, string> _purchaseEvents = new Dictionary<string, string>()
    {
        { SkinMapper.IapMapper[Skins.ANIMAL], SyviDorEvents.HEXMERGE_STORE_PURCAHSE_ANIMAL },
        { SkinMapper.IapMapper[Skins.EMOJI], SyviDorEvents.HEXMERGE_STORE_PURCAHSE_EMOJI },
        { SkinMapper.IapMapper[Skins.CRAFT], SyviDorEvents.HEXMERGE_STORE_PURCAHSE_CRAFT },
    };

    private IStoreController _controller;

    public SkinManager SkinManager { get; set; }

    public IAPService()
    {
    }

    /// <summary>
    /// Offers every non-empty store id without "ad" in it; ad ids never reach the store.
    /// </summary>
    public void Initialise(GameObject gameObject)
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (string id in SkinMapper.IapMapper.Values.Where(x => x != string.Empty && !x.Contains("ad")))
        {
            builder.AddProduct(id, ProductType.NonConsumable);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    public void Update(float elapsedTime)
    {
    }

    /// <summary>
    /// The answer comes back through ProcessPurchase or OnPurchaseFailed.
    /// </summary>
    public void BuyNonConsumable(string id)
    {
        _controller.InitiatePurchase(id);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        _controller = controller;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogError("Store failed to initialise: " + error);
    }

    /// <summary>
    /// Unlocks and selects the bought skin, then reports the sale.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        string id = args.purchasedProduct.definition.id;
        SkinManager.CompletePurchase(id);
        Api.SendAnalyticsEvent(_purchaseEvents[id]);
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// The skin stays locked; only the processing panel is taken down.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.Log("Purchase of " + product.definition.id + " failed: " + reason);
        SkinManager.CloseProcessingPanel();
    }
}
