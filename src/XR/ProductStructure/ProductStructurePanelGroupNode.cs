/*
 * Represents one row of the group list. Show binds it to an assembly group, shows its name, places
 * it at a sibling index and activates it, while Hide clears the binding and deactivates it.
 * Selecting the row colours it and hands it to the owning panel.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Tallafen.Guides.AssemblyGroups;

namespace XR.ProductStructure
{
    public class ProductStructurePanelGroupNode : MonoBehaviour
    {
        [Header("Node Name")]
        [SerializeField] private TextMeshProUGUI _groupNameText;

        [Header("Background Image")]
        [SerializeField] private Image _backgroundImage;
        [SerializeField] private Color _defaultColor;
        [SerializeField] private Color _alternateColor;
        [SerializeField] private Color _selectedColor;

        private ProductStructurePanel _panel;

        public AssemblyNodeGroup PairedGroup { get { return _pairedGroup; } }
        private AssemblyNodeGroup _pairedGroup;

        public void Show(ProductStructurePanel panel, AssemblyNodeGroup group, int siblingIndex)
        {
            _panel = panel;
            _pairedGroup = group;
            _groupNameText.text = group.Name;
            transform.SetSiblingIndex(siblingIndex);
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            _pairedGroup = null;
            _groupNameText.text = "NO GROUP SET - this shouldn't be visible";
            gameObject.SetActive(false);
        }

        public void OnNodeSelected()
        {
            SetSelectedVisuals();

            // Needs Show to have run first, since that is where the panel is stored.
            _panel.SelectGroup(this);
        }

        public void SetSelectedVisuals()
        {
            _backgroundImage.color = _selectedColor;
        }

        public void UnselectNode()
        {
            // Unselected rows alternate by sibling index, e.g. indices 0 and 2 use the default
            // colour and 1 and 3 the alternate.
            _backgroundImage.color = transform.GetSiblingIndex() % 2 == 0 ? _defaultColor : _alternateColor;
        }
    }
}
