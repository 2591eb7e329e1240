using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.OrgStructure
{
	/// <summary>
	/// Both ends hold unit ids as strings, not references to OrgUnit objects.
	/// </summary>
	[DataContract]
	internal class OrgTransitionMember
	{
		/// <summary>
		/// The id of the source unit
		/// </summary>
		[DataMember(Name = "source")]
		public string Source { get; set; }

		/// <summary>
		/// The id of the target unit
		/// </summary>
		[DataMember(Name = "target")]
		public string Target { get; set; }
	}
}
