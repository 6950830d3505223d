/*
 * Forwards Update and FixedUpdate to registered IUpdateSlave objects. Add returns a slot index
 * that serves as the handle for Delete. A deleted slot is set to null rather than compacted, and a
 * later Add can reuse it. The array grows in steps of _growSize.
 */
using UnityEngine;

namespace Ixrito.Core
{
    public class UpdateMaster : MonoBehaviour
    {
        /// <summary>
        /// Number of slots added each time the array is full, or on the first Add.
        /// </summary>
        private const int _growSize = 100;

        [SerializeField]
        private IUpdateSlave[] _slaves;

        public void Update()
        {
            if( _slaves != null )
            {
                for( int i = 0; i < _slaves.Length; ++i )
                {
                    // Null entries are freed handles or never-used slots, and they are skipped.
                    if( _slaves[i] != null )
                        _slaves[i].SlaveUpdate();
                }
            }
        }

        public void FixedUpdate()
        {
            if( _slaves != null )
            {
                for( int i = 0; i < _slaves.Length; ++i )
                {
                    if( _slaves[i] != null )
                        _slaves[i].SlaveFixedUpdate();
                }
            }
        }

        /// <summary>
        /// Fills the first null slot. If there is none, the array grows and the slave goes into the
        /// first new slot. With 100 full slots the array grows to 200 and the result is 100.
        /// </summary>
        public int Add( IUpdateSlave slave )
        {
            bool added = false;
            int i, result = -1;

            if( _slaves == null )
                Resize();

            int slaveCount = _slaves.Length;
            for( i = 0; (i < slaveCount) && !added; ++i )
            {
                if( _slaves[i] == null )
                {
                    _slaves[i] = slave;
                    result = i;
                    added = true;
                }
            }

            if( !added )
            {
                i = _slaves.Length;
                Resize();
                _slaves[i] = slave;
                result = i;
            }

            return result;
        }

        public void Delete( int index )
        {
            // Out-of-range indices are ignored. A freed index can later be handed to a different
            // slave.
            if( (_slaves != null) && (index >= 0) && (index < _slaves.Length) )
                _slaves[index] = null;
        }

        /// <summary>
        /// Copies the existing entries to the same indices, so handles already given out stay
        /// valid.
        /// </summary>
        private void Resize()
        {
            IUpdateSlave[] newSlaves;
            int i;
            int currentSize = 0;
            int newSize = 0;

            if( _slaves != null )
                currentSize = _slaves.Length;

            newSlaves = new IUpdateSlave[currentSize + _growSize];

            for( i = 0; i < currentSize; ++i )
                newSlaves[i] = _slaves[i];

            newSize = newSlaves.Length;
            for( i = currentSize; i < newSize; ++i )
                newSlaves[i] = null;

            _slaves = newSlaves;

            Debug.Log( "Resize:"+_slaves.Length );
        }
    }
}
