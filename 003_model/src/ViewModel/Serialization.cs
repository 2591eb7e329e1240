/*
 * Saves the BPMN import settings and the list of file names to an XML config file for the current
 * model, and loads them back. SaveConfig builds a new ConfigFile in the shared _cfg field, adds
 * one child element under its root for each setting with the value in a "Value" attribute, and
 * writes the file. LoadConfig reads the file into _cfg and rebuilds a Configuration through the
 * Read helpers. Model elements are stored as text and found again in the model by id. Saved
 * template choices are matched against the factory's BPMN types, so only templates that still
 * exist are restored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.API.impl;
using SOLNONEX.Innovator.API.srv;
using SOLNONEX.Innovator.ApplicationFramework.Public;
using SOLNONEX.Innovator.Util;
using SOLNONEX.Innovator.Util.ConfigurationFile;
using SOLNONEX.Innovator.Plugins.BPMNImport.Config;
using SOLNONEX.Innovator.Plugins.BPMNImport.Model;
using SOLNONEX.Innovator.Plugins.BPMNImport.Public;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.ViewModel
{
    internal class Serialization
    {
        /// <summary>
        /// File name passed to ConfigFile.GetPath, which resolves the actual path against
        /// Ino.Model.
        /// </summary>
        private const string FILENAME = "BPMNImport.xml";

        private const string RENAME_EVENT_DEFINITION_KEY = "RenameEventDefinition";
        private const string USE_FLOW_NAME_AS_CONDITION_KEY = "UseFlowNameAsCondition";
        private const string REUSE_GLOBAL_ELEMENTS_KEY = "ReuseGlobalElements";
        private const string USE_AS_CALLED_PROCESS_KEY = "UseAsCalledProcess";
        private const string SUB_PROCESS_AS_TASK_KEY = "SubProcessAsTask";
        private const string SUB_PROCESS_ALWAYS_AS_TASK_KEY = "SubProcessAlwaysAsTask";
        private const string OPEN_DIAGRAM_KEY = "OpenDiagram";

        /// <summary>
        /// Key that SaveConfig never writes; LoadConfig reads it only as a fallback source for
        /// Container.
        /// </summary>
        private const string OWNER_KEY = "Owner";

        private const string FILENAMES_KEY = "Filenames";

        private const string SCALING_FACTOR_KEY = "ScalingFactor";

        private const string LOGIC_OVERWRITES_GRAPHIC_KEY = "LogicOverwritesGraphic";

        private const string AMBIGUOUS_TYPE_KEY = "AmbiguousType";
        private const string AMBIGUOUS_SUBTYPE_KEY = "AmbiguousSubtype";
        /// <summary>
        /// Key that SaveConfig never writes; LoadConfig uses it only to match templates by display
        /// name when a file contains these entries.
        /// </summary>
        private const string AMBIGUOUS_NAME_KEY = "AmbiguousName";
        private const string AMBIGUOUS_UUID_KEY = "AmbiguousUuid";

        private const string VALUE_KEY = "Value";
        private const string CREATE_CONTAINER_KEY = "CreateContainer";
        private const string FIXED_CONTAINER_KEY = "FixedContainer";
        private const string CREATE_EVENT_DEFINITION_KEY = "CreateEventDefinition";
        private const string CREATE_BUSINESS_OBJECT_KEY = "CreateBusinessObject";
        private const string USE_GLOBAL_STATE_KEY = "UseGlobalState";
        
        private const string CONTAINER_NAME_KEY = "ContainerName";
        private const string CONTAINER_OWNER_KEY = "ContainerOwner";
        private const string CONTAINER_TEMPLATE_KEY = "ContainerTemplate";

        private const string CONTAINER_KEY = "Container";
        
        /// <summary>
        /// Document being built or read; replaced on each SaveConfig and LoadConfig call, and every
        /// Create and Read helper works on its Root.
        /// </summary>
        private ConfigFile _cfg;

        /// <summary>
        /// Writes every setting plus the file names into a new document, dropping whatever _cfg
        /// held before, and writes it out.
        /// </summary>
        internal void SaveConfig(Configuration configuration, List<string> filenames)
        {
            _cfg = new ConfigFile();

            CreateBool(RENAME_EVENT_DEFINITION_KEY, configuration.RenameEventDefinition);
            CreateBool(USE_FLOW_NAME_AS_CONDITION_KEY, configuration.UseFlowNameAsCondition);
            CreateBool(REUSE_GLOBAL_ELEMENTS_KEY, configuration.ReuseGlobalElements);
            CreateBool(USE_AS_CALLED_PROCESS_KEY, configuration.UseAsCalledProcess);
            CreateBool(SUB_PROCESS_AS_TASK_KEY, configuration.SubProcessAsTask);
            CreateBool(SUB_PROCESS_ALWAYS_AS_TASK_KEY, configuration.SubProcessAlwaysAsTask);
            CreateBool(OPEN_DIAGRAM_KEY, configuration.OpenDiagram);
            CreateBool(CREATE_CONTAINER_KEY, configuration.CreateContainer);

            CreateBool(FIXED_CONTAINER_KEY, configuration.FixedContainer);
            CreateBool(CREATE_EVENT_DEFINITION_KEY, configuration.CreateEventDefinition);
            CreateBool(CREATE_BUSINESS_OBJECT_KEY, configuration.CreateBusinessObject);
            CreateBool(USE_GLOBAL_STATE_KEY, configuration.UseGlobalState);
            CreateBool(LOGIC_OVERWRITES_GRAPHIC_KEY, configuration.LogicOverwritesGraphic);

            // Null elements and strings are skipped, so on load their Configuration properties
            // keep their defaults.
            CreateElement(CONTAINER_KEY, configuration.Container);
            CreateElement(CONTAINER_OWNER_KEY, configuration.ContainerOwner);
            CreateElement(CONTAINER_TEMPLATE_KEY, configuration.ContainerTemplate);
            CreateString(CONTAINER_NAME_KEY, configuration.ContainerName);
            CreateDouble(SCALING_FACTOR_KEY, configuration.ScalingFactor);
            CreateStrings(FILENAMES_KEY, filenames);


            // The three lists are written in ListTemplate order, so LoadConfig can pair entries by
            // index. Display names are not written, so files saved here are matched by UUID on
            // load.
            CreateStrings(AMBIGUOUS_TYPE_KEY, configuration.ListTemplate.Select(x => x.Typename).ToList());
            CreateStrings(AMBIGUOUS_SUBTYPE_KEY, configuration.ListTemplate.Select(x => x.Subtype).ToList());
            CreateStrings(AMBIGUOUS_UUID_KEY, configuration.ListTemplate.Select(x => x.UuidCreateTemplate).ToList());

            try
            {
                // An IOException while resolving or writing the path is only logged, so the caller
                // gets no sign that saving failed.
                var configFilePath = ConfigFile.GetPath(FILENAME, Ino.Model, null);
                _cfg.Write(configFilePath);
            }
            catch (System.IO.IOException ex)
            {
                InternalDebug.Log.WritingIniFileErrorOut(FILENAME, ex);
            }
        }

        /// <summary>
        /// Returns defaults and an empty file list when the file has no root. Otherwise it reads
        /// each setting, and a missing key gives false, null or no entry.
        /// </summary>
        internal Tuple<Configuration, List<string>> LoadConfig(BPMNImportModelElementFactory factory)
        {
            var configFilePath = ConfigFile.GetPath(FILENAME, Ino.Model, null);
            _cfg = new ConfigFile(configFilePath);
            if (_cfg.Root == null)
            {
                return new Tuple<Configuration, List<string>>(new Configuration(), new List<string>());
            }

            var filenames = new List<string>();

            var configuration = new Configuration
            {
                RenameEventDefinition = ReadBool(RENAME_EVENT_DEFINITION_KEY),
                UseFlowNameAsCondition = ReadBool(USE_FLOW_NAME_AS_CONDITION_KEY),
                ReuseGlobalElements = ReadBool(REUSE_GLOBAL_ELEMENTS_KEY),
                UseAsCalledProcess = ReadBool(USE_AS_CALLED_PROCESS_KEY),
                SubProcessAsTask = ReadBool(SUB_PROCESS_AS_TASK_KEY),
                SubProcessAlwaysAsTask = ReadBool(SUB_PROCESS_ALWAYS_AS_TASK_KEY),
                OpenDiagram = ReadBool(OPEN_DIAGRAM_KEY),
                CreateContainer = ReadBool(CREATE_CONTAINER_KEY),
                FixedContainer = ReadBool(FIXED_CONTAINER_KEY),
                CreateEventDefinition = ReadBool(CREATE_EVENT_DEFINITION_KEY),
                CreateBusinessObject = ReadBool(CREATE_BUSINESS_OBJECT_KEY),
                UseGlobalState = ReadBool(USE_GLOBAL_STATE_KEY),
                LogicOverwritesGraphic = ReadBool(LOGIC_OVERWRITES_GRAPHIC_KEY),
                ContainerName = ReadString(CONTAINER_NAME_KEY)
            };

            // Owner is read first so that a Container entry read on the next step overrides it.
            // Owner fills Container only when no usable Container entry exists.
            if (ReadElement(OWNER_KEY) is MEHierarchyAble containerOwner)
            {
                configuration.Container = containerOwner;
            }
            if (ReadElement(CONTAINER_KEY) is MEHierarchyAble container)
            {
                configuration.Container = container;
            }
            if (ReadElement(CONTAINER_OWNER_KEY) is MEHierarchyAble containerOwner2)
            {
                configuration.ContainerOwner = containerOwner2;
            }
            if (ReadElement(CONTAINER_TEMPLATE_KEY) is MMCreateTemplate containerTemplate)
            {
                configuration.ContainerTemplate = containerTemplate;
            }
            // A missing or unparseable value reads as 0 and is raised to 100. The result is kept
            // within 100..300, so 350 becomes 300. The ArgumentException handler also falls back
            // to 100.
            try
            {
                configuration.ScalingFactor = ReadDouble(SCALING_FACTOR_KEY);
                if (configuration.ScalingFactor < 100)
                {
                    configuration.ScalingFactor = 100;
                }
                if (configuration.ScalingFactor > 300)
                {
                    configuration.ScalingFactor = 300;
                }
            }
            catch (ArgumentException)
            {
                configuration.ScalingFactor = 100;
            }

            filenames.AddRange(ReadStrings(FILENAMES_KEY));

            // These lists hold one entry per saved template, in document order, and are paired by
            // index.
            var types = ReadStrings(AMBIGUOUS_TYPE_KEY);
            var subtypes = ReadStrings(AMBIGUOUS_SUBTYPE_KEY);
            var names = ReadStrings(AMBIGUOUS_NAME_KEY);
            var uuids = ReadStrings(AMBIGUOUS_UUID_KEY);

            // Whatever ListTemplate held from the Configuration constructor is dropped, so only
            // matched templates remain.
            configuration.ListTemplate.Clear();
            // Name matching takes priority when the file has as many name entries as type entries.
            // Otherwise the UUID branch runs when the UUID count matches. If neither count
            // matches, no templates are restored.
            if (types.Any() && types.Count == names.Count)
            {
                var typesList = factory.GetBpmnTypes();
                for (var index = 0; index < types.Count; index++)
                {
                    // Candidates are the BPMN types whose element type name equals the stored type
                    // name.
                    var first = typesList.Where(x => string.Equals(types[index], x.ElementType.Name)).ToList();
                    // Narrows the candidates to the stored subtype when one matches it as text,
                    // for example a stored "2" keeps only candidates whose SubType is 2. Otherwise
                    // it falls back to candidates with subtype NONE, and if there are none it
                    // keeps all candidates.
                    if (first.Any(x => string.Equals(subtypes[index], x.SubType.ToString())))
                    {
                        first = first.Where(x => string.Equals(subtypes[index], x.SubType.ToString())).ToList();
                    }
                    else if (first.Any(x => (x.SubType) == (int) BpmnSubType.NONE))
                    {
                        first = first.Where(x => Equals((int?) BpmnSubType.NONE, x?.SubType)).ToList();
                    }

                    // The first create template across the remaining candidates whose display name
                    // equals the stored name. An entry with no match is dropped without an error.
                    var item = first.SelectMany(x => x.ListCreateTemplate).FirstOrDefault(x => string.Equals(x.DisplayName, names[index]));
                    if (item != null)
                    {
                        // UUID and display name come from the matched template, not the file, so
                        // the restored entry reflects the current model.
                        var configurationTemplate = new ConfigurationTemplate
                        {
                            Typename = types[index],
                            Subtype = subtypes[index],
                            UuidCreateTemplate = item.Uuid,
                            DisplayName = item.DisplayName
                        };
                        configuration.ListTemplate.Add(configurationTemplate);
                    }
                }
            }
            else if (types.Any() && types.Count == uuids.Count)
            {
                // Same type and subtype narrowing as the name branch; only the final match uses
                // the stored UUID.
                var typesList = factory.GetBpmnTypes();
                for (var index = 0; index < types.Count; index++)
                {
                    var first = typesList.Where(x => string.Equals(types[index], x.ElementType.Name)).ToList();
                    if (first.Any(x => string.Equals(subtypes[index], x.SubType.ToString())))
                    {
                        first = first.Where(x => string.Equals(subtypes[index], x.SubType.ToString())).ToList();
                    }
                    else if (first.Any(x => (x.SubType) == (int) BpmnSubType.NONE))
                    {
                        first = first.Where(x => Equals((int?) BpmnSubType.NONE, x?.SubType)).ToList();
                    }

                    // Matches the create template by UUID; an entry whose UUID is no longer
                    // offered is dropped.
                    var item = first.SelectMany(x => x.ListCreateTemplate).FirstOrDefault(x => string.Equals(x.Uuid, uuids[index]));
                    if (item != null)
                    {
                        var configurationTemplate = new ConfigurationTemplate
                        {
                            Typename = types[index],
                            Subtype = subtypes[index],
                            UuidCreateTemplate = item.Uuid,
                            DisplayName = item.DisplayName
                        };
                        configuration.ListTemplate.Add(configurationTemplate);
                    }
                }
            }

            return new Tuple<Configuration, List<string>>(configuration, filenames);
        }

        /// <summary>
        /// Adds a new child element under the root each time it is called. Uniqueness of keys
        /// depends on each key being written once per save.
        /// </summary>
        private void CreateBool(string key, bool value)
        {
            XmlHelper.CreateXmlAttribute(XmlHelper.CreateXmlElement(_cfg.Root, key), VALUE_KEY, value);
        }

        private void CreateDouble(string key, double value)
        {
            XmlHelper.CreateXmlAttribute(XmlHelper.CreateXmlElement(_cfg.Root, key), VALUE_KEY, value);
        }

        /// <summary>
        /// Stores the element's ToString text. ReadElement later expects it as a K_VOCL name and a
        /// numeric id separated by a space.
        /// </summary>
        private void CreateElement(string key, ELElement value)
        {
            if (value == null)
            {
                return;
            }

            XmlHelper.CreateXmlAttribute(XmlHelper.CreateXmlElement(_cfg.Root, key), VALUE_KEY, value.ToString());
        }

        private void CreateString(string key, string value)
        {
            if (value == null)
            {
                return;
            }

            XmlHelper.CreateXmlAttribute(XmlHelper.CreateXmlElement(_cfg.Root, key), VALUE_KEY, value);
        }

        /// <summary>
        /// Writes one element per value, all with the same tag, so ReadStrings can collect them
        /// back in order. Null or empty lists write nothing.
        /// </summary>
        private void CreateStrings(string key, List<string> values)
        {
            if (values == null)
            {
                return;
            }

            if (!values.Any())
            {
                return;
            }

            foreach (var value in values)
            {
                XmlHelper.CreateXmlAttribute(XmlHelper.CreateXmlElement(_cfg.Root, key), VALUE_KEY, value);
            }
        }

        /// <summary>
        /// GetElementsByTagName searches all descendants of the root, so the first matching element
        /// in document order wins. Its first attribute is taken as the value.
        /// </summary>
        private string ReadString(string key)
        {
            XmlNodeList list = _cfg.Root.GetElementsByTagName(key);
            if (list.Count > 0 && list[0].Attributes != null && list[0].Attributes.Count > 0 && list[0].Attributes.Count > 0)
            {
                return list[0].Attributes[0].Value;
            }

            return null;
        }
        
        /// <summary>
        /// Collects the first attribute of every element with this tag, so repeated keys written by
        /// CreateStrings come back as a list. Elements without attributes are skipped.
        /// </summary>
        private List<string> ReadStrings(string key)
        {
            var values = new List<string>();
            var list = _cfg.Root.GetElementsByTagName(key);
            foreach (var node in list)
            {
                if (node is XmlElement element && element.Attributes.Count != 0)
                {
                    values.Add(element.Attributes[0].Value);
                }
            }

            return values;
        }

        /// <summary>
        /// Only the exact text "true" yields true. Any other text, such as "True", or a missing key
        /// gives false.
        /// </summary>
        private bool ReadBool(string key)
        {
            XmlNodeList list = _cfg.Root.GetElementsByTagName(key);
            return list.Count > 0 && list[0].Attributes != null && list[0].Attributes.Count > 0 && list[0].Attributes.Count > 0 && list[0].Attributes[0].Value.Equals("true");
        }

        /// <summary>
        /// A failed parse leaves result at 0, the same value returned for a missing key. LoadConfig
        /// treats both as 100.
        /// </summary>
        private double ReadDouble(string key)
        {
            XmlNodeList list = _cfg.Root.GetElementsByTagName(key);
            if (list.Count > 0 && list[0].Attributes != null && list[0].Attributes.Count > 0 && list[0].Attributes.Count > 0)
            {
                double.TryParse(list[0].Attributes[0].Value, out var result);
                return result;
            }

            return 0;
        }

        /// <summary>
        /// Returns null for a missing attribute, a value with fewer than two space-separated
        /// tokens, or a non-numeric id.
        /// </summary>
        private ELElement ReadElement(string key)
        {
            XmlNodeList list = _cfg.Root.GetElementsByTagName(key);
            if (list.Count <= 0 || list[0].Attributes == null || list[0].Attributes.Count <= 0 ||
                list[0].Attributes.Count <= 0)
            {
                return null;
            }

            var items = list[0].Attributes[0].Value.Split(' ');
            if (items.Length <= 1)
            {
                return null;
            }

            var vocl = items[0];
            if (!int.TryParse(items[1], out var id))
            {
                return null;
            }

            // The first token must be the name of a K_VOCL member, because Enum.Parse throws for
            // any other text. The enum value is then mapped to a model type.
            var type = M2TypeHelper.GetTypeOf((K_VOCL)Enum.Parse(typeof(K_VOCL), vocl));
            if (type == null)
            {
                return null;
            }

            // Looks up the element of that type by its numeric id in the current model. The caller
            // checks its kind with a type pattern before using it.
            return ADModelHelper.GetFindElementById(Ino.Model, type, id);
        }
    }
}
