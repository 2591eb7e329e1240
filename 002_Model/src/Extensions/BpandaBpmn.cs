/*
 * Builds the vendor-specific BPMN extension content for one model element and writes it into the
 * XML node produced for that element. ExtendXml reads the element's texts, type-specific
 * attributes, stereotype properties and labels into PropertyDescription lists. It writes them as
 * bpanda and ino child elements, then adds per-language translations under localization elements.
 * The instance keeps state between calls: diagrams are collected in ListDiagram, and the owning
 * ADModel is looked up once and reused for every later element. Diagram planes get their own
 * branch that only writes name and documentation translations of the owning diagram.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using System.Xml;
using SOLNONEX.Innovator.API;
using SOLNONEX.Innovator.API.icw2bc;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2br;
using SOLNONEX.Innovator.API.icw2bpdia;
using SOLNONEX.Innovator.API.icw2class;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2gc;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2pres;
using SOLNONEX.Innovator.API.srv;
using SOLNONEX.Innovator.Plugins.BPMNExport.Model;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;
using SOLNONEX.Innovator.Util.Document;
using SOLNONEX.Innovator.Util.Document.BBCodeExport;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Extensions
{
    /// <summary>
    /// Extension writer for the BPANDA namespace; ExtendXml is called per element and shares the
    /// cached Model and ListDiagram between calls, so one instance is meant to serve a single
    /// export.
    /// </summary>
    public class bpandaBpmn : BaseBpmn
    {
        /// <summary>
        /// Accumulates every BPDia passed to ExtendXml, across calls; created on first use.
        /// </summary>
        public List<BPDia> ListDiagram { get; set; }

        /// <summary>
        /// Set lazily from the first ELContAsgnAble element's transitive ADModel owner and reused
        /// afterwards, so the model locale and translation lookups of all later elements come from
        /// that model.
        /// </summary>
        public ADModel Model { get; set; }

        /// <summary>
        /// Name (compared case-insensitively) of a text or flow document that is left out of the
        /// exported texts.
        /// </summary>
        private const string TEXT = "BPMN EXTENSION";

        #region Abstract Implementations
        
        /// <summary>
        /// Gathers texts, attribute properties, stereotype properties and labels for ohElem, then
        /// (for non-diagram elements with a model) emits them plus their translations into
        /// xmlElement; for a BPMNPlane it emits only the diagram's translated name and
        /// documentation.
        /// </summary>
        public override void ExtendXml(XmlDocument document, XmlElement xmlElement, ELElement ohElem)
        {
            var context = ohElem.Context;
            var ohBPDia = ohElem as BPDia;
            var ohMTextAble = ohElem as MMTextAble;

            // Created lazily so a null list left by a caller does not break the append below.
            if (ListDiagram == null)
            {
                ListDiagram = (new List<BPDia>());
            }

            if (ohBPDia != null)
            {
                ListDiagram.Add(ohBPDia);
            }

            // Properties from Model Extensions
            var listProperty = new List<PropertyDescription>();
            // Texts from Model Extensions
            var dictionaryText = new Dictionary<string, MMTextValue>();
            // Texts are only gathered for text-able elements that are not diagrams; for diagrams
            // listProperty and dictionaryText stay empty.
            if (ohMTextAble != null && ohBPDia == null)
            {
                ARG_ModifyFlowDocumentsReq argModifyFlowDocumentsReq = ohMTextAble.GetModifyFlowDocuments();
                Dictionary<string, Tuple<string, bool>> dictionaryFlowDocuments = new Dictionary<string, Tuple<string, bool>>();
                // SeqValue, SeqReadOnly, SeqText and SeqDefault are parallel sequences read with
                // the same index i; read-only flow documents are skipped.
                for (int i = 0; i < argModifyFlowDocumentsReq.SeqValue.Count; i++)
                {
                    if (!argModifyFlowDocumentsReq.SeqReadOnly[i])
                    {
                        var key = Cache.Instance.Get(argModifyFlowDocumentsReq.SeqText[i], K_CW2.Name);
                        // Drops the excluded extension text, entries without a name, and repeated
                        // names, so the first non-read-only flow document with a given name wins.
                        if (!TEXT.Equals(key?.ToUpper()) && !string.IsNullOrEmpty(key) && !dictionaryFlowDocuments.ContainsKey(key))
                        {
                            var value = argModifyFlowDocumentsReq.SeqValue[i];
                            var valueDefault = argModifyFlowDocumentsReq.SeqDefault[i];
                            dictionaryFlowDocuments[key] = new Tuple<string, bool>(value, valueDefault);
                        }
                    }
                }

                // Only entries whose default flag is false become exported text properties;
                // entries still flagged as default are kept in the dictionary solely so their
                // MMTextValue can be matched below.
                foreach (KeyValuePair<string, Tuple<string, bool>> keyValuePair in dictionaryFlowDocuments)
                {
                    if (keyValuePair.Value.Item2 == false)
                    {
                        var value = keyValuePair.Value.Item1;
                        listProperty.Add(new PropertyDescription { LogicName = keyValuePair.Key, Value = value });
                    }
                }

                // Same filtering for plain text values, except that this loop does not look at a
                // read-only flag.
                ARG_MMTextValueList argMmTextValueList = ohMTextAble.GetModifyTextValues();
                Dictionary<string, Tuple<string, bool>> dictionaryText2 = new Dictionary<string, Tuple<string, bool>>();
                for (int i = 0; i < argMmTextValueList.SeqValue.Count; i++)
                {
                    var key = Cache.Instance.Get(argMmTextValueList.SeqText[i], K_CW2.Name);
                    if (!TEXT.Equals(key?.ToUpper()) && !string.IsNullOrEmpty(key) && !dictionaryText2.ContainsKey(key))
                    {
                        var value = argMmTextValueList.SeqValue[i];
                        var valueDefault = argMmTextValueList.SeqDefault[i];
                        dictionaryText2[key] = new Tuple<string, bool>(value, valueDefault);
                    }
                }

                foreach (KeyValuePair<string, Tuple<string, bool>> keyValuePair in dictionaryText2)
                {
                    if (keyValuePair.Value.Item2 == false)
                    {
                        var value = keyValuePair.Value.Item1;
                        listProperty.Add(new PropertyDescription { LogicName = keyValuePair.Key, Value = value });
                    }
                }

                // Maps each kept name to its MMTextValue object; the first text value per name
                // wins, and names filtered out above never enter this dictionary. These objects
                // are later passed to GetTextTranslation per locale.
                var valueTexts = Cache.Instance.GetList(ohMTextAble, K_VW2.MMTextable_Texts);
                foreach (var ohValue in valueTexts)
                {
                    var ohTextValue = ohValue as MMTextValue;
                    if (ohTextValue != null)
                    {
                        var key = Cache.Instance.Get(ohTextValue, K_CW2.Name);
                        if (!dictionaryText.ContainsKey(key))
                        {
                            if (dictionaryFlowDocuments.ContainsKey(key) ||
                                dictionaryText2.ContainsKey(key))
                            {
                                dictionaryText[key] = ohTextValue;
                            }
                        }
                    }
                }
            }
            
            // Model Extensions (Properties)
            var stereotypeProperties = new List<PropertyDescription>();
            // C# takes the first case whose type matches, so the order of these cases decides
            // which block runs for an element matching more than one listed type; enum-typed
            // attributes are exported by their enum member name via ToString.
            switch (ohElem)
            {
                case BPArtifact ohBPArtifact:
                    PropertyDescription.ExportProperty(context, K_VATTR.BPArtifact_DocText, Cache.Instance.Get(ohBPArtifact, K_CW2.Name), ref stereotypeProperties);
                    PropertyDescription.ExportProperty(context, K_VATTR.BPArtifact_IINamekind, ((K_NAME)Cache.Instance.GetInt(ohBPArtifact, K_CW2.NameKind)).ToString(), ref stereotypeProperties);
                    break;
                case BPDataObject ohBPDataObject:
                    PropertyDescription.ExportProperty(context, K_VATTR.BPArtifact_IINamekind, ((K_NAME)Cache.Instance.GetInt(ohBPDataObject, K_CW2.NameKind)).ToString(), ref stereotypeProperties);
                    // The value is lower-cased before export, so a text such as "True" is written
                    // as "true".
                    PropertyDescription.ExportProperty(context, K_VATTR.BPDataObject_IsCollection, Cache.Instance.Get(ohBPDataObject, K_CW2.DefBPDataObject_isCollection).ToLower(), ref stereotypeProperties);
                    break;
                case BPEventNode ohBPEventNode:
                    PropertyDescription.ExportProperty(context, K_VATTR.BPNode_EndNode, Cache.Instance.Get(ohBPEventNode, K_CW2.BPNode_IsEndNode), ref stereotypeProperties);
                    PropertyDescription.ExportProperty(context, K_VATTR.BPNode_StartNode, Cache.Instance.Get(ohBPEventNode, K_CW2.BPNode_IsStartNode), ref stereotypeProperties);
                    PropertyDescription.ExportProperty(context, K_VATTR.BPNode_CatchNode, Cache.Instance.Get(ohBPEventNode, K_CW2.BPNode_IsCatchNode), ref stereotypeProperties);
                    PropertyDescription.ExportProperty(context, K_VATTR.BPArtifact_DocText, Cache.Instance.Get(ohBPEventNode, K_CW2.Name), ref stereotypeProperties);
                    break;
                case BPEventDefinition ohBPEventDefinition:
                    PropertyDescription.ExportProperty(context, K_VATTR.BPArtifact_DocText, Cache.Instance.Get(ohBPEventDefinition, K_CW2.Name), ref stereotypeProperties);
                    PropertyDescription.ExportProperty(context, K_VATTR.BPArtifact_IINamekind, ((K_NAME)Cache.Instance.GetInt(ohBPEventDefinition, K_CW2.NameKind)).ToString(), ref stereotypeProperties);
                    break;
                case BPLane ohBPLane:
                    PropertyDescription.ExportProperty(context, K_VATTR.BPArtifact_DocText, Cache.Instance.Get(ohBPLane, K_CW2.Name), ref stereotypeProperties);
                    break;
                case BPGateway ohBPGateway:
                    PropertyDescription.ExportProperty(context, K_VATTR.BPGateway_GatewayDirection, Cache.Instance.Get(ohBPGateway, K_CW2.BPGateway_GatewayDirection).ToLower(), ref stereotypeProperties);
                    PropertyDescription.ExportProperty(context, K_VATTR.BPGateway_GatewayType, ((K_BP_GATEWAY_TYPE)Cache.Instance.GetInt(ohBPGateway, K_CW2.BPGateway_GatewayType)).ToString(), ref stereotypeProperties);
                    break;
                case BPItemDefinition ohBPItemDefinition:
                    PropertyDescription.ExportProperty(context, K_VATTR.BPArtifact_DocText, Cache.Instance.Get(ohBPItemDefinition, K_CW2.Name), ref stereotypeProperties);
                    break;
                case BPProcess ohBPProcess:
                    PropertyDescription.ExportProperty(context, K_VATTR.BPProcess_Visibility, Cache.Instance.Get(ohBPProcess, K_CW2.BPProcess_Visibility), ref stereotypeProperties);
                    break;
                case BPMessageFlow ohBPMessageFlow:
                    PropertyDescription.ExportProperty(context, K_VATTR.BPArtifact_DocText, Cache.Instance.Get(ohBPMessageFlow, K_CW2.Name), ref stereotypeProperties);
                    break;
                case BPSequenceFlow ohBPSequenceFlow:
                    // The expression comes from a linked BCExpression when one exists; otherwise
                    // the plain expression string is used, and only if it is non-empty.
                    var ohBPSequenceFlowBCExpression = Cache.Instance.Get(ohBPSequenceFlow, K_VW2.End_to_Generic) as BCExpression;
                    if (ohBPSequenceFlowBCExpression != null)
                    {
                        PropertyDescription.ExportProperty(context, K_VATTR.BPSequenceFlow_Expression, Cache.Instance.Get(ohBPSequenceFlowBCExpression, K_CW2.BCExpression_ExpressionText), ref stereotypeProperties);
                    }
                    else
                    {
                        var strEndToGenericExpression = Cache.Instance.Get(ohBPSequenceFlow, K_CW2.EndToGenericExpression);
                        if (!string.IsNullOrEmpty(strEndToGenericExpression))
                        {
                            PropertyDescription.ExportProperty(context, K_VATTR.BPSequenceFlow_Expression, strEndToGenericExpression, ref stereotypeProperties);
                        }
                    }
                    // Condition type, immediacy and name are exported for every sequence flow,
                    // whichever expression source was used.
                    PropertyDescription.ExportProperty(context, K_VATTR.BPTransition_ConditionType, Cache.Instance.Get(ohBPSequenceFlow, K_CW2.BPTransition_ConditionType), ref stereotypeProperties);
                    PropertyDescription.ExportProperty(context, K_VATTR.BPSequenceFlow_IsImmediate, Cache.Instance.Get(ohBPSequenceFlow, K_CW2.BPSequenceFlow_IsImmediate), ref stereotypeProperties);
                    PropertyDescription.ExportProperty(context, K_VATTR.BPArtifact_DocText, Cache.Instance.Get(ohBPSequenceFlow, K_CW2.Name), ref stereotypeProperties);
                    break;
                case BPSubProcess ohBPSubProcess:
                    PropertyDescription.ExportProperty(context, K_VATTR.BPAggregatorNode_Black_box, Cache.Instance.Get(ohBPSubProcess, K_CW2.BPNode_IsEndNode), ref stereotypeProperties);
                    PropertyDescription.ExportProperty(context, K_VATTR.BPAggregatorNode_Compensation, Cache.Instance.Get(ohBPSubProcess, K_CW2.BPNode_IsStartNode), ref stereotypeProperties);
                    PropertyDescription.ExportProperty(context, K_VATTR.BPAggregatorNode_Iterating, Cache.Instance.Get(ohBPSubProcess, K_CW2.BPNode_IsCatchNode), ref stereotypeProperties);
                    PropertyDescription.ExportProperty(context, K_VATTR.BPAggregatorNode_Multiple_instances, Cache.Instance.Get(ohBPSubProcess, K_CW2.BPTaskNode_IsMultipleInstances), ref stereotypeProperties);
                    break;
                case BPTaskNode ohBPTaskNode:
                    PropertyDescription.ExportProperty(context, K_VATTR.BPAggregatorNode_Black_box, Cache.Instance.Get(ohBPTaskNode, K_CW2.BPNode_IsEndNode), ref stereotypeProperties);
                    PropertyDescription.ExportProperty(context, K_VATTR.BPAggregatorNode_Compensation, Cache.Instance.Get(ohBPTaskNode, K_CW2.BPNode_IsStartNode), ref stereotypeProperties);
                    PropertyDescription.ExportProperty(context, K_VATTR.BPAggregatorNode_Iterating, Cache.Instance.Get(ohBPTaskNode, K_CW2.BPNode_IsCatchNode), ref stereotypeProperties);
                    PropertyDescription.ExportProperty(context, K_VATTR.BPAggregatorNode_Multiple_instances, Cache.Instance.Get(ohBPTaskNode, K_CW2.BPTaskNode_IsMultipleInstances), ref stereotypeProperties);
                    break;
                case BPActivityResource ohBPActivityResource:
                    PropertyDescription.ExportProperty(context, K_VATTR.BPActivityResource_Allocationvokability, Cache.Instance.Get(ohBPActivityResource, K_CW2.Availability), ref stereotypeProperties);
                    PropertyDescription.ExportProperty(context, K_VATTR.BPActivityResource_Quantityrequired, Cache.Instance.Get(ohBPActivityResource, K_CW2.QtyRequired), ref stereotypeProperties);
                    PropertyDescription.ExportProperty(context, K_VATTR.BPActivityResource_RaciType, ((K_BP_ACTIVITYRESOURCE_RACI_TYPE)Cache.Instance.GetInt(ohBPActivityResource, K_CW2.ActivityResource_RACIType)).ToString(), ref stereotypeProperties);
                    break;
                case BPGlobalTaskResource ohBPGlobalTaskResource:
                    PropertyDescription.ExportProperty(context, K_VATTR.BPGlobalTaskResource_Allocationvokability, Cache.Instance.Get(ohBPGlobalTaskResource, K_CW2.Availability), ref stereotypeProperties);
                    PropertyDescription.ExportProperty(context, K_VATTR.BPGlobalTaskResource_Quantityrequired, Cache.Instance.Get(ohBPGlobalTaskResource, K_CW2.QtyRequired), ref stereotypeProperties);
                    PropertyDescription.ExportProperty(context, K_VATTR.BPGlobalTaskResource_RaciType, ((K_BP_ACTIVITYRESOURCE_RACI_TYPE)Cache.Instance.GetInt(ohBPGlobalTaskResource, K_CW2.ActivityResource_RACIType)).ToString(), ref stereotypeProperties);
                    break;
                case BPResourceAtProcess ohBPResourceAtProcess:
                    PropertyDescription.ExportProperty(context, K_VATTR.BPResourceAtProcess_Allocationvokability, Cache.Instance.Get(ohBPResourceAtProcess, K_CW2.Availability), ref stereotypeProperties);
                    PropertyDescription.ExportProperty(context, K_VATTR.BPResourceAtProcess_Quantityrequired, Cache.Instance.Get(ohBPResourceAtProcess, K_CW2.QtyRequired), ref stereotypeProperties);
                    break;
                case BRPerson ohBRPerson:
                    // Login and phone values are lower-cased; the other person fields are exported
                    // as read.
                    PropertyDescription.ExportProperty(context, K_VATTR.BRPerson_ExternalUUID, Cache.Instance.Get(ohBRPerson, K_CW2.ResourceExternalUUID), ref stereotypeProperties);
                    PropertyDescription.ExportProperty(context, K_VATTR.BRPerson_Type, ((K_BR_RESOURCE_TYPE)Cache.Instance.GetInt(ohBRPerson, K_CW2.ResourceType)).ToString(), ref stereotypeProperties);
                    PropertyDescription.ExportProperty(context, K_VATTR.BRPerson_Email, Cache.Instance.Get(ohBRPerson, K_CW2.ResourceEMail), ref stereotypeProperties);
                    PropertyDescription.ExportProperty(context, K_VATTR.BRPerson_Login, Cache.Instance.Get(ohBRPerson, K_CW2.ResourceLoginName).ToLower(), ref stereotypeProperties);
                    PropertyDescription.ExportProperty(context, K_VATTR.BRPerson_Phone, Cache.Instance.Get(ohBRPerson, K_CW2.ResourcePhone2).ToLower(), ref stereotypeProperties);
                    PropertyDescription.ExportProperty(context, K_VATTR.BRPerson_Lastname, Cache.Instance.Get(ohBRPerson, K_CW2.ResourceLastName), ref stereotypeProperties);
                    PropertyDescription.ExportProperty(context, K_VATTR.BRPerson_Firstname, Cache.Instance.Get(ohBRPerson, K_CW2.ResourceFirstName), ref stereotypeProperties);
                    PropertyDescription.ExportProperty(context, K_VATTR.BRPerson_Sex, ((K_BR_PERSON_GENDER)Cache.Instance.GetInt(ohBRPerson, K_CW2.ResPersonGender)).ToString(), ref stereotypeProperties);
                    PropertyDescription.ExportProperty(context, K_VATTR.BRPerson_Title, Cache.Instance.Get(ohBRPerson, K_CW2.ResPersonTitle), ref stereotypeProperties);
                    PropertyDescription.ExportProperty(context, K_VATTR.BRPerson_City, Cache.Instance.Get(ohBRPerson, K_CW2.ResourceCity), ref stereotypeProperties);
                    break;
                // A plain resource exports the identifier, type and contact subset of the person
                // fields under the same attribute keys.
                case BRResource ohBRResource:
                    PropertyDescription.ExportProperty(context, K_VATTR.BRPerson_ExternalUUID, Cache.Instance.Get(ohBRResource, K_CW2.ResourceExternalUUID), ref stereotypeProperties);
                    PropertyDescription.ExportProperty(context, K_VATTR.BRPerson_Type, ((K_BR_RESOURCE_TYPE)Cache.Instance.GetInt(ohBRResource, K_CW2.ResourceType)).ToString(), ref stereotypeProperties);
                    PropertyDescription.ExportProperty(context, K_VATTR.BRPerson_Email, Cache.Instance.Get(ohBRResource, K_CW2.ResourceEMail), ref stereotypeProperties);
                    PropertyDescription.ExportProperty(context, K_VATTR.BRPerson_Login, Cache.Instance.Get(ohBRResource, K_CW2.ResourceLoginName).ToLower(), ref stereotypeProperties);
                    PropertyDescription.ExportProperty(context, K_VATTR.BRPerson_Phone, Cache.Instance.Get(ohBRResource, K_CW2.ResourcePhone2).ToLower(), ref stereotypeProperties);
                    break;
                case BRResourceCL ohBRResourceCL:
                    PropertyDescription.ExportProperty(context, K_VATTR.BRPerson_ExternalUUID, Cache.Instance.Get(ohBRResourceCL, K_CW2.ResourceExternalUUID), ref stereotypeProperties);
                    break;
                case CLComponent ohCLComponent:
                    PropertyDescription.ExportProperty(context, K_VATTR.BRPerson_ExternalUUID, Cache.Instance.Get(ohCLComponent, K_CW2.ResourceExternalUUID), ref stereotypeProperties);
                    PropertyDescription.ExportProperty(context, K_VATTR.attr_cl_details, Cache.Instance.Get(ohCLComponent, K_CW2.AttrCLDetails).ToLower(), ref stereotypeProperties);
                    PropertyDescription.ExportProperty(context, K_VATTR.attr_cl_description, Cache.Instance.Get(ohCLComponent, K_CW2.AttrCLDescription).ToLower(), ref stereotypeProperties);
                    break;
                case GCConcept ohGcConcept:
                    PropertyDescription.ExportProperty(context, K_VATTR.BRPerson_ExternalUUID, Cache.Instance.Get(ohGcConcept, K_CW2.ResourceExternalUUID), ref stereotypeProperties);
                    break;
            }

            // Stereotyp Properties
            var ohElemMMStereotypeAble = ohElem as MMStereotypeAble;
            // Diagrams are excluded from stereotype export even when they are stereotype-able.
            if (ohElemMMStereotypeAble != null && !(ohElemMMStereotypeAble is BPDia))
            {
                // Name/value pairs of the stereotype properties; the names are matched against the
                // bulk query results below to find a translated label.
                var argNameValueDefaults = ohElemMMStereotypeAble.GetStereotypePropertyNameValue();
                // The property elements are cast to ELElement so they can be passed as the bulk
                // query's element sequence.
                var seqOhMMStereotypeProperty = Cache.Instance.GetList(ohElemMMStereotypeAble, K_VW2.MMStereotypable_Properties).OfType<MMStereotypeProperty>().OfType<ELElement>().ToList();
                var stereoPropValue1 = new List<string>();
                var stereoPropValue2 = new List<string>();
                var argInfoBulkIns = new List<ARG_InfoBulkIn>();

                // Two bulk name queries over the same property list; they differ only in the last
                // constructor argument, which is read back as UseTranslation to tell the
                // plain-name result from the translated-name result.
                var argInfoBulkIn1 = new ARG_InfoBulkIn
                {
                    ValInfoIn = new ARG_InfoIn(null, K_CW2.Name, null, 0, 0, 0, 0),
                    SeqElem = (seqOhMMStereotypeProperty)
                };
                argInfoBulkIns.Add(argInfoBulkIn1);

                var argInfoBulkIn2 = new ARG_InfoBulkIn
                {
                    ValInfoIn = new ARG_InfoIn(null, K_CW2.Name, null, 0, 0, 0, 1),
                    SeqElem = (seqOhMMStereotypeProperty)
                };
                argInfoBulkIns.Add(argInfoBulkIn2);

                // Both requests go out in one bulk call; the results are split by their
                // UseTranslation flag.
                var argInfoBulkResults = ELElementHelper.GetInfoBulkSequence(ohElemMMStereotypeAble.Context, argInfoBulkIns);
                foreach (var argInfoBulkResult in argInfoBulkResults)
                {
                    // Untranslated names go to stereoPropValue1 and translated names to
                    // stereoPropValue2, in result order, so the two lists are index-aligned.
                    var list = stereoPropValue1;
                    if (argInfoBulkResult.ValInfoIn.UseTranslation == 1)
                    {
                        list = stereoPropValue2;
                    }
                    foreach (var argInfoBulkResultMap in argInfoBulkResult.SeqResultMap)
                    {
                        var tempString = "";
                        // Each result is turned into one string: the first string value, else the
                        // first long, else the first boolean, else an empty string, so every
                        // result adds exactly one entry and the lists stay aligned.
                        if (argInfoBulkResultMap.ValResult.SeqString.Any())
                        {
                            tempString = argInfoBulkResultMap.ValResult.SeqString.FirstOrDefault();
                        }
                        else if (argInfoBulkResultMap.ValResult.SeqLong.Any())
                        {
                            var valueLong = argInfoBulkResultMap.ValResult.SeqLong.FirstOrDefault();
                            tempString = valueLong.ToString();
                        }
                        else if (argInfoBulkResultMap.ValResult.SeqBoolean.Any())
                        {
                            var valueBool = argInfoBulkResultMap.ValResult.SeqBoolean.FirstOrDefault();
                            tempString = valueBool.ToString();
                        }

                        list.Add(tempString);
                    }
                }

                // Pairs each stereotype value with its translated label by position, e.g. names
                // ["Owner","Cost"] and translated ["Owner (t)","Cost (t)"] give "Cost" index 1 and
                // label "Cost (t)".
                foreach (var argStereotypeProperty in argNameValueDefaults)
                {
                    var stereoPropName = argStereotypeProperty.StrName;
                    var stereoPropValue = argStereotypeProperty.StrValue;
                    if (string.IsNullOrEmpty(stereoPropName)) continue;
                    var index = stereoPropValue1.IndexOf(stereoPropName);
                    // Properties whose name is missing from the plain-name list, or has no
                    // translated entry at that index, are not exported.
                    if (index < 0 || index >= stereoPropValue2.Count) continue;
                    var labelTranslation = stereoPropValue2[index];
                    ExportStereotypeProperty(stereoPropName, labelTranslation, stereoPropValue, ref stereotypeProperties);
                }
            }
                
            // Labels
            var ohElemMMLabelAble = ohElem as MMLabelAble;
            // Labels follow the same diagram exclusion; each becomes a property with no model name
            // and an id prefixed "label_".
            if (ohElemMMLabelAble != null && !(ohElemMMLabelAble is BPDia))
            {
                var argLabelValues = ohElemMMLabelAble.GetLabelNameValue();
                foreach (var argLabelValue in argLabelValues)
                {
                    var labelName = argLabelValue.StrName;
                    var labelValue = argLabelValue.StrValue;
                    if (string.IsNullOrEmpty(labelName)) continue;
                    ExportLabel(labelName, labelValue, ref stereotypeProperties);
                }
            }

            // Context, Attribute/Expression
            var ohElemAsgn = ohElem as ELContAsgnAble;
            // Translations and the property/text output below apply only to context-assignable
            // elements; other element types get nothing written in this method.
            if (ohElemAsgn != null)
            {
                // Resolved once; if the first element has no ADModel owner, the lookup is retried
                // on the next element.
                if (Model == null)
                {
                    var listConsumers = ohElemAsgn.GetOwnerTransitive<ADModel>();
                    Model = listConsumers.FirstOrDefault();
                }

                // The BPMNDI plane node carries the diagram's translations, so it is handled apart
                // from ordinary elements.
                if (string.Equals(xmlElement.LocalName, "BPMNPlane") &&
                    string.Equals(xmlElement.NamespaceURI, Namespace.BPMNDI.URI))
                {
                    if (Model != null)
                    {
                        var listM2Locale = Model.GetM2LocaleDetails();
                        var listTranslation = new List<ADTranslationAble>();
                        foreach (var argM2LocaleDetails in listM2Locale)
                        {
                            // Only non-model locales that have a translation object are used; the
                            // model's own locale is already in the exported attributes.
                            if (!argM2LocaleDetails.IsModelLocale && argM2LocaleDetails.OhTrans != null)
                            {
                                listTranslation.Add(argM2LocaleDetails.OhTrans);
                            }
                        }

                        // Without any non-model translation there is nothing to write for the
                        // plane.
                        if (listTranslation.Any())
                        {
                            var ctx = Model.Context;
                            var list = new List<ELUUIDAble>();
                            // The plane element's owner is taken as the diagram whose name and
                            // documentation are translated.
                            list.Add(ohElemAsgn.Owner as BPDia);
                            var argTranslationProperty = ADTranslationAbleHelper
                                .GetTranslations(ctx, list, listTranslation, true);
                            foreach (var argTranslationLanguage in argTranslationProperty.SeqLang)
                            {
                                var strLocale = argTranslationLanguage.StrLocale;
                                // The XML language is the first two characters of the locale code,
                                // e.g. "de_DE" gives "de"; a code shorter than two characters
                                // makes Substring throw.
                                var xmlLang = strLocale.Substring(0, 2 - 0);
                                var translateNameDia = "";
                                var translateDocumentationDia = "";
                                foreach (var argTranslationProperty1 in argTranslationLanguage.SeqTrans)
                                {
                                    // The DocText attribute holds the name; a later match
                                    // overwrites an earlier one.
                                    if (argTranslationProperty1.ValProp.KVAttr == K_VATTR.BPArtifact_DocText)
                                    {
                                        translateNameDia = argTranslationProperty1.StrTranslation;
                                    }
                                    else if (argTranslationProperty1.ValProp.KVAttr == K_VATTR.BPArtifact_Documentation)
                                    {
                                        // Only the first non-empty documentation translation is
                                        // kept.
                                        if (string.IsNullOrEmpty(translateDocumentationDia))
                                        {
                                            translateDocumentationDia = argTranslationProperty1.StrTranslation;
                                        }
                                    }
                                }
                                
                                // The diagram extension element is only requested when this
                                // language has a name or documentation to write.
                                if (!string.IsNullOrEmpty(translateNameDia) || !string.IsNullOrEmpty(translateDocumentationDia))
                                {
                                    var localizationElement = GetDiagramExtension(document, xmlElement);
                                    if (!string.IsNullOrEmpty(translateNameDia))
                                    {
                                        // The "../" path makes the i18n target for documentation
                                        // "../@documentation"; name translations carry no target.
                                        ExportAttributeTranslation(document, localizationElement, xmlLang, "name", translateNameDia, "../");
                                    }

                                    if (!string.IsNullOrEmpty(translateDocumentationDia))
                                    {
                                        ExportAttributeTranslation(document, localizationElement, xmlLang, "documentation", translateDocumentationDia, "../");
                                    }
                                }
                            }
                        }
                    }
                }
                else if (ohBPDia == null && !(ohElemAsgn is PRDiaNode))
                {
                    // Attribute
                    if (Model != null)
                    {
                        // Expects the model's locale list to contain an entry flagged
                        // IsModelLocale; its two-letter code is the reference language for all
                        // name lookups below.
                        var listM2Locale = Model.GetM2LocaleDetails();
                        var strLang = listM2Locale.FirstOrDefault(x => x.IsModelLocale).Code;
                        var xmlLangModel = strLang.Substring(0, 2 - 0);
                        
                        // Both dictionaries map two-letter language to (property id to translated
                        // name); the first holds property names, the second the names of
                        // type-range values.
                        var dictionaryTranslationName = new Dictionary<string, Dictionary<string, string>>();
                        var dictionaryTranslationNameType = new Dictionary<string, Dictionary<string, string>>();
                        // Getting attribute names
                        if (ohElemAsgn is ADClientAble)
                        {
                            // Property name translations are only fetched for client-able
                            // elements; for others both dictionaries stay empty and properties
                            // keep their logic names.
                            var ohClientAble = ohElemAsgn as ADClientAble;
                            // Every locale with a translation object is queried, including the
                            // model locale when it has one, so the model-language entry used as
                            // reference can be filled.
                            var listM2Locales = listM2Locale.Where(x => x?.OhTrans != null).Select(x => x.OhLocale).ToList();
                            var ctx = ohElem.Context;
                            var list = new List<ADClientAble>();
                            list.Add(ohClientAble);
                            // One request returns the translated property names for all chosen
                            // locales at once.
                            var argLangPropList = ADTranslationAbleHelper.GetPropertyTranslations(ctx, list, listM2Locales);

                            foreach (var argLangPropResult in argLangPropList.SeqLang)
                            {
                                // Languages are keyed by the first two characters of the language
                                // object's name, so two locales sharing a prefix fill the same
                                // dictionary and later entries overwrite earlier ones.
                                var xmlLang = argLangPropResult.OhLang.Name.Substring(0, 2 - 0);
                                if (!dictionaryTranslationName.ContainsKey(xmlLang))
                                {
                                    dictionaryTranslationName[xmlLang] = new Dictionary<string, string>();
                                }
                                if (!dictionaryTranslationNameType.ContainsKey(xmlLang))
                                {
                                    dictionaryTranslationNameType[xmlLang] = new Dictionary<string, string>();
                                }
                                foreach (var argLangProp in argLangPropResult.SeqProp)
                                {
                                    var name = argLangProp.StrTranslation;
                                    var nameId = argLangProp.ValProp.StrName;
                                    // Type-range items are translated value names rather than
                                    // property names, so they are stored separately and later
                                    // matched against exported property values.
                                    if (argLangProp.ValProp.OhItem is MM2TypeRange)
                                    {
                                        dictionaryTranslationNameType[xmlLang][nameId] = name;
                                    }
                                    else
                                    {
                                        dictionaryTranslationName[xmlLang][nameId] = name;
                                    }
                                }
                            }
                        }

                        // Re-keys each non-model language's value translations by the
                        // model-language name, because exported property values are in the model
                        // language. Example: model "en" has {"K1":"High"} and "de" has
                        // {"K1":"Hoch"}; "de" becomes {"High":"Hoch"}.
                        foreach (var xmlLang in dictionaryTranslationNameType)
                        {
                            // The model language itself is skipped, and nothing is re-keyed when
                            // the model language has no value translations at all.
                            if (xmlLang.Key.Equals(xmlLangModel) || !dictionaryTranslationNameType.ContainsKey(xmlLangModel))
                            {
                                continue;
                            }
                            // Changes are collected first and applied after the loop, because a
                            // Dictionary cannot be modified while it is being enumerated.
                            var dictionaryTemp = new Dictionary<string, string>();
                            var listTemp = new List<string>();
                            foreach (var valueElement in xmlLang.Value)
                            {
                                if (dictionaryTranslationNameType[xmlLangModel].ContainsKey(valueElement.Key))
                                {
                                    var translatedNameKey = dictionaryTranslationNameType[xmlLangModel][valueElement.Key];
                                    // Keys whose model-language name equals the id are left as
                                    // they are.
                                    if (!translatedNameKey.Equals(valueElement.Key))
                                    {
                                        dictionaryTemp[translatedNameKey] = valueElement.Value;
                                        listTemp.Add(valueElement.Key);
                                    }
                                }
                            }

                            foreach (var key in listTemp)
                            {
                                dictionaryTranslationNameType[xmlLang.Key].Remove(key);
                            }

                            foreach (var keyValuePair in dictionaryTemp)
                            {
                                dictionaryTranslationNameType[xmlLang.Key][keyValuePair.Key] = keyValuePair.Value;
                            }
                        }

                        // Ensures at most one exported text is marked as documentation, the first
                        // with non-empty plain text.
                        var isFirstElement = false;
                        foreach (var textProperty in listProperty)
                        {
                            var textPropName = textProperty.LogicName;
                            var textPropModelName = textPropName;
                            // The model name defaults to the logic name and is replaced by the
                            // model-language translation when one exists; it is stored on the
                            // property for the per-locale lookups further down.
                            if (dictionaryTranslationName.ContainsKey(xmlLangModel) && dictionaryTranslationName[xmlLangModel].ContainsKey(textPropModelName))
                            {
                                textPropModelName = dictionaryTranslationName[xmlLangModel][textPropModelName];
                                textProperty.ModelName = textPropModelName;
                            }

                            var strFlowExpression = textProperty.Value;
                            var strFlowExpressionRaw = strFlowExpression;
                            var strFlowExpressionConverted = strFlowExpression;
                            // Flow document texts are exported three ways: the original markup,
                            // plain text, and BBCode; other texts use the same string for all
                            // three.
                            if (FlowDocUtils.IsFlowDocument(strFlowExpression))
                            {
                                try
                                {
                                    // If parsing fails, all three forms stay equal to the original
                                    // string.
                                    var flowDocument = FlowDocUtils.ParseXML(strFlowExpression);
                                    try
                                    {
                                        // Plain text is taken from the whole document range with
                                        // trailing whitespace removed; if that fails, the raw form
                                        // keeps the original markup.
                                        var doc = new TextRange(flowDocument.ContentStart, flowDocument.ContentEnd);
                                        strFlowExpressionRaw = doc.Text;
                                        strFlowExpressionRaw = strFlowExpressionRaw.TrimEnd();
                                    }
                                    catch (Exception)
                                    {
                                        
                                    }

                                    try
                                    {
                                        // Empty justify tags produced by the exporter are stripped
                                        // and trailing whitespace trimmed.
                                        var strFlowExpressionBbCode = new BBCodeExporter(flowDocument).GetBBCode();
                                        strFlowExpressionBbCode = strFlowExpressionBbCode.Replace("[justify][/justify]", "");
                                        strFlowExpressionBbCode = strFlowExpressionBbCode.TrimEnd();
                                        strFlowExpressionConverted = strFlowExpressionBbCode;
                                    }
                                    catch (Exception)
                                    {
                                        // When BBCode conversion fails the plain text is exported
                                        // instead.
                                        strFlowExpressionConverted = strFlowExpressionRaw;
                                    }
                                }
                                catch (Exception)
                                {
                                    
                                }
                            }
                            
                            // Every text adds three children to the element's extension: a bpanda
                            // text with model name, converted value and the logic name it
                            // overrides, an ino text with the original value, and an ino rawtext
                            // with the plain text.
                            var extensionElement = GetExtension(document, xmlElement);
                            var property = document.CreateElement(Namespace.BPANDA.Prefix, "text", Namespace.BPANDA.URI);
                            property.SetAttribute("name", textPropModelName);
                            property.SetAttribute("value", strFlowExpressionConverted);
                            property.SetAttribute("overridesText", textPropName);
                            // A text whose plain form is empty is never marked as documentation,
                            // so the flag moves on to the next text that has content.
                            if (!isFirstElement && !string.IsNullOrEmpty(strFlowExpressionRaw))
                            {
                                property.SetAttribute("isDocumentation", "true");
                                isFirstElement = true;
                            }

                            extensionElement.AppendChild(property);
                            
                            var inoProperty = document.CreateElement(Namespace.INO.Prefix, "text", Namespace.INO.URI);
                            inoProperty.SetAttribute("name", textPropName);
                            inoProperty.SetAttribute("value", strFlowExpression);
                            extensionElement.AppendChild(inoProperty);

                            var inoPropertyRaw = document.CreateElement(Namespace.INO.Prefix, "rawtext", Namespace.INO.URI);
                            inoPropertyRaw.SetAttribute("name", textPropName);
                            inoPropertyRaw.SetAttribute("value", strFlowExpressionRaw);
                            extensionElement.AppendChild(inoPropertyRaw);
                        }

                        // Writes each attribute, stereotype and label property as a bpanda
                        // property with name, value and id.
                        foreach (var property in stereotypeProperties)
                        {
                            var propertyModelName = property.ModelName;
                            var propertyId = property.Id;
                            var propertyValue = property.Value;
                            
                            // Properties without a model name get the model-language translation
                            // of their logic name when one exists, and it is stored back so the
                            // later translations use the same name.
                            if(string.IsNullOrEmpty(propertyModelName))
                            {
                                propertyModelName = property.LogicName;
                                if (dictionaryTranslationName.ContainsKey(xmlLangModel) && dictionaryTranslationName[xmlLangModel].ContainsKey(propertyModelName))
                                {
                                    propertyModelName = dictionaryTranslationName[xmlLangModel][propertyModelName];
                                    property.ModelName = propertyModelName;
                                }
                            }
                            
                            var extensionElement = GetExtension(document, xmlElement);
                            
                            var propertyElement = document.CreateElement(Namespace.BPANDA.Prefix, "property", Namespace.BPANDA.URI);
                            propertyElement.SetAttribute("name", propertyModelName);
                            propertyElement.SetAttribute("value", propertyValue);
                            propertyElement.SetAttribute("id", propertyId);
                            extensionElement.AppendChild(propertyElement);
                        }

                        // Writes translations for each non-model locale that has a translation
                        // object; all localization elements for a language are grouped under one
                        // localization element per language.
                        foreach (var argM2LocaleDetails in listM2Locale)
                        {
                            if (argM2LocaleDetails.IsModelLocale) continue;

                            var adTranslationAble = argM2LocaleDetails.OhTrans;
                            if(adTranslationAble == null) continue;

                            {
                                var strLocaleCode = argM2LocaleDetails.Code;
                                var xmlLang = strLocaleCode.Substring(0, 2 - 0);

                                // Writes one element-level translation twice: as text content of a
                                // bpanda elementTranslation inside the language's localization
                                // element, and as an i18n translation targeting the element name;
                                // empty values write nothing.
                                void AddElementLocalization(string elementName, string valueTranslated)
                                {
                                    if (string.IsNullOrEmpty(valueTranslated)) return;
                                    var extensionElement = GetExtension(document, xmlElement);
                                    var localizationElement = GetLocalization(extensionElement, xmlLang);
                                    var localizationElementProperty = CreateElementWithName(localizationElement, elementName, "elementTranslation");
                                    var attributeTranslationTextNode = document.CreateTextNode(valueTranslated);
                                    localizationElementProperty.AppendChild(attributeTranslationTextNode);
                                    localizationElement.AppendChild(localizationElementProperty);

                                    var translation = document.CreateElement(Namespace.I18N.Prefix, "translation", Namespace.I18N.URI);
                                    translation.SetAttribute("lang", Namespace.XML.URI, xmlLang);
                                    translation.SetAttribute("target", elementName);
                                    translation.InnerText = valueTranslated;
                                    extensionElement.AppendChild(translation);
                                }

                                // Fetches this element's attribute translations for just this one
                                // translation object and takes the single language result.
                                var argTranslationProperty = ADTranslationAbleHelper.GetTranslations(Model.Context, new List<ELUUIDAble> { ohElemAsgn }, new List<ADTranslationAble>(){adTranslationAble}, true).SeqLang.FirstOrDefault();

                                string propName = "";
                                string propDocumentation = "";
                                string propExpression = "";
                                string propText = "";
                                var otherTransProps = new Dictionary<string, string>();
                                // Sorts translations by attribute: name, documentation (first
                                // non-empty, trimmed), condition expression and text go to their
                                // own fields; any other non-empty translation is kept by property
                                // name for export as a property translation.
                                foreach (var argTranslationProperty1 in argTranslationProperty.SeqTrans)
                                {
                                    switch (argTranslationProperty1.ValProp.KVAttr)
                                    {
                                        case K_VATTR.BPArtifact_DocText:
                                            propName = argTranslationProperty1.StrTranslation;
                                            break;
                                        case K_VATTR.BPArtifact_Documentation:
                                            if (string.IsNullOrEmpty(propDocumentation))
                                            {
                                                propDocumentation = argTranslationProperty1.StrTranslation?.Trim();
                                            }
                                            break;
                                        case K_VATTR.BPSequenceFlow_Expression:
                                            propExpression = argTranslationProperty1.StrTranslation;
                                            break;
                                        case K_VATTR.End_to_Generic:
                                            propText = argTranslationProperty1.StrTranslation;
                                            break;
                                        default:
                                            if (!string.IsNullOrEmpty(argTranslationProperty1.StrTranslation))
                                            {
                                                otherTransProps[argTranslationProperty1.ValProp.StrName] = argTranslationProperty1.StrTranslation;
                                            }
                                            break;
                                    }
                                }

                                // Name
                                if (ohElemAsgn is BPEventNode ohEventNode)
                                {
                                    // An event node without a name of its own is named by the
                                    // comma-joined translated names of its node definitions.
                                    if (string.IsNullOrEmpty(Cache.Instance.Get(ohEventNode, K_CW2.Name)))
                                    {
                                        propName = ConcatenateName(adTranslationAble, ohEventNode, K_VW2.BPNode_BPNodeDefinitions);
                                    }
                                }
                                else if (ohElemAsgn is BPLane ohLane)
                                {
                                    // A lane's translated name is followed by a colon and the
                                    // comma-joined names of its nodes, e.g. "Sales" and nodes
                                    // "A,B" give "Sales:A,B".
                                    if (!string.IsNullOrEmpty(propName))
                                    {
                                        propName += ":";
                                    }
                                    propName += ConcatenateName(adTranslationAble, ohLane, K_VW2.BPLane_Node);
                                }
                                else if (ohElemAsgn is BPSequenceFlow ohSequenceFlow)
                                {
                                    // When the condition-type flag is set, the translated
                                    // expression is discarded and rebuilt from the linked generic
                                    // element below.
                                    if (Cache.Instance.Is(ohSequenceFlow, K_CW2.BPTransition_ConditionType))
                                    {
                                        propExpression = "";
                                    }

                                    if (string.IsNullOrEmpty(propExpression))
                                    {
                                        propExpression = ConcatenateName(adTranslationAble, ohSequenceFlow, K_VW2.End_to_Generic);
                                    }

                                    // A sequence flow without a translated name falls back to its
                                    // expression, unless the condition-type flag is set, and
                                    // finally to the linked elements' names.
                                    if (string.IsNullOrEmpty(propName))
                                    {
                                        if (!Cache.Instance.Is(ohSequenceFlow, K_CW2.BPTransition_ConditionType))
                                        {
                                            propName = propExpression;
                                        }

                                        if (string.IsNullOrEmpty(propName))
                                        {
                                            propName = ConcatenateName(adTranslationAble, ohSequenceFlow, K_VW2.End_to_Generic);
                                        }
                                    }
                                }
                                else if (ohElemAsgn is BPMessageFlow ohMessageFlow)
                                {
                                    // For a message flow named by implementation, its own name
                                    // translation goes to an existing bpanda "Name" property, and
                                    // the name is then replaced by the comma-joined names of its
                                    // messages.
                                    if (ohMessageFlow.NameKind == K_NAME.Implementation_name)
                                    {
                                        if (!string.IsNullOrEmpty(propName))
                                        {
                                            var localization = GetExtension(document, xmlElement);
                                            // Looks for a bpanda property named "Name" among the
                                            // extension's direct children, which the property loop
                                            // above writes when such a property was exported.
                                            var elementProperty = localization.ChildNodes.OfType<XmlElement>().Where(x => x.LocalName.Equals("property") && x.NamespaceURI.Equals(Namespace.BPANDA.URI)).ToList().Where(x => x.GetAttribute("name").Equals("Name"));
                                            if (elementProperty.Any())
                                            {
                                                ExportPropertyTranslation(GetLocalization(localization, xmlLang) , "Name", propName);
                                            }
                                        }
                                        propName = ConcatenateName(adTranslationAble, ohMessageFlow, K_VW2.MessageFlow_Messages);
                                    }
                                }

                                // The name translation is written as an attribute translation when
                                // the XML node has a name attribute, otherwise as a translation of
                                // the "Name" property if one was exported; else it is dropped.
                                if (!string.IsNullOrEmpty(propName))
                                {
                                    var localization = GetExtension(document, xmlElement);
                                    if (xmlElement.HasAttribute("name"))
                                    {
                                        ExportAttributeTranslation(document, localization, xmlLang, "name", propName);
                                    }
                                    else
                                    {
                                        var elementProperty = localization.ChildNodes.OfType<XmlElement>().Where(x => x.LocalName.Equals("property") && x.NamespaceURI.Equals(Namespace.BPANDA.URI)).ToList().Where(x => x.GetAttribute("name").Equals("Name"));
                                        if (elementProperty.Any())
                                        {
                                            ExportPropertyTranslation(GetLocalization(localization, xmlLang) , "Name", propName);
                                        }
                                    }
                                }

                                // Each call writes nothing when its value is empty.
                                AddElementLocalization("documentation", propDocumentation);
                                AddElementLocalization("conditionExpression", propExpression);
                                AddElementLocalization("text", propText);

                                // Texts which are included in the model extensions
                                foreach (var keyValuePair in dictionaryText)
                                {
                                    // Each text gathered from the model extensions is translated
                                    // for this locale; errors from GetTextTranslation propagate to
                                    // the caller unchanged.
                                    try
                                    {
                                        var argGetTextTranslation = adTranslationAble.GetTextTranslation(keyValuePair.Value);

                                        var expressionContent = argGetTextTranslation.StrPlainTrans;
                                        // The plain translation is used unless a flow document
                                        // translation exists and converts to BBCode; a failed
                                        // conversion keeps the plain text.
                                        if (!string.IsNullOrEmpty(argGetTextTranslation.StrFlowTrans) &&
                                            FlowDocUtils.IsFlowDocument(argGetTextTranslation.StrFlowTrans))
                                        {
                                            try
                                            {
                                                expressionContent =
                                                    new BBCodeExporter(
                                                            FlowDocUtils.ParseXML(argGetTextTranslation.StrFlowTrans))
                                                        .GetBBCode();
                                                expressionContent = expressionContent.Replace("[justify][/justify]",
                                                    "");
                                                expressionContent = expressionContent.TrimEnd();
                                            }
                                            catch (Exception)
                                            {
                                                /* could not convert */
                                            }
                                        }

                                        if (!string.IsNullOrEmpty(expressionContent))
                                        {
                                            var localization = GetLocalization(GetExtension(document, xmlElement), xmlLang);
                                            var name = keyValuePair.Key;
                                            // The text is named by its model-language name when
                                            // translated, matching the name written on the bpanda
                                            // text element above.
                                            if (dictionaryTranslationName.ContainsKey(xmlLangModel) && dictionaryTranslationName[xmlLangModel].ContainsKey(name))
                                            {
                                                name = dictionaryTranslationName[xmlLangModel][name];
                                            }

                                            ExportTextTranslation(localization, name, expressionContent);
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        throw;
                                    }
                                }

                                // Writes translated names of exported texts for this language,
                                // keyed by the text's model name so they line up with the bpanda
                                // text elements.
                                if (dictionaryTranslationName.ContainsKey(xmlLang))
                                {
                                    foreach (var keyValuePair in dictionaryTranslationName[xmlLang])
                                    {
                                        var name = keyValuePair.Key;
                                        var translatedName = keyValuePair.Value;
                                        if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(translatedName))
                                        {
                                            var textProperty = listProperty.FirstOrDefault(x => x.LogicName.Equals(name));
                                            if (textProperty != null)
                                            {
                                                ExportTextNameTranslation(
                                                    GetLocalization(GetExtension(document, xmlElement), xmlLang),
                                                    textProperty.ModelName ?? textProperty.LogicName,
                                                    translatedName);
                                            }
                                        }
                                    }
                                }

                                // A property value is translated only when it matches a re-keyed
                                // type-range value for this language, e.g. "High" becomes "Hoch"
                                // in the example above.
                                foreach (var stereotypeProperty in stereotypeProperties)
                                {
                                    var fieldValue = stereotypeProperty.Value;
                                    if (!string.IsNullOrEmpty(fieldValue) && dictionaryTranslationNameType.ContainsKey(xmlLang) && dictionaryTranslationNameType[xmlLang].ContainsKey(fieldValue))
                                    {
                                        var valueFieldValue = dictionaryTranslationNameType[xmlLang][fieldValue];
                                        if (!string.IsNullOrEmpty(valueFieldValue))
                                        {
                                            ExportPropertyTranslation(
                                                GetLocalization(GetExtension(document, xmlElement), xmlLang),
                                                stereotypeProperty.ModelName ?? stereotypeProperty.LogicName,
                                                valueFieldValue);
                                        }
                                    }
                                }
                                
                                // Remaining attribute translations are written under their
                                // property name without model-name mapping.
                                foreach (var propertyValue in otherTransProps)
                                {
                                    if (!string.IsNullOrEmpty(propertyValue.Value))
                                    {
                                        ExportPropertyTranslation(
                                            GetLocalization(GetExtension(document, xmlElement), xmlLang),
                                            propertyValue.Key,
                                            propertyValue.Value);
                                    }
                                }
                                
                                // Writes translated names for exported attribute, stereotype and
                                // label properties, keyed by their model name.
                                if (dictionaryTranslationName.ContainsKey(xmlLang))
                                {
                                    foreach (var keyValuePair in dictionaryTranslationName[xmlLang])
                                    {
                                        var name = keyValuePair.Key;
                                        var translatedName = keyValuePair.Value;
                                        if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(translatedName))
                                        {
                                            var property = stereotypeProperties.FirstOrDefault(x => x.LogicName.Equals(name));
                                            if(property != null)
                                            {
                                                ExportPropertyNameTranslation(
                                                    GetLocalization(GetExtension(document, xmlElement), xmlLang), 
                                                    property.ModelName ?? property.LogicName,
                                                    translatedName);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes one translated attribute as a bpanda attributeTranslation in the language's
        /// localization element and as an i18n translation on the extension element; empty values
        /// write nothing.
        /// </summary>
        private static void ExportAttributeTranslation(XmlDocument document, XmlElement extensionElement, string xmlLang, string attribute, string value, string path = "")
        {
            if (string.IsNullOrEmpty(value)) { return; }
            var localization = GetLocalization(extensionElement, xmlLang);
            var localizationTranslation = document.CreateElement(Namespace.BPANDA.Prefix, "attributeTranslation", Namespace.BPANDA.URI);
            localizationTranslation.SetAttribute("name", attribute);
            localizationTranslation.SetAttribute("value", value);
            localization.AppendChild(localizationTranslation);
            
            var translation = document.CreateElement(Namespace.I18N.Prefix, "translation", Namespace.I18N.URI);
            translation.SetAttribute("lang", Namespace.XML.URI, xmlLang);
            // The name attribute is the default target, so only other attributes get a target of
            // path plus "@attribute".
            if (!string.Equals(attribute, "name"))
            {
                translation.SetAttribute("target", path + "@" + attribute);
            }

            translation.InnerText = value;
            extensionElement.AppendChild(translation);
        }

        /// <summary>
        /// Finds or creates the bpanda localization element for one language under the extension
        /// element, so all translations of that language share a single element; returns null when
        /// the extension element has no owner document.
        /// </summary>
        private static XmlElement GetLocalization(XmlElement extensionElement, string xmlLang)
        {
            // Only direct children are searched, and the language is matched through the xml:lang
            // attribute in the XML namespace.
            var localizationElement = extensionElement.ChildNodes.OfType<XmlElement>()
                .Where(x => x.LocalName.Equals("localization") &&
                            x.NamespaceURI.Equals(Namespace.BPANDA.URI))
                .Where(x => x.HasAttribute("lang", Namespace.XML.URI))
                .Where(x => x.GetAttribute("lang", Namespace.XML.URI)
                    .Equals(xmlLang)).FirstOrDefault();
            if (localizationElement != null)
            {
                return localizationElement;
            }

            var document = extensionElement.OwnerDocument;
            if (document == null) return null;

            localizationElement = document.CreateElement(Namespace.BPANDA.Prefix, "localization", Namespace.BPANDA.URI);
            localizationElement.SetAttribute("lang", Namespace.XML.URI, xmlLang);
            extensionElement.AppendChild(localizationElement);

            return localizationElement;
        }
        
        /// <summary>
        /// Namespace under which this extension's elements are created.
        /// </summary>
        public override Namespace GetNamespace()
        {
            return Namespace.BPANDA;
        }
        
        /// <summary>
        /// Definition name reported for this extension.
        /// </summary>
        public override string GetDefinition()
        {
            return "gSmartfactsExtensions";
        }
        
        /// <summary>
        /// Stereotype properties use the translated label as model name and an id of "stereotype_"
        /// plus the logic name, e.g. "stereotype_Cost".
        /// </summary>
        private static void ExportStereotypeProperty(string logicName, string modelName, string value, ref List<PropertyDescription> listProperty)
        {
            PropertyDescription.CreatePropertyWithNameValue(logicName, modelName, "stereotype_" + logicName, value, ref listProperty);
        }

        private static void ExportLabel(string name, string value, ref List<PropertyDescription> listProperty)
        {
            PropertyDescription.CreatePropertyWithNameValue(name, null, "label_" + name, value, ref listProperty);
        }

        /// <summary>
        /// Adds an extensionPropertyTranslation carrying the translated value; nothing happens when
        /// the localization element has no owner document.
        /// </summary>
        private static void ExportPropertyTranslation(XmlElement localizationElement, string name, string value)
        {
            var localizationElementProperty = CreateElementWithName(localizationElement, name, "extensionPropertyTranslation");
            localizationElementProperty?.SetAttribute("value", value);
        }

        /// <summary>
        /// Adds an extensionPropertyNameTranslation carrying the translated property name.
        /// </summary>
        private static void ExportPropertyNameTranslation(XmlElement localizationElement, string name, string value)
        {
            var localizationElementProperty = CreateElementWithName(localizationElement, name, "extensionPropertyNameTranslation");
            localizationElementProperty?.SetAttribute("translatedName", value);
        }

        /// <summary>
        /// Adds an extensionTextTranslation carrying the translated text content.
        /// </summary>
        private static void ExportTextTranslation(XmlElement localizationElement, string name, string value)
        {
            var localizationElementText = CreateElementWithName(localizationElement, name, "extensionTextTranslation");
            localizationElementText?.SetAttribute("value", value);
        }
        
        /// <summary>
        /// Adds an extensionTextNameTranslation carrying the translated text name.
        /// </summary>
        private static void ExportTextNameTranslation(XmlElement localizationElement, string name, string value)
        {
            var localizationElementText = CreateElementWithName(localizationElement, name, "extensionTextNameTranslation");
            localizationElementText?.SetAttribute("translatedName", value);
        }

        /// <summary>
        /// Creates a bpanda element of the given kind with a name attribute and appends it to the
        /// localization element; returns null when there is no owner document, which callers handle
        /// with null-conditional access.
        /// </summary>
        private static XmlElement CreateElementWithName(XmlElement localizationElement, string name, string elementName)
        {
            var document = localizationElement.OwnerDocument;
            if (document == null) return null;
            var localizationElementProperty = document.CreateElement(Namespace.BPANDA.Prefix, elementName, Namespace.BPANDA.URI);
            localizationElementProperty.SetAttribute("name", name);
            localizationElement.AppendChild(localizationElementProperty);
            return localizationElementProperty;
        }
        
        /// <summary>
        /// Joins the translated names of the elements reached from elElement over relation vw2, for
        /// one translation object, separated by commas; e.g. linked names "Start" and "Timer" give
        /// "Start,Timer".
        /// </summary>
        private string ConcatenateName(ADTranslationAble adTranslationAble, ELElement elElement, K_VW2 vw2)
        {
            var result = string.Empty;
            if(adTranslationAble == null) return result;
            // Returns an empty string when there is no translation object, no linked element, or
            // no language result.
            var list = Cache.Instance.GetList(elElement, vw2).OfType<ELUUIDAble>().ToList();
            if(!list.Any()) return result;
            var argTranslationLanguage = ADTranslationAbleHelper
                .GetTranslations(elElement.Context, list, new List<ADTranslationAble>(){adTranslationAble}, true).SeqLang
                .FirstOrDefault();
            if(argTranslationLanguage == null) return result;
            foreach (var argTranslationProperty in argTranslationLanguage.SeqTrans)
            {
                if(string.IsNullOrEmpty(argTranslationProperty.StrTranslation)) continue;
                // Only non-empty name translations (the DocText attribute) are joined; other
                // translated attributes are ignored.
                if (argTranslationProperty.ValProp.KVAttr.Equals(K_VATTR.BPArtifact_DocText))
                {
                    result = string.IsNullOrEmpty(result) ? argTranslationProperty.StrTranslation : result + "," + argTranslationProperty.StrTranslation;
                }
            }

            return result;
        }

        #endregion Abstract Implementations
    }
}
