/*
 * Writes Innovator-specific BPMN extension content for one model element into its exported XML.
 * Stereotyped elements get profile, stereotype and type names. A non-default text value named
 * "BPMN extension" is parsed as an XML fragment, matched against the element's position in the
 * output tree and merged into it. A type switch then adds diagram node geometry, lane resource
 * roles with properties, and reference ids. Output goes mostly into the container returned by
 * GetExtension, and lane resource roles are processed recursively through ExtendXml.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2bpdia;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using ArgEntry = SOLNONEX.Innovator.API.icw2meta.ARG_MMTextValueList;
using static SOLNONEX.Innovator.API.icw2elem.K_CW2;
using SOLNONEX.Innovator.API.icw2pres;
using SOLNONEX.Innovator.Plugins.BPMNExport.Model;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;
using SOLNONEX.Innovator.API.util;
using SOLNONEX.Innovator.API.srv;
using SOLNONEX.Innovator.Util.Server;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Extensions
{
    public class InoBpmn : BaseBpmn
    {
        /// <summary>
        /// Name of the text value whose content is parsed as an XML fragment and merged into the
        /// export.
        /// </summary>
        private const string TEXT="BPMN extension";
        public override void ExtendXml(XmlDocument document, XmlElement xmlElement, ELElement ohElem)
        {
            // Diagrams (BPDia) are excluded here and in the text block below, while the type
            // switch further down has no such guard.
            if (ohElem is MMStereotypeAble x && !(x is BPDia))
            {
                var extension = GetExtension(document, xmlElement);
                
                var profilename = document.CreateElement(Namespace.INO.Prefix,"profilename",Namespace.INO.URI);
                var profile = Cache.Instance.Get(x,K_VW2.PROFILE) as MMStereotype;
                // profilename holds the NAME of the language referenced by the element's profile
                // stereotype; stereotypename below holds the element's own NAME value.
                profilename.SetAttribute("value",Cache.Instance.Get(Cache.Instance.Get(profile,K_VW2.REF_ABLE_AS_LANGUAGE),K_CW2.NAME));
                extension.AppendChild(profilename);
                
                var stereotypename = document.CreateElement(Namespace.INO.Prefix,"stereotypename",Namespace.INO.URI);
                stereotypename.SetAttribute("value",Cache.Instance.Get(x,NAME));
                extension.AppendChild(stereotypename);
                
                var typename = document.CreateElement(Namespace.INO.Prefix,"typename",Namespace.INO.URI);
                typename.SetAttribute("value",x.GetOclClass().ToString());
                extension.AppendChild(typename);
            }
            if (ohElem is MMTextAble xt && !(xt is BPDia ))
            {
                // SeqText, SeqValue and SeqDefault are parallel lists read at the same index; only
                // entries not flagged as default and whose name equals TEXT are handled.
                var values = xt.GetModifyTextValues();
                for (var i = 0; i < values.SeqValue.Count; i++)
                {
                    var name = values.SeqText[i].Name;
                    var value = values.SeqValue[i];
                    if (!values.SeqDefault[i] && !string.IsNullOrEmpty(name) && name.Equals(TEXT))
                    {
                        var document2 =new XmlDocument();
                        // A value that is not well-formed XML is logged as a warning naming the
                        // element, and the entry is skipped so the rest of the export continues.
                        try
                        {
                            document2.LoadXml(value);
                        }
                        catch (Exception e)
                        {
                            Utilities.BPMNLogger.Instance.LogWarning(string.Format(NlsBPMNExport.WarningBadBPMNExtensionText, xt.DisplayName, e.Message));
                            continue;
                        }

                        // The fragment root's namespace-URI:local-name says where in the output
                        // tree the fragment belongs. The loop below walks up from xmlElement,
                        // collecting each qualified name, until it finds an ancestor with the
                        // root's name or reaches the top.
                        var cNode = document2.DocumentElement;
                        var xmlplace = cNode.NamespaceURI+":"+cNode.LocalName;
                        var nNode = xmlElement;
                        var local = xmlElement.NamespaceURI + ":" + xmlElement.LocalName;
                        var l = new List<string>();
                        while (!local.Equals (xmlplace) && nNode != null)
                        {
                            l.Add(local);
                            nNode = nNode.ParentNode as XmlElement;
                            if (nNode == null)
                            {
                                // reach top of XML document
                                break;
                            }
                            local = nNode.NamespaceURI + ":" + nNode.LocalName;
                        }

                        // On a match the collected names are reversed into outermost-first order
                        // and followed downward from the fragment root, picking the first child
                        // element with each name. Example: xmlElement is a bpmn task whose parent
                        // is a bpmn process, and the fragment root is a bpmn process. The walk
                        // collects the task name and stops at the process, so the descent picks
                        // the root's first task child. A missing step leaves cNode null and
                        // nothing is merged.
                        if (local.Equals(xmlplace))
                        {
                            l.Reverse();
                            foreach (var loc in l)
                            {
                                nNode = cNode;
                                cNode = null;
                                foreach (var xmlElement2 in nNode.ChildNodes.OfType<XmlElement>())
                                {
                                    local = xmlElement2.NamespaceURI + ":" + xmlElement2.LocalName;
                                    if (local.Equals(loc))
                                    {
                                        cNode = xmlElement2;
                                        break;
                                    }
                                }

                                if (cNode == null)
                                {
                                    break;
                                }
                            }
                        }

                        // If no ancestor matched, cNode is still the fragment root, so the root
                        // itself is merged into xmlElement. The same happens when xmlElement
                        // itself matches the root, because the path is then empty.
                        if (cNode != null)
                        {
                            foreach (var xmlAttribute in cNode.Attributes.OfType<XmlAttribute>())
                            {
                                // Namespace declarations are not copied as attributes. A prefixed
                                // attribute whose namespace has no prefix on the document root
                                // gets an xmlns declaration added there, so the prefix stays
                                // resolvable.
                                if (!Namespace.XMLNS.URI.Equals(xmlAttribute.NamespaceURI) && document.DocumentElement != null)
                                {
                                    if (string.IsNullOrEmpty(document.DocumentElement.GetPrefixOfNamespace(xmlAttribute.NamespaceURI)) && !string.IsNullOrEmpty(xmlAttribute.Prefix))
                                    {
                                        var attrb = document.CreateAttribute("xmlns", xmlAttribute.Prefix, Namespace.XMLNS.URI);
                                        attrb.Value = xmlAttribute.NamespaceURI;
                                        document.DocumentElement?.Attributes.Append(attrb);
                                    }
                                    // Attributes from an extensionElements node go onto
                                    // xmlElement's parent, and are skipped when that parent is not
                                    // an element. All others go onto xmlElement, replacing any
                                    // attribute with the same local name and namespace.
                                    if ("extensionElements".Equals(cNode.LocalName)&& Namespace.BPMN.URI.Equals(cNode.NamespaceURI))
                                    {
                                        if (xmlElement.ParentNode is XmlElement parent) parent.SetAttribute(xmlAttribute.LocalName,xmlAttribute.NamespaceURI,xmlAttribute.Value);
                                    }
                                    else
                                    {
                                        xmlElement.SetAttribute(xmlAttribute.LocalName,xmlAttribute.NamespaceURI,xmlAttribute.Value);
                                    }
                                }
                            }
                            // An extensionElements fragment is copied via CopyElement into
                            // xmlElement's extension container; any other fragment is copied into
                            // xmlElement directly.
                            if ("extensionElements".Equals(cNode.LocalName)&& Namespace.BPMN.URI.Equals(cNode.NamespaceURI))
                            {
                                var extension = GetExtension(document, xmlElement);
                                CopyElement(extension, cNode);
                            }
                            else
                            {
                                CopyElement(xmlElement, cNode);
                            }
                        }
                    }
                }
            }
            // model parsing
            switch (ohElem)
            {
                case BPCollaboration o:
                    // Each collaboration view node becomes an ino:node carrying its unique id,
                    // position and size. The numbers are formatted invariantly with at most two
                    // decimals, e.g. 10.5 stays "10.5" and 3.0 becomes "3". isMaster is written as
                    // lowercase "true" or "false".
                    foreach (var diaNode in o.GetPRPresContent<BPDiaCollaborationViewNode>())
                    {
                        var position = Cache.Instance.GetPoint(diaNode, POSITION);
                        var size = Cache.Instance.GetPoint(diaNode, SIZE);
                        var diaNodeElement = document.CreateElement(Namespace.INO.Prefix,"node",Namespace.INO.URI);
                        diaNodeElement.SetAttribute("bpmnid",Cache.Instance.GetUniqueId(diaNode));
                        diaNodeElement.SetAttribute("x",FormattableString.Invariant($"{position.X:0.##}"));
                        diaNodeElement.SetAttribute("y",FormattableString.Invariant($"{position.Y:0.##}"));
                        diaNodeElement.SetAttribute("width",FormattableString.Invariant($"{size.X:0.##}"));
                        diaNodeElement.SetAttribute("height",FormattableString.Invariant($"{size.Y:0.##}"));
                        diaNodeElement.SetAttribute("isMaster",diaNode.IsMasterView.ToString().ToLower());
                        
                        var fillColor = Cache.Instance.Get(diaNode, FILLCOLOR);
                        if (!string.IsNullOrEmpty(fillColor)&&fillColor.Length>8)
                        {
                            // Keeps the first character and the six characters starting at index
                            // 3, dropping those at indexes 1 and 2; e.g. "#FF112233" becomes
                            // "#112233". The Length > 8 check keeps Substring(3,6) in range.
                            fillColor = fillColor[..(1-0)] + fillColor.Substring(3,6);
                            diaNodeElement.SetAttribute("background-color", Namespace.COLOR.URI, fillColor);
                        }

                        var extension = GetExtension(document, xmlElement);
                        extension.AppendChild(diaNodeElement);
                    }
                    break;
                case BPLane o:
                    // Each resource assignment owned by the lane becomes an ino:resourceRole
                    // carrying the assignment's id and an ino:resourceRef with the assigned
                    // resource's id.
                    foreach (var nodeResourceAtLane in o.GetOwnedResourceAssignment())
                    {
                        var resourceRole = document.CreateElement(Namespace.INO.Prefix,"resourceRole",Namespace.INO.URI);
                        var resourceRef = document.CreateElement(Namespace.INO.Prefix,"resourceRef",Namespace.INO.URI);
                        resourceRef.InnerText = Cache.Instance.GetUniqueId(nodeResourceAtLane.RefAbleAsResource);
                        resourceRole.AppendChild(resourceRef);
                        resourceRole.SetAttribute("id",Cache.Instance.GetUniqueId(nodeResourceAtLane));

                        var l = new List<PropertyDescription>();
                        // Role, priority and RACI type are read from the assignment's CREATOR,
                        // CURRENT_STATE and OWNED_MEMBER values. The RACI integer is cast to the
                        // enum, so ToString yields the member name, or the number itself when no
                        // member matches.
                        PropertyDescription.ExportProperty(nodeResourceAtLane.Context,K_VATTR.BP_ACTIVITYRESOURCE_ROLE,Cache.Instance.Get(nodeResourceAtLane,CREATOR),ref l);
                        PropertyDescription.ExportProperty(nodeResourceAtLane.Context,K_VATTR.BP_ACTIVITYRESOURCE_PRIORITY,Cache.Instance.Get(nodeResourceAtLane,CURRENT_STATE),ref l);
                        PropertyDescription.ExportProperty(nodeResourceAtLane.Context,K_VATTR.BP_ACTIVITYRESOURCE_RACI_TYPE,((K_BP_ACTIVITYRESOURCE_RACI_TYPE)Cache.Instance.GetInt(nodeResourceAtLane,OWNED_MEMBER)).ToString(),ref l);
                        foreach (var item in l)
                        {
                            // ModelName from PropertyDescription holds the server-side enum name;
                            // LogicName, the shortened identifier, is the fallback when ModelName
                            // is empty.
                            var logicName = item.ModelName;
                            var id = item.Id;
                            var value = item.Value;
                            if (string.IsNullOrEmpty(logicName))
                            {
                                logicName = item.LogicName;
                            }

                            var propertyElement = document.CreateElement(Namespace.BPANDA.Prefix, "property", Namespace.BPANDA.URI);
                            propertyElement.SetAttribute("name", logicName);
                            propertyElement.SetAttribute("value", value);
                            propertyElement.SetAttribute("id", id);
                            resourceRole.AppendChild(propertyElement);

                        }

                        // Appending before recursing attaches resourceRole under the lane element,
                        // so the recursive call can walk up through the lane's ancestors when
                        // matching a stored fragment.
                        var ext = GetExtension(document, xmlElement);
                        ext.AppendChild(resourceRole);
                        
                        // Recursing runs the stereotype and text handling above for the assignment
                        // itself, writing into resourceRole.
                        ExtendXml(document, resourceRole, nodeResourceAtLane);
                    }
                    break;
                case BPProcess o:
                {
                    // Same node output as for collaborations, but taken from the process's owned
                    // views filtered to BPDiaProcessViewNode, with isMaster read from the
                    // IS_MASTER value instead of a property.
                    foreach (var pvn in Cache.Instance.GetList(o,K_VW2.OWNED_VIEW))
                    {
                        if (pvn is BPDiaProcessViewNode bp)
                        {
                            var isMasterView = Cache.Instance.Is(bp, IS_MASTER);
                            var position = Cache.Instance.GetPoint(pvn, POSITION);
                            var size = Cache.Instance.GetPoint(pvn,SIZE);
                            var diaNodeElement = document.CreateElement(Namespace.INO.Prefix,"node",Namespace.INO.URI);
                            diaNodeElement.SetAttribute("bpmnid",Cache.Instance.GetUniqueId(pvn));
                            diaNodeElement.SetAttribute("x",FormattableString.Invariant($"{position.X:0.##}"));
                            diaNodeElement.SetAttribute("y",FormattableString.Invariant($"{position.Y:0.##}"));
                            diaNodeElement.SetAttribute("width",FormattableString.Invariant($"{size.X:0.##}"));
                            diaNodeElement.SetAttribute("height",FormattableString.Invariant($"{size.Y:0.##}"));
                            diaNodeElement.SetAttribute("isMaster",$"{isMasterView.ToString().ToLower()}");

                            var fillColor = Cache.Instance.Get(bp, FILLCOLOR);
                            if (!string.IsNullOrEmpty(fillColor)&&fillColor.Length>8)
                            {
                                fillColor = fillColor[..(1-0)] + fillColor.Substring(3,6);
                                diaNodeElement.SetAttribute("background-color", Namespace.COLOR.URI, fillColor);
                            }
                            var extension = GetExtension(document, xmlElement);
                            extension.AppendChild(diaNodeElement);
                        }
                    }
                    break;
                }
                case BPTaskNode o:
                    //alikely
                    if (1 == Cache.Instance.GetInt(o, IS_ALIKELY))
                    {
                        // When IS_ALIKELY equals 1, each task-node view adds an ino:node whose
                        // isEmbedded is the lowercased TASK_NODE_REPRESENTATION value.
                        foreach (var pvn in Cache.Instance.GetList(o, K_VW2.OWNED_VIEW))
                        {
                            if (pvn is BPDiaTaskNode p)
                            {
                                var diaNodeElement = document.CreateElement(Namespace.INO.Prefix,"node",Namespace.INO.URI);
                                diaNodeElement.SetAttribute("bpmnid",Cache.Instance.GetUniqueId(p));
                                diaNodeElement.SetAttribute("isEmbedded", Cache.Instance.Get(p,K_CW2.TASK_NODE_REPRESENTATION).ToLower());

                                var extension = GetExtension(document, xmlElement);
                                extension.AppendChild(diaNodeElement);
                            }
                        }
                    }
                    //reference at task
                    foreach (var remove in Cache.Instance.GetList(o,K_VW2.REF_ABLE_AS_SOURCE_ORDER_OF_FLOW))
                    {
                        // Independently of the alikely flag, every entry of
                        // REF_ABLE_AS_SOURCE_ORDER_OF_FLOW adds an ino:reference carrying that
                        // entry's unique id.
                        var xmlref = GetExtension(document, xmlElement);
                        var n = document.CreateElement(Namespace.INO.Prefix,"reference",Namespace.INO.URI);
                        xmlref.AppendChild(n);
                        n.SetAttribute("id",Cache.Instance.GetUniqueId(remove));
                    }
                    break;
                case BPSequenceFlow o:
                    // A sequence flow yields a single reference here; when the referenced element
                    // is absent, no extension content is written.
                    var flowRemoveAble = Cache.Instance.GetElement(o,K_VW2.REF_ABLE_AS_SOURCE_ORDER_OF_FLOW);
                    if (flowRemoveAble == null) { break; }
                    var xmlRefOfFlow = GetExtension(document, xmlElement);
                    var nodeRefOfFlow = document.CreateElement(Namespace.INO.Prefix,"reference",Namespace.INO.URI);
                    xmlRefOfFlow.AppendChild(nodeRefOfFlow);
                    nodeRefOfFlow.SetAttribute("id",Cache.Instance.GetUniqueId(flowRemoveAble));
                    break;
                // artefact
                case BPArtifact o:
                    // Artifacts produce a reference only when the represented element is
                    // MEStereotypeAble.
                    if (o.RepresentedElement is MEStereotypeAble source)
                    {
                        var xmlArtefact = GetExtension(document, xmlElement);
                        var xmlArtefactNode = document.CreateElement(Namespace.INO.Prefix,"reference",Namespace.INO.URI);
                        xmlArtefact.AppendChild(xmlArtefactNode);
                        xmlArtefactNode.SetAttribute("id",Cache.Instance.GetUniqueId(source));
                    }
                    break;
            }
        }

        public override Namespace GetNamespace()
        {
            return Namespace.INO;
        }

        public override string GetDefinition()
        {
            return "tInnovator";
        }
    }
}
