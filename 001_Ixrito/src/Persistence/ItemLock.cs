/*
 * Holds per-object unlock data: an ID, whether the item starts unlocked, a price and a purchase
 * key. The only behaviour is a context menu command that copies the GameObject's name into ID.
 */
using UnityEngine;

namespace Ixrito.Persistence
{
    public class ItemLock : MonoBehaviour
    {
        public string	ID;
        public bool     UnlockedByDefault = false; 
        public int      BlockPrice = 25;
        public string   InAppPurchaseKey;

        [ContextMenu( "SET_NAME_ID" )]
        private void SetNameToID()
        {
            ID = gameObject.name;
        }
    }
}
