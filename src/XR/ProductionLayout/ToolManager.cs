/*
 * Singleton that equips one layout tool at a time from the tool panel dropdown, moving it into the
 * pointer's hand slot, turning the mesh line drawer on with a per-tool width and showing the erase
 * button. The dropdown's option text picks the tool in ToolSelected, and EquipTool then matches
 * the tool's own Name for the width, so both string sets must agree with the tools' constants. In
 * multi-user sessions the panel is reopened or closed as the presenter role changes. Unequip
 * reverses equipping and also runs on destroy.
 */
using MeshLineRenderer;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using XR.External;
using XR.Assembly;
using XR.General;
using XR.MultiUserClient;
using XR.Utility;

namespace XR.ProductionLayout
{
    /// <summary>
    /// This class manages the hammer tool and any other tools in the future.
    /// </summary>
    public class ToolManager : MonoBehaviour
    {
        [Header("Mesh Line Manager")]
        [SerializeField] private DrawMeshLineManager    _meshLineManager;

        [Header("Tools")]
        [SerializeField] private Pen                    _pen;
        [SerializeField] private SealerGun              _sealerGun;
        [SerializeField] private PointedTipSealerGun    _pointedTipSealerGun;
        [SerializeField] private SprayGun               _sprayGun;

        [Header("Parent Transforms")]
        [SerializeField] private Transform _toolContainer;
        [SerializeField] private Transform _sealerGunLineParent;

        [Header("Tool Panel UI")]
        [SerializeField] private ToolSelector       _toolSelector;
        [SerializeField] private GameObject         _noToolInfo;
        [SerializeField] private TMP_Dropdown       _dropdown;
        [SerializeField] private Button             _eraseLinesButton;

        /// <summary>
        /// Filled in Start from the gaze manager's pointer transform and read by
        /// LayoutTool.SetEquippedState through ToolSlot, so it is null until Start runs.
        /// </summary>
        private Transform                    _toolSlot;

        public static ToolManager Instance { get; private set; }

        public LayoutTool EquippedTool { get; private set; }

        public Transform SealerGunLineParent => _sealerGunLineParent;
        public Transform ToolSlot => _toolSlot;
        public Transform ToolContainer => _toolContainer;

        /// <summary>
        /// Has no effect when nothing is equipped, so repeated calls, such as from OnDestroy after
        /// ExitToolMode, change nothing.
        /// </summary>
        public void Unequip()
        {
            if (EquippedTool != null)
            {
                EquippedTool.SetEquippedState(false);
                _meshLineManager.SetActiveState(false);
                _eraseLinesButton.gameObject.SetActive(false);
                EquippedTool = null;
                _noToolInfo.SetActive(true);
            }
        }

        public void ExitToolMode()
        {
            Unequip();
            // Setting the value fires onValueChanged when the index changes, so ToolSelected also
            // runs for option 0.
            _dropdown.value = 0;
            _dropdown.RefreshShownValue();
        }

        private void ToolSelected()
        {
            // Dispatches on the option's display text, not its index; text matching no case leaves
            // the current tool equipped.
            switch (_dropdown.options[_dropdown.value].text)
            {
                case "No Tool":
                    Unequip();
                    break;
                case "Pen":
                    EquipTool(_pen);
                    break;
                case "Sealer Gun":
                    EquipTool(_sealerGun);
                    break;
                case "Pointed Tip Sealer Gun":
                    EquipTool(_pointedTipSealerGun);
                    break;
                case "Spray Gun":
                    EquipTool(_sprayGun);
                    break;
                default:
                    break;
            }
            _dropdown.Hide();
        }

        private void EquipTool(LayoutTool tool)
        {
            // The old tool is unequipped first, which turns the line drawer and erase button off
            // before they are turned back on below.
            if (EquippedTool != null)
            {
                Unequip();
            }
            // Tool mode and grab mode are set on every equip, including a switch from one tool to
            // another.
            LayoutBehaviour.Instance.ToolMode(true);
            InteractionMenuLayoutManager.Instance.SetGrabModeToggle(false);
            _noToolInfo.SetActive(false);
            EquippedTool = tool;
            EquippedTool.SetEquippedState(true);
            _meshLineManager.SetActiveState(true);
            _eraseLinesButton.gameObject.SetActive(true);
            // Lines are cast from the equipped tool's ray origin; the width follows its Name, so
            // the Spray Gun's 0.1 is twenty times the Pointed Tip Sealer Gun's 0.005.
            _meshLineManager.SetRayOrigin(EquippedTool.RayOrigin);
            switch (tool.Name)
            {
                case "Pen":
                    _meshLineManager.SetWidth(0.0075f);
                    break;
                case "Pointed Tip Sealer Gun":
                    _meshLineManager.SetWidth(0.005f);
                    break;
                case "Sealer Gun":
                    _meshLineManager.SetWidth(0.01f);
                    break;
                case "Spray Gun":
                    _meshLineManager.SetWidth(0.1f);
                    break;
                // A Name that matches no case keeps whatever width was set last.
                default:
                    break;
            }
        }

        private void AddButtonListeners()
        {
            // Clearing both listener lists first keeps a repeated call from adding duplicate
            // handlers.
            _dropdown.onValueChanged.RemoveAllListeners();
            _eraseLinesButton.onClick.RemoveAllListeners();

            // Add All Button listeners             
            _dropdown.onValueChanged.AddListener((_) => { ToolSelected(); });
            // The erase button goes through the DrawMeshLineManager singleton rather than the
            // serialized _meshLineManager field.
            _eraseLinesButton.onClick.AddListener(() => { DrawMeshLineManager.Instance.EraseLines(); });
        }

        private void PresenterChanged(bool isPresenter)
        {
            // With tools disabled in preferences, presenter changes leave the panel as it is.
            if (PreferenceManager.Instance.ToolsEnabled)
            {
                if (isPresenter)
                {
                    _toolSelector.ReInitializePanel();
                }
                else
                {
                    _toolSelector.ClosePanel();
                }
            }
        }

        private void Awake()
        {
            // Only the first instance registers; any later one keeps running but is not reachable
            // through Instance.
            if (Instance == null)
            {
                Instance = this;
            }
        }

        /// <summary>
        /// The tools go in the pointer's hand; the panel shows for the presenter, or offline.
        /// </summary>
        private void Start()
        {
            _toolSlot = BaseGazeManager.Instance.FPSPointerManagerTransform;
            AddButtonListeners();
            if (MultiUserManager.Instance != null)
            {
                BaseNetworkClientMain.Instance.OnPresenterStateChange += PresenterChanged;
            }
            // The first call treats a missing network client as presenter, so the panel opens when
            // running offline.
            PresenterChanged(BaseNetworkClientMain.Instance == null || BaseNetworkClientMain.Instance.IsPresenter);
        }

        private void OnDestroy()
        {
            // Returns any equipped tool to its container and switches the line drawer off before
            // the presenter handler is detached.
            Unequip();
            if (MultiUserManager.Instance != null)
            {
                BaseNetworkClientMain.Instance.OnPresenterStateChange -= PresenterChanged;
            }
        }
    }
}
