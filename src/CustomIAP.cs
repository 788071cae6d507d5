using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Lazily created singleton and the store listener of in-app purchases. The products are the ids of
/// scriptInterface.consumableId, nonConsumableId and subscriptionId; every outcome is logged.
/// </summary>
public class CustomIAP : IStoreListener
{
	private static CustomIAP access;
	private ScriptInterface scriptInterface;
	private IStoreController storeController;

	private CustomIAP(){
		scriptInterface = ScriptInterface.FindObjectOfType(typeof(ScriptInterface)) as ScriptInterface;
	}

	public static CustomIAP Access
	{
		get
		{
			if (access == null)
			{
				access = new CustomIAP();
			}
			return access;
		}
	}

	public void UpdateDebugMessage(string newMessage)
	{
		scriptInterface.UpdateDebugMessage(newMessage);
	}

	public bool IsInitialized()
	{
		return storeController != null;
	}

	/// <summary>
	/// Registers every non-empty product id with the store. A second call after success does nothing.
	/// </summary>
	public void Initialize()
	{
		if (IsInitialized())
		{
			return;
		}
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		AddProducts(builder, scriptInterface.consumableId, ProductType.Consumable);
		AddProducts(builder, scriptInterface.nonConsumableId, ProductType.NonConsumable);
		AddProducts(builder, scriptInterface.subscriptionId, ProductType.Subscription);
		UnityPurchasing.Initialize(this, builder);
	}

	private void AddProducts(ConfigurationBuilder builder, string[] ids, ProductType type)
	{
		if (ids == null)
		{
			return;
		}
		foreach (string id in ids)
		{
			if (!string.IsNullOrEmpty(id))
			{
				builder.AddProduct(id, type);
			}
		}
	}

	public void BuyConsumable(int index)
	{
		BuyProduct(scriptInterface.consumableId, index, "consumable");
	}

	public void BuyNonConsumable(int index)
	{
		BuyProduct(scriptInterface.nonConsumableId, index, "non-consumable");
	}

	public void BuySubscription(int index)
	{
		BuyProduct(scriptInterface.subscriptionId, index, "subscription");
	}

	private void BuyProduct(string[] ids, int index, string kind)
	{
		if (!IsInitialized())
		{
			UpdateDebugMessage("IAP purchase failed: the store is not initialized.");
			return;
		}
		if (ids == null || index < 0 || index >= ids.Length || string.IsNullOrEmpty(ids[index]))
		{
			UpdateDebugMessage("IAP purchase failed: no " + kind + " product at index " + index + ".");
			return;
		}
		Product product = storeController.products.WithID(ids[index]);
		if (product == null || !product.availableToPurchase)
		{
			UpdateDebugMessage("IAP purchase failed: product " + ids[index] + " is not available.");
			return;
		}
		UpdateDebugMessage("IAP purchasing " + product.definition.id);
		storeController.InitiatePurchase(product);
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		storeController = controller;
		UpdateDebugMessage("Custom IAP initialized!");
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		UpdateDebugMessage("Custom IAP initialization failed: " + error);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		UpdateDebugMessage("IAP purchase succeeded: " + e.purchasedProduct.definition.id);
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
	{
		string id = product != null ? product.definition.id : "(unknown)";
		UpdateDebugMessage("IAP purchase failed: " + id + ", reason: " + reason);
	}
}
