using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Registers the game's products with the billing service and answers whether a receipt is held.
/// </summary>
public class StoreManager : DGSingleton<StoreManager>, IStoreListener
{
	private IStoreController storeController;

	public void SetupIap(string publicKey, List<string> consumables, List<string> nonConsumables, List<string> subscriptions)
	{
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		AddProducts(builder, consumables, ProductType.Consumable);
		AddProducts(builder, nonConsumables, ProductType.NonConsumable);
		AddProducts(builder, subscriptions, ProductType.Subscription);
		UnityPurchasing.Initialize(this, builder);
	}

	private void AddProducts(ConfigurationBuilder builder, List<string> productIds, ProductType type)
	{
		if (productIds != null)
		{
			foreach (string productId in productIds)
				builder.AddProduct(productId, type);
		}
	}

	public bool SimpleRestoreIAP(string productId)
	{
		if (storeController == null)
			return false;
		Product product = storeController.products.WithID(productId);
		return product != null && product.hasReceipt;
	}

	public void OnInitialized(IStoreController controller)
	{
		storeController = controller;
	}

	public void OnInitializeFailed(string error)
	{
		Debug.LogError("IAP init failed :: " + error);
	}
}
