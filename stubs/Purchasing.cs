// Stand-in for Unity IAP: the product types and the codeless store listener. The store never completes a
// purchase by itself (it answers unpaid); it only records the purchases the game confirms.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum PayoutType
	{
		Currency
	}

	public enum PurchaseFailureReason
	{
		UserCancelled,
		Unknown
	}

	public class PayoutDefinition
	{
		public PayoutType type;
		public double quantity;
	}

	public class ProductDefinition
	{
		public string id;
		public string storeSpecificId;
		public PayoutDefinition payout = new PayoutDefinition();
	}

	public class ProductMetadata
	{
		public decimal localizedPrice;
		public string isoCurrencyCode;
	}

	public class Product
	{
		public ProductDefinition definition = new ProductDefinition();
		public ProductMetadata metadata = new ProductMetadata();
		public string transactionID;
		public string receipt;
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct;
	}

	public class StoreController
	{
		public List<Product> confirmed = new List<Product>();

		public void ConfirmPendingPurchase(Product product) => confirmed.Add(product);
	}

	public class CodelessIAPStoreListener
	{
		public static CodelessIAPStoreListener Instance = new CodelessIAPStoreListener();
		public string developerPayload;
		public StoreController StoreController = new StoreController();
	}
}
