/*
 * Loads the connector's settings into a DataContract-annotated object. CreateConfigService stores
 * the given IInnovatorService in a static field, gets JSON text through Read, deserializes it with
 * JsonHelper and fills in missing ArchiMate settings from GetDefaultConfig. Read tries the stored
 * application configuration first, then a file on disk, and finally a serialized built-in default.
 * It writes that default back through the service when the login may edit application
 * configuration. GetDefaultConfig builds the default: ArchiMate filters, competence, organisation
 * and risk mappings, a role list and import stereotype property names. The service sits in a
 * static field, so CreateConfigService must run before Read, and the latest call decides which
 * service every instance reads through.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Innovator;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Util;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Configuration
{
    /// <summary>
    /// Class that managaes the configuration
    /// </summary>
    [DataContract]
    public class ConfigService : IConfigService
    {
        /// <summary>
        /// Shared by every instance and assigned only in CreateConfigService; Read returns null
        /// while it is still null. It is static and has no DataMember attribute, so it never
        /// becomes part of the serialized configuration.
        /// </summary>
        private static IInnovatorService _ino = null;

        /// <summary>
        /// Definition for ArchiMate
        /// </summary>
        [DataMember(Name = "archiMate", IsRequired = false)]
        public ConfigArchiMate ArchiMate { get; set; }

        /// <summary>
        /// Url of the BPanda Api
        /// </summary>
        [DataMember(Name = "bpandaUrl", IsRequired = false, EmitDefaultValue = false)]
        public string? BpandaUrl { get; set; }

        /// <summary>
        /// Deinition of Competence
        /// </summary>
        [DataMember(Name = "competence", IsRequired = false)]
        public ConfigCompetence Competence { get; set; }

        /// <summary>
        /// Flag indicating whether to ignore Archimate
        /// </summary>
        [DataMember(Name = "ignoreArchiMate", IsRequired = false)]
        public bool IgnoreArchiMate { get; set; }

        /// <summary>
        /// Flag indicating whether to ignore Competence
        /// </summary>
        [DataMember(Name = "ignoreCompetence", IsRequired = false)]
        public bool IgnoreCompetence { get; set; }

        /// <summary>
        /// Flag indicating whether to ignore Process
        /// </summary>
        [DataMember(Name = "ignoreProcess", IsRequired = false)]
        public bool IgnoreProcess { get; set; }

        /// <summary>
        /// Flag indicating whether to ignore Risk
        /// </summary>
        [DataMember(Name = "ignoreRisk", IsRequired = false)]
        public bool IgnoreRisk { get; set; }

        /// <summary>
        /// Flag indicating whether to ignore Role
        /// </summary>
        [DataMember(Name = "ignoreRole", IsRequired = false)]
        public bool IgnoreRole { get; set; }

        /// <summary>
        /// Definition for OrgUnit
        /// </summary>
        [DataMember(Name = "org", IsRequired = false)]
        public ConfigOrgStructure Org { get; set; }

        /// <summary>
        /// Definition for Risk
        /// </summary>
        [DataMember(Name = "risk", IsRequired = false)]
        public ConfigRiskManagement Risk { get; set; }

        /// <summary>
        /// Role under which to access Bpanda
        /// </summary>
        [DataMember(Name = "Roles", IsRequired = false)]
        public List<string> Roles { get; set; }

        /// <summary>
        /// The JSON key is "StereoProps" with a capital S, like "Roles", while most other members
        /// use lower camel case. A stored configuration must use this exact spelling for the
        /// section to be read. GetDefaultConfig fills it with property names that carry the
        /// BpandaImport_ prefix.
        /// </summary>
        [DataMember(Name = "StereoProps", IsRequired = false)]
        public ConfigStereoProps StereoProps { get; set; }

        /// <summary>
        /// Definition of Survey
        /// </summary>
        [DataMember(Name = "survey", IsRequired = false)]
        public Survey Survey { get; set; }

        /// <summary>
        /// Flag indicating whether to use Uuid
        /// </summary>
        [DataMember(Name = "useUuid", IsRequired = false)]
        public bool UseUuid { get; set; }

        /// <summary>
        /// Create the configuration
        /// </summary>
        public static ConfigService CreateConfigService(IInnovatorService ino)
        {
            // This instance exists only so the instance method Read can be called. The
            // deserialized object replaces it below.
            ConfigService? config = new ConfigService();
            // Must be set before Read, which reads through this static field. Every call
            // overwrites it, so the last service passed in is the one all later reads use, from
            // any instance.
            _ino = ino;

            // Holds the stored configuration, the file content or a serialized default, in that
            // order of preference. It is null when no service was supplied or no source produced
            // text.
            string? jsonString = config.Read();
            try
            {
                // Replaces the temporary instance with the deserialized one. Members absent from
                // the JSON are left as the deserializer leaves them, which is why the ArchiMate
                // section is patched below.
                config = JsonHelper.Deserialize<ConfigService>(jsonString);
            }
            catch (System.Exception ex)
            {
                // Only the exception message is logged. The stack trace is dropped, nothing is
                // rethrown, and the method goes on to return null.
                BpandaConnectorLogger.Instance.LogError(ex.Message);
                config = null;
            }
            
            // Filling in runs only for a successfully deserialized object; a failed parse falls
            // straight through to the return.
            if (config != null)
            {
                // A complete default is built on every successful load, although only its
                // ArchiMate section is used here. Competence, Org, Risk, Roles, StereoProps and
                // Survey stay exactly as read, even when missing. Building the default also reads
                // the current login's role name.
                ConfigService configDefault = GetDefaultConfig();
                
                // Must come first. If the whole archiMate section is missing it takes the default
                // section, and the checks below then find nothing null. Without this step the next
                // line would throw on a null ArchiMate.
                if (config.ArchiMate is null)
                    config.ArchiMate = configDefault.ArchiMate;
                // Each remaining check replaces one missing sub-setting on its own, so a partly
                // filled section keeps what it has. Example: stored JSON whose archiMate holds
                // only concept keeps that Concept and takes ConceptKey, Content, ContentConcept,
                // ProcessContent and ProcessProcess from the default.
                if (config.ArchiMate.ConceptKey is null)
                    config.ArchiMate.ConceptKey = configDefault.ArchiMate.ConceptKey;
                if (config.ArchiMate.Concept is null)
                    config.ArchiMate.Concept = configDefault.ArchiMate.Concept;
                if (config.ArchiMate.Content is null)
                    config.ArchiMate.Content = configDefault.ArchiMate.Content;
                if (config.ArchiMate.ContentConcept is null)
                    config.ArchiMate.ContentConcept = configDefault.ArchiMate.ContentConcept;
                if (config.ArchiMate.ProcessContent is null)
                    config.ArchiMate.ProcessContent = configDefault.ArchiMate.ProcessContent;
                if (config.ArchiMate.ProcessProcess is null)
                    config.ArchiMate.ProcessProcess = configDefault.ArchiMate.ProcessProcess;
            }

            // Null when deserialization threw, so callers must check the result before use.
            return config;
        }

        /// <summary>
        /// Create a copy of a ConfigService object
        /// </summary>
        /// <param name="original">The object to copy</param>
        public ConfigService(ConfigService original)
        {
            // Each member is assigned directly, with no cloning. Roles is a List<string>, so the
            // copy shares that list with the original, and any section whose type is a class is
            // shared the same way. The static service field is not touched.
            this.ArchiMate = original.ArchiMate;
            this.BpandaUrl = original.BpandaUrl;
            this.Competence = original.Competence;
            this.IgnoreArchiMate = original.IgnoreArchiMate;
            this.IgnoreCompetence = original.IgnoreCompetence;
            this.IgnoreProcess = original.IgnoreProcess;
            this.IgnoreRisk = original.IgnoreRisk;
            this.IgnoreRole = original.IgnoreRole;
            this.Org = original.Org;
            this.Risk = original.Risk;
            this.Roles = original.Roles;
            this.Survey = original.Survey;
            this.StereoProps = original.StereoProps;
            this.UseUuid = original.UseUuid;
        }

        /// <summary>
        /// Create the default ConfigService object
        /// </summary>
        public ConfigService()
        {
        }

        /// <summary>
        /// Returns configuration text by falling back through three sources: the stored application
        /// configuration, the file at Values.ApplicationConfigurationFile, then the serialized
        /// default from GetDefaultConfig. Only the last step can write back through the service,
        /// and only when the login has HasEditApplConfMode.
        /// </summary>
        private string? Read()
        {
            // Without a service no source is tried, not even the file or the built-in default, and
            // CreateConfigService then works with null text.
            if (_ino == null)
                return null;

            // The null-conditional access lets the service return either no configuration object
            // or one with a null ConfigValue; both count as having no stored profile.
            var applConfData = _ino.ReadConfiguration(false);
            string? xmlString = applConfData?.ConfigValue;            
            if (xmlString == null) // no existing profile, use Default
            {
                // The file is consulted only when the service has no stored value, so a stored
                // value always takes precedence over the file.
                if (File.Exists(Values.ApplicationConfigurationFile))
                {
                    try
                    {
                        // IOHelper.GetEncoding picks the encoding for this particular file before
                        // its whole content is read as text.
                        xmlString = File.ReadAllText(Values.ApplicationConfigurationFile, IOHelper.GetEncoding(Values.ApplicationConfigurationFile));
                    }
                    catch (System.Exception ex)
                    {
                        // A read failure is logged and leaves the text null. The default path
                        // below then takes over instead of the error reaching the caller.
                        BpandaConnectorLogger.Instance.LogError(ex.Message);
                    }
                }
            }

            // Reached with null when neither the service nor the file produced text, including
            // when reading the file failed.
            if (xmlString == null)
            {
                ConfigService configDefault = GetDefaultConfig();
                // Decides whether the default is persisted. With the edit right it is written and
                // read back; without it, it is used in memory only and nothing is stored.
                if (SOLNONEX.Innovator.ApplicationFramework.Public.Ino.Site.Login.HasEditApplConfMode)
                {
                    // Stores the serialized default with isClient set to true, so a later load can
                    // find it through the service instead of building it again.
                    _ino.WriteConfiguration(JsonHelper.Serialize(configDefault), isClient: true);
                    // The read-back passes true, unlike the first lookup, which passed false. The
                    // text used is then whatever the service returns after the write.
                    xmlString = _ino.ReadConfiguration(true)?.ConfigValue;
                    // If the read-back gives nothing, the serialized default is used anyway, and
                    // the log records that the default configuration is in effect.
                    if (xmlString is null)
                    {
                        xmlString = JsonHelper.Serialize(configDefault);
                        SOLNONEX.Innovator.Util.Public.Logger.Info(NlsBpandaConnector.DefaultConfiguration);
                    }
                    else
                    {
                        // Logs the localized creation message with its two placeholders filled by
                        // the connector name and the profile name "Default".
                        SOLNONEX.Innovator.Util.Public.Logger.Info(string.Format(NlsBpandaConnector.ConfigurationCreated, "SOLNONEX.Innovator.BpandaConnector", "Default"));
                    }
                }
                else
                {
                    // Without the edit right the default is only serialized in memory. Because
                    // nothing is written, it is rebuilt on every load.
                    xmlString = JsonHelper.Serialize(configDefault);
                    SOLNONEX.Innovator.Util.Public.Logger.Info(NlsBpandaConnector.DefaultConfiguration);
                }
            }
            // Final guard: no usable text remains, so the reason is logged at Info level and null
            // is returned.
            if (xmlString == null)
            {
                // The second line of the message depends on the edit right: without it,
                // ErrConfigurationAccess is appended; with it, ErrMissingProfile.
                if (!SOLNONEX.Innovator.ApplicationFramework.Public.Ino.Site.Login.HasEditApplConfMode)
                    SOLNONEX.Innovator.Util.Public.Logger.Info(string.Format(NlsBpandaConnector.ErrNoConfiguration, "SOLNONEX.Innovator.BpandaConnector") + System.Environment.NewLine + NlsBpandaConnector.ErrConfigurationAccess);
                else
                    SOLNONEX.Innovator.Util.Public.Logger.Info(string.Format(NlsBpandaConnector.ErrNoConfiguration, "SOLNONEX.Innovator.BpandaConnector") + System.Environment.NewLine + NlsBpandaConnector.ErrMissingProfile);
                return null;
            }
            // The text may come from any of the three sources, and the caller cannot tell which
            // one supplied it.
            return xmlString;
        }

        /// <summary>
        /// Create a default ConfigService object
        /// </summary>
        private static ConfigService? GetDefaultConfig()
        {
            // Builds a fresh object on every call, so a caller can change the result without
            // affecting later defaults. BpandaUrl and Survey are not set, and every Ignore flag
            // keeps its default false, so no area is marked as ignored.
            ConfigService? config = new ConfigService();
            // Concept filters by ArchiMate stereotype names, element and relationship kinds alike,
            // while Content filters by four BP type names. ConceptKey lists the constant "id-"
            // followed by the UUID attribute under ListConcatenate. Each ContentConcept entry
            // starts at View "NULL" with a type filter and then follows a Next chain. The
            // BPDataObject entry is the longest, walking DataStore, ItemSubjectRef, Classifier and
            // RealizedConcept. ProcessContent and ProcessProcess each hold a single view.
            config.ArchiMate = new ConfigArchiMate()
            {
                Concept = new ConfigFilterElement()
                {
                    ListType = new List<ConfigType>()
                    {
                        new ConfigType() { StereotypeName = "application collaboration" },
                        new ConfigType() { StereotypeName = "application component" },
                        new ConfigType() { StereotypeName = "application process" },
                        new ConfigType() { StereotypeName = "application service" },
                        new ConfigType() { StereotypeName = "artifact" },
                        new ConfigType() { StereotypeName = "assessment" },
                        new ConfigType() { StereotypeName = "business actor" },
                        new ConfigType() { StereotypeName = "business collaboration" },
                        new ConfigType() { StereotypeName = "business event" },
                        new ConfigType() { StereotypeName = "business function" },
                        new ConfigType() { StereotypeName = "business interaction" },
                        new ConfigType() { StereotypeName = "business interface" },
                        new ConfigType() { StereotypeName = "business object" },
                        new ConfigType() { StereotypeName = "business role" },
                        new ConfigType() { StereotypeName = "business service" },
                        new ConfigType() { StereotypeName = "capability" },
                        new ConfigType() { StereotypeName = "communication network" },
                        new ConfigType() { StereotypeName = "communication service" },
                        new ConfigType() { StereotypeName = "contract" },
                        new ConfigType() { StereotypeName = "control objective" },
                        new ConfigType() { StereotypeName = "course of action" },
                        new ConfigType() { StereotypeName = "data object" },
                        new ConfigType() { StereotypeName = "deliverable" },
                        new ConfigType() { StereotypeName = "device" },
                        new ConfigType() { StereotypeName = "driver" },
                        new ConfigType() { StereotypeName = "equipment" },
                        new ConfigType() { StereotypeName = "facility" },
                        new ConfigType() { StereotypeName = "gap" },
                        new ConfigType() { StereotypeName = "goal" },
                        new ConfigType() { StereotypeName = "grouping" },
                        new ConfigType() { StereotypeName = "implementation event" },
                        new ConfigType() { StereotypeName = "it" },
                        new ConfigType() { StereotypeName = "location" },
                        new ConfigType() { StereotypeName = "loss event" },
                        new ConfigType() { StereotypeName = "material" },
                        new ConfigType() { StereotypeName = "meaning" },
                        new ConfigType() { StereotypeName = "node" },
                        new ConfigType() { StereotypeName = "ore" },
                        new ConfigType() { StereotypeName = "outcome" },
                        new ConfigType() { StereotypeName = "plateau" },
                        new ConfigType() { StereotypeName = "principle" },
                        new ConfigType() { StereotypeName = "product" },
                        new ConfigType() { StereotypeName = "representation" },
                        new ConfigType() { StereotypeName = "requirement" },
                        new ConfigType() { StereotypeName = "resource" },
                        new ConfigType() { StereotypeName = "stakeholder" },
                        new ConfigType() { StereotypeName = "system software" },
                        new ConfigType() { StereotypeName = "technology service" },
                        new ConfigType() { StereotypeName = "threat event" },
                        new ConfigType() { StereotypeName = "value" },
                        new ConfigType() { StereotypeName = "value stream" },
                        new ConfigType() { StereotypeName = "vehicle" },
                        new ConfigType() { StereotypeName = "vulnerability" },
                        new ConfigType() { StereotypeName = "wi-fi network" },
                        new ConfigType() { StereotypeName = "work package" },
                        new ConfigType() { StereotypeName = "access" },
                        new ConfigType() { StereotypeName = "aggregation" },
                        new ConfigType() { StereotypeName = "assignment" },
                        new ConfigType() { StereotypeName = "association" },
                        new ConfigType() { StereotypeName = "composition" },
                        new ConfigType() { StereotypeName = "flow" },
                        new ConfigType() { StereotypeName = "influence" },
                        new ConfigType() { StereotypeName = "realization" },
                        new ConfigType() { StereotypeName = "serving" },
                        new ConfigType() { StereotypeName = "triggering" }
                    }
                },
                ConceptKey = new ConfigProperty()
                {
                    ListConcatenate = new List<ConfigProperty>()
                    {
                        new ConfigProperty() { Constant = "id-" },
                        new ConfigProperty() { Attribute = "UUID" }
                    }
                },
                Content = new ConfigFilterElement()
                {
                    ListType = new List<ConfigType>()
                    {
                        new ConfigType() { TypeName = "BPDataObject" },
                        new ConfigType() { TypeName = "BPEventNode" },
                        new ConfigType() { TypeName = "BPGateway" },
                        new ConfigType() { TypeName = "BPTaskNode" }
                    }
                },
                ContentConcept = new ConfigFilterRelationship()
                {
                    ListRelationship = new List<ConfigRelationship>()
                    {
                        new ConfigRelationship() { View = "NULL", FilterType = new ConfigType() { TypeName = "MMCommentContainerAble" }, Next = new ConfigRelationship() { View = "RealizedConcept" } },
                        new ConfigRelationship() { View = "NULL", FilterType = new ConfigType() { TypeName = "BPResourceRoleAble" }, Next = new ConfigRelationship() { View = "ResourceAssigned" } },
                        new ConfigRelationship() { View = "NULL", FilterType = new ConfigType() { TypeName = "BPEventNode" }, Next = new ConfigRelationship() { View = "Resource", Next = new ConfigRelationship() { View = "Resource" } } },
                        new ConfigRelationship() { View = "NULL", FilterType = new ConfigType() { TypeName = "ELContainerAble" }, Next = new ConfigRelationship() { View = "ClientDependency", Next = new ConfigRelationship() { View = "Client" } } },
                        new ConfigRelationship() { View = "NULL", FilterType = new ConfigType() { TypeName = "ELNamedElement" }, Next = new ConfigRelationship() { View = "SupplierDependency", Next = new ConfigRelationship() { View = "Supplier" } } },
                        new ConfigRelationship() { View = "NULL", FilterType = new ConfigType() { TypeName = "BPDataObject" }, Next = new ConfigRelationship() { View = "DataStore", Next = new ConfigRelationship() { View = "ItemSubjectRef", Next = new ConfigRelationship() { View = "Classifier", Next = new ConfigRelationship() { View = "RealizedConcept" } } } } }
                    }
                },
                ProcessContent = new ConfigFilterRelationship()
                {
                    ListRelationship = new List<ConfigRelationship>()
                    {
                        new ConfigRelationship() { View = "OwnedElementTransitiveDown" }
                    }
                },
                ProcessProcess = new ConfigFilterRelationship()
                {
                    ListRelationship = new List<ConfigRelationship>()
                    {
                        new ConfigRelationship() { View = "RealizedConcept" }
                    }
                }
            };
            // Keys and titles come from the Name attribute, with three exceptions. OrgUnitKey and
            // RoleKey list the constant "_" before the UUID attribute, and UserKey uses EAddress.
            // Group and OrgUnit both filter BROrgUnit. ProcessOwner and ProcessCollaborator share
            // a ResourceRole step filtered to BPProcessResource and differ only in the final
            // Resource filter, BRPerson versus BROrgUnit. ProcessCompetence stops after that first
            // step.
            config.Competence = new ConfigCompetence()
            {
                CompetenceKey = new ConfigProperty() { Attribute = "Name" },
                CompetenceResource = new ConfigFilterRelationship() { ListRelationship = new List<ConfigRelationship>() { new ConfigRelationship() { View = "Resource" } } },
                CompetenceTitle = new ConfigProperty() { Attribute = "Name" },
                Group = new ConfigFilterElement() { ListType = new List<ConfigType>() { new ConfigType() { TypeName = "BROrgUnit" } } },
                GroupKey = new ConfigProperty() { Attribute = "Name" },
                OrgUnit = new ConfigFilterElement() { ListType = new List<ConfigType>() { new ConfigType() { TypeName = "BROrgUnit" } } },
                OrgUnitKey = new ConfigProperty() { ListConcatenate = new List<ConfigProperty>() { new ConfigProperty() { Constant = "_" }, new ConfigProperty() { Attribute = "UUID" } } },
                ProcessCollaborator = new ConfigFilterRelationship()
                {
                    ListRelationship = new List<ConfigRelationship>()
                    {
                        new ConfigRelationship() { View = "ResourceRole", FilterType = new ConfigType() { TypeName = "BPProcessResource" }, Next = new ConfigRelationship() { View = "Resource", FilterType = new ConfigType() { TypeName = "BROrgUnit" } } }
                    }
                },
                ProcessCompetence = new ConfigFilterRelationship()
                {
                    ListRelationship = new List<ConfigRelationship>()
                    {
                        new ConfigRelationship() { View = "ResourceRole", FilterType = new ConfigType() { TypeName = "BPProcessResource" } }
                    }
                },
                ProcessOwner = new ConfigFilterRelationship()
                {
                    ListRelationship = new List<ConfigRelationship>()
                    {
                        new ConfigRelationship() { View = "ResourceRole", FilterType = new ConfigType() { TypeName = "BPProcessResource" }, Next = new ConfigRelationship() { View = "Resource", FilterType = new ConfigType() { TypeName = "BRPerson" } } }
                    }
                },
                Role = new ConfigFilterElement() { ListType = new List<ConfigType>() { new ConfigType() { TypeName = "BRRole" } } },
                RoleKey = new ConfigProperty() { ListConcatenate = new List<ConfigProperty>() { new ConfigProperty() { Constant = "_" }, new ConfigProperty() { Attribute = "UUID" } } },
                User = new ConfigFilterElement() { ListType = new List<ConfigType>() { new ConfigType() { TypeName = "BRPerson" } } },
                UserKey = new ConfigProperty() { Attribute = "EAddress" }
            };
            // Descriptions come from Text "Description" rather than from an attribute. People are
            // identified by their EAddress attribute, reached through relationship views.
            // ResponsiblePerson and DeputyPerson take one hop; members take two,
            // MemberRelationship then TargetResource, and so do role users, PotentialPerson then
            // SourceResource. Transitions are Outgoing links filtered to BRResourceNamedRel. Their
            // ends are found through SourceResource and TargetResource, and their labels come from
            // Name and ReverseName.
            config.Org = new ConfigOrgStructure()
            {
                OrgUnit = new ConfigFilterElement() { ListType = new List<ConfigType>() { new ConfigType() { TypeName = "BROrgUnit" } } },
                OrgUnitParent = new ConfigFilterRelationship() { ListRelationship = new List<ConfigRelationship>() { new ConfigRelationship() { View = "DirectParentsInHierarchy" } } },
                OrgUnitRole = new ConfigFilterRelationship() { ListRelationship = new List<ConfigRelationship>() { new ConfigRelationship() { View = "RoleAssignments" } } },
                OrgUnitTransition = new ConfigFilterRelationship() { ListRelationship = new List<ConfigRelationship>() { new ConfigRelationship() { View = "Outgoing", FilterType = new ConfigType() { TypeName = "BRResourceNamedRel" } } } },
                OrgUnitName = new ConfigProperty() { Attribute = "Name" },
                OrgUnitDescription = new ConfigProperty() { Text = "Description" },
                OrgUnitIsExternal = new ConfigProperty() { Attribute = "IsExternal" },
                OrgUnitResponsible = new ConfigProperty() { Attribute = "EAddress", Relationship = new ConfigRelationship() { View = "ResponsiblePerson" } },
                OrgUnitDeputy = new ConfigProperty() { Attribute = "EAddress", Relationship = new ConfigRelationship() { View = "DeputyPerson" } },
                OrgUnitMember = new ConfigProperty() { Attribute = "EAddress", Relationship = new ConfigRelationship() { View = "MemberRelationship", Next = new ConfigRelationship() { View = "TargetResource" } } },
                Role = new ConfigFilterElement() { ListType = new List<ConfigType>() { new ConfigType() { TypeName = "BRRole" } } },
                RoleDescription = new ConfigProperty() { Text = "Description" },
                RoleIsExternal = new ConfigProperty() { Attribute = "IsExternal" },
                RoleName = new ConfigProperty() { Attribute = "Name" },
                RoleUser = new ConfigProperty() { Attribute = "EAddress", Relationship = new ConfigRelationship() { View = "PotentialPerson", Next = new ConfigRelationship() { View = "SourceResource" } } },
                TransitionSource = new ConfigFilterRelationship() { ListRelationship = new List<ConfigRelationship>() { new ConfigRelationship() { View = "SourceResource" } } },
                TransitionTarget = new ConfigFilterRelationship() { ListRelationship = new List<ConfigRelationship>() { new ConfigRelationship() { View = "TargetResource" } } },
                TransitionName = new ConfigProperty() { Attribute = "Name" },
                TransitionReverseName = new ConfigProperty() { Attribute = "ReverseName" }
            };
            // Each List table pairs a Bpanda code with an Innovator value and marks exactly one
            // entry with IsAnyValue. The pairs are not unique in both directions. In
            // ListEventFactor, Negligible and Low both give 1, Marginal and Medium give 2, and
            // Moderate and High give 3, so a Bpanda value of 2 matches two Innovator values.
            // SEMIANNUALLY pairs with Biannually. EventFactor concatenates the Extent of Damage
            // and Success Factor properties. EventControl reaches control measures through a
            // control objective along outgoing or incoming connections. Control stays null.
            config.Risk = new ConfigRiskManagement()
            {
                Chance = new ConfigFilterElement() { ListType = new List<ConfigType>() { new ConfigType() { StereotypeName = "chance" } } },
                Control = null,
                ControlDescription = new ConfigProperty() { Text = "Description" },
                ListControlEvalFrequency = new List<ConfigValueString>()
                {
                    new ConfigValueString() { Bpanda = "MONTHLY", Innovator = "Monthly" },
                    new ConfigValueString() { Bpanda = "QUARTERLY", Innovator = "Quarterly" },
                    new ConfigValueString() { Bpanda = "SEMIANNUALLY", Innovator = "Biannually" },
                    new ConfigValueString() { Bpanda = "ANNUALLY", Innovator = "Annually", IsAnyValue = true },
                    new ConfigValueString() { Bpanda = "BIENNIALLY", Innovator = "Biennially" }
                },
                ControlEvalFrequency = new ConfigProperty() { StereotypeProperty = "Review Frequency" },
                ControlFiling = new ConfigProperty() { StereotypeProperty = "Location of Proof" },
                ListControlFrequency = new List<ConfigValueString>()
                {
                    new ConfigValueString() { Bpanda = "EVENT_BASED", Innovator = "Event-based" },
                    new ConfigValueString() { Bpanda = "PERMANENT", Innovator = "Permanent" },
                    new ConfigValueString() { Bpanda = "DAILY", Innovator = "Daily" },
                    new ConfigValueString() { Bpanda = "WEEKLY", Innovator = "Weekly" },
                    new ConfigValueString() { Bpanda = "MONTHLY", Innovator = "Monthly" },
                    new ConfigValueString() { Bpanda = "QUARTERLY", Innovator = "Quarterly" },
                    new ConfigValueString() { Bpanda = "SEMIANNUALLY", Innovator = "Biannually" },
                    new ConfigValueString() { Bpanda = "ANNUALLY", Innovator = "Annually" },
                    new ConfigValueString() { Bpanda = "IF_NECESSARY", Innovator = "If necessary" },
                    new ConfigValueString() { Bpanda = "OPEN", Innovator = "Open", IsAnyValue = true }
                },
                ControlFrequency = new ConfigProperty() { StereotypeProperty = "Control Frequency" },
                ControlMechanism = new ConfigProperty() { StereotypeProperty = "Control Mechanism" },
                ListControlMechanism = new List<ConfigValueString>()
                {
                    new ConfigValueString() { Bpanda = "PRE", Innovator = "Upstream" },
                    new ConfigValueString() { Bpanda = "POST", Innovator = "Downstream" },
                    new ConfigValueString() { Bpanda = "PREPOST", Innovator = "UpstreamDownstream" },
                    new ConfigValueString() { Bpanda = "OPEN", Innovator = "Open", IsAnyValue = true }
                },
                ControlMode = new ConfigProperty() { StereotypeProperty = "Control Mode" },
                ListControlMode = new List<ConfigValueString>()
                {
                    new ConfigValueString() { Bpanda = "MANUAL", Innovator = "Manual" },
                    new ConfigValueString() { Bpanda = "AUTOMATIC", Innovator = "Automatic" },
                    new ConfigValueString() { Bpanda = "SEMIAUTOMATIC", Innovator = "Semiautomatic" },
                    new ConfigValueString() { Bpanda = "OPEN", Innovator = "Open", IsAnyValue = true }
                },
                ControlName = new ConfigProperty() { Attribute = "Name" },
                ControlResponsible = new ConfigFilterRelationship() { ListRelationship = new List<ConfigRelationship>() { new ConfigRelationship() { View = "IncomingConceptRealization", FilterType = new ConfigType() { StereotypeName = "isResponsible" }, Next = new ConfigRelationship() { View = "RealizingElement" } } } },
                ListEventCategory = new List<ConfigValueString>()
                {
                    new ConfigValueString() { Bpanda = "OPERATIONAL", Innovator = "Operational Risk" },
                    new ConfigValueString() { Bpanda = "FINANCIAL", Innovator = "Financial Risk" },
                    new ConfigValueString() { Bpanda = "IT", Innovator = "IT Risk" },
                    new ConfigValueString() { Bpanda = "PRIVACY", Innovator = "Privacy Protection" },
                    new ConfigValueString() { Bpanda = "COMPLIANCE", Innovator = "Compliance" },
                    new ConfigValueString() { Bpanda = "SAFETY", Innovator = "Safety at Work" },
                    new ConfigValueString() { Bpanda = "OTHER", Innovator = "Other" },
                    new ConfigValueString() { Bpanda = "UNSPECIFIED", Innovator = "(not categorized)", IsAnyValue = true }
                },
                EventCategory = new ConfigProperty() { StereotypeProperty = "Risk Category" },
                EventControl = new ConfigFilterRelationship()
                {
                    ListRelationship = new List<ConfigRelationship>()
                    {
                        new ConfigRelationship() { View = "OutgoingConnection", Next = new ConfigRelationship() { View = "TargetNode", FilterType = new ConfigType() { StereotypeName = "control objective" }, Next = new ConfigRelationship() { View = "IncomingConnection", Next = new ConfigRelationship() { View = "SourceNode", FilterType = new ConfigType() { StereotypeName = "control measure" } } } } },
                        new ConfigRelationship() { View = "IncomingConnection", Next = new ConfigRelationship() { View = "SourceNode", FilterType = new ConfigType() { StereotypeName = "control objective" }, Next = new ConfigRelationship() { View = "IncomingConnection", Next = new ConfigRelationship() { View = "SourceNode", FilterType = new ConfigType() { StereotypeName = "control measure" } } } } }
                    }
                },
                EventDescription = new ConfigProperty() { Text = "Description" },
                EventFactor = new ConfigProperty() { ListConcatenate = new List<ConfigProperty>() { new ConfigProperty() { StereotypeProperty = "Extent of Damage" }, new ConfigProperty() { StereotypeProperty = "Success Factor" } } },
                ListEventFactor = new List<ConfigValueInt>()
                {
                    new ConfigValueInt() { Bpanda = 0, Innovator = "Open", IsAnyValue = true },
                    new ConfigValueInt() { Bpanda = 1, Innovator = "Negligible" },
                    new ConfigValueInt() { Bpanda = 1, Innovator = "Low" },
                    new ConfigValueInt() { Bpanda = 2, Innovator = "Marginal" },
                    new ConfigValueInt() { Bpanda = 2, Innovator = "Medium" },
                    new ConfigValueInt() { Bpanda = 3, Innovator = "Moderate" },
                    new ConfigValueInt() { Bpanda = 3, Innovator = "High" },
                    new ConfigValueInt() { Bpanda = 4, Innovator = "Critical" },
                    new ConfigValueInt() { Bpanda = 5, Innovator = "Catastrophic" }
                },
                EventIdentifier = new ConfigFilterRelationship() { ListRelationship = new List<ConfigRelationship>() { new ConfigRelationship() { View = "IncomingConceptRealization", FilterType = new ConfigType() { StereotypeName = "identifies" }, Next = new ConfigRelationship() { View = "RealizingElement" } } } },
                EventImpact = new ConfigProperty() { StereotypeProperty = "Potential Impact" },
                EventIncidentRate = new ConfigProperty() { StereotypeProperty = "Incidence Rate" },
                ListEventIncidentRate = new List<ConfigValueInt>()
                {
                    new ConfigValueInt() { Bpanda = 0, Innovator = "Open", IsAnyValue = true },
                    new ConfigValueInt() { Bpanda = 1, Innovator = "Seldom" },
                    new ConfigValueInt() { Bpanda = 2, Innovator = "Occasional" },
                    new ConfigValueInt() { Bpanda = 3, Innovator = "Likely" }
                },
                EventName = new ConfigProperty() { Attribute = "Name" },
                EventRateNext = new ConfigProperty() { StereotypeProperty = "Rate Next" },
                EventRatedAt = new ConfigProperty() { StereotypeProperty = "Rated At" },
                EventResponsible = new ConfigFilterRelationship() { ListRelationship = new List<ConfigRelationship>() { new ConfigRelationship() { View = "IncomingConceptRealization", FilterType = new ConfigType() { StereotypeName = "isResponsible" }, Next = new ConfigRelationship() { View = "RealizingElement" } } } },
                Group = new ConfigFilterElement() { ListType = new List<ConfigType>() { new ConfigType() { TypeName = "BROrgUnit" } } },
                OrgUnit = new ConfigFilterElement() { ListType = new List<ConfigType>() { new ConfigType() { TypeName = "GCConcept" }, new ConfigType() { TypeName = "BROrgUnit" } } },
                Reference = new ConfigFilterElement() { ListType = new List<ConfigType>() { new ConfigType() { StereotypeName = "task" }, new ConfigType() { StereotypeName = "process" } } },
                ReferenceEvents = new ConfigFilterRelationship() { ListRelationship = new List<ConfigRelationship>() { new ConfigRelationship() { View = "OutgoingConceptRealization", FilterType = new ConfigType() { StereotypeName = "riskRealization" }, Next = new ConfigRelationship() { View = "Concept" } } } },
                Risk = new ConfigFilterElement() { ListType = new List<ConfigType>() { new ConfigType() { StereotypeName = "risk" } } },
                Role = new ConfigFilterElement() { ListType = new List<ConfigType>() { new ConfigType() { TypeName = "BRRole" } } },
                User = new ConfigFilterElement() { ListType = new List<ConfigType>() { new ConfigType() { TypeName = "BRPerson" } } }
            };
            // Evaluated at call time from the current login, so the single default role depends on
            // who is logged in when defaults are built. CreateConfigService never copies this into
            // a loaded configuration.
            config.Roles = new List<string>() { SOLNONEX.Innovator.ApplicationFramework.Public.Ino.Site.Login.RoleName };
            // Twelve stereotype property names, all prefixed BpandaImport_. A stored StereoProps
            // section, or a missing one, is not filled in from these by CreateConfigService.
            config.StereoProps = new ConfigStereoProps()
            {
                ImportDateStereoProp = "BpandaImport_ImportedAt",
                ImportNameStereoProp = "BpandaImport_ImportedBy",
                LinkStereoProp = "BpandaImport_Link",
                ReleaseDateStereoProp = "BpandaImport_PublishedAt",
                ReleaseNameStereoProp = "BpandaImport_PublishedBy",
                ResponsibleNameStereoProp = "BpandaImport_Responsible",
                RevisionStereoProp = "BpandaImport_Revision",
                ValidBeginStereoProp = "BpandaImport_ValidFrom",
                ValidEndStereoProp = "BpandaImport_ValidTo",
                VerifyDateStereoProp = "BpandaImport_ReviewedAt",
                VerifyNameStereoProp = "BpandaImport_ReviewedBy",
                VersionStereoProp = "BpandaImport_Version"
            };
            // The default turns UseUuid on, matching the UUID attribute used in the ArchiMate, org
            // unit and role keys built above.
            config.UseUuid = true;
            return config;
        }
    }
}
