/*
 * Stores lock state per item ID, where a value of true means locked. Any ID not in the dictionary
 * counts as locked. Save writes an Int32 count followed by pairs of a BinaryWriter string and a
 * bool, and Load reads that same layout back. Replace copies another bank's entries, and IsEqual
 * compares two banks entry by entry.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;

namespace Ixrito.Persistence
{
    public class ItemBank : IPersistentItem<ItemBank>
    {
        Dictionary<string, bool> _items = new Dictionary<string, bool>();
        public string ID = "bank";
        
        public string GetID()
        {
            return ID;
        }

        /// <summary>
        /// If the bank is empty or has no entry for the ID, the result is true. Otherwise the
        /// stored flag is returned.
        /// </summary>
        public bool IsItemLocked( string itemID )
        {
            bool lockState = true;

            // On an empty dictionary TryGetValue is never called, so lockState keeps its initial
            // value of true.
            if( (_items.Count > 0) && !_items.TryGetValue( itemID, out lockState ) )
            {
                lockState = true;
            }

            return (lockState);
        }

        /// <summary>
        /// Stores false for the ID, either by adding a new entry or by clearing a stored true.
        /// Nothing here ever locks an item again.
        /// </summary>
        public void UnLock( string itemID )
        {
            if( _items == null )
                return;

            bool lockState;
            if( _items.TryGetValue( itemID, out lockState ) )
            {
                if( lockState )
                    _items[itemID] = false;
            }
            else
            {
                _items.Add( itemID, false );
            }
        }

        /// <summary>
        /// Throws away the current entries. A key that appears twice in the stream makes
        /// Dictionary.Add throw an ArgumentException.
        /// </summary>
        public void Load( BinaryReader br )
        {
            int count = br.ReadInt32();
            _items = new Dictionary<string, bool>();
            for( int i = 0; i < count; ++i )
                _items.Add( br.ReadString(), br.ReadBoolean() );
        }

        public void Save( BinaryWriter bw )
        {
            // The count is written first so that Load knows how many pairs to read.
            bw.Write( _items.Count );
            foreach( KeyValuePair<string, bool> entry in _items )
            {
                bw.Write( entry.Key );
                bw.Write( entry.Value );
            }
        }

        public void Replace( ItemBank newBank )
        {
            // The entries are copied into a new dictionary, so later changes to newBank do not
            // affect this bank.
            _items = new Dictionary<string, bool>();
            foreach( KeyValuePair<string, bool> entry in newBank._items )
            {
                _items.Add( entry.Key, entry.Value );
            }
        }

        public bool IsEqual( ItemBank other )
        {
            bool isEqual = true;

            if( (_items!=null) || (other!=null) )
            {
                if( (_items==null) || (other==null) )
                {
                    isEqual = false;
                }
                else if( _items.Count != other._items.Count )
                {
                    isEqual = false;
                }
                else
                {
                    bool otherLocked;
                    foreach( KeyValuePair<string, bool> entry in _items )
                    {
                        if( other._items.TryGetValue( entry.Key, out otherLocked ) )
                        {
                            if( entry.Value != otherLocked )
                            {
                                isEqual = false;
                                break;
                            }
                        }
                        else
                        {
                            isEqual = false;
                            break;
                        }
                    }
                }
            }

            return isEqual;
        }
    }
}
