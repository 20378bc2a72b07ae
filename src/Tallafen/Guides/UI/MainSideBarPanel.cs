using UnityEngine;

namespace Tallafen.Guides.UI
{
    /// <summary>
    /// The author menu's main tab: the highlighted object's shape area, and the shapes the author
    /// can place.
    /// </summary>
    public class MainSideBarPanel : MonoBehaviour, ITabbedPanel
    {
        private const float ShapeDistance = 2f;

        public string PanelName => "Main";

        public PanelTab RespectiveTab { get; private set; }

        public void SetPanelActiveState(bool active) => gameObject.SetActive(active);

        public void SetRespectiveTab(PanelTab tab) => RespectiveTab = tab;

        /// <summary>
        /// Places an area on the floor in front of the author and highlights it.
        /// </summary>
        public void AddAreaShape()
        {
            Transform view = ApplicationManager.Instance.CurrentViewCamera.transform;
            AreaShape shape = ShapeMethods.CreateAreaShape(view.position + view.forward * ShapeDistance);
            GuidesManager.Instance.AddGuidesObject(shape);
            AuthorMenuInfoPanel.Instance.ShowInfoForGuidesObject(shape, true);
        }
    }
}
