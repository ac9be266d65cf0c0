/*
 * A single store entry that shows an item's description and price text and passes presses to
 * PanelStore.PurchaseItem with its own ItemType. Initialize sets the store reference and the
 * labels only when it gets data.
 */
using UnityEngine;

public class StoreItem : MonoBehaviour
{
	// =============================================
	// Public Variables
	// =============================================
	#region Public Variables
	public PanelStore.ItemType item;
	public UILabel labelTitle;
	public UILabel labelCost;
	#endregion

	// =============================================
	// Private Variables
	// =============================================
	#region Private Variables

	private PanelStore	_pnlStore	= null;      

	#endregion
	
	// =============================================
	// Public Functions
	// =============================================
	#region Public Functions
	public void Initialize(PanelStore store, IAP.Data data)
	{
		if (data != null)
		{
			_pnlStore	= store;

			labelTitle.text = data.Description;
			labelCost.text	= data.CallToAction;
		}
	}

	public void OnButton_Purchase()
	{
		if (_pnlStore != null)
		{
			_pnlStore.PurchaseItem(item);
		}
		else
		{
			// When Initialize never received data, the store is found among the parent objects and
			// cached for later presses.
			_pnlStore = NGUITools.FindInParents<PanelStore>(gameObject);
			_pnlStore.PurchaseItem(item);
		}
	}
	#endregion
}
