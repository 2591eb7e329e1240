/*
 * Builds the BPMN ioSpecification for an element that implements BPInputOutputSpecifyAble. Both
 * methods fetch the same four Cache lists: input sets, output sets, data inputs and data outputs.
 * GetAdditionalElements merges them into one list. ToXml writes each data input and output through
 * its model element wrapper, then writes the input and output sets as id references. Every data
 * object it writes is re-parented onto this specification: its IOSpecification is set and it is
 * removed from its previous Parent.
 */
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNExport.Extensions;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;
using System;
using System.Collections.Generic;
using System.Xml;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model
{
    /// <summary>
    /// Description of BPMNIOSpecification.
    /// </summary>
    class BPMNIOSpecification
    {
        /// <summary>
        /// Fixed at construction and never null afterwards, because the constructor throws for
        /// anything else.
        /// </summary>
        readonly BPInputOutputSpecifyAble _mOh;


    #region C'tor

        /// <summary>
        /// A null argument also fails the type test, since "is" is false for null, so it throws the
        /// same ArgumentException.
        /// </summary>
        internal BPMNIOSpecification(ELElement oh)
        {
            if (oh is BPInputOutputSpecifyAble)
            {
                _mOh = oh as BPInputOutputSpecifyAble;
            }
            else
            {
                throw new ArgumentException("No BPInputOutputSpecifyAble in BPMNExport::BPMNIOSpecification!");
            }
        }

    #endregion

        internal List<ELElement> GetAdditionalElements()
        {
            var lRet = new List<ELElement>();
			
			var lInputSets = Cache.Instance.GetList(_mOh , K_VW2.kVW2_ITERATE_OUTGOING_INPUT_SET);
            var lOutputSets = Cache.Instance.GetList(_mOh, K_VW2.kVW2_ITERATE_OUTGOING_OUTPUT_SET);
			var lDataInputs = Cache.Instance.GetList(_mOh , K_VW2.kVW2_ITERATE_OUTGOING_DATA_INPUT_FOR_SPECIFY_ABLE);
            var lDataOutputs = Cache.Instance.GetList(_mOh, K_VW2.kVW2_ITERATE_OUTGOING_DATA_OUTPUT_FOR_SPECIFY_ABLE);

            // The result order is data inputs, data outputs, input sets, then output sets. Each
            // FindAll checks against lRet as it stood before that list was added. An element
            // already taken from an earlier list is therefore skipped, while a repeat within the
            // same list is added twice.
            lDataInputs.FindAll(x => !lRet.Contains(x)).ForEach(lRet.Add);
            lDataOutputs.FindAll(x => !lRet.Contains(x)).ForEach(lRet.Add);
			lInputSets.FindAll(x => !lRet.Contains(x)).ForEach(lRet.Add);
			lOutputSets.FindAll(x => !lRet.Contains(x)).ForEach(lRet.Add);

			return lRet;
            
		}
		
		internal void ToXml(XmlDocument document, XmlElement root, ExtensionHandler handler)
        {
          var lInputSets = Cache.Instance.GetList(_mOh, K_VW2.kVW2_ITERATE_OUTGOING_INPUT_SET);
          var lIutputSets = Cache.Instance.GetList(_mOh, K_VW2.kVW2_ITERATE_OUTGOING_OUTPUT_SET);
          var lDataInputs = Cache.Instance.GetList(_mOh, K_VW2.kVW2_ITERATE_OUTGOING_DATA_INPUT_FOR_SPECIFY_ABLE);
          var lDataOutputs = Cache.Instance.GetList(_mOh, K_VW2.kVW2_ITERATE_OUTGOING_DATA_OUTPUT_FOR_SPECIFY_ABLE);
            // When all four lists are empty, no ioSpecification element is written at all. For
            // example, one data input and no sets produces an ioSpecification holding that
            // dataInput, one empty inputSet and one empty outputSet.
            if (lInputSets.Count + lDataInputs.Count + lDataOutputs.Count +  lIutputSets.Count > 0)
            {
                XmlElement ioSpecElem = document.CreateElement(Namespace.BPMN.Prefix,
                                      "ioSpecification",
                                      Namespace.BPMN.URI);
                
                root.AppendChild(ioSpecElem);
                
                // The foreach casts each entry to BPDataObject, so an entry of any other type
                // throws InvalidCastException here.
                foreach (BPDataObject dataInput in lDataInputs)
                {
                    BPMNModelElement elem = BPMNModelElementFactory.FindOrCreateElement(dataInput);
                    
                    BPMNDataObject dataObject = elem as BPMNDataObject;

                    if (dataObject != null)
                    {
                        // The wrapper is linked to this specification and removed from its former
                        // Parent, so that parent no longer holds it as a child.
                        dataObject.IOSpecification = this;
                        dataObject.Parent?.RemoveChild(dataObject);
                    }
                    elem.GetChildren(); // to gather additional elements
                    elem.ToXml(document, ioSpecElem, handler);
                }

                foreach (BPDataObject dataOutput in lDataOutputs)
                {
                    BPMNModelElement elem = BPMNModelElementFactory.FindOrCreateElement(dataOutput);

                    BPMNDataObject dataObject = elem as BPMNDataObject;

                    if (dataObject != null)
                    {
                        dataObject.IOSpecification = this;
                        dataObject.Parent?.RemoveChild(dataObject);
                    }
                    elem.ToXml(document, ioSpecElem, handler);
                }
                // BPMN requires at least one inputSet in an ioSpecification. An empty one is
                // therefore written when the model has none.
                if (lInputSets.Count == 0)
                {
                    XmlElement inputSetElem = document.CreateElement(Namespace.BPMN.Prefix,
                                          "inputSet",
                                          Namespace.BPMN.URI);
                    
                    ioSpecElem.AppendChild(inputSetElem);
                }
                else
                {
                    foreach (BPInputSet inputSet in lInputSets)
                    {
                        XmlElement inputSetElem = document.CreateElement(Namespace.BPMN.Prefix,
                                              "inputSet",
                                              Namespace.BPMN.URI);
                        
                        ioSpecElem.AppendChild(inputSetElem);

                        // Each data input of the set becomes a dataInputRefs element. Its text is
                        // the input's unique id from the Cache.
                        foreach (BPDataObject dataInput in inputSet.GetDataInputs())
                        {
                            XmlElement dataInputRefElem = document.CreateElement(
                                Namespace.BPMN.Prefix, "dataInputRefs", Namespace.BPMN.URI);
                            dataInputRefElem.AppendChild(
                                document.CreateTextNode(
                                    Cache.Instance.GetUniqueId(dataInput)
                            ));
                            inputSetElem.AppendChild(dataInputRefElem);
                        }
                    }
                }
                // The output side mirrors the input side: an empty outputSet is written when there
                // are none, because BPMN also requires at least one outputSet.
                if (lIutputSets.Count == 0)
                {
                    XmlElement outputSetElem = document.CreateElement(Namespace.BPMN.Prefix,
                                          "outputSet",
                                          Namespace.BPMN.URI);
                    
                    ioSpecElem.AppendChild(outputSetElem);
                }
                else
                {
                    foreach (BPOutputSet outputSet in lIutputSets)
                    {
                        XmlElement outputSetElem = document.CreateElement(Namespace.BPMN.Prefix,
                                              "outputSet",
                                              Namespace.BPMN.URI);
                        
                        ioSpecElem.AppendChild(outputSetElem);

                        // Each data output of the set becomes a dataOutputRefs element, whose text
                        // is the output's unique id.
                        foreach (BPDataObject dataOutput in outputSet.GetDataOutputs())
                        {
                            XmlElement dataOutputRefElem = document.CreateElement(
                                Namespace.BPMN.Prefix, "dataOutputRefs", Namespace.BPMN.URI);
                            dataOutputRefElem.AppendChild(
                                document.CreateTextNode(
                                    Cache.Instance.GetUniqueId(dataOutput)
                            ));
                            outputSetElem.AppendChild(dataOutputRefElem);
                        }
                    }
                }
            }
        }
    }
}
