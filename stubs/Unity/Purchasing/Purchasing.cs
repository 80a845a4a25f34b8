// Stand-in for Unity IAP (UnityEngine.Purchasing): billing answers unpaid unless a test marks a product owned.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }

	public class StandardPurchasingModule
	{
		public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
	}

	public class ProductDefinition
	{
		public string id;
		public ProductType type;
	}

	public class Product
	{
		public ProductDefinition definition;
		public bool hasReceipt => UnityPurchasing.owned.Contains(definition.id);
	}

	public class ProductCollection
	{
		internal readonly List<Product> all = new List<Product>();

		public Product WithID(string id) => all.Find(p => p.definition.id == id);
	}

	public interface IStoreController { ProductCollection products { get; } }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller);
		void OnInitializeFailed(string error);
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> defs = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			defs.Add(new ProductDefinition { id = id, type = type });
			return this;
		}
	}

	public static class UnityPurchasing
	{
		/// Test setting: product ids that billing reports as bought.
		public static readonly HashSet<string> owned = new HashSet<string>();
		public static readonly List<ProductDefinition> registered = new List<ProductDefinition>();

		static UnityPurchasing() { Host.Resetting += () => { registered.Clear(); owned.Clear(); }; }

		public static void MarkOwned(string id) => owned.Add(id);

		/// <summary>
		/// OnInitialized is called before Initialize returns, and OnInitializeFailed never is,
		/// while Unity IAP answers asynchronously and can fail.
		/// </summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var c = new Controller();
			foreach (var d in builder.defs)
			{
				registered.Add(d);
				c.products.all.Add(new Product { definition = d });
			}
			listener.OnInitialized(c);
		}

		class Controller : IStoreController
		{
			public ProductCollection products { get; } = new ProductCollection();
		}
	}
}
