/*
 * A layout tool that records its name and hand offsets on Start and, while its object is active,
 * redraws a short line-renderer stroke at its tip every frame.
 */
using UnityEngine;

namespace XR.ProductionLayout
{
    public class Pen : LayoutTool
    {
        [SerializeField] private LineRenderer _lineRenderer;

        private const string NAME = "Pen";
        private readonly Vector3 POSITION_OFFSET = new Vector3(0.035f, -0.01f, 0.09f);
        private readonly Vector3 ROTATION_OFFSET = Vector3.zero;

        public override void SetToolActiveState(bool active)
        {
            base.SetToolActiveState(active);
            // A coroutine starts on every call, including deactivation; the do-while sets
            // positions once before testing activeSelf.
            StartCoroutine(ShowIndicator());
        }

        private System.Collections.IEnumerator ShowIndicator()
        {
            do
            {
                _lineRenderer.SetPosition(0, ToolObject.transform.position);
                // The second point sits 0.01 along right plus 0.01 along up, about 0.014
                // diagonally.
                _lineRenderer.SetPosition(1, ToolObject.transform.position + (ToolObject.transform.right * 0.01f) + (ToolObject.transform.up * 0.01f));
                yield return null;
            } while (ToolObject.activeSelf);
        }

        protected override void Start()
        {
            base.Start();
            SetValues(NAME, POSITION_OFFSET, ROTATION_OFFSET);
        }
    }
}
