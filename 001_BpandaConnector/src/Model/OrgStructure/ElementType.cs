using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.OrgStructure
{
	[DataContract]
	internal class ElementType
	{
		/// <summary>
		/// The title of this type
		/// </summary>
		[DataMember(Name = "title")]
		public LocalizedString Title { get; set; }

		/// <summary>
		/// The id of this type
		/// </summary>
		[DataMember(Name = "id")]
		public string Id { get; set; }

		/// <summary>
		/// The title starts empty rather than null so callers can fill it without a null check.
		/// </summary>
		public ElementType(string id)
		{
			Title = new LocalizedString();
			Id = id;
		}
	}
}
