/*
 * Exports a selection of model elements to BPMN 2.0 XML files, and checks such files against
 * embedded XSD schemas. Export clears the shared Cache and element factory, splits the selection
 * into root sets with DetermineRoots, and runs CreateDocument, ExportRoot and WriteDocument on
 * each set in that order. ExportRoot rebuilds the BPMN model elements through FillElements and
 * writes the semantic XML, then the diagram XML. In process-only mode it also rewrites the diagram
 * planes so that each plane maps to one process. The static Mode is assigned by Export and
 * FillElements and read by the other steps, so every instance shares it.
 */
using SOLNONEX.Innovator.API.icw2arch2;
using SOLNONEX.Innovator.API.icw2bc;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2bpdia;
using SOLNONEX.Innovator.API.icw2class;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.API.icw2nls;
using SOLNONEX.Innovator.API.icw2pres;
using SOLNONEX.Innovator.API.srv.excellence;
using SOLNONEX.Innovator.Nls.Public;
using SOLNONEX.Innovator.Plugins.BPMNExport.Extensions;
using SOLNONEX.Innovator.Plugins.BPMNExport.Public;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;
using SOLNONEX.Innovator.Util.Public;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model
{
    public partial class BPMNDefinitions
    {
        /// <summary>
        /// Plain copy of one XmlAttribute's prefix, local name, namespace and value. WriteDocument
        /// needs these copies because it strips every attribute from the root before re-creating
        /// them in sorted order. ToString renders namespace, "::", local name, "=" and value.
        /// </summary>
        private class XmlAttributePrivate
        {
            public string Prefix { get; set; }
            public string LocalName { get; set; }
            public string NamespaceURI { get; set; }
            public string Value { get; set; }

            public override string ToString()
            {
                return NamespaceURI + "::" + LocalName + "=" + Value;
            }
        }

        /// <summary>
        /// Static, so one export mode is shared by every instance and every call. Export and
        /// FillElements assign it, and DetermineRoots, ExportRoot, CreateDocument and WriteDocument
        /// read it, so those methods depend on it having been set first.
        /// </summary>
        public static ExportMode Mode;
        /// <summary>
        /// Holds both extension lists; the two properties below forward to it. ExportRoot passes it
        /// to each element's ToXml and ToDiaXml.
        /// </summary>
        private readonly ExtensionHandler _handler;

        /// <summary>
        /// Reads and replaces the list kept inside _handler; CreateDocument declares the namespace
        /// of every entry on the root element.
        /// </summary>
        public List<IBpmnExtension> Extensions
        {
            get => _handler.Extensions;
            set => _handler.Extensions = value;
        }
        /// <summary>
        /// Same for version-two extensions; an entry whose GetNamespace returns null adds no
        /// declaration.
        /// </summary>
        public List<IBpmnExtensionV2> ExtensionsV2
        {
            get => _handler.ExtensionsV2;
            set => _handler.ExtensionsV2 = value;
        }

        /// <summary>
        ///     Constructor
        /// </summary>
        public BPMNDefinitions()
        {
            // The handler must exist before the property setters below run, because they write
            // straight into it. The empty lists let CreateDocument iterate when no extensions were
            // added.
            _handler = new ExtensionHandler();
            ExtensionsV2 = new List<IBpmnExtensionV2>();
            Extensions = new List<IBpmnExtension>();
        }

        /// <summary>
        ///     Exports BPMN xml
        /// </summary>
        /// <param name="selection">selected elements to export</param>
        /// <param name="fileName"></param>
        /// <param name="exportMode"></param>
        /// <returns>list of exported file names</returns>
        public List<string> Export(ElementSet selection, string fileName, ExportMode exportMode)
        {
            IBPMNLoggerInterface logger = BPMNLogger.Instance;
            var methodeName = $"{nameof(BPMNDefinitions)}:{nameof(Export)} ";
            logger.LogInfo(methodeName + selection?.Count + " " + fileName);

            var listFileNames = new List<string>();
            try
            {
                // The cache is cleared and refilled from the selection, wrapped in a one-element
                // list, before the empty check; on a null or empty selection the finally block
                // clears it again.
                Cache.Instance.Clear();
                Cache.Instance.Fill(new List<ElementSet> { selection });
                // A null or empty selection shows a message box and returns an empty list without
                // writing any file.
                if (selection == null || selection.Count == 0)
                {
                    MessageBox.Show("Nothing selected");
                    return listFileNames;
                }

                // Log and element factory start empty for each export, so entries from an earlier
                // run do not show up in this one.
                BPMNLogger.Instance.ClearAll();
                BPMNModelElementFactory.Clear();
                Mode = exportMode;
                // With OneFilePerDiagram off this is one set holding the whole selection;
                // otherwise it is one set per diagram or per process, as built by DetermineRoots.
                var listRoots = DetermineRoots(selection);

                //File handling
                var directory = Path.GetDirectoryName(fileName) ?? Path.GetTempPath();
                var extension = Path.GetExtension(fileName);
                var pathWithFileName = fileName;

                BPMNLogger.Instance.LogInfo(methodeName + listRoots.Count + " " + pathWithFileName);

                // When there is a single root set, its document goes to fileName itself. With
                // several sets in per-diagram mode, each set gets "_" + element name + the
                // original extension, placed in fileName's directory (the temp folder when
                // GetDirectoryName yields null). Example: "C:\out\a.bpmn" with a diagram named
                // "Order" gives "C:\out\_Order.bpmn".
                foreach (var rootOfDocument in listRoots)
                {
                    //create document
                    if (exportMode.OneFilePerDiagram && listRoots.Count > 1)
                    {
                        if (exportMode.OnlyProcess)
                        {
                            // In process-only mode DetermineRoots puts the process first in each
                            // set, so the file is named after the process. A set whose first entry
                            // is not ELUUIDAble is skipped and produces no file.
                            if (!(rootOfDocument.FirstOrDefault() is ELUUIDAble firstelement))
                            {
                                continue;
                            }

                            var nameProcess = Cache.Instance.Get(firstelement, K_CW2.F_NAME);
                            pathWithFileName =
                                Path.Combine(
                                    directory, "_" + nameProcess + extension);
                        }
                        else
                        {
                            // Otherwise the diagram is added last to each set, so the file takes
                            // the diagram's name; a set whose last entry is not ELUUIDAble is
                            // skipped.
                            if (!(rootOfDocument.LastOrDefault() is ELUUIDAble lastelement))
                            {
                                continue;
                            }

                            var nameProcess = Cache.Instance.Get(lastelement, K_CW2.F_NAME);
                            pathWithFileName =
                                Path.Combine(
                                    directory, "_" + nameProcess + extension);
                        }
                    }

                    // The order matters. CreateDocument registers the code-page provider and
                    // appends the root element, ExportRoot fills that root, and WriteDocument
                    // reorders its attributes and saves it. Each document is written before the
                    // next set is processed.
                    XmlDocument doc = CreateDocument(rootOfDocument);
                    BPMNLogger.Instance.LogInfo(methodeName + rootOfDocument.Count + " " + pathWithFileName);
                    //Do exporting of elements
                    ExportRoot(doc, rootOfDocument);
                    //write document
                    WriteDocument(doc, pathWithFileName);
                    listFileNames.Add(pathWithFileName);
                }
            }
            finally
            {
                // This also runs when an export step throws, which leaves factory and cache empty;
                // the list of file names is returned only when no exception escapes.
                BPMNModelElementFactory.Clear();
                Cache.Instance.Clear();
                BPMNLogger.Instance.LogInfo(methodeName + $"finished {listFileNames.Count}");
            }

            return listFileNames;
        }

        /// <summary>
        ///     Validates the passed file and call handler if BPMN elements are invalid.
        /// </summary>
        /// <param name="file"></param>
        /// <param name="handler"></param>
        public void Validate(string file, ValidationEventHandler handler)
        {
            // Without a handler nothing could receive results, so the file is not read at all.
            if (handler == null)
            {
                return;
            }

            var asm = typeof(BPMNDefinitions).Assembly;
            Stream stream1 =
                asm.GetManifestResourceStream("SOLNONEX.Innovator.Plugins.BPMNExport.Model.BPMN20.xsd");
            Stream stream2 =
                asm.GetManifestResourceStream("SOLNONEX.Innovator.Plugins.BPMNExport.Model.BPMNDI.xsd");
            Stream stream3 = asm.GetManifestResourceStream("SOLNONEX.Innovator.Plugins.BPMNExport.Model.DI.xsd");
            Stream stream4 = asm.GetManifestResourceStream("SOLNONEX.Innovator.Plugins.BPMNExport.Model.DC.xsd");
            Stream stream5 =
                asm.GetManifestResourceStream("SOLNONEX.Innovator.Plugins.BPMNExport.Extensions.ino.xsd");
            Stream stream6 =
                asm.GetManifestResourceStream("SOLNONEX.Innovator.Plugins.BPMNExport.Extensions.SMARTFACT.xsd");

            // If any of the six embedded schemas cannot be found, the method returns without
            // reading the file, and the handler is never called.
            if (stream1 == null)
            {
                return;
            }

            if (stream2 == null)
            {
                return;
            }

            if (stream3 == null)
            {
                return;
            }

            if (stream4 == null)
            {
                return;
            }

            if (stream5 == null)
            {
                return;
            }

            if (stream6 == null)
            {
                return;
            }

            // Each schema is registered under the namespace URI it describes. As a result,
            // elements in the INO and BPANDA extension namespaces are checked along with the BPMN,
            // BPMNDI, DI and DC parts.
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.Schemas.Add(Namespace.DC.URI, XmlReader.Create(stream4));
            settings.Schemas.Add(Namespace.DI.URI, XmlReader.Create(stream3));
            settings.Schemas.Add(Namespace.BPMNDI.URI, XmlReader.Create(stream2));
            settings.Schemas.Add(Namespace.BPMN.URI, XmlReader.Create(stream1));
            settings.Schemas.Add(Namespace.INO.URI, XmlReader.Create(stream5));
            settings.Schemas.Add(Namespace.BPANDA.URI, XmlReader.Create(stream6));
            // Schema validation with warnings enabled: both errors and warnings reach the handler,
            // each event carrying its own severity.
            settings.ValidationType = ValidationType.Schema;
            settings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
            settings.ValidationEventHandler += handler;

            // Reading to the end is what drives validation. Nothing is returned; results arrive
            // only through the handler.
            var reader = XmlReader.Create(file, settings);
            // An XmlException for a malformed file ends reading quietly, so only the events raised
            // before that point are reported.
            try
            {
                while (reader.Read()) ;
            }
            catch (XmlException)
            {
            }
        }

        /// <summary>
        /// Turns the selection into the element sets that are exported as separate documents. With
        /// OneFilePerDiagram off the result is just the selection itself as one set.
        /// </summary>
        private List<ElementSet> DetermineRoots(ElementSet selection)
        {
            List<ElementSet> rootResult = new List<ElementSet>();
            if (Mode.OneFilePerDiagram == false)
            {
                rootResult.Add(selection);
            }
            else
            {
                // Per-diagram mode starts from the selected diagrams and processes, then adds
                // every process found in the surroundings (F_SURROUNDINGS) of a selected diagram.
                List<BPDia> firstDiagrams = selection.OfType<BPDia>().ToList();
                List<BPProcess> processes = selection.OfType<BPProcess>().ToList();
                List<BPProcess> allProcessed = new List<BPProcess>();
                allProcessed.AddRange(processes);

                List<BPDia> allDiagrams = new List<BPDia>();
                allDiagrams.AddRange(firstDiagrams);

                foreach (var dia in allDiagrams)
                {
                    //maybe process in diagram 
                    foreach (ELElement currElement in Cache.Instance.GetList(dia, K_VW2.F_SURROUNDINGS))
                    {
                        if (currElement is BPProcess bpProcess)
                        {
                            allProcessed.Add(bpProcess);
                        }
                    }
                }

                // A process that is both selected and found in a selected diagram would otherwise
                // appear twice.
                allProcessed = allProcessed.Distinct().ToList();

                // Collects processes none of whose diagrams (F_DIA) is among the selected
                // diagrams. For these, the diagram reached through the process's view node
                // (F_HEIR_N, then F_EL) is added, so a process selected on its own still brings in
                // a diagram.
                var processWithsommon = new List<BPProcess>();
                foreach (var p in allProcessed)
                {
                    var ls = Cache.Instance.GetList(p, K_VW2.F_DIA);
                    if (!ls.Intersect(firstDiagrams).Any())
                    {
                        processWithsommon.Add(p);
                    }
                }

                foreach (var p in processWithsommon)
                {
                    var bpdiaProcessViewNode = Cache.Instance.GetElement(p, K_VW2.F_HEIR_N) as BPDiaProcessViewNode;
                    var bpDia = Cache.Instance.GetElement(bpdiaProcessViewNode, K_VW2.F_EL) as BPDia;
                    if (bpdiaProcessViewNode != null && !allDiagrams.Contains(bpDia))
                    {
                        allDiagrams.Add(bpDia);
                    }
                }

                allDiagrams = allDiagrams.Distinct().ToList();

                // Process-only: one set per process, holding the process and then its diagram. A
                // process whose view-node diagram is not in allDiagrams yields no set, and so no
                // file.
                if (Mode.OneFilePerDiagram && Mode.OnlyProcess)
                {
                    foreach (var process in allProcessed)
                    {
                        var bpdiaProcessViewNode = Cache.Instance.GetElement(process, K_VW2.F_HEIR_N) as BPDiaProcessViewNode;
                        var bpDia = Cache.Instance.GetElement(bpdiaProcessViewNode, K_VW2.F_EL) as BPDia;
                        if (bpDia != null && allDiagrams.Contains(bpDia))
                        {
                            ElementSet elementSet = new ElementSet();
                            elementSet.Add(process);
                            elementSet.Add(bpDia);
                            rootResult.Add(elementSet);
                        }
                    }
                }
                else
                {
                    // Otherwise there is one set per diagram: the processes from its surroundings,
                    // then the diagram itself last. Export relies on that position when naming
                    // files.
                    foreach (var bpDia in allDiagrams)
                    {
                        ElementSet elementSet = new ElementSet();
                        foreach (var currProcess in Cache.Instance.GetList(bpDia, K_VW2.F_SURROUNDINGS).OfType<BPProcess>())
                        {
                            if (Mode.OnlyProcess)
                            {
                                if (allProcessed.Contains(currProcess) && !elementSet.Any())
                                {
                                    elementSet.Add(currProcess);
                                }
                            }
                            else
                            {
                                elementSet.Add(currProcess);
                            }
                        }
                        elementSet.Add(bpDia);
                        rootResult.Add(elementSet);
                    }
                }
            }

            return rootResult;
        }

        /// <summary>
        ///     Exports the model elements in given ElementSet
        /// </summary>
        /// <param name="doc">XmlDocument containing the result</param>
        /// <param name="root">root element</param>
        private void ExportRoot(XmlDocument doc, ElementSet root)
        {
            //create element
            BPMNDefinitions bpmnDefinitions = this;
            // root1 is the definitions element appended by CreateDocument. FillElements rebuilds
            // the factory from this root set only, so each document holds only the elements
            // derived from its own set.
            XmlElement root1 = doc.DocumentElement;
            FillElements(root, Mode);

            //determine roots
            List<BPMNModelElement> listOfAllTopLevelElements = BPMNModelElementFactory.GetTopLevelElements();

            //do transform to schema
            foreach (BPMNModelElement currentBpmnElement in listOfAllTopLevelElements)
            {
                // In process-only mode the semantic part leaves out collaborations, message flows,
                // partners, and processes whose model object (MOh) is not in this root set.
                if (Mode.OnlyProcess)
                {
                    if (currentBpmnElement is BPMNCollaboration || currentBpmnElement is BPMNMessageFlow ||
                        currentBpmnElement is BPMNPartner ||
                        currentBpmnElement is BPMNProcess && !root.Contains<ELElement>(currentBpmnElement.MOh))
                    {
                        continue;
                    }
                }

                // Only elements reporting IsTopLevel write their XML, under root1 and with the
                // shared extension handler.
                if (currentBpmnElement.IsTopLevel())
                {
                    currentBpmnElement.ToXml(doc, root1, bpmnDefinitions._handler);
                }
            }

            //do transform of element to Diagram
            foreach (BPMNModelElement currentBpmnElement in listOfAllTopLevelElements)
            {
                // Diagram output is a second pass that runs after all semantic output and is not
                // filtered by mode. In process-only mode, the clean-up below removes diagram
                // children that point outside their plane's process.
                if (currentBpmnElement.IsTopLevel())
                {
                    currentBpmnElement.ToDiaXml(doc, root1, bpmnDefinitions._handler);
                }
            }

            // Process-only clean-up runs in four steps. It merges all planes of each BPMNDI
            // element into the first one and drops repeated references within a plane. It then
            // matches every plane to one process, and finally retargets or deletes the planes.
            if (Mode.OnlyProcess && root1 != null)
            {
                // check for duplicated BPMNShape/BPMNEdge and ensure duplicated BPMNShape/BPMNEdge are combined
                //
                //if issue 'item has already been added. key in dictionary:' occurs when export as singefile is intended 
                //ensure that there is only set of bpmn:process, bpmndi:BPMNPlane, di:Plane
                foreach (XmlNode currBpmnDocElement in root1.ChildNodes) //di:Plane
                {
                    // Children of the root in the BPMNDI namespace are the diagram elements; their
                    // children are planes.
                    if (currBpmnDocElement is XmlElement nodeRootElementDI &&
                        Namespace.BPMNDI.URI.Equals(nodeRootElementDI.NamespaceURI))
                    {
                        // The first child is kept as the target plane. The children of every other
                        // element child are collected, and that element is removed.
                        XmlNode xmlPlane = nodeRootElementDI.ChildNodes[0];
                        List<XmlNode> listAppend = new List<XmlNode>();
                        // A copy of the child list is iterated because RemoveChild changes the
                        // live list.
                        foreach (XmlNode currDiPlaneElement in nodeRootElementDI.ChildNodes.Cast<XmlNode>().ToList()) //bpmndi:BPMNPlane
                        {
                            if (currDiPlaneElement is XmlElement currDiPlaneElementAsUsableElement &&
                                object.Equals(xmlPlane, currDiPlaneElementAsUsableElement) == false)
                            {
                                foreach (XmlNode currBpmnPlaneCildElement in currDiPlaneElementAsUsableElement.ChildNodes) //diagram elements
                                {
                                    if (currBpmnPlaneCildElement is XmlNode currBpmnDiagramElement)
                                    {
                                        listAppend.Add(currBpmnDiagramElement);
                                    }
                                }
                                nodeRootElementDI.RemoveChild(currDiPlaneElementAsUsableElement);
                            }
                        }
                        // Appending after the loop moves each collected node out of its removed
                        // plane into the kept one. Example: P1 {S1} and P2 {S2, E1} become P1 {S1,
                        // S2, E1}.
                        listAppend.ForEach(x =>
                                           { xmlPlane.AppendChild(x); });
                    }
                }


                //ensure that every process has exactly one bpmn plane
                foreach (XmlNode currBpmnDocAppendChildNode in root1.ChildNodes) //di:Plane
                {
                    // Within each plane, the first shape or edge referencing a given bpmnElement
                    // is kept and later ones are removed. Children without a bpmnElement value are
                    // not removed here.
                    if (currBpmnDocAppendChildNode is XmlElement nodeRootElementDI &&
                        Namespace.BPMNDI.URI.Equals(nodeRootElementDI.NamespaceURI))
                    {
                        foreach (XmlNode currDiPlaneElement in nodeRootElementDI.ChildNodes) //bpmndi:BPMNPlane
                        {
                            if (currDiPlaneElement is XmlElement currBpmnPlane)
                            {
                                List<string> listBpmnElementOfElements = new List<string>();
                                List<XmlElement> listElementsToDelete = new List<XmlElement>();
                                foreach (XmlNode currBpmnPlaneCildElement in currBpmnPlane.ChildNodes) //Shapes and Edges
                                {
                                    if (currBpmnPlaneCildElement is XmlElement currBpmnElement) //bpmn Element
                                    {
                                        var refBpmnElement = currBpmnElement.GetAttribute("bpmnElement");
                                        if (string.IsNullOrEmpty(refBpmnElement) == false)
                                        {
                                            if (listBpmnElementOfElements.Contains(refBpmnElement))
                                            {
                                                listElementsToDelete.Add(currBpmnElement);
                                            }
                                            else
                                            {
                                                listBpmnElementOfElements.Add(refBpmnElement);
                                            }
                                        }
                                    }
                                }
                                // Removal waits until the scan is over, so the live ChildNodes
                                // list is not changed while it is being enumerated.
                                listElementsToDelete.ForEach(x =>
                                { currBpmnPlane.RemoveChild(x); });
                            }
                        }
                    }
                }

                //clear parent or duplicate bpmn elements in xml tree
                //all attributes are stored at keys
                var dictPlaneProcess = new Dictionary<string, string>();//BPMNPlane:BPMNProcess
                // dictId maps a process id to every BPMN id inside that process, and a plane id to
                // every bpmnElement value inside that plane. The two id lists record the order in
                // which processes and planes were found.
                var dictId = new Dictionary<string, List<string>>();
                var listIdBpmnPlane = new List<string>();
                var listIdBpmnProcess = new List<string>();
                // Recursive collector. It adds the element's attribute value to dictId[idSection]
                // once, then descends into the children.
                void process(string idSection, XmlElement xmlElement, string nsUri, string attributeName)
                {
                    if (xmlElement == null)
                    {
                        return;
                    }

                    // Recursion stops at any element outside nsUri, so content nested under a
                    // foreign-namespace element is not counted.
                    if (!string.Equals(nsUri, xmlElement.NamespaceURI))
                    {
                        return;
                    }

                    if (!dictId.ContainsKey(idSection))
                    {
                        dictId[idSection] = new List<string>();
                    }
                    // GetAttribute returns an empty string when the attribute is absent, and empty
                    // values are not stored.
                    var idNode = xmlElement.GetAttribute(attributeName);
                    if (!string.IsNullOrEmpty(idNode) && !dictId[idSection].Contains(idNode))
                    {
                        dictId[idSection].Add(idNode);
                    }

                    foreach (var current in xmlElement.ChildNodes)
                    {
                        process(idSection, current as XmlElement, nsUri, attributeName);
                    }
                }

                // dictProcessPlane is the reverse of dictPlaneProcess. dictPlaneProcesses holds,
                // for each plane, its candidate processes and how many of each process's ids the
                // plane references.
                var dictProcessPlane = new Dictionary<string, string>();//BPMNProcess:BPMNPlane
                var dictPlaneProcesses = new Dictionary<string, Dictionary<string, int>>(); //Dictionary smallest -> highest equals` Elements 

                // Records a match in both maps, then rebuilds dictPlaneProcesses without any
                // already matched process. A matched process is therefore no longer offered to any
                // plane, and other planes may be left with a single candidate.
                void AssignPlaneAndProcess(string plane, string process)
                {
                    dictPlaneProcess[plane] = process;
                    dictProcessPlane[process] = plane;

                    var clonedDictionary = new Dictionary<string, Dictionary<string, int>>();

                    foreach (var (key, value) in dictPlaneProcesses) //key: BPMNPlane
                    {
                        var currentDictionary = value;
                        var clonedValueDictionary = new Dictionary<string, int>();
                        foreach (var (elemId, elemCount) in currentDictionary)
                        {
                            //extend dictionary to filter next time when assign planne to process
                            if (!dictProcessPlane.ContainsKey(elemId))
                            {
                                clonedValueDictionary[elemId] = elemCount;
                            }
                        }

                        clonedDictionary[key] = clonedValueDictionary;
                    }

                    dictPlaneProcesses = clonedDictionary;
                }

                // For each bpmn:process, collects the ids of the process and its BPMN descendants.
                // For each bpmndi:BPMNPlane, collects the bpmnElement references of the plane and
                // its descendants.
                foreach (XmlNode current in root1.ChildNodes) //di:Plane//bpmndi:BPMNPlane
                {
                    if (current is XmlElement elementCurr)
                    {
                        string idNode = elementCurr.GetAttribute("id");
                        if (Namespace.BPMN.URI.Equals(elementCurr.NamespaceURI))
                        {
                            if (string.Equals("process", elementCurr.LocalName))
                            {
                                //bpmn:process
                                process(idNode, elementCurr, Namespace.BPMN.URI, "id");
                                listIdBpmnProcess.Add(idNode);
                            }
                        }
                        else if (Namespace.BPMNDI.URI.Equals(elementCurr.NamespaceURI))
                        {
                            foreach (XmlNode currentChild in elementCurr.ChildNodes) //Shapes and Edges
                            {
                                if (currentChild is XmlElement currElementchild)
                                {
                                    string idNodeChild = currElementchild.GetAttribute("id");

                                    if (string.Equals("BPMNPlane", currElementchild.LocalName) == true)
                                    {
                                        //bpmndi:BPMNPlane
                                        process(idNodeChild, currElementchild, Namespace.BPMNDI.URI, "bpmnElement");
                                        listIdBpmnPlane.Add(idNodeChild);
                                    }
                                }
                            }
                        }
                    }
                }

                //detect: Each BPMNPlane has exactly one reference to a BPMNProcess
                // if sth matches: create link from bpmnPlane to bpmnProcess and vice versa
                foreach (var idPlane in listIdBpmnPlane) // foreach bpmndi:BPMNPlane
                {
                    // Builds the candidate table: for every plane, each process sharing at least
                    // one id with it, together with that score.
                    List<string> listPlaneContent;
                    if (dictId.ContainsKey(idPlane)) // bpmndi:BPMNPlane
                    {
                        listPlaneContent = dictId[idPlane];
                        var dictionaryUseAbleProcess = new Dictionary<string, int>();
                        foreach (var bpmnProcessId in listIdBpmnProcess) // foreach bpmn:process
                        {
                            // The score is the number of the process's ids that the plane
                            // references, the plane's own bpmnElement included. Example: process A
                            // with ids {A, t1, t2, t3} and a plane referencing {A, t1, t2} scores
                            // 3.
                            int currCount =
                                dictId[bpmnProcessId].Count(x => listPlaneContent.Contains(x));//this is the ammount of elements of the process + 1 (process self) from the plane
                            // A process with no overlap is not a candidate for this plane.
                            if (currCount > 0)
                            {
                                dictionaryUseAbleProcess[bpmnProcessId] = currCount;
                            }
                        }
                        dictPlaneProcesses[idPlane] = dictionaryUseAbleProcess;//Dictionary smallest -> highest equals` Elements 
                    }
                }

                // First phase: repeatedly match every plane that has exactly one candidate, until
                // a whole pass matches nothing. Example: X{A:3} and Y{A:1, B:2}. Matching X to A
                // leaves Y with {B:2}, so Y is matched to B later in the same pass, and the next
                // pass ends the loop.
                var lastreplaced = true;
                while (lastreplaced)
                {
                    lastreplaced = false;
                    foreach (var plane in listIdBpmnPlane)
                    {
                        //found bpmndi:BPMNPlane which exists only once
                        if (dictPlaneProcesses[plane].Count == 1)
                        {
                            lastreplaced = true;
                            var processToAssign = dictPlaneProcesses[plane].FirstOrDefault();
                            AssignPlaneAndProcess(plane, processToAssign.Key);
                        }
                    }
                    // Planes that have been matched are dropped from the pending list after every
                    // pass.
                    listIdBpmnPlane.RemoveAll(x => dictPlaneProcess.ContainsKey(x));//remove planes if they are connected with a process
                }

                // Second phase, for planes left with zero or several candidates. The first pending
                // plane gets the candidate with the highest score; on a tie, the first one
                // enumerated wins.
                while (listIdBpmnPlane.Any())
                {
                    string planeToAssign = listIdBpmnPlane.FirstOrDefault(); // assign the next remaining bpmndi:BPMNPlane

                    int maxCount = 0;
                    string maxkey = "";
                    // With no candidates, maxkey stays "" and the plane is matched to an empty
                    // process, which marks its diagram element for deletion below.
                    foreach (var (key, value) in dictPlaneProcesses[planeToAssign])
                    {
                        if (value > maxCount)
                        {
                            maxCount = value;
                            maxkey = key;
                        }
                    }

                    AssignPlaneAndProcess(planeToAssign, maxkey);
                    // The plane just matched is in dictPlaneProcess, so this removes at least that
                    // entry; the break guards against a pass that makes no progress.
                    if (listIdBpmnPlane.RemoveAll(x => dictPlaneProcess.ContainsKey(x)) == 0) //remove bpmndi:BPMNPlanes
                    {
                        break;// Schutz vor Endlosschleife
                    }
                }

                // Final step: for each matched plane, either delete its whole BPMNDI element
                // (empty match) or point the plane at its process and drop the children that lie
                // outside that process.
                var listOfNodesToDelete = new List<XmlNode>();
                foreach (XmlNode current in root1.ChildNodes) //di:Plane//bpmndi:BPMNPlane
                {
                    if (current is XmlElement elementCurr && Namespace.BPMNDI.URI.Equals(elementCurr.NamespaceURI))
                    {
                        foreach (XmlNode currentChild in elementCurr.ChildNodes) //Shapes and Edges
                        {
                            if (currentChild is XmlElement currElementchild)
                            {
                                string idAttributeOfChild = currElementchild.GetAttribute("id");
                                if (!string.IsNullOrEmpty(idAttributeOfChild) && dictPlaneProcess.ContainsKey(idAttributeOfChild))
                                {
                                    var linktoProcess = dictPlaneProcess[idAttributeOfChild];
                                    // Deletion is collected and done after the scan, because
                                    // root1.ChildNodes is being enumerated. The break stops
                                    // checking further planes of an element that is already
                                    // marked.
                                    if (string.IsNullOrEmpty(linktoProcess))
                                    {
                                        listOfNodesToDelete.Add(elementCurr);
                                        break;
                                    }
                                    else
                                    {
                                        // The plane's bpmnElement is rewritten to the matched
                                        // process id.
                                        if (dictId.ContainsKey(linktoProcess))
                                        {
                                            var containedInPlane = dictId[linktoProcess];
                                            // Removing the process's own id means a child that
                                            // references the process itself is removed below. This
                                            // changes the list stored in dictId.
                                            containedInPlane.Remove(linktoProcess);
                                            currElementchild.SetAttribute("bpmnElement", linktoProcess);

                                            //delete child shape/plane which are not part of this plane
                                            List<XmlNode> listChilds = new List<XmlNode>();
                                            // Children whose bpmnElement is missing (an empty
                                            // string) or not among the process's ids are
                                            // collected, then removed after the scan.
                                            foreach (XmlNode childPlane in currElementchild.ChildNodes) //BPMNShape/BPMNEdge
                                            {
                                                if (childPlane is XmlElement childPlaneElement)
                                                {
                                                    string bpmnElement = childPlaneElement.GetAttribute("bpmnElement");
                                                    if (!containedInPlane.Contains(bpmnElement))
                                                    {
                                                        listChilds.Add(childPlane);
                                                    }
                                                }
                                            }
                                            foreach (var childToRemove in listChilds)
                                            {
                                                currElementchild.RemoveChild(childToRemove);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                foreach (XmlNode childPlane in listOfNodesToDelete)
                {
                    root1.RemoveChild(childPlane);
                }
            }

        }

        /// <summary>
        ///     Writes document
        /// </summary>
        /// <param name="doc">document to write</param>
        /// <param name="fileName">path including file name to write</param>
        private void WriteDocument(XmlDocument doc, string fileName)
        {
            // doc.LastChild is the definitions element, because CreateDocument appends it after
            // the declaration. Its attributes are copied, all removed, and then re-created in
            // sorted order.
            if (doc.LastChild is XmlElement rootDefElement)
            {
                var listAttr = new List<XmlAttributePrivate>();
                foreach (var currChildNode in rootDefElement.Attributes)
                {
                    if (currChildNode is XmlAttribute currAttr)
                    {
                        listAttr.Add(new XmlAttributePrivate
                        {
                            LocalName = currAttr.LocalName,
                            NamespaceURI = currAttr.NamespaceURI,
                            Prefix = currAttr.Prefix,
                            Value = currAttr.Value
                        });
                    }
                }

                rootDefElement.RemoveAllAttributes();

                // The sort key is namespace URI + local name, or a space + local name for
                // attributes without a namespace. As a result, the xmlns declarations, which share
                // the xmlns namespace URI, end up next to each other.
                listAttr = listAttr.OrderBy(x => string.IsNullOrEmpty(x.NamespaceURI) ? " " + x.LocalName : x.NamespaceURI + x.LocalName).ToList();
                foreach (var currAttr in listAttr)
                {
                    var attr = doc.CreateAttribute(currAttr.Prefix, currAttr.LocalName, currAttr.NamespaceURI);
                    attr.Value = currAttr.Value;
                    rootDefElement.SetAttributeNode(attr);
                }
            }

            // The encoding name comes from Mode. Code-page names resolve only because
            // CreateDocument registered CodePagesEncodingProvider earlier. UTF-8 is replaced by an
            // instance that writes no byte-order mark.
            var encoding = Encoding.GetEncoding(Mode.Encoding);
            if (encoding.Equals(Encoding.UTF8))
            {
                encoding = new UTF8Encoding(false);
            }
            var settings = new XmlWriterSettings
            {
                Encoding = encoding,
                Indent = true,
                NamespaceHandling = NamespaceHandling.Default
            };
            // FileMode.Create overwrites an existing file. The StreamWriter uses the same encoding
            // that CreateDocument named in the XML declaration.
            using var strwtr = new StreamWriter(
                new FileStream(fileName, FileMode.Create), encoding);
            using var xwtr = XmlWriter.Create(strwtr, settings);

            // WriteContentTo writes the declaration followed by the root element; the using
            // declarations dispose both writers when the method ends.
            doc.WriteContentTo(xwtr);
            xwtr.Close();
        }

        /// <summary>
        ///     Creates document with all namespaces
        /// </summary>
        /// <param name="listElement"></param>
        /// <returns>document</returns>
        private XmlDocument CreateDocument(ElementSet listElement)
        {
            // Registering the provider makes code-page encodings available to GetEncoding, both
            // here and later in WriteDocument.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            var doc = new XmlDocument();

            // Same encoding choice as in WriteDocument, so the declaration's WebName matches the
            // bytes that will be written; standalone is "no".
            Encoding encoding = Encoding.GetEncoding(Mode.Encoding);
            if (encoding.Equals(Encoding.UTF8))
            {
                encoding = new UTF8Encoding(false);
            }
            var declaration = doc.CreateXmlDeclaration("1.0", encoding.WebName, "no");
            doc.AppendChild(declaration);

            // Create and append the root.
            var root = doc.CreateElement(Namespace.BPMN.Prefix, "definitions", Namespace.BPMN.URI);

            ////append namespace
            if (!string.IsNullOrEmpty(Namespace.XML.Prefix))
            {
                // Each built-in namespace with a non-empty prefix is declared as xmlns:prefix on
                // the root; one with an empty prefix is skipped rather than declared as the
                // default namespace.
                XmlAttribute attrXML = doc.CreateAttribute(Namespace.XMLNS.Prefix, Namespace.XML.Prefix, Namespace.XMLNS.URI);
                attrXML.InnerText = Namespace.XML.URI;
                root.Attributes.Append(attrXML);
            }

            if (!string.IsNullOrEmpty(Namespace.XSI.Prefix))
            {
                XmlAttribute attrXSI = doc.CreateAttribute(Namespace.XMLNS.Prefix, Namespace.XSI.Prefix, Namespace.XMLNS.URI);
                attrXSI.InnerText = Namespace.XSI.URI;
                root.Attributes.Append(attrXSI);
            }

            if (!string.IsNullOrEmpty(Namespace.BPMNDI.Prefix))
            {
                XmlAttribute attrBPMNDI = doc.CreateAttribute(Namespace.XMLNS.Prefix, Namespace.BPMNDI.Prefix, Namespace.XMLNS.URI);
                attrBPMNDI.InnerText = Namespace.BPMNDI.URI;
                root.Attributes.Append(attrBPMNDI);
            }

            if (!string.IsNullOrEmpty(Namespace.DC.Prefix))
            {
                XmlAttribute attrDC = doc.CreateAttribute(Namespace.XMLNS.Prefix, Namespace.DC.Prefix, Namespace.XMLNS.URI);
                attrDC.InnerText = Namespace.DC.URI;
                root.Attributes.Append(attrDC);
            }

            if (!string.IsNullOrEmpty(Namespace.DI.Prefix))
            {
                XmlAttribute attrDI = doc.CreateAttribute(Namespace.XMLNS.Prefix, Namespace.DI.Prefix, Namespace.XMLNS.URI);
                attrDI.InnerText = Namespace.DI.URI;
                root.Attributes.Append(attrDI);
            }

            if (!string.IsNullOrEmpty(Namespace.BPMN.Prefix))
            {
                XmlAttribute attrBPMN = doc.CreateAttribute(Namespace.XMLNS.Prefix, Namespace.BPMN.Prefix, Namespace.XMLNS.URI);
                attrBPMN.InnerText = Namespace.BPMN.URI;
                root.Attributes.Append(attrBPMN);
            }

            if (!string.IsNullOrEmpty(Namespace.COLOR.Prefix))
            {
                XmlAttribute attrColor = doc.CreateAttribute(Namespace.XMLNS.Prefix, Namespace.COLOR.Prefix, Namespace.XMLNS.URI);
                attrColor.InnerText = Namespace.COLOR.URI;
                root.Attributes.Append(attrColor);
            }

            if (!string.IsNullOrEmpty(Namespace.I18N.Prefix))
            {
                XmlAttribute attrI18N = doc.CreateAttribute(Namespace.XMLNS.Prefix, Namespace.I18N.Prefix, Namespace.XMLNS.URI);
                attrI18N.InnerText = Namespace.I18N.URI;
                root.Attributes.Append(attrI18N);
            }

            if (!string.IsNullOrEmpty(Namespace.TNS.Prefix))
            {
                XmlAttribute attrTNS = doc.CreateAttribute(Namespace.XMLNS.Prefix, Namespace.TNS.Prefix, Namespace.XMLNS.URI);
                attrTNS.InnerText = Namespace.TNS.URI;
                root.Attributes.Append(attrTNS);
            }

            // schemaLocation lists URI/location pairs for BPMN, BPMNDI, DC and DI only; extension
            // namespaces are declared but get no location entry.
            var allLocationsString = Namespace.BPMN.URI + " " + Namespace.BPMN.SchemaLocation;
            allLocationsString += " " + Namespace.BPMNDI.URI + " " + Namespace.BPMNDI.SchemaLocation;
            allLocationsString += " " + Namespace.DC.URI + " " + Namespace.DC.SchemaLocation;
            allLocationsString += " " + Namespace.DI.URI + " " + Namespace.DI.SchemaLocation;

            // Version-one extensions are declared without a null check on GetNamespace; for
            // version-two entries, a null namespace is skipped.
            foreach (IBpmnExtension currentExtension in Extensions)
            {
                Namespace namespaceI = currentExtension.GetNamespace();
                XmlAttribute attrNamespace = doc.CreateAttribute(Namespace.XMLNS.Prefix, namespaceI.Prefix, Namespace.XMLNS.URI);
                attrNamespace.InnerText = namespaceI.URI;
                root.Attributes.Append(attrNamespace);
            }

            foreach (IBpmnExtensionV2 currentExtension in ExtensionsV2)
            {
                Namespace namespaceI = currentExtension.GetNamespace();
                if (namespaceI != null)
                {
                    XmlAttribute attrNamespace = doc.CreateAttribute(Namespace.XMLNS.Prefix, namespaceI.Prefix, Namespace.XMLNS.URI);
                    attrNamespace.InnerText = namespaceI.URI;
                    root.Attributes.Append(attrNamespace);
                }
            }

            var attrSchemaLocation = doc.CreateAttribute("schemaLocation", Namespace.XSI.URI);
            attrSchemaLocation.InnerText = allLocationsString;
            root.Attributes.Append(attrSchemaLocation);

            // Fixed attributes: target namespace, exporter name and version, and the type
            // language.
            root.SetAttribute("targetNamespace", Namespace.TNS.URI);
            root.SetAttribute("exporter", "SOLNONEX Innovator");
            root.SetAttribute("exporterVersion", "15.1");
            root.SetAttribute("typeLanguage", "http://www.w3.org/2001/XMLSchema");

            // The model context of the first element in the set supplies the locale details. The
            // locale flagged IsModelLocale gives xml:lang its first two characters, e.g. "de-DE"
            // becomes "de". With no locales, or none flagged, no lang attribute is written.
            var m2Locales = (((ELObject)listElement.FirstOrDefault())?.Context as ExcellenceModel)?.ModelRoot?.GetM2LocaleDetails();
            if (m2Locales != null && m2Locales.Any())
            {
                var firstLocale = m2Locales.FirstOrDefault(x => x.IsModelLocale);
                if (firstLocale != null) root.SetAttribute("lang", Namespace.XML.URI, firstLocale.Code.Substring(0, 2));
            }

            // Append the root element to the document.
            doc.AppendChild(root);
            // The root is appended after the declaration, so WriteDocument finds it as
            // doc.LastChild.
            return doc;
        }


        /// <summary>
        ///     Fills up listOfAllElements with all necessary elements
        /// </summary>
        /// <param name="selection"></param>
        /// <param name="exportMode"></param>
        public void FillElements(ElementSet selection, ExportMode exportMode)
        {
            // Also assigns the static Mode, so calling this directly changes the mode that the
            // later export steps read.
            Mode = exportMode;
            //get definitions
            var listOfRootModelElements = new List<ADClientAble>();
            // Gathers the root model elements: reusable root elements and diagrams taken from the
            // set itself, plus, with ExtendSelection, related elements found through the cache.
            foreach (var currElement in selection.ToList())
            {
                if (currElement is ADClientAble currentModelRoot)
                {
                    if (currElement is BCRootReuseAbleElement || currElement is BPDia)
                    {
                        listOfRootModelElements.Add(currentModelRoot);
                    }

                    // Only ADClientAble entries are considered; anything else in the set is
                    // ignored.
                    if (Mode.ExtendSelection)
                    {
                        if (currElement is BPProcess currActualProcess)
                        {
                            //get fictionally import
                            var currProcess = Cache.Instance.Get(currActualProcess, K_VW2.F_FACTIMP);
                            // A process without an F_FACTIMP value adds nothing further.
                            if (currProcess == null)
                            {
                                continue;
                            }

                            // Otherwise the F_LOGIC element of that F_FACTIMP value is added.
                            listOfRootModelElements.Add(Cache.Instance.Get(currProcess, K_VW2.F_LOGIC) as ADClientAble);
                        }
                        else if (currElement is BPCollaboration currBPCollaboration)
                        {
                            // A collaboration brings in its definition diagram and its
                            // standard-view diagram, when each is set.
                            if (currBPCollaboration.DefinitionDiagram != null)
                            {
                                listOfRootModelElements.Add(currBPCollaboration.DefinitionDiagram);
                            }

                            if (currBPCollaboration.DiagramOfStandardView != null)
                            {
                                listOfRootModelElements.Add(currBPCollaboration.DiagramOfStandardView);
                            }
                        }
                        else if (currElement is BPDia currDia)
                        {
                            // A diagram brings in the processes behind its process view nodes and
                            // the collaborations behind its collaboration view nodes.
                            foreach (var currlogic in Cache.Instance.GetList(currDia, K_VW2.F_OWNEDELEM))
                            {
                                if (currlogic is BPDiaProcessViewNode currBpProc)
                                {
                                    if (Cache.Instance.Get(currBpProc, K_VW2.F_PROC) is BPProcess currProc)
                                    {
                                        listOfRootModelElements.Add(currProc);
                                    }
                                }
                                else if (currlogic is BPDiaCollaborationViewNode currCollaboration)
                                {
                                    var list = currCollaboration.GetLogic<BPCollaboration>();
                                    listOfRootModelElements.AddRange(list);
                                }
                            }
                        }
                        else if (currElement is MEPackage || currElement is CLComponent)
                        {
                            // A package or component brings in its owned and referenced reusable
                            // elements and diagrams, each together with related diagrams,
                            // processes and collaborations.
                            var listReferences = (currElement as MEReferenceContainerAble).GetReferenceAble<ADReferenceAble>();

                            List<BCRootReuseAbleElement> allProcesses = (currElement as ELContainerAble).GetOwnedElement<BCRootReuseAbleElement>();
                            allProcesses.AddRange(listReferences.OfType<BCRootReuseAbleElement>().Select(reference => reference));

                            foreach (var currProcess in allProcesses)
                            {
                                listOfRootModelElements.Add(currProcess);
                                if (currProcess is BPProcess currentProcess)
                                {
                                    // For a process, the diagram comes from its F_FACTIMP view
                                    // node; the continue skips the collaboration check.
                                    if (Cache.Instance.Get(currProcess, K_VW2.F_FACTIMP) is BPDiaViewNode currBpViewNode)
                                    {
                                        listOfRootModelElements.Add(currBpViewNode.Diagram);
                                    }
                                    continue;
                                }

                                if (currProcess is BPCollaboration currentCollaboration)
                                {
                                    if (currentCollaboration.DefinitionDiagram != null)
                                    {
                                        listOfRootModelElements.Add(currentCollaboration.DefinitionDiagram);
                                    }

                                    if (currentCollaboration.DiagramOfStandardView != null)
                                    {
                                        listOfRootModelElements.Add(currentCollaboration.DiagramOfStandardView);
                                    }
                                }
                            }

                            // Owned and referenced diagrams are added along with the processes and
                            // collaborations shown in their view nodes.
                            List<BPDia> allDiagrams = (currElement as ELContainerAble).GetOwnedElement<BPDia>();
                            allDiagrams.AddRange(listReferences.OfType<BPDia>().Select(reference => reference));

                            foreach (var currDiagram in allDiagrams)
                            {
                                listOfRootModelElements.Add(currDiagram);

                                foreach (var currLogic in ((ELContainerAble)currDiagram).GetOwnedElement<BPDiaViewNode>())
                                {
                                    if (currLogic is BPDiaProcessViewNode currBpProc)
                                    {
                                        listOfRootModelElements.Add(currBpProc.Process);
                                    }
                                    else if (currLogic is BPDiaCollaborationViewNode currCollaboration)
                                    {
                                        var list = currCollaboration.GetLogic<BPCollaboration>();
                                        listOfRootModelElements.AddRange(list);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The same element can be reached by several paths, for instance both selected and
            // found in a diagram, so duplicates are removed before BPMN elements are created.
            listOfRootModelElements = listOfRootModelElements.Distinct().ToList();

            //Find for all Elements their related BPMNModelElement-class and create it
            BPMNModelElementFactory.Clear();

            // The factory was cleared just before, so after this loop it holds only the elements
            // gathered by this call.
            foreach (var rootModelElement in listOfRootModelElements)
            {
                BPMNModelElementFactory.FindOrCreateElement(rootModelElement);
            }

            // BPMN Relation "Parent -Children" BPMNModelElements
            foreach (BPMNModelElement bpmnDefinition in BPMNModelElementFactory.GetTopLevelElements())
            {
                // FindParent runs only after every root element has been passed to the factory,
                // and only for elements reporting IsTopLevel.
                if (bpmnDefinition.IsTopLevel())
                {
                    bpmnDefinition.FindParent();
                }
            }
        }
    }
}
