/*
 * Declares the connector's settings as read-write properties: the Bpanda address, section settings
 * (ArchiMate, competence, organisation, risk, stereotype properties, survey), a role list, one
 * Ignore flag per area, and whether uuids are used as ids.
 */
using System.Collections.Generic;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Configuration
{
    /// <summary>
    /// The configuration of the connector
    /// </summary>
    public interface IConfigService
    {
        ConfigArchiMate ArchiMate { get; set; }

        /// <summary>
        /// Nullable; the tool window falls back to the address from the options when it is null.
        /// </summary>
        string? BpandaUrl { get; set; }

        ConfigCompetence Competence { get; set; }

        bool IgnoreArchiMate { get; set; }

        bool IgnoreCompetence { get; set; }

        bool IgnoreProcess { get; set; }

        bool IgnoreRisk { get; set; }

        bool IgnoreRole { get; set; }

        ConfigOrgStructure Org { get; set; }

        ConfigRiskManagement Risk { get; set; }

        List<string> Roles { get; set; }

        ConfigStereoProps StereoProps { get; set; }

        Survey Survey { get; set; }

        bool UseUuid { get; set; }
    }
}
