/*
 * Loads the IObjectStore components under this object one after another. After Go, the next frame
 * collects the stores and starts the first. Each following frame checks whether the current store
 * is ready and, if it is, starts the next one. IsReady becomes true when the last store finishes,
 * or at once if there are none.
 */
using UnityEngine;

namespace Ixrito.ResourceManagement
{
    public class StoreManager : MonoBehaviour
    {
        private enum STATE
        {
            LIMBO,
            INITIALIZING,
            LOADING,
            IDLE
        }

        private STATE _state;

        private IObjectStore[] _stores;

        private bool _go;

        private int _currentStore;

        public bool IsReady()
        {
            return (_state == STATE.IDLE);
        }

        public void Go()
        {
            _go = true;
        }

        private void Update()
        {
            switch( _state )
            {
            case STATE.LIMBO:
                if( _go )
                {
                    _go = false;
                    _state = STATE.INITIALIZING;
                }
                break;
            case STATE.INITIALIZING:
                // Unity also includes this GameObject's own components. The order returned is the
                // order in which the stores load.
                _stores = GetComponentsInChildren<IObjectStore>();
                if( _stores != null && _stores.Length > 0 )
                {
                    _currentStore = 0;
                    _stores[_currentStore].Go();
                    _state = STATE.LOADING;
                }
                else
                {
                    _state = STATE.IDLE;
                }
                break;
            case STATE.LOADING:
                // Only one store loads at a time. A store that never becomes ready holds up all
                // the stores after it.
                if( _stores[_currentStore].IsReady() )
                {
                    if( _currentStore < (_stores.Length-1) )
                    {
                        _currentStore++;
                        _stores[_currentStore].Go();
                    }
                    else
                    {
                        _state = STATE.IDLE;
                    }
                }
                break;
            }
        }
    }
}
