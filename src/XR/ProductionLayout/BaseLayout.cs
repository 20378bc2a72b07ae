/*
 * Holds a layout as read from or written to XML under the root element "layout", and converts the
 * free-text source element to and from LayoutSourceType.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XR.ProductionLayout
{
    [XmlRoot("layout")]
    public class BaseLayout
    {
        private const string UNKNOWN_SOURCE = "unknown_source";
        private const string XR_CLIENT_SAVE = "xr_client_save";
        private const string EXTRACT_TOP_LEVEL_UTILITY = "extract_top_level_utility";
        
        [XmlElement("source")]
        public string source = string.Empty;
        
        public string name;
        public string description;
        public string image;
        public List<DisassembledSceneryStruct> BaseDisassembledParts;
        
        [XmlElement("Component")]
        public LayoutComponent[] Components;
        
        [XmlIgnore]        
        public LayoutSourceType GetLayoutSourceType
        {
            get
            {
                // A missing source element leaves the field at its empty default, which reads as
                // UnknownSource.
                if (string.IsNullOrEmpty(source))
                {
                    return LayoutSourceType.UnknownSource;
                }

                // Matching ignores case, so "XR_Client_Save" gives XRClientSave; any other text,
                // including "unknown_source", falls to the default.
                switch (source.ToLower())
                {
                    case XR_CLIENT_SAVE:
                        return LayoutSourceType.XRClientSave;
                    case EXTRACT_TOP_LEVEL_UTILITY:
                        return LayoutSourceType.ExtractTopLevelUtility;
                    default:
                        return LayoutSourceType.UnknownSource;
                }
            }
        }

        public void SetLayoutSourceType(LayoutSourceType sourceType)
        {
            // Stores the lower-case constants, so reading GetLayoutSourceType back returns the
            // same value; anything outside the enum is stored as unknown_source.
            source = sourceType switch
            {
                LayoutSourceType.UnknownSource => UNKNOWN_SOURCE,
                LayoutSourceType.XRClientSave => XR_CLIENT_SAVE,
                LayoutSourceType.ExtractTopLevelUtility => EXTRACT_TOP_LEVEL_UTILITY,
                _ => UNKNOWN_SOURCE
            };
        }
    }
}
