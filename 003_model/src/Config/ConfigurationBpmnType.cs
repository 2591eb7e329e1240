using System;
using System.Collections.Generic;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Config
{
    /// <summary>
    /// A BPMN type (element type and sub type) with the create templates that can make it and the one chosen
    /// </summary>
    public class ConfigurationBpmnType
    {
        public Type ElementType { get; set; }
        public int SubType { get; set; }
        public string DisplayName { get; set; }
        public List<ConfigurationCreateTemplate> ListCreateTemplate { get; } = new List<ConfigurationCreateTemplate>();
        public ConfigurationCreateTemplate CreateTemplate { get; set; }

        public ConfigurationBpmnType()
        {
        }

        /// <summary>
        /// Shallow copy: the copy gets its own template list, but the templates and CreateTemplate
        /// are the same objects as in the original.
        /// </summary>
        public ConfigurationBpmnType(ConfigurationBpmnType other)
        {
            ElementType = other.ElementType;
            SubType = other.SubType;
            DisplayName = other.DisplayName;
            ListCreateTemplate.AddRange(other.ListCreateTemplate);
            CreateTemplate = other.CreateTemplate;
        }

        /// <summary>
        /// The display name is used as the text, which may be null.
        /// </summary>
        public override string ToString()
        {
            return DisplayName;
        }
    }
}
