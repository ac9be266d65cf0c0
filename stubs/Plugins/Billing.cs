// Stand-in for the store's billing service (not any vendor's code): always available, lists the products it is asked for, answers every purchase unpaid on a later frame unless a test sets Billing.AnswerPaid.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Billing
{
	#region Product
	public class Product
	{
		public string Id;
		public string Price;
	}
	#endregion

	#region Test switch
	/// <summary>
	/// Only a test sets this: purchases then answer paid. Nothing in the game or the player does.
	/// </summary>
	public static bool AnswerPaid { get; set; }
	#endregion

	#region Service
	public static bool IsAvailable()
	{
		return true;
	}

	/// <summary>
	/// Answers on a later frame with one product per id. The price follows the pack digit at the
	/// end of the id: pack 1 $0.99, pack 2 $2.99, pack 3 (and any other) $4.99.
	/// </summary>
	public static void RequestProducts(string[] ids, Action<List<Product>> callback)
	{
		Debug.Log("Billing: products requested: " + string.Join(", ", ids));
		List<Product> products = new List<Product>();
		foreach (string id in ids)
		{
			int pack = id[id.Length - 1] - '0';
			Product p = new Product();
			p.Id = id;
			p.Price = pack == 1 ? "$0.99" : pack == 2 ? "$2.99" : "$4.99";
			products.Add(p);
		}
		PluginDispatcher.Later(delegate { callback(products); });
	}

	/// <summary>
	/// Answers on a later frame: callback(id, paid). Unpaid unless a test set AnswerPaid.
	/// </summary>
	public static void Purchase(string id, Action<string, bool> callback)
	{
		bool paid = AnswerPaid;
		Debug.Log("Billing: purchase of " + id + " answered " + (paid ? "paid" : "unpaid"));
		PluginDispatcher.Later(delegate { callback(id, paid); });
	}
	#endregion
}
