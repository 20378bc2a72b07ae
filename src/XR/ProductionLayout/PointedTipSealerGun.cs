/*
 * A layout tool with no behaviour of its own: its Start hides the object through the base class,
 * then records its name and hand offsets.
 */
using UnityEngine;

namespace XR.ProductionLayout
{
    public class PointedTipSealerGun : LayoutTool
    {
        private const string NAME = "Pointed Tip Sealer Gun";
        private readonly Vector3 POSITION_OFFSET = new Vector3(0.014f, -0.091f, -0.040f);
        private readonly Vector3 ROTATION_OFFSET = new Vector3(247.00f, 177.00f, 6.80f);

        protected override void Start()
        {
            base.Start();
            SetValues(NAME, POSITION_OFFSET, ROTATION_OFFSET);
        }
    }
}
