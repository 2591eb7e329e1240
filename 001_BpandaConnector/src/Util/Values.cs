/*
 * Holds the connector's fixed identifiers: the configuration purpose, default and profile names,
 * the JSON configuration path under the installation home, and the type keys for processes, org
 * units, process maps and architecture elements.
 */
using System.IO;
using SOLNONEX.Innovator.Core.Registry;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Util
{
  internal class Values
  {
    public const string ApplicationConfigurationPurpose = "SOLNONEX.Innovator.BpandaConnector";
    public const string Default = nameof(Default);
    public const string ProfileName = "Bpanda Connector Import";

    public static string ApplicationConfigurationFile = Path.Combine(RegMan.CurrentVersion.INOHOME, "BpandaConnectorConfig.json");
    public const string TypeProcess = "PROCESS";
    public const string TypeOrgUnit = "ORG_UNIT";
    public const string TypeProcessMap = "PROCESSMAP";
    public const string TypeArchiMate = "ARCHITECTURE_ELEMENT";
  }
}
