/*
 * A layout tool whose Name must match the "Sealer Gun" strings ToolManager uses for both dropdown
 * selection and line width.
 */
using UnityEngine;

namespace XR.ProductionLayout
{
    public class SealerGun : LayoutTool
    {
        private const string NAME = "Sealer Gun";
        private readonly Vector3 POSITION_OFFSET = new Vector3(0.007f, -0.054f, -0.097f);
        private readonly Vector3 ROTATION_OFFSET = new Vector3(270.00f, 180.00f, 0.00f);

        protected override void Start()
        {
            base.Start();
            SetValues(NAME, POSITION_OFFSET, ROTATION_OFFSET);
        }
    }
}
