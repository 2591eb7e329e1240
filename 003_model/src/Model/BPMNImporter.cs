/*
 * Imports BPMN XML files into a container of the model. Import gives the factory the configuration
 * and a new wizard logger, then resolves or creates the target container. For each file it resets
 * the factory and reads the XML tree recursively into elements below a root built for the import.
 * It then converts that tree into model elements in a fixed sequence of passes. The elements
 * created across all files are logged once. Then the PostImport event fires and the factory prints
 * its result, which happens even when no container was found.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;
using SOLNONEX.Innovator.Plugins.BPMNImport.Logging;
using SOLNONEX.Innovator.Plugins.BPMNImport.Public;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    /// <summary>
    /// Reads BPMN files and drives the import of their elements into the model
    /// </summary>
    internal class BPMNImporter
    {
        /// <summary>
        /// Raised after each import
        /// </summary>
        public static event Action PostImport;

        /// <summary>
        /// Holds the configuration, the logger and the elements read so far; the importer only
        /// sequences the calls on it.
        /// </summary>
        private readonly BPMNImportModelElementFactory _factory;

        internal BPMNImporter(BPMNImportModelElementFactory factory)
        {
            _factory = factory;
        }

        /// <summary>
        /// Imports the files into the target of the configuration and shows the result
        /// </summary>
        internal void Import(Configuration model, List<string> filenames)
        {
            // The factory always takes this configuration and a new logger, so messages of an
            // earlier import are not carried over; the configuration gets this factory only if it
            // has none yet.
            _factory.Model = model;
            model.Factory ??= _factory;
            _factory.Logger = new InoWizardLogger();

            var container = GetContainer(model);
            if (container != null)
            {
                var created = new List<ELElement>();
                foreach (var filename in filenames)
                {
                    // Init and ConfigureTypes are called again before each file, while the created
                    // list keeps the results of all files.
                    _factory.Init();
                    _factory.ConfigureTypes();
                    _factory.Logger.SetCurrentFilename(filename);
                    created.AddRange(ImportFile(filename, container));
                }
                // The container itself is left out, and elements returned by more than one pass or
                // file are counted once before they are logged.
                _factory.LogElements(created.Where(x => !Equals(x, container)).Distinct().ToList());
            }

            // Also reached when GetContainer returned null, so listeners run and the log, then
            // holding the container error, is still printed.
            PostImport?.Invoke();
            _factory.Print();
        }

        /// <summary>
        /// Returns the configured container, or a new package created under the container owner; on
        /// each failure it logs an error and returns null, and Import then reads no file.
        /// </summary>
        private ELContainerAble GetContainer(Configuration model)
        {
            if (!model.CreateContainer)
            {
                if (model.Container is ELContainerAble container)
                    return container;
                _factory.LogError(null, NlsBPMNImport.ErrNoContainer);
                return null;
            }

            if (model.ContainerOwner == null)
            {
                _factory.LogError(null, NlsBPMNImport.ErrNoContainerOwner);
                return null;
            }
            try
            {
                // Any exception from creating the package is caught and logged with the owner as
                // context.
                var newContainer = MEPackageHelper.Create(model.ContainerOwner.Context, model.ContainerTemplate, model.ContainerOwner);
                newContainer.Name = model.ContainerName;
                return newContainer;
            }
            catch (Exception e)
            {
                _factory.LogError(model.ContainerOwner, NlsBPMNImport.ErrCannotCreateContainer + " " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Returns the elements created from one file, possibly none; a missing, unreadable or
        /// malformed file, or a root that is not a BPMN definitions element, yields only a logged
        /// message.
        /// </summary>
        private List<ELElement> ImportFile(string filename, ELContainerAble container)
        {
            var result = new List<ELElement>();
            // The root is built before the file is opened, so it exists even when reading fails.
            var root = _factory.BuildModelElement(BPMNSchema.BPMNImportContainer.Name, Namespace.BPMN.URI,
                Namespace.BPMN.Prefix, container, new List<XmlProperty>());
            try
            {
                // Whitespace and comments are skipped, so ReadElement sees only elements, text and
                // CDATA; a DTD is ignored, not processed.
                using var reader = XmlReader.Create(filename, new XmlReaderSettings { IgnoreWhitespace = true, IgnoreComments = true, DtdProcessing = DtdProcessing.Ignore });
                reader.MoveToContent();
                // Both the local name and the namespace URI must match, so a definitions element
                // in another namespace is rejected.
                if (!BPMNSchema.BPMNDefinitions.Name.Equals(reader.LocalName) || !Namespace.BPMN.URI.Equals(reader.NamespaceURI))
                {
                    _factory.LogError(null, string.Format(NlsBPMNImport.BPMNElementNotImported, reader.Name));
                    return result;
                }
                ReadElement(reader, root);
            }
            catch (FileNotFoundException)
            {
                _factory.LogError(null, string.Format(NlsBPMNImport.ErrFileNotFound, filename));
                return result;
            }
            catch (Exception e) when (e is IOException || e is XmlException || e is UnauthorizedAccessException)
            {
                _factory.LogFatal(null, e);
                return result;
            }

            try
            {
                // The passes run in this order: repair children, let the graphic overwrite the
                // logic unless the configuration says otherwise, create elements, prepare
                // properties, create flows, set properties, update and finish the layout.
                _factory.RepairChildren();
                if (!_factory.Model.LogicOverwritesGraphic)
                    root.GraphicOverwritesLogic(_factory);
                result.AddRange(root.ToModel(_factory, container).OfType<ELElement>());
                root.PreSetProps(_factory);
                root.FlowsToModel(_factory, container);
                root.SetProps(_factory);
                root.UpdateLayout(_factory);
                result.AddRange(root.PostLayout(_factory).OfType<ELElement>());
                result.AddRange(root.GetNewElements());
            }
            catch (BPMNImportException)
            {
                // fatal, logged already
            }
            // After a BPMNImportException the elements gathered by the passes before it are still
            // returned.
            return result;
        }

        /// <summary>
        /// Builds the model element of the element at the reader with its attributes, then its children and its text
        /// </summary>
        private void ReadElement(XmlReader reader, object parent)
        {
            // Name, namespace, prefix and emptiness are taken now, because the reader moves onto
            // the attributes next.
            var elementTag = reader.LocalName;
            var nsUri = reader.NamespaceURI;
            var nsPrefix = reader.Prefix;
            var isEmpty = reader.IsEmptyElement;
            var lProperties = new List<XmlProperty>();
            if (reader.MoveToFirstAttribute())
            {
                do
                {
                    // Namespace declarations are not passed on as properties.
                    if (Namespace.XMLNS.URI.Equals(reader.NamespaceURI))
                        continue;
                    // an attribute without prefix belongs to its element's namespace
                    var attributeNs = string.IsNullOrEmpty(reader.Prefix) ? nsUri : reader.NamespaceURI;
                    lProperties.Add(new XmlProperty(reader.LocalName, attributeNs, reader.Prefix, reader.Value));
                } while (reader.MoveToNextAttribute());
                // Moves back to the element so the following Read continues after it.
                reader.MoveToElement();
            }

            var me = _factory.BuildModelElement(elementTag, nsUri, nsPrefix, parent, lProperties);
            // An empty element such as <task/> has no end tag, so the loop below would read on
            // into the parent's content.
            if (isEmpty)
                return;

            var text = new StringBuilder();
            // Each child element recurses with the new element as parent; text and CDATA parts are
            // joined and set once, trimmed, at this element's end tag. Other node kinds are passed
            // over.
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        ReadElement(reader, me);
                        break;
                    case XmlNodeType.Text:
                    case XmlNodeType.CDATA:
                        text.Append(reader.Value);
                        break;
                    case XmlNodeType.EndElement:
                        // If BuildModelElement returned null, the text is dropped, while the
                        // children were still read with null as parent.
                        if (text.Length > 0)
                            me?.SetText(text.ToString().Trim());
                        return;
                }
            }
        }
    }
}
