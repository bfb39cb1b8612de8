// Stand-in for Unity IAP's products (UnityEngine.Purchasing.Product, ProductDefinition, ProductMetadata,
// ProductCollection, ProductType): what the billing stand-in sells. It knows no real prices: every product shows
// the same stand-in price.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable
	}

	public class ProductDefinition
	{
		public string id;
		public string storeSpecificId;
		public ProductType type;

		public ProductDefinition(string id, ProductType type)
		{
			this.id = id;
			storeSpecificId = id;
			this.type = type;
		}
	}

	public class ProductMetadata
	{
		/// <summary>
		/// Every product gets this fixed price and currency, unlike Unity IAP, where the store
		/// fills in each product's localized metadata.
		/// </summary>
		public string localizedPriceString = "$0.99";
		public string localizedDescription;
		public string isoCurrencyCode = "USD";
		public decimal localizedPrice = 0.99m;
	}

	public class Product
	{
		public ProductDefinition definition;
		public ProductMetadata metadata;
		public bool availableToPurchase = true;
		public string receipt;

		public Product(ProductDefinition definition)
		{
			this.definition = definition;
			metadata = new ProductMetadata { localizedDescription = definition.id };
		}
	}

	public class ProductCollection
	{
		List<Product> m_products = new List<Product>();

		public ProductCollection(List<ProductDefinition> definitions)
		{
			foreach (ProductDefinition definition in definitions)
			{
				m_products.Add(new Product(definition));
			}
		}

		public Product WithID(string id)
		{
			return m_products.Find(x => x.definition.id == id);
		}
	}
}
