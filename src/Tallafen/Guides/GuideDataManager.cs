using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Tallafen.Guides.AssemblyGroups;
using XR.General;

namespace Tallafen.Guides
{
    /// <summary>
    /// A guide's data, as its XML file holds it: its name, description and tasks, each task a
    /// description and steps with an id and a description.
    /// </summary>
    [XmlRoot("guide")]
    public class GuideDataManager
    {
        [XmlElement("name")]
        public string GuideName { get; set; }

        [XmlElement("description")]
        public string GuideDescription { get; set; }

        [XmlElement("Task")]
        public List<GuideTask> Tasks { get; set; } = new List<GuideTask>();

        [XmlElement("Group")]
        public List<AssemblyNodeGroup> Groups { get; set; } = new List<AssemblyNodeGroup>();

        [XmlElement("Constraints")]
        public List<GuideObjectConstraints> Constraints { get; set; } = new List<GuideObjectConstraints>();

        /// <summary>
        /// Keeps the object's transform constraints with the guide, in place of any kept before.
        /// </summary>
        public void SaveConstraints(GuidesObject guidesObject)
        {
            Constraints.RemoveAll(saved => saved.Constraints == guidesObject.CompInstance.Constraints);
            Constraints.Add(new GuideObjectConstraints { ObjectName = guidesObject.Name, Constraints = guidesObject.CompInstance.Constraints });
        }

        public string GetStepDescription(Guid stepId) => Tasks.SelectMany(task => task.Steps).First(step => step.StepID == stepId).Description;
    }

    /// <summary>
    /// A task of a guide: what it is for and its steps.
    /// </summary>
    public class GuideTask
    {
        public string Description { get; set; }

        [XmlElement("Step")]
        public List<GuideStep> Steps { get; set; } = new List<GuideStep>();
    }

    /// <summary>
    /// A step of a task.
    /// </summary>
    public class GuideStep
    {
        public Guid StepID { get; set; }

        public string Description { get; set; }
    }

    /// <summary>
    /// The transform constraints an author set on an object of the guide.
    /// </summary>
    public class GuideObjectConstraints
    {
        [XmlAttribute("object")]
        public string ObjectName { get; set; }

        public TransformConstraints Constraints { get; set; }
    }
}
