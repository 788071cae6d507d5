/*
 * Handles in-app purchases through Unity IAP. Initialize registers the product ids kept by
 * ScriptInterface and starts UnityPurchasing with this object as its listener. Only OnInitialized
 * stores the controller that BuyProduct needs, so a purchase asked for before that, or after a
 * failed start, only logs. The Buy methods turn an index into an id from one of the three arrays,
 * and ProcessPurchase logs each purchase and reports it complete at once, keeping no record.
 */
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
		// The ScriptInterface is looked up once, when the first Access creates the instance; every
		// later message and id comes from that one object.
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

	/// <summary>
	/// Registers every product id with the store.
	/// </summary>
	public void Initialize()
	{
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		AddProducts(builder, scriptInterface.consumableId, ProductType.Consumable);
		AddProducts(builder, scriptInterface.nonConsumableId, ProductType.NonConsumable);
		AddProducts(builder, scriptInterface.subscriptionId, ProductType.Subscription);
		UnityPurchasing.Initialize(this, builder);
	}

	private void AddProducts(ConfigurationBuilder builder, string[] ids, ProductType type)
	{
		foreach (string id in ids)
		{
			builder.AddProduct(id, type);
		}
	}

	public void BuyConsumable(int index)
	{
		// The index must be in range for the array; with the ids set in the scene, only 0
		// ("potion") is valid here, and likewise for the other two kinds.
		BuyProduct(scriptInterface.consumableId[index]);
	}

	public void BuyNonConsumable(int index)
	{
		BuyProduct(scriptInterface.nonConsumableId[index]);
	}

	public void BuySubscription(int index)
	{
		BuyProduct(scriptInterface.subscriptionId[index]);
	}

	private void BuyProduct(string productId)
	{
		if (storeController == null)
		{
			UpdateDebugMessage("IAP purchase failed: the store is not initialized.");
			return;
		}
		Product product = storeController.products.WithID(productId);
		// WithID gives null for an id that was never registered, and a registered product can
		// still be marked not available by the store.
		if (product == null || !product.availableToPurchase)
		{
			UpdateDebugMessage("IAP purchase failed: product " + productId + " is not available.");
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
		// Complete tells Unity IAP the purchase is finished, so it is not handed to this listener
		// again.
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
	{
		UpdateDebugMessage("IAP purchase failed: " + product.definition.id + ", reason: " + reason);
	}
}
