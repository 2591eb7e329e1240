/*
 * Exports two JSON files into a given folder for a set of processes: one with the competences
 * linked to each process, one with its owners and collaborators. Export reads the competence
 * configuration and walks from the selected processes to owners, collaborators, competences and
 * competence resources. It then sorts the reached elements into users, groups, org units and
 * roles, and FetchFile turns them into one Process record per selected process. Each phase repeats
 * while the element factory reports cached work. The configuration service is registered for the
 * run and reset to null when the export finishes.
 */
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Risk;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Configuration;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Dependency;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Util;
using SOLNONEX.Innovator.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using static SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Configuration.ConfigCompetence;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Competence
{
    internal class CompetenceExporter : BpConExport
    {
        /// <summary>
        /// These are the file names written into the export folder; an existing file with the same
        /// name is replaced.
        /// </summary>
        private const string ZUS_FILE = "InnovatorBpandaProcesses.zus";
        private const string ROL_FILE = "InnovatorBpandaProcesses.rol";

        public CompetenceExporter(ElementFactory factory, IDependencyService dependencyService) : base(null, factory, dependencyService)
        {

        }

        /// <summary>
        /// The result holds the paths actually written: empty when no configuration is found,
        /// otherwise one path per enabled flag, with the competence file first.
        /// </summary>
        public List<string> Export(HashSet<BPProcess> setProcess, string exportPath, bool exportCompetence, bool exportRole)
        {
            List<string> listExportPath = new List<string>();

            // The factory starts empty, so the HasCached loops below only see work from this run.
            _factory.Clear();
            var config = Dep.GetDependency<IConfigService>()?.Competence;

            // When no configuration service is registered, one is created from the Innovator
            // service and registered as a singleton for the rest of the run.
            if (config == null)
            {
                var service = ConfigService.CreateConfigService(Dep.GetDependency<Services.Innovator.IInnovatorService>());
                if (service != null)
                {
                    config = service?.Competence;
                    Dep.RegisterSingleton<IConfigService>(service);
                }
            }

            // With still no configuration, nothing is exported and the empty list is returned.
            if (config == null)
            {
                return listExportPath;
            }

            // Only set members that are ELElement instances are kept; any others are dropped
            // without notice.
            List<ELElement> listSelectedProcess = setProcess.OfType<ELElement>().ToList();

            List<ELElement> listProcess = new List<ELElement>();
            List<ELElement> listCompetence = new List<ELElement>();

            // listProcess grows across passes because AddRange keeps the results of earlier
            // passes, so duplicates are removed after the loop, while listCompetence keeps only
            // the last pass. Despite its name, listProcess collects the owners, collaborators and
            // competence resources reached, not processes.
            do
            {
                List<ELElement> listProcessOwner = Navigate(listSelectedProcess, config.ProcessOwner);
                List<ELElement> listProcessCollaborator = Navigate(listSelectedProcess, config.ProcessCollaborator);
                listCompetence = Navigate(listSelectedProcess, config.ProcessCompetence);
                List<ELElement> listCompetenceResource = Navigate(listCompetence, config.CompetenceResource);

                listProcess.AddRange(listProcessOwner);
                listProcess.AddRange(listProcessCollaborator);
                listProcess.AddRange(listCompetenceResource);
            } while (_factory.HasCached());

            // Distinct uses the elements' default equality and keeps the order of first
            // occurrence.
            listProcess = listProcess.Distinct().ToList();

            List<ELElement> listUser;
            List<ELElement> listGroup;
            List<ELElement> listOrgUnit;
            List<ELElement> listRole;

            // Each pass reassigns all four lists, so only the final pass counts, the one after
            // which the factory reports nothing cached. An element that matches several filters
            // lands in several lists.
            do
            {
                listUser = Filter(listProcess, config.User);
                listGroup = Filter(listProcess, config.Group);
                listOrgUnit = Filter(listProcess, config.OrgUnit);
                listRole = Filter(listProcess, config.Role);
            } while (_factory.HasCached());

            CompetenceFile competenceFile;
            OwnerFile ownerFile;

            // This repeats like the phases above, and only the tuple from the last pass is
            // exported.
            do
            {
                (competenceFile, ownerFile) = FetchFile(listCompetence, listUser, listGroup, listOrgUnit, listRole, listSelectedProcess, config);
            } while (_factory.HasCached());

            if (exportCompetence)
            {
                string content = JsonHelper.Serialize(competenceFile);
                string path = System.IO.Path.Combine(exportPath, ZUS_FILE);
                if (FileHelper.Exists(path))
                {
                    // The old file is deleted before writing, so the file holds only this run's
                    // content.
                    File.Delete(path);
                }
                FileHelper.Write(content, path);
                listExportPath.Add(path);
            }

            if (exportRole)
            {
                string content = JsonHelper.Serialize(ownerFile);
                string path = System.IO.Path.Combine(exportPath, ROL_FILE);
                if (FileHelper.Exists(path))
                {
                    File.Delete(path);
                }
                FileHelper.Write(content, path);
                listExportPath.Add(path);
            }

            // Clearing the registration makes the next export resolve or create its configuration
            // anew.
            Dep.RegisterSingleton<IConfigService>(null);

            return listExportPath;
        }

        /// <summary>
        /// Builds one Process for each element of its listProcess argument (the selected processes)
        /// using two lookups built first: resources keyed by element, then competences with their
        /// resources. Elements whose key property comes back null or empty are left out of the
        /// resource lookup, so they never appear as owners, collaborators or competence resources.
        /// </summary>
        private Tuple<CompetenceFile, OwnerFile> FetchFile(List<ELElement> listCompetence, List<ELElement> listUser, List<ELElement> listGroup, List<ELElement> listOrgUnit, List<ELElement> listRole, List<ELElement> listProcess, ConfigCompetence config)
        {
            Dictionary<ELElement, SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Risk.Resource> dictResource = new Dictionary<ELElement, SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Risk.Resource>();

            // Only user ids are trimmed; group, org unit and role ids are used as read. An element
            // in several lists keeps the resource from the later loop, so a role replaces an org
            // unit, a group or a user for the same element.
            foreach (var element in listUser)
            {
                User user = new User()
                {
                    Id = config.UserKey?.GetProperty(element, _factory)?.Trim(),
                };

                if (!string.IsNullOrEmpty(user.Id))
                {
                    dictResource[element] = user;
                }
            }

            foreach (var element in listGroup)
            {
                Group group = new Group()
                {
                    Id = config.GroupKey?.GetProperty(element, _factory),
                };

                if (!string.IsNullOrEmpty(group.Id))
                {
                    dictResource[element] = group;
                }
            }

            foreach (var element in listOrgUnit)
            {
                OrgUnit orgUnit = new OrgUnit()
                {
                    Id = config.OrgUnitKey?.GetProperty(element, _factory),
                };

                if (!string.IsNullOrEmpty(orgUnit.Id))
                {
                    dictResource[element] = orgUnit;
                }
            }

            foreach (var element in listRole)
            {
                OrgRole orgRole = new OrgRole()
                {
                    Id = config.RoleKey?.GetProperty(element, _factory),
                };

                if (!string.IsNullOrEmpty(orgRole.Id))
                {
                    dictResource[element] = orgRole;
                }
            }

            Dictionary<ELElement, SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Competence.Competence> dictCompetence = new Dictionary<ELElement, SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Competence.Competence>();

            // Every competence element is kept, even one with an empty key, and it lists the known
            // resources reached through CompetenceResource, each at most once.
            foreach (var element in listCompetence)
            {
                var competence = new SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Competence.Competence()
                {
                    Id = config.CompetenceKey?.GetProperty(element, _factory),
                    Title = config.CompetenceTitle?.GetLocalizedString(element, _factory),
                };

                List<ELElement> list = new List<ELElement>()
                {
                    element
                };

                foreach (var el in Navigate(list, config.CompetenceResource))
                {
                    if (el != null && dictResource.ContainsKey(el))
                    {
                        var resource = dictResource[el];
                        if (resource != null)
                        {
                            if (!competence.ListResource.Contains(resource))
                            {
                                competence.ListResource.Add(resource);
                            }
                        }
                    }
                }

                dictCompetence[element] = competence;
            }

            Dictionary<ELElement, Process> dictProcess = new Dictionary<ELElement, Process>();

            // The process is stored under its element before it is filled, and its id comes from
            // GetId rather than from a configured key property.
            void Create(ELElement elProcess, Process process)
            {
                dictProcess[elProcess] = process;
                process.Id = GetId(elProcess);

                List<ELElement> list = new List<ELElement>()
                {
                    elProcess
                };

                foreach (var el in Navigate(list, config.ProcessOwner))
                {
                    if (el != null && dictResource.ContainsKey(el))
                    {
                        var resource = dictResource[el];
                        if (resource != null)
                        {
                            // The Contains check keeps a resource from being listed twice when
                            // several links lead to it; collaborators and competences below follow
                            // the same pattern.
                            if (!process.ListOwner.Contains(resource))
                            {
                                process.ListOwner.Add(resource);
                            }
                        }
                    }
                }

                foreach (var el in Navigate(list, config.ProcessCollaborator))
                {
                    if (el != null && dictResource.ContainsKey(el))
                    {
                        var resource = dictResource[el];
                        if (resource != null)
                        {
                            if (!process.ListCollaborator.Contains(resource))
                            {
                                process.ListCollaborator.Add(resource);
                            }
                        }
                    }
                }

                foreach (var el in Navigate(list, config.ProcessCompetence))
                {
                    SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Competence.Competence competence;

                    if (el != null && dictCompetence.ContainsKey(el))
                    {
                        competence = dictCompetence[el];
                        if (competence != null)
                        {
                            // Competences merge by id. If the process already holds one with the
                            // same id, the new competence's resources are appended to it, without
                            // a duplicate check, instead of adding a second entry. Example:
                            // elements A and B both keyed C1, with resources R1 and R2, give one
                            // C1 entry listing R1 and then R2. That entry is the shared object
                            // from dictCompetence, so the appended resources show wherever it is
                            // used. Two competences with null ids also count as equal here.
                            var item = process.ListCompetence.FirstOrDefault(x => string.Equals(x.Id, competence.Id));
                            if (item != null)
                            {
                                item.ListResource.AddRange(competence.ListResource);
                            }
                            else
                            {
                                if (!process.ListCompetence.Contains(competence))
                                {
                                    process.ListCompetence.Add(competence);
                                }
                            }
                        }
                    }
                }
            }

            // Each selected element gets one entry, and a repeated element would replace its
            // earlier record in dictProcess.
            foreach (var element in listProcess)
            {
                Process process = new Process();
                Create(element, process);
            }

            // Both output files are built from the same Process records: the competence file keeps
            // the id and competences, and the owner file keeps the id, owners and collaborators.
            CompetenceFile competenceFile = new CompetenceFile();

            foreach (var pair in dictProcess)
            {
                CompetenceProcess competenceProcess = new CompetenceProcess(pair.Value);

                competenceFile.ListProcess.Add(competenceProcess);
            }

            OwnerFile ownerFile = new OwnerFile();

            foreach (var pair in dictProcess)
            {
                OwnerProcess ownerProcess = new OwnerProcess(pair.Value);

                ownerFile.ListProcess.Add(ownerProcess);
            }

            return new Tuple<CompetenceFile, OwnerFile>(competenceFile, ownerFile);
        }
    }

    [DataContract]
    internal class CompetenceFile
    {
        [DataMember(Name = "processes")]
        public List<CompetenceProcess> ListProcess { get; } = new List<CompetenceProcess>();
    }

    [DataContract]
    internal class CompetenceProcess
    {
        [DataMember(Name = "toolId")]
        public string Id { get; set; }

        [DataMember(Name = "competences")]
        public List<Competence> ListCompetence { get; } = new List<Competence>();

        /// <summary>
        /// The id and the competence references are copied into this record's own list.
        /// </summary>
        public CompetenceProcess(Process original)
        {
            Id = original.Id;
            ListCompetence.AddRange(original.ListCompetence);
        }
    }

    [DataContract]
    internal class OwnerFile
    {
        [DataMember(Name = "processes")]
        public List<OwnerProcess> ListProcess { get; } = new List<OwnerProcess>();
    }

    [DataContract]
    internal class OwnerProcess
    {
        [DataMember(Name = "toolId")]
        public string Id { get; set; }

        [DataMember(Name = "owners")]
        public List<Resource> ListOwner { get; } = new List<Resource>();

        [DataMember(Name = "collaborators")]
        public List<Resource> ListCollaborator { get; } = new List<Resource>();

        public OwnerProcess(Process original)
        {
            Id = original.Id;
            ListOwner.AddRange(original.ListOwner);
            ListCollaborator.AddRange(original.ListCollaborator);
        }
    }

    /// <summary>
    /// This is the working record that FetchFile fills; it is split into CompetenceProcess and
    /// OwnerProcess for output and is not serialized itself.
    /// </summary>
    [DataContract]
    internal class Process
    {
        [DataMember(Name = "toolId")]
        public string Id { get; set; }

        [DataMember(Name = "owners")]
        public List<Resource> ListOwner { get; set; } = new List<Resource>();

        [DataMember(Name = "collaborators")]
        public List<Resource> ListCollaborator { get; set; } = new List<Resource>();

        [DataMember(Name = "competences")]
        public List<Competence> ListCompetence { get; set; } = new List<Competence>();

    }
}
