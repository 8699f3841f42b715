/*
 * Wraps one serialized Toggle so an options screen can read and write it as a bool or as 0/1, lock
 * it, and change where downward navigation leads. Every method works through _toggle, so it must
 * be assigned, as Scene's Serialize does, before any call.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Helper
{
    public class ItemToggleOptionsControl : MonoBehaviour
    {
        [SerializeField]
        private Toggle _toggle;

        public void SetToggle(bool value)
        {
            _toggle.isOn = value;
        }

        public bool GetToggle()
        {
            return _toggle.isOn;
        }

        public int GetToggleInt()
        {
            return _toggle.isOn ? 1 : 0;
        }

        public void SetInteractable(bool value)
        {
            _toggle.interactable = value;
        }

        public Selectable GetNavOnDown()
        {
            return _toggle.navigation.selectOnDown;
        }

        public void SetNavOnDown(Selectable selectable)
        {
            // Navigation is a struct, so the copy is changed and then assigned back. Assigning to
            // _toggle.navigation.selectOnDown directly would not compile.
            var navigation = _toggle.navigation;
            navigation.selectOnDown = selectable;
            _toggle.navigation = navigation;
        }

        public Selectable GetToggleObject()
        {
            return _toggle;
        }
    }
}
