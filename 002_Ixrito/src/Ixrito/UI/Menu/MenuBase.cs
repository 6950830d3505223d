/*
 * Base for menus that start uninitialised and, after Go, poll the subclass's
 * MenuInitializingUpdate each frame until it returns true; then the buttons are wired, OnReady
 * fires and the UI starts hidden. Show and Go only set flags that Update applies on a later frame,
 * toggling the UI object and calling MenuShow on each change, while MenuShowingUpdate runs on
 * every frame the menu stays shown. Button presses reach subscribers through OnMenuButtonUp and
 * OnMenuButtonDown.
 */
using System;
using UnityEngine;

namespace Ixrito.UI.Menu
{
    public abstract class MenuBase : MonoBehaviour
    {
        enum STATE
        {
            LIMBO,
            INITIALIZING,
            SHOWING,
            HIDDEN
        }

        [SerializeField]
        protected Touch[] _buttons = null;
        [SerializeField]
        protected GameObject _ui;

        public Action OnReady;
        public Action<int> OnMenuButtonUp;
        public Action<int> OnMenuButtonDown;
        public Camera AlignCamera;

        /// <summary>
        /// Stays -1 until the first button-up, then holds the ID of the latest one.
        /// </summary>
        protected int _lastPressedButtonID = -1;

        private STATE _state = STATE.LIMBO;
        private bool _go = false;
        private bool _show = false;
        private bool _hide = false;

        /// <summary>
        /// Removes the handlers that initialisation added, so a destroyed menu stops receiving
        /// button events.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (_buttons != null)
            {
                for (int i = 0, length = _buttons.Length; i < length; ++i)
                {
                    _buttons[i].OnUp -= OnButtonUp;
                    _buttons[i].OnDown -= OnButtonDown;
                }
            }
        }

        private void InitializeButtons()
        {
            for (int i = 0; i < _buttons.Length; ++i )
            {
                _buttons[i].OnUp += OnButtonUp;
                _buttons[i].OnDown += OnButtonDown;
                // A button with AlignToCamera takes this menu's AlignCamera only when one is set;
                // otherwise its own setting stays.
                if (AlignCamera != null)
                {
                    AlignToCamera camAlign = _buttons[i].GetComponent<AlignToCamera>();
                    if (camAlign != null)
                    { 
                        camAlign.AlignCamera = AlignCamera;
                    }
                }
            }
        }

        virtual protected void OnButtonUp( int id )
        {
            _lastPressedButtonID = id;
            if (OnMenuButtonUp != null)
            {
                OnMenuButtonUp(id);
            }
        }
        virtual protected void OnButtonDown(int id )
        {
            if (OnMenuButtonDown != null)
            {
                OnMenuButtonDown(id);
            }
        }

        public void Go()
        {
            _go = true;
        }

        public bool IsReady()
        {
            // True once initialisation has finished, whether the menu is shown or hidden.
            return _state == STATE.LIMBO || _state == STATE.INITIALIZING ? false : true;
        }

        /// <summary>
        /// Toggles the button objects directly, whatever state the menu is in.
        /// </summary>
        public void ShowButtons( bool show )
        {
            if(_buttons != null && _buttons.Length > 0)
            {
                for(int i  = 0; i < _buttons.Length; ++i)
                {
                    _buttons[i].gameObject.SetActive(show);
                }
            }
        }

        /// <summary>
        /// Only records the request; a request made before initialisation ends is kept and applied
        /// once the menu is hidden.
        /// </summary>
        public void Show(bool show)
        {
            if (show)
            {
                _show = true;
            }
            else
            {
                _hide = true;
            }
        }
        
        protected abstract bool MenuInitializingUpdate();
        virtual protected void ResetEvents() 
        { 
            // Clears every pending request, so Show(true) then Show(false) in one frame while
            // hidden leaves the menu shown: the show is applied and the hide is dropped.
            _go = _show = _hide = false;
        }
        virtual protected void MenuShow(bool show) { }
        protected abstract void MenuShowingUpdate();


        private void Update()
        {
            switch (_state)
            {
                case STATE.LIMBO:
                    {
                        if (_go)
                        {
                            _go = false;
                            _state = STATE.INITIALIZING;
                        }
                    }
                    break;
                case STATE.INITIALIZING:
                    {
                        if (MenuInitializingUpdate())
                        {
                            InitializeButtons();
                            if (OnReady != null)
                            {
                                // OnReady runs before the UI object is deactivated.
                                OnReady();
                            }
                            
                            _ui.SetActive(false);
                            _state = STATE.HIDDEN;
                        }
                    }
                    break;
                case STATE.HIDDEN:
                    {
                        if (_show)
                        {
                            ResetEvents();
                            MenuShow(true);
                            _ui.SetActive(true);
                            _state = STATE.SHOWING;
                        }
                    }
                    break;
                case STATE.SHOWING:
                    {
                        // A hide takes priority, and MenuShowingUpdate is skipped on the frame the
                        // menu hides.
                        if (_hide)
                        {
                            ResetEvents();
                            MenuShow(false);
                            _ui.SetActive(false);
                            _state = STATE.HIDDEN;
                        }
                        else
                        {
                            MenuShowingUpdate();
                        }
                    }
                    break;
            }
        }
    }
}
