/*
 * Shared base for exported flow elements; it adds the name attribute only when a name is set, then
 * applies the common model attributes.
 */
using System.Xml;

using SOLNONEX.Innovator.API.icw2elem;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model
{
	/// <inheritdoc/>
	internal abstract class BPMNFlowElement : BPMNModelElement
	{
		#region Constructors

		/// <see cref="BPMNModelElement(ELElement)"/>
		public BPMNFlowElement(ELElement ohElem)
			: base(ohElem)
		{
		}

		#endregion Constructors

		#region Public Methods

		internal override void AddAttributes(XmlDocument document, XmlElement elemSelf)
		{
			GetNameIfSet(elemSelf);
			base.AddAttributes(document, elemSelf);
		}

		#endregion Public Methods
	}
}
