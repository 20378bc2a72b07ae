/*
 * Abstract layout model type whose protected constructor only calls the base one.
 */
using UnityEngine;
using System.Xml.Serialization;
using XR.General;

namespace XR.ProductionLayout
{
    public abstract class LayoutModelInstance : BaseLayoutModelInstance
    {
        protected LayoutModelInstance() : base() { }
    }
}
