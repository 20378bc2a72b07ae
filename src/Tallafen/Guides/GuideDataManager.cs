using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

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
}
