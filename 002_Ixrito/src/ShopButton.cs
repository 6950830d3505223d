using UnityEngine;
using Ixrito.Language;
using Ixrito.Persistence;
using Ixrito.UI;
using Touch = Ixrito.UI.Touch;

/// <summary>
/// Store tile that shows a price only while its item is locked.
/// </summary>
public class ShopButton : MonoBehaviour {

	public Touch Button;
	public MultiLanguageText Text;
	public SpriteRenderer Icon;
	public ItemLock Lock;

	[SerializeField] private TextMesh _priceText;
	[SerializeField] private TextMesh _priceShadow;
	[SerializeField] private SpriteRenderer _background;
	[SerializeField] private GameObject _currencySymbol;
	public Color EnoughColor = Color.yellow;
	public Color NotEnoughColor = Color.red;
	
	public void UpdatePriceLock()
	{
		// A null Lock is treated as owned, so the price parts are hidden.
		if(Lock != null && PersistenceManager<SyncData>.ItemIsLocked(Lock))
		{
			_currencySymbol.SetActive(true);
			_priceText.gameObject.SetActive(true);
			_priceShadow.gameObject.SetActive(true);
			_background.gameObject.SetActive(true);
			_priceText.text = Lock.BlockPrice.ToString();
			_priceShadow.text = Lock.BlockPrice.ToString();

			// Background color tells whether the player's blocks cover the price; equal counts as
			// enough.
			if(PersistenceManager<SyncData>.Data.Blocks >= Lock.BlockPrice){
				_background.color = EnoughColor;
			}else
			{
				_background.color = NotEnoughColor;
			}
		}
		else
		{
			_currencySymbol.SetActive(false);
			_priceText.gameObject.SetActive(false);
			_priceShadow.gameObject.SetActive(false);
			_background.gameObject.SetActive(false);
		}
	}
}
