/*
 * Builds the purchasable catalog by joining store IAP products with ChargeConfig entries, starts
 * purchases, and credits the gold and immortal amounts into the archive singleton when a purchase
 * completes. The singleton constructor subscribes to the purchase events, registers the success
 * and failure messages, and fills the catalog. Charge, ChargeFromCode, CheckReceipt and
 * CheckReceipts share one pending-callback field. It is set before a purchase or receipt replay
 * and invoked and cleared by the handlers. The receipt checks replay stored store receipts through
 * the completion handler, so purchases not yet in the charge records still get credited.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using EasyMobile;
using UnityEngine.Purchasing.Security;


public class ChargeItem
{
	/// <summary>
	/// Copies the display and reward fields from the config. Rate is stored as a floored
	/// percentage, so a rate of 1.5 becomes 150.
	/// </summary>
	public ChargeItem (ChargeConfig cfg, string moneyIcon, string price)
	{
		ID = cfg.SID;
		Name = cfg.Get<string> ("name");
		Desc = cfg.Get<string> ("desc");
		Icon = cfg.Get<string> ("icon");
		Gold = cfg.Get<int> ("gold");
		Immortal = cfg.Get<int> ("immortal");
		Rate = Mathf.FloorToInt (cfg.Get<float> ("rate") * 100);
		MoneyStr = moneyIcon;
		Price = price;
	}

	public string ID{ get; private set; }

	public string Name{ get; private set; }

	public string Desc{ get; private set; }

	public string Icon{ get; private set; }

	public int Gold{ get; private set;}

	public int Immortal{ get; private set;}

	public int Rate{ get; private set;}

	public string MoneyStr{ get; private set;  }

	public string Price{ get; private set; }
}

public class ChargeCore
{
	private ChargeCore ()
	{
		m_items.Clear ();
		// These subscriptions happen once, because the constructor only runs when Instance first
		// creates the singleton.
		InAppPurchasing.PurchaseCompleted += PurchaseCompletedHandler;
		InAppPurchasing.PurchaseFailed += PurchaseFailedHandler;

		MessageCenter.Instance.RegisterMessage ("Charge_OnSuccess");
		MessageCenter.Instance.RegisterMessage ("Charge_OnFailed");

		// If the IAP module has no products yet, the list stays empty and later GetAllItems calls
		// retry the build.
		GetAllItems ();
	}

	public static ChargeCore Instance {
		get{ 
			if (_instance == null)
				_instance = new ChargeCore ();
			return _instance;
		}
	}

	/// <summary>
	/// Linear search by product id; returns null for an unknown id or an empty catalog.
	/// </summary>
	public ChargeItem GetItem (string id)
	{
		for (int i = 0; i < m_items.Count; ++i) {
			if (m_items [i].ID == id)
				return m_items [i];
		}
		return null;
	}

	public bool ChargeEnable {
		get{
			return CommonGameServer.IsConnect && EasyMobile.InAppPurchasing.IsInitialized ();
		}
	}

    /// <summary>
    /// The catalog is built only while m_items is empty, so each call retries until at least one
    /// item exists. Products with no matching ChargeConfig are skipped. When nothing matches, the
    /// method returns null rather than an empty array.
    /// </summary>
    public ChargeItem[] GetAllItems ()
    {
        if (m_items.Count == 0)
        {
            IAPProduct[] allProduct = EasyMobile.InAppPurchasing.GetAllIAPProducts();
			if (allProduct == null) {
				return null;
			}
            for (int i = 0; i < allProduct.Length; ++i)
            {
                IAPProduct curIAP = allProduct[i];
                string price = curIAP.Price;

                // Fallback display string built from the raw product price, used when no localized
                // store metadata is available.
                string moneyStr = "$" + price;
                ProductMetadata product = EasyMobile.InAppPurchasing.GetProductLocalizedData(curIAP.Name);
                // This will be null if not available on the store or no internet connection.
                if (product != null) {
                    moneyStr = product.localizedPriceString;
                    price = product.localizedPrice.ToString ();
                    Debug.Log("Localized price string: " + product.localizedPriceString);
                }
                string id = curIAP.Id;
                ChargeConfig cfg = Configs<ChargeConfigs, ChargeConfig>.Instance.Get(id);
                if (cfg == null)
                {
                    continue;
                }
                ChargeItem item = new ChargeItem(cfg, moneyStr, price);
                m_items.Add(item);
            }
        }
        if (m_items.Count == 0)
        {
            return null;
        }
        return m_items.ToArray();
    }

	/// <summary>
	/// Set true by Charge and set back to false only by the two purchase handlers.
	/// </summary>
	public bool WaitCharging {
		get;
		private set;
	} 

	/// <summary>
	/// Returns false without touching the pending callback when charging is disabled. True only
	/// means the request was sent; the result arrives later through a purchase handler. A new call
	/// replaces any callback still pending.
	/// </summary>
	public bool Charge (string itemID, System.Action<bool, ChargeItem> callback)
	{
		if (!ChargeEnable) {
			return false;
		}
		WaitCharging = true;
		m_curChargeCallback = callback;
		InAppPurchasing.PurchaseWithId (itemID);
		return true;
	}

	/// <summary>
	/// Credits an item without a store purchase. The order id is the given code when non-empty,
	/// otherwise the current timestamp. Returns true whenever the id is in the catalog, even if the
	/// record is rejected and the callback gets false; it returns false only for an unknown id.
	/// </summary>
	public bool ChargeFromCode(string id, string code, System.Action<bool, ChargeItem> callback){
		for (int i = 0; i < m_items.Count; ++i) {
			ChargeItem item = m_items [i];
			if (string.Compare (item.ID, id) == 0) {
				int gold = item.Gold;
				int imm = item.Immortal;
				ArchiveSingletonConfig archiveSgl = Archive.ArchiveSingleton;
				long ts = DateTimeManager.Now;
				string orderid = ts.ToString ();
				string from_code = "game";
				if (!string.IsNullOrEmpty (code)) {
					orderid = code;
				}
				// Gold and immortal totals are added and saved only when AddChargeRecode returns
				// true; otherwise the archive is left unchanged.
				if (archiveSgl.AddChargeRecode (id, gold, imm, ts, orderid, from_code)) {
					archiveSgl.Set<long> ("charge_gold", archiveSgl.ChargeGold + gold);
					archiveSgl.Set<long> ("charge_imm", (archiveSgl.ChargeImmortal + imm));
					Archive.SaveArchiveSingleton (MessageBoxID.NONE);
					if (callback != null) {
						callback (true, item);
					}
					m_curChargeCallback = null;
					MessageCenter.Instance.SendMessage (this, "Charge_OnSuccess", id);
				} else {
					if (callback != null) {
						callback (false, item);
					}
				}
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// When a store receipt exists, its purchase date, transaction ID and source "gp" replace the
	/// timestamp-based defaults. These are the values passed to AddChargeRecode, which the receipt
	/// checks later compare against.
	/// </summary>
	private void PurchaseCompletedHandler (IAPProduct product)
	{
		Debug.Log ("The purchase of product " + product.Name + " has completed.");
		WaitCharging = false;
		string id = product.Id;
		for (int i = 0; i < m_items.Count; ++i) {
			ChargeItem item = m_items [i];
			if (string.Compare (item.ID, id) == 0) {
				int gold = item.Gold;
				int imm = item.Immortal;
				ArchiveSingletonConfig archiveSgl = Archive.ArchiveSingleton;
				long ts = DateTimeManager.Now;
				string orderid = ts.ToString();
				string from_code = "game";
				IPurchaseReceipt receipt = EasyMobile.InAppPurchasing.GetPurchaseReceipt (product.Name);
				if (receipt != null) {
					ts = DateTimeManager.DateTime2Ts (receipt.purchaseDate);
					orderid = receipt.transactionID;
					from_code = "gp";
				}
				if (archiveSgl.AddChargeRecode (id, gold, imm, ts, orderid, from_code)) {
					archiveSgl.Set<long> ("charge_gold", archiveSgl.ChargeGold + gold);
					archiveSgl.Set<long> ("charge_imm", (archiveSgl.ChargeImmortal + imm));
					Archive.SaveArchiveSingleton (MessageBoxID.NONE);
					if (m_curChargeCallback != null) {
						m_curChargeCallback (true, item);
					}
					m_curChargeCallback = null;
					MessageCenter.Instance.SendMessage (this, "Charge_OnSuccess",  product.Id);
				} else {
					if (m_curChargeCallback != null) {
						m_curChargeCallback (false, item);
					}
				}
				// Cleared on both the success and rejection paths, so the next purchase event
				// cannot reuse this callback.
				m_curChargeCallback = null;
				return;
			}
		}
        // Reached only when the completed product has no catalog item; this is reported as a
        // failure with a null item.
        if(m_curChargeCallback != null)
        {
            m_curChargeCallback(false, null);
        }
        m_curChargeCallback = null;
        MessageCenter.Instance.SendMessage(this, "Charge_OnFailed", product.Id);
    }

	private void PurchaseFailedHandler (IAPProduct product)
	{	
		Debug.Log ("The purchase of product " + product.Name + " has failed.");
		WaitCharging = false;
		if (m_curChargeCallback != null) {
			// GetItem may return null here if the product is not in the catalog.
			m_curChargeCallback (false, GetItem (product.Id));
		}
		m_curChargeCallback = null;
		MessageCenter.Instance.SendMessage (this, "Charge_OnFailed",  product.Id);
	}

	/// <summary>
	/// The id is compared first with recorded charge SIDs and then with store transaction IDs. An
	/// id that is already recorded gives callback(false, null) and returns true. A matching receipt
	/// is replayed through the completion handler with this callback. No match gives
	/// callback(false, null) and returns false.
	/// </summary>
	public bool CheckReceipt(string id, System.Action<bool, ChargeItem> callback){
		ArchiveSingletonConfig archiveSgl = Archive.ArchiveSingleton;
		ChargeRecodeConfig[] records = archiveSgl.GetChargeRecode ();
		if (records != null) {
			for (int i = 0; i < records.Length; ++i) {
				if (records [i].SID == id) {
					if (callback != null) {
						callback (false, null);
					}
					return true;
				}
			}
		} 

		foreach (IAPProduct item in EasyMobile.InAppPurchasing.GetAllIAPProducts()) {
			IPurchaseReceipt rev = EasyMobile.InAppPurchasing.GetPurchaseReceipt (item.Name);
			if (rev != null) {
				if (id == rev.transactionID) {
					m_curChargeCallback = callback;
					PurchaseCompletedHandler (item);
					return true;
				}
			}
		}
		if (callback != null) {
			callback (false, null);
		}
		return false;
	}

	/// <summary>
	/// Replays every product receipt whose transaction ID is not yet among the charge records. The
	/// accumulating callback sums what was credited. For example, two unrecorded receipts for items
	/// worth 60 and 300 gold give gold 360, and the summary box is shown.
	/// </summary>
	public void CheckReceipts(){
		ArchiveSingletonConfig archiveSgl = Archive.ArchiveSingleton;
		ChargeRecodeConfig[] records = archiveSgl.GetChargeRecode ();
		int gold = 0,imm = 0;
		// The closure captures gold and imm. The handler invokes the callback synchronously, so
		// the totals are complete before the check after the loop.
		System.Action<bool, ChargeItem> ac = new System.Action<bool, ChargeItem>( (bool suc, ChargeItem item) => {
			if (suc) {
				gold += item.Gold;
				imm += item.Immortal;
			}
		});
		foreach (IAPProduct item in EasyMobile.InAppPurchasing.GetAllIAPProducts()) {
			IPurchaseReceipt rev = EasyMobile.InAppPurchasing.GetPurchaseReceipt (item.Name);
			bool charge = true;
			if (rev != null) {
				string transid = rev.transactionID;
				if (records != null) {
					for (int i = 0; i < records.Length; ++i) {
						if (records [i].SID == transid) {
							charge = false;
							break;
						}
					}
				}
				if (charge) {
					m_curChargeCallback = ac;
					PurchaseCompletedHandler (item);
				}
			}
		}
		if (gold > 0 || imm > 0) {
			UIMessageBox.Message (string.Format ("之前的充值可能没有及时到账，请注意查收\n元宝{0}  仙缘{1}", gold, imm), "充值结果");
		}
	}



	private static ChargeCore _instance;
	/// <summary>
	/// A single slot shared by normal purchases and receipt replays; whichever call sets it last is
	/// the one the handlers notify.
	/// </summary>
	private System.Action<bool, ChargeItem> m_curChargeCallback;



	private List<ChargeItem> m_items = new List<ChargeItem> ();
	
}
