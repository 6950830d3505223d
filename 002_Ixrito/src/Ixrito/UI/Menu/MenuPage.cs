/*
 * Lays button objects out in a grid and splits them into pages that the next and previous buttons
 * step through. Setup collects the buttons, measures the grid from anchor transforms, and groups
 * button indices into pages, where MenuPageItem separators can force a break and set a page title;
 * then it shows page 0. SetupPage places the current page's buttons row by row and deactivates all
 * others. The page buttons only flag a change, which Update applies on the next frame before
 * raising OnPageChange.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ixrito.Language;
using static Ixrito.Language.Texts;

namespace Ixrito.UI.Menu
{
    public class MenuPage : MonoBehaviour
    {
        enum STATE
        {
            LIMBO,
            IDLE
        }

        [SerializeField]
        private List<GameObject> _buttons = new List<GameObject>();

        private Touch _nextPageButton;
        private Touch _prevPageButton;

        public float CenterX;
        public float TopY = 2.5f;
        public int ItemsPerLine = 3;
        public int ItemsPerPage = 9;
        public float ItemWidth = 3.0f;
        public float ItemHeight = 2.0f;
        public int LinesPerPage = 0;
        /// <summary>
        /// PageWidth is recomputed by CalcItemsPerPage, as are ItemsPerPage, and ItemsPerLine,
        /// LinesPerPage and CenterX when their anchors are set.
        /// </summary>
        [Header("Overwritten at run-time.")]
        public float PageWidth = 0.0f;
        [Header("")]
        public Transform LeftAnchor;
        public Transform RightAnchor;
        public Transform TopAnchor;
        public Transform BottomAnchor;

        [SerializeField]
        List<TEXTS> _pageTitle;
        [SerializeField]
        MultiLanguageText _title;

        public Action<int> OnPageChange;
        public Action OnPreOrganizingPages;
        public Action<GameObject, int> OnSetupButton;

        STATE _state = STATE.LIMBO;
        /// <summary>
        /// Each inner list holds the _buttons indices on one page, in layout order.
        /// </summary>
        private List<List<int>> _pages = new List<List<int>>();
        private bool _updatePage = false;

        public void Add(GameObject item)
        {
            _buttons.Add(item);
        }

        public int Page { get { return _currentPage; } }

        private int _currentPage = 0;

        /// <summary>
        /// Each call appends the buttons and subscribes the page handlers again.
        /// OnPreOrganizingPages runs after the grid is measured and before pages are built, so a
        /// handler can still Add buttons or read ItemsPerPage.
        /// </summary>
        public void Setup(Touch[] buttons, Touch next, Touch prev)
        {
            if (buttons != null)
            { 
                for (int i = 0; i < buttons.Length; ++i)
                {
                    _buttons.Add(buttons[i].gameObject);
                }
            }

            _nextPageButton = next;
            _prevPageButton = prev;

            if (_nextPageButton != null)
            {
                _nextPageButton.OnUp += OnNextPage;
            }

            if (_prevPageButton != null)
            {
                _prevPageButton.OnUp += OnPrevPage;
            }

            CalcItemsPerPage();

            if ( OnPreOrganizingPages != null)
            {
                OnPreOrganizingPages();
            }
            OrganizePages();
            
            _currentPage = 0;
            SetupPage();

            _state = STATE.IDLE;
        }

        void CalcItemsPerPage()
        {
            float l, r, t, b;

            if (LeftAnchor != null && RightAnchor != null)
            {
                l = LeftAnchor.position.x;
                r = RightAnchor.position.x;
                // Counts whole items that fit between the anchors: anchors at x -6 and 6 with
                // ItemWidth 3 give 4 per line and CenterX 0.
                ItemsPerLine = (int)(Mathf.Abs((r - l) / ItemWidth));
                CenterX = l + (r - l)/2.0f;
            }

            if (TopAnchor != null && BottomAnchor != null)
            {
                t = TopAnchor.position.y;
                b = BottomAnchor.position.y;

                // Likewise top 2.5 and bottom -3.5 with ItemHeight 2 give 3 lines, so 12 items per
                // page.
                LinesPerPage = (int)((Mathf.Abs(t - b) / ItemHeight));
            }

            // ItemsPerPage is always recomputed; without top and bottom anchors it uses the
            // serialized LinesPerPage, which defaults to 0.
            ItemsPerPage = LinesPerPage * ItemsPerLine;

            PageWidth = ItemsPerLine * ItemWidth;
        }

        /// <summary>
        /// With ItemsPerPage 4 and buttons A, B, a separator titled T, then C, D, E, F, G, the
        /// pages are by index [0,1], [3,4,5,6] and [7], with titles NONE, T, T.
        /// </summary>
        private void OrganizePages()
        {
            int total;
            int i;

            int pageIndex = 0;
            int itemsInPage = 0;
            MenuPageItem item;
            _pages = new List<List<int>>();
            _pages.Add(new List<int>());
            // Titles are rebuilt from the separators on each call; values in the serialized list
            // are discarded.
            _pageTitle = new List<TEXTS>();

            total = _buttons.Count;

            for (i = 0; i < total; ++i)
            {
                // A button without MenuPageItem counts as an ordinary item. Only ITEM and
                // SEPERATOR types are handled, so a MenuPageItem of any other type, like a
                // separator, is placed on no page.
                item = _buttons[i].GetComponent<MenuPageItem>();

                if (item != null )
                {
                    switch(item.Type)
                    {
                        case PAGE_ITEM.ITEM:
                            {
                                _pages[pageIndex].Add(i);
                                ++itemsInPage;
                            }
                            break;
                        case PAGE_ITEM.SEPERATOR:
                            {
                                // A separator after an empty page adds no page; it only titles the
                                // current one.
                                if (itemsInPage > 0)
                                {
                                    _pages.Add(new List<int>());
                                    ++pageIndex;
                                    itemsInPage = 0;
                                }

                                // The title belongs to the page the separator opens: it replaces
                                // the one a page that just filled repeated, and pages before the
                                // first separator have none.
                                while (_pageTitle.Count <= pageIndex)
                                {
                                    _pageTitle.Add(TEXTS.NONE);
                                }
                                _pageTitle[pageIndex] = item.Title;
                            }
                            break;
                    }
                }
                else
                {

                    _pages[pageIndex].Add(i);
                    ++itemsInPage;
                }

                // The i < total - 1 test keeps a page that fills on the last button from being
                // followed by an empty one.
                if (itemsInPage >= ItemsPerPage && i < total - 1)
                {
                    itemsInPage = 0;
                    ++pageIndex;
                    _pages.Add(new List<int>());

                    // A page opened by overflow repeats the latest title, but only once a
                    // separator has set one.
                    if (_pageTitle.Count > 0)
                    {
                        _pageTitle.Add(_pageTitle[_pageTitle.Count - 1]);
                    }
                }
            }
        }

        public void SetupPage()
        {
            float x = 0.0f, y = 0.0f;
            CalcItemsPerPage();
            // Centres each row on CenterX: with CenterX 0, ItemWidth 3 and 4 per line, the columns
            // sit at -4.5, -1.5, 1.5 and 4.5.
            float firstColumnX = CenterX - (ItemWidth * (ItemsPerLine / 2.0f));
            firstColumnX += ItemWidth / 2.0f;

            // i and lastIndex are not used below; an empty page, as with no buttons, starts at 0.
            int i = _pages[_currentPage].Count > 0 ? _pages[_currentPage][0] : 0;
            int lastIndex = i + ItemsPerPage - 1;
            if (lastIndex >= _buttons.Count)
            {
                lastIndex = _buttons.Count - 1;
            }

            // Every page is walked so that buttons on other pages are deactivated; only the
            // current page's buttons are moved, activated and passed to OnSetupButton with their
            // slot on the page.
            for (int p = 0; p < _pages.Count; ++p)
            {
                x = firstColumnX;
                y = TopY;
                int rowIndex = 0;

                for (int i2 = 0; i2 < _pages[p].Count; ++i2)
                {
                    int elementIndex = _pages[p][i2];
                    // The button index is compared as a PAGE_ITEM value; PADDING is -1, so every
                    // button is placed.
                    switch ((PAGE_ITEM)elementIndex)
                    {
                        case PAGE_ITEM.PADDING:
                            {
                                //padding NO-OP
                            }
                            break;
                        default:
                            {
                                if (p == _currentPage)
                                {
                                    _buttons[elementIndex].SetActive(true);
                                    _buttons[elementIndex].transform.position = new Vector3(x, y, transform.position.z);
                                    if (OnSetupButton != null)
                                    {
                                        OnSetupButton(_buttons[elementIndex], i2);
                                    }
                                }
                                else
                                {
                                    _buttons[elementIndex].SetActive(false);
                                }
                            }
                            break;
                    }

                    x += ItemWidth;
                    ++rowIndex;

                    // After ItemsPerLine items the next row starts one ItemHeight lower, counting
                    // down from TopY.
                    if (rowIndex >= ItemsPerLine)
                    {
                        rowIndex = 0;
                        x = firstColumnX;
                        y -= ItemHeight;
                    }
                }
            }

            if (_nextPageButton != null && _prevPageButton != null)
            {
                // Page 0 is checked first, so a single page with no more buttons than ItemsPerPage
                // hides both page buttons; the last page shows only previous.
                if (_currentPage == 0)
                {

                    if (_buttons.Count > ItemsPerPage || _pages.Count > 1)
                    {
                        _nextPageButton.gameObject.SetActive(true);
                    }
                    else
                    {
                        _nextPageButton.gameObject.SetActive(false);
                    }

                    _prevPageButton.gameObject.SetActive(false);
                }
                else if (_currentPage == _pages.Count - 1)
                {
                    _nextPageButton.gameObject.SetActive(false);
                    _prevPageButton.gameObject.SetActive(true);
                }
                else
                {
                    _nextPageButton.gameObject.SetActive(true);
                    _prevPageButton.gameObject.SetActive(true);
                }
            }
            
            // Once any separator has set a title, _pageTitle holds one entry per page, so indexing
            // it by the current page stays in range.
            if (_title != null && _pageTitle.Count > 0)
            {
                // One title per page once a separator has titled one.
                _title.SetText(_pageTitle[_currentPage]);
            }
        }
        /// <summary>
        /// Goes straight to the page and lays it out now, without raising OnPageChange.
        /// </summary>
        public void ShowPageContainingItem( int itemID )
        {
            int index = FindButtonIndex( itemID );
            _currentPage = FindPage(index);
            SetupPage();
        }

        /// <summary>
        /// Returns the last button whose Touch ID matches; with no match it returns 0, so the page
        /// holding button 0 is shown.
        /// </summary>
        int FindButtonIndex(int buttonID)
        {
            int buttonIndex = 0;
            Touch t;
            for(int i = 0, count = _buttons.Count; i <count; ++i)
            {
                t = _buttons[i].GetComponent<Touch>();
                if(t != null && t.ID == buttonID)
                {
                    buttonIndex = i;
                }
            }
            return buttonIndex;
        }

        /// <summary>
        /// Returns the last page that lists the index, or 0 if none does.
        /// </summary>
        int FindPage(int buttonIndex)
        {
            int index = 0;
            for (int i = 0, count = _pages.Count; i < count; ++i)
            {
                for (int j = 0, count2 = _pages[i].Count; j < count2; ++j)
                {
                    if (_pages[i][j] == buttonIndex)
                    {
                        index = i;
                    }
                }
            }
            return index;
        }

        /// <summary>
        /// Stops at the last page and only flags the change; the layout and OnPageChange follow in
        /// the next Update.
        /// </summary>
        void OnNextPage(int id)
        {
            if (_currentPage < _pages.Count - 1)
            {
                ++_currentPage;
                _updatePage = true;
            }
        }

        void OnPrevPage(int id )
        {
            if (_currentPage > 0)
            {
                --_currentPage;
                _updatePage = true;
            }
        }
        
        private void Update()
        {
            switch(_state)
            {
                // Nothing runs until Setup moves the page to IDLE.
                case STATE.LIMBO:
                    {
                    }
                    break;
                case STATE.IDLE:
                    {
                        if(_updatePage)
                        {
                            _updatePage = false;
                            SetupPage();
                            if (OnPageChange != null)
                            {
                                OnPageChange(_currentPage);
                            }
                        }
                    }
                    break;
            }
        }
    }
}
