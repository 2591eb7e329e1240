/*
 * Turns a process activity into a BPMN XML element: its attributes, its loop settings, and the
 * linked model elements the exporter must also visit. ToXml creates the element under root and
 * first lets the IO specification write into it. It then adds attributes, description, extension
 * content and child elements, in that order. Each method tests the wrapped object MOh as a
 * BPActivityNode and skips the activity-specific work if the test fails. Linked elements and
 * attribute values are read from the shared Cache singleton. AddLoopCharacteristics is not called
 * from ToXml and has to be invoked separately.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNExport.Extensions;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model
{
    internal abstract class BPMNActivity : BpmnFlowNode
    {
        /// <summary>
        /// Built once in the constructor from the wrapped object and used by ToXml for every
        /// serialization of this activity.
        /// </summary>
        protected readonly BPMNIOSpecification IOSpecification;

        protected BPMNActivity(ELElement ohElem)
            : base(ohElem)
        {
            // Runs after the base constructor, so MOh is already set when the IO specification is
            // created from it.
            IOSpecification = new BPMNIOSpecification(MOh);
        }

        /// <summary>
        /// Writes the activity-specific attributes first and the base attributes afterwards; a
        /// non-activity object gets only the base attributes.
        /// </summary>
        internal override void AddAttributes(XmlDocument document, XmlElement elemSelf)
        {
            if (MOh is BPActivityNode flowNode)
            {
                // The cached value is lowercased, so a value such as "True" is written as "true",
                // the lowercase form that XML Schema booleans use.
                elemSelf.SetAttribute("isForCompensation",
                                      Cache.Instance.Get(flowNode, K_CW2.BP_ACTIVITYNODE_FORCOMPENSATION).ToLower());
                // Unlike completionQuantity, startQuantity is always written, even when the cache
                // returns an empty string.
                elemSelf.SetAttribute("startQuantity", Cache.Instance.Get(flowNode, K_CW2.BP_ACTIVITYNODE_STARTQUANTITY));

                var completionQuantity = Cache.Instance.Get(flowNode, K_CW2.BP_ACTIVITYNODE_COMPLETIONQUANTITY);
                // completionQuantity is left out when it is empty or "1", the BPMN default; for
                // example "3" is written, while "1" produces no attribute.
                if (!string.IsNullOrEmpty(completionQuantity) &&
                    !completionQuantity.Equals("1"))
                {
                    elemSelf.SetAttribute("completionQuantity", completionQuantity);
                }

                // Only the first outgoing flow flagged as the loop default becomes the "default"
                // attribute; the break ignores any later flagged flows.
                foreach (BPSequenceFlow sequenceFlow in flowNode.GetOutgoingSequenceFlow())
                {
                    if (Cache.Instance.Is(sequenceFlow, K_CW2.BP_OUTGOING_SEQUENCEFLOW_ISACTIVITYLOOPDEF))
                    {
                        elemSelf.SetAttribute("default", Cache.Instance.GetUniqueId(sequenceFlow));
                        break;
                    }
                }
            }

            base.AddAttributes(document, elemSelf);
        }

        /// <summary>
        /// Appends BPMN loop markup that matches the loop type cached for the activity; a
        /// non-activity, a type other than stdLoop or multiLoop, or a LoopCharacteristics object of
        /// the wrong class writes nothing.
        /// </summary>
        internal void AddLoopCharacteristics(XmlDocument document, XmlElement elemSelf,
                                             ExtensionHandler handler)
        {
            if (!(MOh is BPActivityNode element))
                return;

            // The cached integer is cast straight to the enum, so a value that matches neither
            // branch below falls through silently.
            K_BP_ACTIVITY_LOOPCHARX_TYPE loopCharacteristicsType =
                (K_BP_ACTIVITY_LOOPCHARX_TYPE) Cache.Instance.GetInt(element,
                                                                     K_CW2.BP_ACTIVITY_LOOPCHARX_TYPE);

            if (loopCharacteristicsType == K_BP_ACTIVITY_LOOPCHARX_TYPE.stdLoop)
            {
                if (element.LoopCharacteristics is BPStdLoopCharx stdLoop)
                {
                    XmlElement loopCharacteristics =
                        document.CreateElement(Namespace.BPMN.Prefix, "standardLoopCharacteristics",
                                               Namespace.BPMN.URI);
                    // bool.ToString gives "True" or "False", and lowercasing turns these into the
                    // XML boolean forms.
                    loopCharacteristics.SetAttribute("testBefore", stdLoop.TestBefore.ToString().ToLower());
                    string loopMaximum = stdLoop.LoopMaximum;
                    // loopMaximum is written only if it parses as an int and is rewritten from the
                    // parsed value, so " 5" becomes "5" and a non-numeric value is dropped.
                    if (!string.IsNullOrEmpty(loopMaximum) && int.TryParse(loopMaximum, out int loopMaxResult))
                    {
                        loopCharacteristics.SetAttribute("loopMaximum", loopMaxResult.ToString());
                    }

                    string loopCondition = stdLoop.LoopCondition;
                    if (!string.IsNullOrEmpty(loopCondition))
                    {
                        XmlElement condition = document.CreateElement(Namespace.BPMN.Prefix, "loopCondition",
                                                                      Namespace.BPMN.URI);
                        condition.AppendChild(document.CreateTextNode(loopCondition));
                        loopCharacteristics.AppendChild(condition);
                    }

                    // Attached to the activity only after its attribute and condition child are
                    // complete.
                    elemSelf.AppendChild(loopCharacteristics);
                }
            }
            else if (loopCharacteristicsType == K_BP_ACTIVITY_LOOPCHARX_TYPE.multiLoop)
            {
                if (element.LoopCharacteristics is BPMultiInstLoopCharx multiLoop)
                {
                    // Reuses an existing multiInstanceLoopCharacteristics child in the BPMN
                    // namespace, so a repeated call does not add a second element.
                    XmlElement loopCharacteristics =
                        elemSelf.ChildNodes.OfType<XmlElement>()
                                .FirstOrDefault(x => x.LocalName.Equals("multiInstanceLoopCharacteristics") &&
                                                     x.NamespaceURI.Equals(Namespace.BPMN.URI));

                    if (loopCharacteristics == null)
                    {
                        loopCharacteristics = document.CreateElement(Namespace.BPMN.Prefix,
                                                                     "multiInstanceLoopCharacteristics",
                                                                     Namespace.BPMN.URI);
                        elemSelf.AppendChild(loopCharacteristics);
                    }

                    // isSequential is written only when true; false is left out and keeps the BPMN
                    // default.
                    if (multiLoop.IsSequential)
                    {
                        loopCharacteristics.SetAttribute("isSequential",
                                                         multiLoop.IsSequential.ToString().ToLower());
                    }

                    string loopCardinality = multiLoop.LoopCardinality;
                    if (!string.IsNullOrEmpty(loopCardinality))
                    {
                        XmlElement cardinality = document.CreateElement(Namespace.BPMN.Prefix, "loopCardinality",
                                                                        Namespace.BPMN.URI);
                        cardinality.AppendChild(document.CreateTextNode(loopCardinality));
                        loopCharacteristics.AppendChild(cardinality);
                    }

                    string loopCompletionCondition = multiLoop.CompletionCondition;
                    if (!string.IsNullOrEmpty(loopCompletionCondition))
                    {
                        XmlElement completionCondition = document.CreateElement(Namespace.BPMN.Prefix,
                                                                                "completionCondition",
                                                                                Namespace.BPMN.URI);
                        completionCondition.AppendChild(document.CreateTextNode(loopCompletionCondition));
                        loopCharacteristics.AppendChild(completionCondition);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the base children followed by the sources of outgoing association artifacts;
        /// unlike GetAdditionalElements, duplicates are kept.
        /// </summary>
        internal override IEnumerable<ELElement> GetChildren()
        {
            List<ELElement> returnList = new List<ELElement>();

            returnList.AddRange(base.GetChildren());

            if (MOh is BPActivityNode node)
            {
                List<ELElement> artifactSources = 
                    Cache.Instance.GetList(node, K_VW2.BP_ACTIVITYNODE_OUTGOING_ASSOCIATIONARTIFACT_SOURCE);
                returnList.AddRange(artifactSources);
            }

            return returnList;
        }

        /// <summary>
        /// Collects assigned resources and the sources of incoming data-output associations, then
        /// removes duplicates.
        /// </summary>
        internal override IEnumerable<ELElement> GetAdditionalElements()
        {
            List<ELElement> returnList = new List<ELElement>();

            if (MOh is BPActivityNode node)
            {
                List<ELElement> resources = Cache.Instance.GetList(node, K_VW2.BP_ACTIVITY_RESOURCE);
                returnList.AddRange(resources);

                List<ELElement> dataAssoc = Cache.Instance.GetList(node, K_VW2.BP_ACTIVITY_INCOMING_ASSOCIATION_DATAOUTPUT_SOURCE);
                returnList.AddRange(dataAssoc);
            }

            // Distinct keeps the first occurrence of each element, so an element found under both
            // keys appears once, in its resource position.
            returnList = returnList.Distinct().ToList();

            return returnList;
        }

        /// <summary>
        /// The element is attached to root before it is filled, and the IO specification is written
        /// first so its children come before those added by AddElement.
        /// </summary>
        internal override void ToXml(XmlDocument document, XmlElement root, ExtensionHandler handler)
        {
            XmlElement elemSelf = document.CreateElement(Namespace.BPMN.Prefix, ElementTag, Namespace.BPMN.URI);
            root.AppendChild(elemSelf);

            IOSpecification.ToXml(document, elemSelf, handler);

            AddAttributes(document, elemSelf);
            AddDescription(elemSelf);
            AddExtension(document, elemSelf, handler);
            AddElement(document, elemSelf);
        }
    }
}
