/*
 * Shows an item's block price on a buy button and tints the background by whether the saved block
 * count covers it. The one-argument UpdatePrice remembers the lock, so the parameterless overload
 * can refresh later; before any lock is given, that overload does nothing.
 */
using UnityEngine;
using Ixrito.Persistence;

public class BuyButton : MonoBehaviour {
    [SerializeField] TextMesh _priceText;
    [SerializeField] TextMesh _priceShadow;
    [SerializeField] SpriteRenderer _background;
    [SerializeField] GameObject _currencySymbol;
    public Color EnoughColor = Color.yellow;
    public Color NotEnoughColor = Color.red;
    ItemLock _lock;

    public void UpdatePrice() {
        if(_lock != null) {
            UpdatePrice(_lock);
        }
    }

    public void UpdatePrice(ItemLock Lock) {
        _lock = Lock;
        _currencySymbol.SetActive(true);
        _priceText.gameObject.SetActive(true);
        _priceShadow.gameObject.SetActive(true);
        _background.gameObject.SetActive(true);
        _priceText.text = Lock.BlockPrice.ToString();
        _priceShadow.text = Lock.BlockPrice.ToString();
        // Equality counts as enough: 50 blocks against a price of 50 shows EnoughColor.
        if(PersistenceManager<SyncData>.Data.Blocks >= Lock.BlockPrice) {
            _background.color = EnoughColor;
        }
        else {
            _background.color = NotEnoughColor;
        }
    }
}
