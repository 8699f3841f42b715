using UnityEngine;
using UnityEngine.UI;

namespace Helper
{
    /// <summary>
    /// One bot's row of the options screen: its number, its name field and its skill dropdown.
    /// </summary>
    public class ItemInputBotNameControl : MonoBehaviour
    {
        [SerializeField]
        private InputField _nameInput;
        [SerializeField]
        private Text _indexText;
        [SerializeField]
        private Dropdown _skillDropdown;

        public void Settext(string text)
        {
            _nameInput.text = text;
        }

        public string GetText()
        {
            return _nameInput.text;
        }

        public void SetIndex(int index)
        {
            _indexText.text = index.ToString();
        }

        public void SetDefaultOption(int skill)
        {
            _skillDropdown.value = skill;
        }

        public int GetCurrentValue()
        {
            return _skillDropdown.value;
        }
    }
}
