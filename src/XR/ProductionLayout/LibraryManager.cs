/*
 * Declares the library manager type, adding no members to its base class.
 */
using UnityEngine;
using Ionic.Zip;
using System.Xml.Serialization;

namespace XR.ProductionLayout
{
    public class LibraryManager : BaseLibraryManager
    {
    }
}
