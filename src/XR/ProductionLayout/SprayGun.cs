/*
 * Sets only name and hand offsets; ToolManager matches the "Spray Gun" Name to give it the widest
 * drawn line of the tools.
 */
using UnityEngine;

namespace XR.ProductionLayout
{
    public class SprayGun : LayoutTool
    {
        private const string NAME = "Spray Gun";
        private readonly Vector3 POSITION_OFFSET = new Vector3(0.015f, -0.044f, -0.045f);
        private readonly Vector3 ROTATION_OFFSET = new Vector3(235.51f, 181.5f, -0.851f);

        protected override void Start()
        {
            base.Start();
            SetValues(NAME, POSITION_OFFSET, ROTATION_OFFSET);
        }
    }
}
