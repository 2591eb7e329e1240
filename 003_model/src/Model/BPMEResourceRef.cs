/*
 * Holds the text of a BPMN resource reference and resolves it only after all elements exist.
 * CreateChild creates nothing and SetText stores the referenced id. SetElemProperties looks the id
 * up and assigns the resource to the parent's activity resource or global task resource.
 */
using System;
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.API.therefore;
using SOLNONEX.Innovator.API.therefore.icw2model.datamodel;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
	internal class BPMEResourceRef : BPMNModelElement
	{
		private string _reference;

		public BPMEResourceRef(List<XmlProperty> lProperties) : base(lProperties)
		{
			LProperties = lProperties;
		}

		internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
		{
			return null;
		}

		internal override void SetElemProperties(BPMNImportModelElementFactory bpmeFactory)
		{
			base.SetElemProperties(bpmeFactory);
			// An id that does not resolve to a resource throws. A resolved resource whose parent
			// is neither an activity resource nor a global task resource is not assigned.
			var refableAsResouce = bpmeFactory.LookupRef(_reference) as MERefAbleAsResource;
			if (refableAsResouce != null)
			{
				var ohTemp = bpmeFactory.LookupRef(Parent.Identifier) as BPActivityResource;
				if (ohTemp != null)
				{
					ohTemp.Resource = refableAsResouce;
					return;
				}
				var ohTemp2 = bpmeFactory.LookupRef(Parent.Identifier) as BPGlobalTaskResource;
				if (ohTemp2 != null)
				{
					ohTemp2.Resource = refableAsResouce;
				}
			}
			else
			{
				throw new Exception(string.Format(NlsBPMNImport.BPMNReferenceNotFound, _reference));
			}
		}

		internal override void SetText(string txt)
		{
			_reference = txt;
		}

		/// <summary>
		/// Returns null, without throwing, when the id is unknown or does not resolve to a
		/// resource.
		/// </summary>
		internal MERefAbleAsResource GetResource(BPMNImportModelElementFactory bpmeFactory) {
			return bpmeFactory.LookupRef(_reference) as MERefAbleAsResource;
		}
	}
}
