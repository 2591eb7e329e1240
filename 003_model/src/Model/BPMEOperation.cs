/*
 * Creates a BPOperation inside an interface. An operation already found by FindChild is reused,
 * and any other container logs an error and yields null.
 */
using System.Collections.Generic;
using System.Xml.Schema;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
	internal class BPMEOperation : BpmeReusableElement
	{
		public BPMEOperation(List<XmlProperty> lProperties) : base(lProperties)
		{
			this.LProperties = lProperties;
		}

		internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
		{
			var bpEndorsed = FindChild(bpmeFactory, ohContainer, typeof(BPOperation));
			// A match found by FindChild is returned as is, without renaming, so repeated imports
			// do not duplicate operations.
			if (bpEndorsed != null) return bpEndorsed;
			// Operations can only be owned by a BPInterface; the error names the operation and the
			// rejected container.
			if (!(ohContainer is BPInterface bpInterface))
			{
				bpmeFactory.LogError(ohContainer as ADClientAble, string.Format(NlsBPMNImport.BPMNErrOperation, Name, ohContainer.MetaName, ohContainer.DisplayName));
				return null;
			}

			var tplOperation = bpmeFactory.GetTemplate(typeof(BPOperation), 0, Profilename, Stereotypename);
			var operation = BPOperationHelper.Create(ohContainer.Context, tplOperation, ohContainer);
			SetName(operation, bpmeFactory);

			return operation;
		}

	}
}
