/*
 * Sells the game's products through the store. SetupIap registers the products. A completed
 * purchase, or each restored one, has its receipt checked by the game server, and the server's
 * reply goes to the caller; a purchase that does not complete calls back (false, null).
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class StoreManager : DGSingleton<StoreManager>
{
	public void SetupIap(string publicKey, List<string> consumables, List<string> nonConsumables)
	{
		BillingClient.Connect(consumables, nonConsumables);
	}

	public string GetLocalizedPrice(string productId)
	{
		return BillingClient.GetPrice(productId);
	}

	public void PerformIAP(string productId, Action<bool, WWW> callback)
	{
		BillingClient.Purchase(productId, (bool isPaid, string receipt) => {
			if (isPaid)
			{
				VerifyReceipt(productId, receipt, callback);
			}
			else
			{
				callback(false, null);
			}
		});
	}

	public void RestoreIAP(Action<bool, WWW> callback)
	{
		BillingClient.Restore((string[] receipts) => {
			if (receipts.Length == 0)
			{
				callback(false, null);
			}

			foreach (string receipt in receipts)
			{
				VerifyReceipt(new JSONObject(receipt)["product_id"].str, receipt, callback);
			}
		});
	}

	private void VerifyReceipt(string productId, string receipt, Action<bool, WWW> callback)
	{
		string url = string.Format("{0}{1}", Define.ServerUrl, "/iap/verify_receipt");

		JSONObject param = new JSONObject(JSONObject.Type.OBJECT);
		param.AddField("product_id", productId);
		param.AddField("receipt", receipt);

		WWWForm form = new WWWForm();
		form.AddField("params", DGCipher.EncryptParam(param.Print(false)));

		// No server answer (offline, error or timeout) counts as a failed purchase.
		DGSingleton<DGWWW>.Instance.POST(url, form, (WWW response) => {
			callback(response != null, response);
		}, 10f);
	}
}
