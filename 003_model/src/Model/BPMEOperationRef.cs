/*
 * Links an event definition to an operation. The element's text holds the operation id; SetText
 * stores it, and SetElemProperties resolves it once all elements exist.
 */
using System.Collections.Generic;
using System.Xml.Schema;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
	internal class BpmeOperationRef : BPMNModelElement
	{
		private string _reference;

		public BpmeOperationRef(List<XmlProperty> lProperties) : base(lProperties)
		{
			this.LProperties = lProperties;
		}

		internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
		{
			// Nothing is created; the reference is applied only in SetElemProperties.
			return null;
		}

		internal override void SetElemProperties(BPMNImportModelElementFactory bpmeFactory)
		{
			base.SetElemProperties(bpmeFactory);

			var bpOp = bpmeFactory.LookupRef(_reference) as BPOperation;
			if (bpOp != null)
			{
				// The parent's identifier must resolve to a BPEventDefinition; otherwise the
				// operation is silently not assigned.
				var defn = bpmeFactory.LookupRef(Parent.Identifier) as BPEventDefinition;
				if (defn != null) defn.Operation = bpOp;
			}
			else
			{
				// An unresolved operation id aborts with an exception rather than a warning.
				throw new System.Exception(string.Format(NlsBPMNImport.BPMNReferenceNotFound, _reference));
			}
		}

		internal override void SetText(string txt) => _reference = txt;
	}
}
