using Billing;
using ru.evrevex.logic;

/// <summary>
/// The billing library's wrapper, driven by UnibillAssigner: Init lists the store's products in the
/// collection it is given; BuyItem and RestoreItems report the store's answers through OnResult.
/// </summary>
public class UnibillComponent : GameComponentBase {

	public override event DLogicEvent OnResult;

	/// <summary>
	/// args[0]: the ItemCollection the products are added to, named by their ids.
	/// </summary>
	public void Init(object[] args) {
		ItemCollection items = (ItemCollection)args[0];
		foreach (string[] product in Store.Catalogue)
			items.Add(new ItemModel { ItemId = product[0], ItemName = product[0], Price = product[1] });
	}

	/// <summary>
	/// args[0]: the product id. EventOnPurchased(productId, receipt) or EventOnPurchaseFailed(productId, why).
	/// </summary>
	public void BuyItem(object[] args) {
		string productId = (string)args[0];
		Store.Buy(productId, (receipt, why) => {
			if (receipt != null)
				Result("EventOnPurchased", productId, receipt);
			else
				Result("EventOnPurchaseFailed", productId, why);
		});
	}

	/// <summary>
	/// EventOnTransactionsRestoredOk(the store's receipts as a string[]).
	/// </summary>
	public void RestoreItems() {
		Store.Restore(receipts => Result("EventOnTransactionsRestoredOk", (object)receipts));
	}

	private void Result(string name, params object[] args) {
		OnResult(this, new LogicEventArgs(name, args));
	}
}
