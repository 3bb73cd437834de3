/*
 * Server-side UI controller that registers a single page, the ServerControlPage, and shows it. It
 * uses the base class's _elements and _activeElements collections along with its ShowElement,
 * HideElement and HideAllElements methods. ShowPage and ShowPopup register the page again when
 * _elements is empty, so the UI comes back after DisposeUI.
 */
using UnityEngine;

namespace CockFighter.Server
{    
    public class UIManager : UIElementControllerBase, IUIManager
    {
        #region fields
        private Enumerators.UIElementEnum _currentPage;
        #endregion

        #region ctor
        public UIManager() { }
        #endregion

        #region methods
        public void HideElements()
        {
        }

        /// <summary>
        /// InitPages must run before ShowPage so the page is in _elements and base.Init has run.
        /// </summary>
        public override void Init()
        {
            InitPages(Enumerators.UIElementEnum.PAGE_SERVER_CONTROL);
            _currentPage = Enumerators.UIElementEnum.PAGE_SERVER_CONTROL;
            ShowPage(_currentPage);
        }

        /// <summary>
        /// Destroys the Unity object and removes its key, so a later show of that key will not find
        /// the element.
        /// </summary>
        public void DestroyPage(GameObject uiObj, Enumerators.UIElementEnum uiKey)
        {
            Object.Destroy(uiObj);
            _elements.Remove(uiKey);
        }

        /// <summary>
        /// Only PAGE_SERVER_CONTROL is recognised; any other key adds nothing but still calls
        /// base.Init.
        /// </summary>
        void InitPages(Enumerators.UIElementEnum UIElement)
        {
            switch (UIElement)
            {
                case Enumerators.UIElementEnum.PAGE_SERVER_CONTROL: _elements.Add(Enumerators.UIElementEnum.PAGE_SERVER_CONTROL, new ServerControlPage()); break;
            }

            base.Init();
        }

        public void DisposeUI()
        {
            // base.Dispose runs before the collections are cleared, so it still sees the
            // registered elements.
            base.Dispose();
            _elements.Clear();
            _activeElements.Clear();
        }

        public UIElement ShowPage(Enumerators.UIElementEnum UIElement)
        {
            // Hides every element before showing the requested one, so only one page is visible at
            // a time.
            HideAllElements();

            if (_elements.Count == 0)
            {
                InitPages(UIElement);
            }
            
            return ShowElement(UIElement);
        }

        public UIElement ShowPopup(Enumerators.UIElementEnum UIElement)
        {
            // UNDEFINED gives null without touching the UI. Unlike ShowPage, a popup does not hide
            // other elements first.
            if (UIElement == Enumerators.UIElementEnum.UNDEFINED)
            {
                return null;
            }

            if (_elements.Count == 0)
            {
                InitPages(UIElement);
            }
            
            return ShowElement(UIElement);
        }

        public void HidePage(Enumerators.UIElementEnum UIElement)
        {
            HideElement(UIElement);
        }

        public void HidePopup(Enumerators.UIElementEnum UIElement)
        {
            if (UIElement == Enumerators.UIElementEnum.UNDEFINED)
            {
                return;
            }

            HideElement(UIElement);
        }

        public override void Update()
        {
            base.Update();            
        }

        public void FixedUpdate()
        {
            
        }
        #endregion
    }
}
