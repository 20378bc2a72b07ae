using System;

namespace XR.ProductionLayout
{
    /// <summary>
    /// A part of the layout's scenery that the layout file lists as taken apart.
    /// </summary>
    [Serializable]
    public class DisassembledSceneryStruct
    {
    }
}
