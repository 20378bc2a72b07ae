using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using UnityEngine;
using XR.Assembly;
using XR.CADLoad;
using XR.CharactersPosed;
using XR.External;

namespace XR.ProductionLayout
{
    /// <summary>
    /// Loads the production layout of a layout experience: the shown model becomes the main layout
    /// model (scenery), and each component that the experience's layout file names is loaded from
    /// the model server and placed where the file puts it (a posed character with its pose). It
    /// saves the layout as it stands as a new experience of the model.
    /// </summary>
    public class ProductionLayoutManager : MonoBehaviour
    {
        [SerializeField] private PoseController _poseablePrefab;
        [SerializeField] private LayoutSaveCustomNamePanel _saveCustomNamePanel;

        private Layout _layout;

        public static ProductionLayoutManager Instance { get; private set; }

        public bool HasLayoutLoaded { get; private set; }

        /// <summary>
        /// Whether the layout is being authored, where components can be taken apart.
        /// </summary>
        public bool IsAuthoring { get; set; }

        /// <summary>
        /// Asks for a name, saves the layout under it as a new Layout experience of the model, then
        /// runs the action; a cancelled panel (an empty name) saves nothing.
        /// </summary>
        public void SaveAsNewExperience(Action onSaved)
        {
            _saveCustomNamePanel.Show(name =>
            {
                if (!string.IsNullOrEmpty(name))
                {
                    StartCoroutine(SaveLayout(name, onSaved));
                }
            });
        }

        private IEnumerator SaveLayout(string name, Action onSaved)
        {
            _layout.name = name;
            _layout.SetLayoutSourceType(LayoutSourceType.XRClientSave);
            _layout.Components = FindObjectsOfType<ComponentInstance>()
                .Select(instance => (instance, layoutData: ComponentManager.Instance.GetLayoutData(instance.gameObject)))
                .Where(component => component.layoutData != null)
                .Select(component =>
                {
                    component.layoutData.Position = component.instance.transform.localPosition;
                    component.layoutData.Rotation = component.instance.transform.localRotation.eulerAngles;
                    return component.layoutData;
                })
                .OrderBy(layoutData => layoutData.InstanceId)
                .ToArray();
            StringWriter xml = new StringWriter();
            new XmlSerializer(typeof(Layout)).Serialize(xml, _layout);
            Task save = WebClientManager.Instance.SaveExperienceAsync(ExperienceData.ModelId, name, xml.ToString());
            yield return new WaitUntil(() => save.IsCompleted);
            if (save.IsCompletedSuccessfully)
            {
                onSaved?.Invoke();
            }
            else
            {
                ApplicationManager.Instance.ErrorDisplay.ShowError("Save As", save.Exception.InnerException.Message);
            }
        }

        private IEnumerator LoadLayout()
        {
            AssemblyManager.Instance.RootNode.gameObject.AddComponent<SceneryAssembly>().Initialise(AssemblyManager.Instance.CadFile);
            Task<Layout> layout = ReadLayoutAsync();
            yield return new WaitUntil(() => layout.IsCompleted);
            if (!layout.IsCompletedSuccessfully)
            {
                ApplicationManager.Instance.ErrorDisplay.ShowError("Layout", "The layout could not be loaded: " + layout.Exception.InnerException.Message);
                yield break;
            }
            _layout = layout.Result;
            foreach (LayoutComponent component in _layout.Components ?? new LayoutComponent[0])
            {
                Task<(CADFile, GameObject)> model = LoadModelAsync(component);
                yield return new WaitUntil(() => model.IsCompleted);
                if (model.IsCompletedSuccessfully)
                {
                    Place(component, model.Result.Item1, model.Result.Item2);
                }
                else
                {
                    Debug.LogWarning("Layout component " + component.InstanceId + " could not be loaded: " + model.Exception.InnerException.Message);
                }
            }
            HasLayoutLoaded = true;
        }

        private static async Task<Layout> ReadLayoutAsync()
        {
            string xml = await WebClientManager.Instance.GetExperienceFileAsync(ExperienceData.ModelId, ExperienceData.Experience.File);
            using (StringReader reader = new StringReader(xml))
            {
                return (Layout)new XmlSerializer(typeof(Layout)).Deserialize(reader);
            }
        }

        private static async Task<(CADFile, GameObject)> LoadModelAsync(LayoutComponent component)
        {
            CADFile file = (await WebClientManager.Instance.GetModelsAsync()).First(model => model.Id == component.ModelId);
            return (file, await BaseLoadManager.Instance.LoadComponentAsync(file));
        }

        /// <summary>
        /// Puts the model's top node under the component manager as the component; a posed
        /// character gets its pose controls.
        /// </summary>
        private void Place(LayoutComponent component, CADFile file, GameObject model)
        {
            Transform top = model.transform.GetChild(0);
            top.SetParent(ComponentManager.Instance.transform, false);
            Destroy(model);
            top.localPosition = component.Position;
            top.localRotation = Quaternion.Euler(component.Rotation);
            BaseLoadManager.Instance.SetModelLayers(top);
            ComponentInstance instance = top.gameObject.AddComponent<ComponentInstance>();
            instance.Initialise(file, component.InstanceId);
            ComponentManager.Instance.AddLayoutData(component);
            if (component.Group >= 0)
            {
                GroupingManager.Instance.AddToGroup(instance, component.Group);
            }
            if (component is LayoutComponentPoseable poseable)
            {
                Instantiate(_poseablePrefab, top).Initialise(int.Parse(poseable.Pose));
            }
        }

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            StartCoroutine(LoadLayout());
        }
    }
}
