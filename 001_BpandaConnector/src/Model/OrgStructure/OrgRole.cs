using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.OrgStructure
{
	/// <summary>
	/// The role type is held as a plain id string, sent as "roleTypeId", not as an ElementType
	/// object.
	/// </summary>
	[DataContract]
	internal class OrgRole : OrgElement
	{
		/// <summary>
		/// The role type associated with this role
		/// </summary>
		[DataMember(Name = "roleTypeId")]
		public string Type { get; set; }

		/// <summary>
		/// Indicate if the role is an internal or external company entity
		/// </summary>
		[DataMember(Name = "external")]
		public bool IsExternal { get; set; }

		/// <summary>
		/// The list of assigned users
		/// </summary>
		[DataMember(Name = "userIds")]
		public List<string> ListUser { get; set; }

		/// <summary>
		/// The user list starts empty, so a role without users serializes an empty array, not null.
		/// </summary>
		public OrgRole(string id)
			: base(id)
		{
			ListUser = [];
		}
	}
}
