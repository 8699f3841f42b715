using System;
using UnityEngine;
using UnityEngine.UI;

namespace Helper
{
    public class ItemDropDownOptionsControl : MonoBehaviour
    {
        [SerializeField]
        private Dropdown _dropdown;

        /// <summary>
        /// The index of the option showing that text; the first option when none does.
        /// </summary>
        public int GetDefaultOptionOnValue(string text)
        {
            return Math.Max(0, _dropdown.options.FindIndex(x => x.text == text));
        }

        public void SetDefaultOption(int index)
        {
            _dropdown.value = index;
        }

        public string GetCurrentValueText()
        {
            return _dropdown.options[_dropdown.value].text;
        }
    }
}
