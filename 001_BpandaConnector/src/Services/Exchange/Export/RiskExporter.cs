/*
 * Builds one risk import file from the given tasks and processes and writes it as JSON. Export
 * resolves the risk management config, creating and registering a config service when none is
 * registered, then runs FetchFile and serializes its result. FetchFile walks the model in stages
 * driven by config entries: processes to events, events split into risks and chances, events to
 * controls, and events and controls to user and organization elements. It builds resources first,
 * then controls, then events, so each stage can link to objects already held in element-keyed
 * dictionaries. ConvertDate normalizes rating dates to year-month-day text.
 */
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using static SOLNONEX.Innovator.ApplicationFramework.Public.Ino;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Model;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Risk;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Configuration;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Dependency;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Innovator;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Util;
using SOLNONEX.Innovator.Util;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Exchange.Export
{
    class RiskExporter : BpConExport
    {
        /// <summary>
        /// name of the risk management import file ('rmi').
        /// </summary>
        private const string RMI_FILE = "InnovatorBpandaProcesses.rmi";

        /// <summary>
        /// initializes a new <see cref="RiskExporter"/> for exporting an 'rmi' import file.
        /// </summary>
        /// <param name="factory">used <see cref="ElementFactory"/></param>
        /// <param name="dependencyService">the <see cref="IDependencyService"/> being used to retrieve <see cref="Configuration.ConfigService"/> objects</param>
        public RiskExporter(ElementFactory factory, IDependencyService dependencyService) :
            base(null, factory, dependencyService)
        {
        }

        /// <summary>
        /// exports an 'rmi' import file for the given <paramref name="setTask"/> and <paramref name="setProcess"/> to given <paramref name="exportPath"/>
        /// </summary>
        /// <param name="setTask"><see cref="HashSet{T}"/> of tasks to base export on</param>
        /// <param name="setProcess"><see cref="HashSet{T}"/> of processes to base export on</param>
        /// <param name="exportPath">the export path in which to save the file in</param>
        /// <returns><see cref="List{T}"/> file handles of 'rmi' to import at 'bpanda'</returns>
        public List<string> Export(HashSet<BPTaskNode> setTask, HashSet<BPProcess> setProcess, string exportPath)
        {
            List<string> listFiles = new List<string>();
            // The factory is cleared before fetching; the fetch loop below repeats while the
            // factory reports cached entries.
            _factory.Clear();
            var deps = Dep.GetDependency<IConfigService>(null);
            ConfigRiskManagement config = deps == null ? null : deps.Risk;

            if (config == null)
            {
                // Fallback: creates a config service and registers it as the singleton, so lookups
                // during this export find it. It is unregistered again after the file is written.
                var configService = ConfigService.CreateConfigService(Dep.GetDependency<IInnovatorService>());
                if (configService != null)
                {
                    config = configService?.Risk;
                    Dep.RegisterSingleton<IConfigService>(configService);
                }
            }
            // Without a risk config, no file is written and the empty list is returned.
            if (config == null)
                return listFiles;

            RiskFile file;
            // FetchFile runs at least once, and again while _factory.HasCached() is true. Each
            // pass builds a new RiskFile, and only the one from the last pass is written.
            do
            {
                file = FetchFile(setTask, setProcess, config);
            } while (_factory.HasCached());

            var fileJson = JsonHelper.Serialize(file);
            var path = Path.Combine(exportPath, RMI_FILE);
            if (FileHelper.Exists(path))
                File.Delete(path);
            FileHelper.Write(fileJson, path);
            // Clears the registration whether it was made here or before this call, so the next
            // export resolves its config again.
            Dep.RegisterSingleton<IConfigService>(null);

            // The returned list holds at most this one path, and only if a file exists there after
            // the write.
            if (FileHelper.Exists(path))
                listFiles.Add(path);
            return listFiles;
        }

        /// <summary>
        /// fetches a new <see cref="RiskFile"/> object
        /// </summary>
        /// <param name="setTask"><see cref="HashSet{T}"/> of tasks to export</param>
        /// <param name="setProcess"><see cref="HashSet{T}"/> of processes to export</param>
        /// <param name="config">the config containing the elements for export</param>
        /// <returns>a new <see cref="RiskFile"/> expoerted from the given parameters to export formated objects</returns>
        private RiskFile FetchFile(HashSet<BPTaskNode> setTask, IEnumerable<BPProcess> setProcess, ConfigRiskManagement config)
        {
            // process search
            var procesSearch = new List<ELElement>();
            procesSearch.AddRange(setProcess);
            procesSearch.AddRange(setTask);

            foreach (var nodeTask in setTask)
            {
                // Each task also contributes the BPProcess elements found in its
                // BPProcessWithOutgoingAnyJoin view; other element types from that view are
                // ignored.
                var subprocess = _factory.GetView(nodeTask, K_VW2.BPProcessWithOutgoingAnyJoin);
                procesSearch.AddRange(subprocess.OfType<BPProcess>());
            }
            // Duplicates from the three sources collapse to one entry, and null entries are
            // dropped.
            procesSearch = procesSearch.Distinct().Where(x => x != null).ToList();

            // get
            var listProcess = Filter(procesSearch, config.Reference);
            var listEvent = Navigate(listProcess, config.ReferenceEvents);

            var listRisk = Filter(listEvent, config.Risk);
            var listChance = Filter(listEvent, config.Chance);

            // listEvent is rebuilt as the risks followed by the chances, so events that pass
            // neither filter are not used to find controls or resources.
            listEvent.Clear();
            listEvent.AddRange(listRisk);
            listEvent.AddRange(listChance);

            var listControl = Navigate(listEvent, config.EventControl);
            listControl = Filter(listControl, config.Control);

            // Pools every element that can become a Resource: identifiers and responsibles of
            // events plus responsibles of controls, with duplicates removed.
            var listEventIdentifier = Navigate(listEvent, config.EventIdentifier);
            listEventIdentifier.AddRange(Navigate(listEvent, config.EventResponsible));
            listEventIdentifier.AddRange(Navigate(listControl, config.ControlResponsible));
            listEventIdentifier = listEventIdentifier.Distinct().ToList();

            // An element that matches several kind filters ends up as the kind of the last loop
            // below, because each loop overwrites its dictResource entry.
            var listUser = Filter(listEventIdentifier, config.User);
            var listGroup = Filter(listEventIdentifier, config.Group);
            var listOrgUnit = Filter(listEventIdentifier, config.OrgUnit);
            var listRole = Filter(listEventIdentifier, config.Role);

            // convert
            // resources
            var dictResource = new Dictionary<ELElement, Resource>();
            foreach (var elUser in listUser)
            {
                var user = new User
                {
                    Id = _factory.GetPropertyString(elUser, K_CW2.Login).Trim()
                };
                dictResource[elUser] = user;
            }
            foreach (var elGroup in listGroup)
            {
                var group = new Group
                {
                    Id = _factory.GetPropertyString(elGroup, K_CW2.ProjectGrpName)
                };
                dictResource[elGroup] = group;
            }
            foreach (var elOrgUnit in listOrgUnit)
            {
                var orgUnit = new OrgUnit
                {
                    Id = "_" + _factory.GetPropertyString(elOrgUnit, K_CW2.PRG_OrganizationName)
                };
                dictResource[elOrgUnit] = orgUnit;
            }
            foreach (var elOrgRole in listRole)
            {
                var orgUnit = new OrgRole
                {
                    Id ="_" + _factory.GetPropertyString(elOrgRole, K_CW2.PRG_OrganizationName)
                };
                dictResource[elOrgRole] = orgUnit;
            }

            // controls
            var dictControl = new Dictionary<ELElement, Control>();
            foreach (var elControl in listControl)
            {
                // Title is null when ControlName is not configured. The description and filing
                // lists get an entry only when their mapping yields a value.
                var control = new Control
                {
                    Id = GetId(elControl),
                    Title = config.ControlName?.GetLocalizedString(elControl, _factory),
                };
                var desc = config.ControlDescription?.GetLocalizedFormattedText(elControl, _factory);
                if (desc != null)
                    control.ListDescription.Add(desc);
                var filing = config.ControlFiling?.GetLocalizedFormattedText(elControl, _factory);
                if (filing != null)
                    control.ListFiling.Add(filing);

                // Each raw property, or null when there is no mapping, goes through the config's
                // GetValue method for that field.
                control.Frequency = config.GetValueFrequency(config.ControlFrequency?.GetProperty(elControl, _factory));
                control.EvalFrequency = config.GetValueEvalFrequency(config.ControlEvalFrequency?.GetProperty(elControl, _factory));
                control.Mode = config.GetValueMode(config.ControlMode?.GetProperty(elControl, _factory));
                control.Mechanism = config.GetValueMechanism(config.ControlMechanism?.GetProperty(elControl, _factory));

                // Navigates from this one control only. Only elements that became a Resource above
                // are linked, each at most once, and null elements are skipped.
                var listElControl = new List<ELElement> { elControl };
                var listElControlResponsible = Navigate(listElControl, config.ControlResponsible);
                foreach (var elControlResponsible in listElControlResponsible)
                {
                    if (elControlResponsible == null)
                        continue;
                    if (dictResource.ContainsKey(elControlResponsible))
                    {
                        var resource = dictResource[elControlResponsible];
                        if (resource != null && !control.ListResponsible.Contains(resource))
                            control.ListResponsible.Add(resource);
                    }
                }
                dictControl[elControl] = control;
            }

            var dictEvents = new Dictionary<ELElement, Event>();

            // Fills a risk or a chance from its element and first registers it in dictEvents; the
            // reference step and the final file look events up there.
            void FunctionFillEvents(ELElement elRisk, Event risk)
            {
                dictEvents[elRisk] = risk;
                risk.Id = GetId(elRisk);
                risk.Title = config.EventName?.GetLocalizedString(elRisk, _factory);

                var desc = config.EventDescription?.GetLocalizedFormattedText(elRisk, _factory);
                if (desc != null)
                    risk.ListDescription.Add(desc);
                var impact = config.EventImpact?.GetLocalizedFormattedText(elRisk, _factory);
                if (impact != null)
                    risk.ListImpact.Add(impact);

                risk.Category = config.GetValueCategory(config.EventCategory?.GetProperty(elRisk, _factory));
                // A Rating is always created, as the contract requires. Both dates pass through
                // ConvertDate and are null when missing or not recognized.
                risk.Rating = new Rating
                {
                    RateNext = ConvertDate(config.EventRateNext?.GetProperty(elRisk, _factory)?.ToString()),
                    RatedAt = ConvertDate(config.EventRatedAt?.GetProperty(elRisk, _factory)?.ToString()),
                    IncidentRate = config.GetValueIncidentRate(config.EventIncidentRate?.GetProperty(elRisk, _factory)),
                    Factor = config.GetValueFactor(config.EventFactor?.GetProperty(elRisk, _factory))
                };

                var listElRisk = new List<ELElement> { elRisk };
                // Identifiers and responsibles are linked the same way as control responsibles:
                // null or unknown elements are skipped, and repeats are added once.
                var listElRiskIdentifier = Navigate(listElRisk, config.EventIdentifier);
                foreach (var elRiskIdentifier in listElRiskIdentifier)
                {
                    if (elRiskIdentifier == null)
                        continue;
                    if (dictResource.ContainsKey(elRiskIdentifier))
                    {
                        var resource = dictResource[elRiskIdentifier];
                        if (resource != null && !risk.ListIdentifier.Contains(resource))
                            risk.ListIdentifier.Add(resource);
                    }
                }

                var listElRiskResponsible = Navigate(listElRisk, config.EventResponsible);
                foreach (var elRiskResponsible in listElRiskResponsible)
                {
                    if (elRiskResponsible == null)
                        continue;
                    if (dictResource.ContainsKey(elRiskResponsible))
                    {
                        var resource = dictResource[elRiskResponsible];
                        if (resource != null && !risk.ListResponsible.Contains(resource))
                            risk.ListResponsible.Add(resource);
                    }
                }

                // Controls rejected by config.Control are not in dictControl, so they are not
                // linked.
                var listElRiskControl = Navigate(listElRisk, config.EventControl);
                foreach (var elRiskControl in listElRiskControl)
                {
                    if (elRiskControl == null)
                        continue;
                    if (dictControl.ContainsKey(elRiskControl))
                    {
                        var control = dictControl[elRiskControl];
                        if (control != null && !risk.ListControl.Contains(control))
                            risk.ListControl.Add(control);
                    }
                }
            }

            foreach (var elRisk in listRisk)
            {
                Risk risk = new Risk();
                FunctionFillEvents(elRisk, risk);
            }

            foreach (var elChance in listChance)
            {
                Chance chance = new Chance();
                FunctionFillEvents(elChance, chance);
            }


            // references
            foreach (var elProc in listProcess)
            {
                var reference = new Reference
                {
                    Element = GetId(elProc)
                };
                var listElRiBp = new List<ELElement> { elProc };
                var listProElRi = Navigate(listElRiBp, config.ReferenceEvents);
                foreach (var elRisk in listProElRi)
                {
                    if (elRisk == null)
                        continue;
                    if (dictEvents.ContainsKey(elRisk))
                    {
                        var risk = dictEvents[elRisk];
                        // Contains compares by reference, so this only stops the same Reference
                        // from being attached twice when navigation returns an event more than
                        // once.
                        if (risk != null && !risk.ListReference.Contains(reference))
                            risk.ListReference.Add(reference);
                    }
                }

                // Type and Process are set after the Reference is attached; the events hold the
                // same object and still see these values. A process gets type PROCESS and a
                // Process equal to Element. Any other element keeps NODE and takes Process from
                // the first BPProcess in its view, or leaves it null when there is none.
                if (elProc is BPProcess)
                {
                    reference.Type = "PROCESS";
                    reference.Process = GetId(elProc);
                }
                else
                {
                    var elBPProc = _factory.GetView(elProc, K_VW2.BPProcessWithOutgoingAnyJoin).OfType<BPProcess>().FirstOrDefault();
                    if (elBPProc != null)
                        reference.Process = GetId(elBPProc);
                }
            }

            // The current UTC date is formatted yyyy-MM-dd with the invariant culture, so the
            // machine's locale does not affect it.
            RiskFile riskFile = new RiskFile
            {
                ImportedBy = Site.Login.UserName,
                ImportedAt = DateTime.UtcNow.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
            };
            riskFile.ListEvents.AddRange(listRisk.Select(x => dictEvents[x]));
            riskFile.ListEvents.AddRange(listChance.Select(x => dictEvents[x]));
            // Only actual processes are listed as imported; task elements in listProcess are left
            // out.
            riskFile.ListImportedProcessToolId.AddRange(listProcess.OfType<BPProcess>().Select(GetId));
            return riskFile;
        }

        /// <summary>
        /// converts a date to a <see cref="string"/> object format like 'yyyy-mm-dd'.
        /// </summary>
        /// <param name="date">date to convert</param>
        /// <returns>formated date as <see cref="string"/></returns>
        private string ConvertDate(string date)
        {
            // Returns null for empty input, for input with no known separator, for token counts
            // other than 3 or 6, and when no token exceeds 31, because then the year cannot be
            // identified.
            string result = null;
            if (string.IsNullOrEmpty(date))
                return null;
            string[] tokens = null;
            // Splits on the first separator found, checked in the order dot, dash, slash.
            if (date.Contains('.', StringComparison.Ordinal))
                tokens = date.Split('.');
            else if (date.Contains('-', StringComparison.Ordinal))
                tokens = date.Split('-');
            else if (date.Contains('/', StringComparison.Ordinal))
                tokens = date.Split('/');
            if (tokens == null)
                return null;

            int year, month, day;
            // With six tokens, the first three are read by default. If any of the last three
            // exceeds 99, for example a four-digit year, the last three are used instead, both as
            // numbers and as text.
            if (tokens.Length == 6)
            {
                int.TryParse(tokens[0], out year);
                int.TryParse(tokens[1], out month);
                int.TryParse(tokens[2], out day);
                int.TryParse(tokens[3], out int tmpD);
                int.TryParse(tokens[4], out int tmpM);
                int.TryParse(tokens[5], out int tmpY);
                if (tmpD > 99 || tmpM > 99 || tmpY > 99)
                {
                    year = tmpD;
                    tokens[0] = tokens[3];
                    month = tmpM;
                    tokens[1] = tokens[4];
                    day = tmpY;
                    tokens[2] = tokens[5];
                }
            }
            else if (tokens.Length == 3)
            {
                int.TryParse(tokens[0], out year);
                int.TryParse(tokens[1], out month);
                int.TryParse(tokens[2], out day);
            }
            else
                return null;

            // The token above 31 is taken as the year and goes first. Of the other two tokens, one
            // above 12 is taken as the day. Otherwise, year-first input keeps its month-day order,
            // and year-middle input reads its first token as the month.
            if (year > 31)
            {
                result = tokens[0];
                if (month > 12)
                    result += "-" + tokens[2] + "-" + tokens[1];
                else
                    result += "-" + tokens[1] + "-" + tokens[2];
            }
            else if (month > 31)
            {
                result = tokens[1];
                if (year > 12)
                    result += "-" + tokens[2] + "-" + tokens[0];
                else
                    result += "-" + tokens[0] + "-" + tokens[2];
            }
            else if (day > 31)
            {
                // Year last, read as day before month unless the middle token exceeds 12. For
                // example, 31.12.2024 gives 2024-12-31, 12/31/2024 also gives 2024-12-31, and
                // 05/03/2024 gives 2024-03-05. Tokens are copied as text, so 5.3.2024 gives
                // 2024-3-5.
                result = tokens[2];
                if (month > 12)
                    result += "-" + tokens[0] + "-" + tokens[1];
                else
                    result += "-" + tokens[1] + "-" + tokens[0];
            }
            return result;
        }
    }
}
