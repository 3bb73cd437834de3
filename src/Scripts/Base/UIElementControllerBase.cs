/*
 * Keeps a registry of UI elements keyed by enum and tracks which of them are currently shown. Init
 * and Dispose reach every registered element, while Update reaches only the active ones.
 * ShowElement adds an element to the active list, and HideElement or HideAllElements take it out
 * again.
 */
using System.Collections.Generic;

namespace CockFighter {
    public class UIElementControllerBase  {
        protected Dictionary<Enumerators.UIElementEnum, UIElement> _elements = new Dictionary<Enumerators.UIElementEnum, UIElement>();
        protected List<UIElement> _activeElements = new List<UIElement>();

        public virtual void Init() {
            foreach (var element in _elements.Values) {
                element.Init();
            }
        }

        public virtual void Dispose() {
            foreach (var element in _elements.Values) {
                element.Dispose();
            }
        }

        public virtual void Update() {
            // Walking backwards means an element that removes itself from the active list during
            // its Update does not shift the one visited next.
            for (int i = _activeElements.Count - 1; i >= 0; i--) {
                // Stops the walk if an Update call emptied the list, for example through
                // HideAllElements.
                if (_activeElements.Count <= 0) {
                    break;
                }

                _activeElements[i].Update();
            }
        }

        public UIElement ShowElement(Enumerators.UIElementEnum UIElement) {
            return  ShowElement(UIElement, null);
        }

        public UIElement ShowElement(Enumerators.UIElementEnum UIElement, object data) {
            if (_elements.ContainsKey(UIElement)) {
                UIElement element = _elements[UIElement];
                element.Show();
                // Showing an already active element calls Show again but keeps a single list
                // entry.
                if (!_activeElements.Contains(element)) {
                    _activeElements.Add(element);
                }

                return element;
            }

            return  null; 
        }

        public void HideElement(Enumerators.UIElementEnum UIElement) {
            if (_elements.ContainsKey(UIElement)) {
                UIElement element = _elements[UIElement];
                element.Hide();
                _activeElements.Remove(element);
            }
        }

        public UIElement GetElement(Enumerators.UIElementEnum elementEnum) {
            if (_elements.ContainsKey(elementEnum)) {
                return _elements[elementEnum];
            }

            return null;
        }

        public void HideAllElements() {
            // Removes the first entry each pass until the list is empty, so elements are hidden in
            // the order they were shown.
            while (_activeElements.Count != 0) {
                UIElement element = _activeElements[0];
                element.Hide();
                _activeElements.Remove(element);
            }
        }

        public UIElementControllerBase() {}
    }
}
