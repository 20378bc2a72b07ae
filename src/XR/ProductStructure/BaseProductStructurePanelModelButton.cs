using TMPro;
using UnityEngine;
using XR.Assembly;
using XR.General;

namespace XR.ProductStructure
{
    /// <summary>
    /// A row of the model listing: the model, its lock state, its outline colour; a click shows
    /// its node tree.
    /// </summary>
    public abstract class BaseProductStructurePanelModelButton : MonoBehaviour
    {
        [SerializeField] private TMP_Text _nameText;

        public BaseProductStructurePanel Panel { get; private set; }

        public CADAssembly Assembly { get; private set; }

        /// <summary>
        /// Scenery cannot be locked; a layout component shows whether it is.
        /// </summary>
        public void Initialise(BaseProductStructurePanel panel, CADAssembly assembly)
        {
            Panel = panel;
            Assembly = assembly;
            _nameText.text = assembly.CadFile.Name;
            if (assembly.IsScenery)
            {
                SetLockToggleOff();
            }
            else
            {
                SetLockToggle(ProductionLayout.ComponentManager.Instance.GetLayoutData(assembly.Component.gameObject).Type == ProductionLayout.ComponentType.Locked);
            }
        }

        public void OnModelSelected() => Panel.ShowProductStructure(Assembly);

        public void SetOutlineEffectColour(Color colour) => OutlineEffect.Ensure(Assembly.TopNode.Node).CustomColour = colour;

        protected abstract void SetLockToggleOff();

        protected abstract void SetLockToggle(bool isLocked);
    }
}
