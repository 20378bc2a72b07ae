/*
 * Declares the component instance type, adding no members to its base class.
 */
using UnityEngine;
using XR.General;
using Theorem.Collaboration;
using TMPro;

namespace XR.ProductionLayout
{
    public class ComponentInstance : BaseComponentInstance
    {
    }
}
