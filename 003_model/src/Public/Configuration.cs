/*
 * Holds the import settings and stores them as JSON through data contract serialization, where
 * only data members are written. The container, its owner and the container template are model
 * objects. PreSerialize therefore copies their UUIDs into private fields before writing, and
 * PostDeserialize looks them up again in the model after reading. A copy constructor duplicates
 * the settings with new template entries. IsEquivalent compares the current JSON with the value
 * stored in the server configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.API.srv;
using SOLNONEX.Innovator.API.srv.excellence;
using SOLNONEX.Innovator.Plugins.BPMNImport.Model;
using SOLNONEX.Innovator.Plugins.BPMNImport.Utilities;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Public
{
    /// <summary>
    /// The settings of an import; saved per user and as named application configuration (JSON) in the model
    /// </summary>
    [DataContract]
    public class Configuration
    {
        public static string Purpose => "BPMNImport";

        /// <summary>
        /// Name, Server and Factory are no data members, so they are not part of the JSON.
        /// </summary>
        public string Name { get; set; }
        public ADApplicationConfiguration Server { get; set; }
        public BPMNImportModelElementFactory Factory { get; set; }

        /// <summary>
        /// The default 100 holds only for objects made with new; data contract deserialization runs
        /// no constructors or initializers, so PostDeserialize turns a read value of 0 into 100.
        /// </summary>
        [DataMember(IsRequired = false, Name = "ScalingFactor")]
        public double ScalingFactor { get; set; } = 100;
        [DataMember(IsRequired = false, Name = "RenameEventDefinition")]
        public bool RenameEventDefinition { get; set; }
        [DataMember(IsRequired = false, Name = "UseFlowNameAsCondition")]
        public bool UseFlowNameAsCondition { get; set; }
        [DataMember(IsRequired = false, Name = "ReuseGlobalElements")]
        public bool ReuseGlobalElements { get; set; }
        [DataMember(IsRequired = false, Name = "UseAsCalledProcess")]
        public bool UseAsCalledProcess { get; set; }
        [DataMember(IsRequired = false, Name = "SubProcessAsTask")]
        public bool SubProcessAsTask { get; set; }
        [DataMember(IsRequired = false, Name = "SubProcessAlwaysAsTask")]
        public bool SubProcessAlwaysAsTask { get; set; }
        [DataMember(IsRequired = false, Name = "OpenDiagram")]
        public bool OpenDiagram { get; set; }
        [DataMember(IsRequired = false, Name = "CreateContainer")]
        public bool CreateContainer { get; set; }
        [DataMember(IsRequired = false, Name = "FixedContainer")]
        public bool FixedContainer { get; set; }
        [DataMember(IsRequired = false, Name = "CreateEventDefinition")]
        public bool CreateEventDefinition { get; set; }
        [DataMember(IsRequired = false, Name = "CreateBusinessObject")]
        public bool CreateBusinessObject { get; set; }
        [DataMember(IsRequired = false, Name = "UseGlobalState")]
        public bool UseGlobalState { get; set; }
        [DataMember(IsRequired = false, Name = "LogicOverwritesGraphic")]
        public bool LogicOverwritesGraphic { get; set; }
        [DataMember(IsRequired = false, Name = "ContainerName")]
        public string ContainerName { get; set; }
        /// <summary>
        /// After reading, this is null when the JSON lacks it; PostDeserialize replaces it with an
        /// empty list.
        /// </summary>
        [DataMember(IsRequired = false, Name = "ListTemplate")]
        public List<ConfigurationTemplate> ListTemplate { get; set; } = new List<ConfigurationTemplate>();

        /// <summary>
        /// These UUIDs are set only by PreSerialize, so it has to run before each write for the
        /// JSON to match the current objects.
        /// </summary>
        [DataMember(IsRequired = false, Name = "Container")]
        private string _container;
        [DataMember(IsRequired = false, Name = "ContainerOwner")]
        private string _containerOwner;
        [DataMember(IsRequired = false, Name = "ContainerTemplate")]
        private string _containerTemplate;

        /// <summary>
        /// Not data members: after reading they stay null until PostDeserialize finds them.
        /// </summary>
        public MEHierarchyAble Container { get; set; }
        public MEHierarchyAble ContainerOwner { get; set; }
        public MMCreateTemplate ContainerTemplate { get; set; }

        public Configuration()
        {
        }

        /// <summary>
        /// Factory and the model objects are shared with the source; the template entries are new
        /// objects, so editing the copy's list leaves the source's list unchanged. The private UUID
        /// fields are not copied.
        /// </summary>
        public Configuration(Configuration copy)
        {
            Name = copy.Name;
            Factory = copy.Factory;
            ScalingFactor = copy.ScalingFactor;
            RenameEventDefinition = copy.RenameEventDefinition;
            UseFlowNameAsCondition = copy.UseFlowNameAsCondition;
            ReuseGlobalElements = copy.ReuseGlobalElements;
            UseAsCalledProcess = copy.UseAsCalledProcess;
            SubProcessAsTask = copy.SubProcessAsTask;
            SubProcessAlwaysAsTask = copy.SubProcessAlwaysAsTask;
            OpenDiagram = copy.OpenDiagram;
            CreateContainer = copy.CreateContainer;
            FixedContainer = copy.FixedContainer;
            CreateEventDefinition = copy.CreateEventDefinition;
            CreateBusinessObject = copy.CreateBusinessObject;
            UseGlobalState = copy.UseGlobalState;
            LogicOverwritesGraphic = copy.LogicOverwritesGraphic;
            ContainerName = copy.ContainerName;
            Container = copy.Container;
            ContainerOwner = copy.ContainerOwner;
            ContainerTemplate = copy.ContainerTemplate;
            ListTemplate = copy.ListTemplate.Select(x => new ConfigurationTemplate
            {
                Typename = x.Typename,
                Subtype = x.Subtype,
                UuidCreateTemplate = x.UuidCreateTemplate,
                DisplayName = x.DisplayName
            }).ToList();
        }

        /// <summary>
        /// Keeps the elements by their UUID before the configuration is written as JSON
        /// </summary>
        public void PreSerialize()
        {
            // A null object, or one without a UUID, leaves its field null.
            _container = (Container as ELUUIDAble)?.UUID;
            _containerOwner = (ContainerOwner as ELUUIDAble)?.UUID;
            _containerTemplate = (ContainerTemplate as ELUUIDAble)?.UUID;
        }

        /// <summary>
        /// Finds the elements again after the configuration was read from JSON
        /// </summary>
        public void PostDeserialize(SrvContext context)
        {
            ListTemplate ??= new List<ConfigurationTemplate>();
            if (ScalingFactor == 0)
                ScalingFactor = 100;
            // An element that is not found, or is of another type, gives null.
            Container = Find(context, _container) as MEHierarchyAble;
            ContainerOwner = Find(context, _containerOwner) as MEHierarchyAble;
            ContainerTemplate = Find(context, _containerTemplate) as MMCreateTemplate;
        }

        private static ELUUIDAble Find(SrvContext context, string uuid)
        {
            if (string.IsNullOrEmpty(uuid))
                return null;
            // Only an ExcellenceModel context can look elements up; any other context gives null,
            // and of several matches the first is taken.
            return (context as ExcellenceModel)?.ModelRoot.GetFindByUUID<ELUUIDAble>(uuid).FirstOrDefault();
        }

        public bool IsEquivalent(Configuration other)
        {
            // Serializes without calling PreSerialize, so the UUID fields compared are those set
            // by the last PreSerialize or deserialization.
            return other != null && Equals(Name, other.Name) && Equals(JsonHelper.Serialize(this), other.Server?.ConfigValue);
        }

        public ConfigurationTemplate GetConfigurationTemplate(Type elementType, int subType)
        {
            // The subtype is compared as decimal text, e.g. a type named Task with subtype 2
            // matches Typename "Task" and Subtype "2"; a null type matches only entries with a
            // null Typename.
            return ListTemplate.FirstOrDefault(x => Equals(x.Typename, elementType?.Name) && Equals(x.Subtype, subType.ToString()));
        }

        public void SetConfigurationTemplate(string typeName, string subType, string uuid, string displayName)
        {
            // Removes every entry for the same type and subtype first, so the pair has exactly one
            // entry afterwards.
            ListTemplate.RemoveAll(x => Equals(x.Typename, typeName) && Equals(x.Subtype, subType));
            ListTemplate.Add(new ConfigurationTemplate
            {
                Typename = typeName,
                Subtype = subType,
                UuidCreateTemplate = uuid,
                DisplayName = displayName
            });
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
