/*
 * Base for stores that load numbered prefabs from Resources, one per frame, after Go is called.
 * Each resource name is ResourcePath followed by a three-digit number starting at 001. Loading
 * stops at the first number that is missing, and IsReady then reports true.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ixrito.ResourceManagement
{
    public abstract class ObjectStore<T> : MonoBehaviour, IObjectStore
    {
        private enum STATE
        {
            LIMBO,
            LOADING,
            IDLE
        }

        public List<T> ObjectList = new List<T>();

        /// <summary>
        /// Starts as LIMBO, the enum default, which waits for Go.
        /// </summary>
        private STATE _state;

        private bool _go;

        private int _currentObject;

        protected abstract string ResourcePath { get; }

        public void Go()
        {
            _go = true;
        }

        public bool IsReady()
        {
            return (_state == STATE.IDLE);
        }

        protected virtual void Update()
        {
            switch( _state )
            {
            case STATE.LIMBO:
                if( _go )
                {
                    _go = false;
                    _currentObject = 1;
                    _state = STATE.LOADING;
                }
                break;
            case STATE.LOADING:
                if( LoadNextObject() )
                    _state = STATE.IDLE;
                break;
            }
        }

        private bool LoadNextObject()
        {
            bool finished = true;
            // With a ResourcePath of "Items/" the names are "Items/001", "Items/002" and so on. A
            // gap in the numbering ends the load early.
            string resource = ResourcePath + _currentObject.ToString( "D3" );
            GameObject go = Resources.Load( resource ) as GameObject;

            if( go != null )
            {
                finished = false;
                // Whatever GetComponent<T> returns is added, so a prefab without a T adds a null
                // entry.
                ObjectList.Add( go.GetComponent<T>() );
                ++_currentObject;
            }

            return finished;
        }
    }
}
