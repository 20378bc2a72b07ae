using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using XR.Assembly;
using XR.ProductionLayout;

namespace XR.ProductStructure
{
    /// <summary>
    /// A group row of the model listing: the models of one file, locked together by its toggle
    /// when all of them are.
    /// </summary>
    public abstract class BaseProductStructurePanelModelGroupButton : MonoBehaviour
    {
        [SerializeField] private TMP_Text _nameText;
        [SerializeField] protected Toggle _lockToggle;
        [SerializeField] protected TooltipBehaviour _lockToggleTooltip;

        protected ComponentManager _compManager;
        protected int _numberOfSceneryComponents;
        protected List<CADAssembly> _assemblyGroup;

        public virtual void UpdateButton(List<CADAssembly> assemblyGroup)
        {
            _assemblyGroup = assemblyGroup;
            _compManager = BaseComponentManagerBase.Instance;
            _numberOfSceneryComponents = assemblyGroup.Count(assembly => assembly.IsScenery);
            _nameText.text = string.Format("{0} ({1})", assemblyGroup[0].CadFile.Name, assemblyGroup.Count);
            UpdateLockToggle();
        }

        /// <summary>
        /// The toggle is on while every model of the group is a locked component.
        /// </summary>
        protected virtual void UpdateLockToggle()
        {
            _lockToggle.SetIsOnWithoutNotify(_compManager != null && _assemblyGroup.All(assembly => !assembly.IsScenery && _compManager.GetLayoutData(assembly.Component.gameObject).Type == ComponentType.Locked));
        }
    }
}
