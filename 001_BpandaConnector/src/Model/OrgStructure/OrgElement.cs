using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.OrgStructure
{
	/// <summary>
	/// Base for units and roles; every element starts with an empty title and description list so
	/// entries can be added directly.
	/// </summary>
	[DataContract]
	internal abstract class OrgElement
	{
		/// <summary>
		/// The id of this organizational element
		/// </summary>
		[DataMember(Name = "id")]
		public string Id { get; set; }

		/// <summary>
		/// The title of this organizational element
		/// </summary>
		[DataMember(Name = "title")]
		public LocalizedString Title { get; set; }

		/// <summary>
		/// The description of this organizational element
		/// </summary>
		[DataMember(Name = "description")]
		public List<LocalizedFormattedText> ListDescription { get; set; }

		/// <summary>
		/// Protected, so only derived classes construct elements.
		/// </summary>
		protected OrgElement(string id)
		{
			Id = id;
			ListDescription = [];
			Title = new LocalizedString();
		}
	}
}
