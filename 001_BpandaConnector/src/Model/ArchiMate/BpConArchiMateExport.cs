/*
 * Exports ArchiMate data reachable from business processes and selected concepts. Execute takes a
 * JSON list of selected ids and collects concepts reached from the selected processes through the
 * configured relations. It filters them with the ArchiMate configuration, batch-exports them to
 * one XML file and hands the encoded file to the result callback. Export takes a set of processes,
 * optionally adding collaboration partners, builds an ArchiMateStructure through FetchFile and
 * writes the concepts to XML. It also writes the synchronized elements to a second XML file, reads
 * that file back with LINQ to XML to set relation kinds, directions and properties, and serializes
 * the process relations as JSON. Both entry points clear the shared _factory first and repeat
 * their traversals while _factory.HasCached() returns true.
 */
using SOLNONEX.Innovator.ApplicationFramework.Public;
using SOLNONEX.Innovator.API.icw2bpdia;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2gc;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.srv;
using SOLNONEX.Innovator.Plugins.Archimate.Export;
using SOLNONEX.Innovator.Plugins.Archimate.Export.Model;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Configuration;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Innovator;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Util;
using SOLNONEX.Innovator.Util;
using SOLNONEX.Innovator.Util.Extensions;
using SOLNONEX.Innovator.Util.Public;
using SOLNONEX.Innovator.Util.Windows;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.ArchiMate;
using API = SOLNONEX.Innovator.API.icw2bp;

/// <summary>
/// _factory, _showResultCb, Dep, Navigate, Filter and GetId are used here but not declared in this
/// class.
/// </summary>
class BpConArchiMateExport : BpConExport
{
  /// <summary>
  /// Directory name given to Utils.CreateDirectory by Execute, which writes XML_FILE there.
  /// </summary>
  private const string DIRECTORY = "InnovatorBpandaArchiMate";
  /// <summary>
  /// Concept export written by both Execute and Export, while XML_FILE2 holds the synchronized
  /// elements that are parsed back and AMI_FILE receives the JSON structure.
  /// </summary>
  private const string XML_FILE = "InnovatorBpandaArchiMate.xml";
  private const string XML_FILE2 = "InnovatorBpandaArchiMate2.xml";
  private const string AMI_FILE = "InnovatorBpandaArchiMate.ami";

  /// <summary>
  /// Reads the "Name" attribute through GetLocalizedString2 and supplies every Title and
  /// ArchiMateTitle built in FetchFile.
  /// </summary>
  private ConfigProperty _configName = new()
  {
    Attribute = "Name"
  };

  internal BpConArchiMateExport(
    ShowResultCallback cb,
    ElementFactory factory,
    Services.Dependency.IDependencyService dep)
    : base(cb, factory, dep) { }

  /// <summary>
  /// Reports every outcome through _showResultCb and returns nothing; json must deserialize to
  /// SelectedElements, whose Ids select both concepts and processes.
  /// </summary>
  public void Execute(string json)
  {
    // Translation mode is rejected before the busy cursor is registered or the factory is cleared.
    if (ModelLogin.InTranslation)
    {
      _showResultCb(new ImportResult(ImportStatus.ERROR, NlsBpandaConnector.ErrorDisplayLanguage));
      return;
    }

    // The finally block unregisters this same uuid, so every return inside the try releases the
    // busy cursor.
    var uuid = MouseCursor.RegisterUntimedBusyObject(this);

    try
    {
      _factory.Clear();

      // If no config service is registered, or it has no ArchiMate section, one is created from
      // IInnovatorService and registered as a singleton for later calls.
      var configArchiMate = Dep.GetDependency<IConfigService>()?.ArchiMate;

      if (configArchiMate == null)
      {
        var configService = ConfigService.CreateConfigService(Dep.GetDependency<IInnovatorService>());
        if (configService != null)
        {
          configArchiMate = configService.ArchiMate;
          Dep.RegisterSingleton<IConfigService>(configService);
        }
      }

      // Still no configuration after the fallback, so the run stops with a generic error.
      if (configArchiMate == null)
      {
        _showResultCb(new ImportResult(ImportStatus.ERROR, "An error occurred while importing!"));
        return;
      }

      // An older export is deleted so that the File.Exists check after BatchExport sees this run's
      // file; an IOException on delete is ignored and the run continues.
      var fileName = Path.Combine(Utils.CreateDirectory(DIRECTORY), XML_FILE);

      if (File.Exists(fileName))
      {
        try
        {
          File.Delete(fileName);
        }
        catch (IOException)
        {
        }
      }

      var selectedElements = JsonHelper.Deserialize<SelectedElements>(json);

      // A null SelectedElements passes null Ids to GetElements; concepts and processes are split
      // from the same selection by type.
      var setConcept = _factory.GetElements(selectedElements?.Ids).OfType<GCConcept>().OfType<ELElement>().ToList();
      var setProcess = _factory.GetElements(selectedElements?.Ids).OfType<API.BPProcess>().OfType<ELElement>().ToList();

      // listElement starts as the directly selected concepts; after the loop it keeps only those
      // that did not reach result, for the stereotype trace.
      var listElement = new List<ELElement>();
      var result = new List<ELElement>();
      listElement.AddRange(setConcept);

      // setConcept only grows across passes and may hold duplicates, while result stays free of
      // duplicates through the Contains check.
      do
      {
        // Elements related to the processes by ProcessProcess contribute the concepts at the far
        // ends of their source and target connections.
        var listProcess = Navigate(setProcess, configArchiMate.ProcessProcess);

        var listSourceConnection = Navigate(listProcess, K_VW2.BP_ProcessSourceConnection);
        setConcept.AddRange(Navigate(listSourceConnection, K_VW2.GC_ConceptDestinationConnection));
        var listTargetConnection = Navigate(listProcess, K_VW2.BP_ProcessTargetConnection);
        setConcept.AddRange(Navigate(listTargetConnection, K_VW2.GC_ConceptSourceConnection));

        // Content concepts are added, then the connections of every GCConcept already in
        // setConcept, so later passes also see connections found in this pass.
        var listContent = Navigate(setProcess, configArchiMate.ProcessContent);
        setConcept.AddRange(Navigate(listContent, configArchiMate.ContentConcept));
        setConcept.AddRange(Navigate(Filter(setConcept, typeof(GCConcept)), K_VW2.BP_ProcessTargetConnection));
        setConcept.AddRange(Navigate(Filter(setConcept, typeof(GCConcept)), K_VW2.BP_ProcessSourceConnection));

        // Only elements accepted by the configured concept filter reach result, in first-seen
        // order.
        foreach (var item in configArchiMate.Concept.Filter(_factory, setConcept))
        {
          if (!result.Contains(item))
          {
            result.Add(item);
          }
        }
      } while (_factory.HasCached());

      // Whatever is left are selected concepts that the filter rejected.
      listElement.RemoveAll(result.Contains);

      // For rejected concepts the stereotype names are traced; for example, selecting concepts A
      // and B where only A passes traces B's stereotypes after "Stereotypes filtered: ".
      if (listElement.Any())
      {
        listElement = listElement.Distinct().ToList();

        var listView = new List<ELElement>();
        // Views may be collected again on repeated passes, so duplicates are removed afterwards.
        do
        {
          foreach (var item in listElement)
          {
            listView.AddRange(_factory.GetView(item, K_VW2.MM_StereoTypeSecondGen));
          }
        } while (_factory.HasCached());

        listView = listView.Distinct().ToList();

        // Lazy query, enumerated once by Any and again by string.Join.
        var listStereotype = listView.OfType<MMStereotype>().Select(Converter.Instance.GetStereotypeName);

        if (listStereotype.Any())
        {
          Utils.TracerOut("Stereotypes filtered: " + string.Join(", ", listStereotype));
        }
      }

      var configuration = new ExportConfigurationArgs
      {
        ScopeMode = default(ExportConfigurationArgs.SelectionScope)
      };

      // The filtered result is exported even when it is empty; success is judged only by the file
      // existing afterwards.
      var elementSet = ElementSet.FromEnumerable(result);

      // --- Batch export
      ExportService.Instance.BatchExport(fileName, (global::SOLNONEX.Innovator.API.srv.Model)_factory.Model, configuration, elementSet);

      // The file bytes go back with mime type text/xml; a null encoding is reported as an encoding
      // error instead.
      if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
      {
        var base64 = IOHelper.EncodeToByteArray(fileName);
        _showResultCb(base64 != null
          ? new ImportResult(ImportStatus.SUCCESS, null, file: base64, mimeType: "text/xml")
          : new ImportResult(ImportStatus.ERROR, "An error occurred while encoding!"));

        return;
      }

      _showResultCb(new ImportResult(ImportStatus.ERROR, "An error occurred while importing!"));
    }
    finally
    {
      MouseCursor.UnregisterUntimedBusyObject(uuid);
    }
  }

  /// <summary>
  /// Returns the paths written, at most the concept XML and the .ami file; with withCollab the
  /// caller's setProcess is extended in place. Returns an empty list when no configuration
  /// resolves, and throws IOException when ForceArchiMate finds a process without a ProcessProcess
  /// relation.
  /// </summary>
  internal IEnumerable<string> Export(
    HashSet<API.BPProcess> setProcess,
    string exportPath,
    bool withCollab)
  {
    var result = new List<string>();

    _factory.Clear();

    // Same configuration lookup and fallback as Execute, but a missing configuration yields an
    // empty result instead of a callback.
    var configArchiMate = Dep.GetDependency<IConfigService>()?.ArchiMate;

    if (configArchiMate == null)
    {
      var configService = ConfigService.CreateConfigService(Dep.GetDependency<IInnovatorService>());
      if (configService != null)
      {
        configArchiMate = configService?.ArchiMate;
        Dep.RegisterSingleton<IConfigService>(configService);
      }
    }

    if (configArchiMate == null)
    {
      return result;
    }

    // Maps each collaboration process to the first given process it was reached from, so its
    // relations can later be renamed to that process.
    var dicCollab = new Dictionary<API.BPProcess, API.BPProcess>();

    if (withCollab)
    {
      List<API.BPProcess> listCollabLocal;
      // This pass only walks the chain from process through diagram, collaboration and participant
      // back to process until HasCached is false; its results are discarded.
      do
      {
        var viewNodes = Navigate(setProcess, K_VW2.BPProcessDiagramViewNode).OfType<ELElement>().OfType<BPDiaProcessViewNode>().ToList();
        var diagrams = Navigate(viewNodes, K_VW2.BPDiagramProcessViewNode).OfType<ELElement>().OfType<BPDia>().ToList();
        var collabs = Navigate(diagrams, K_VW2.BPDiaCollaborationViewNodeBPDiagram).OfType<ELElement>().OfType<BPDiaCollaborationViewNode>().ToList();
        var participants = Navigate(collabs, K_VW2.BPDiaCollaborationViewNodeParticipantNode).OfType<ELElement>().OfType<BPDiaParticipantNode>().ToList();
        var viewNode = Navigate(participants, K_VW2.BPDiaParticipantNodeBPDiagram).OfType<ELElement>().OfType<BPDiaProcessViewNode>().ToList();
        Navigate(viewNode, K_VW2.BPDiaProcessViewNodeBPProcess);
      } while (_factory.HasCached());

      listCollabLocal = new List<API.BPProcess>();
      // The chain is walked again per process so each process found can be attributed to its
      // origin; already given processes are skipped and the first origin wins.
      foreach (var proc in setProcess)
      {
        var viewNodes = Navigate(new ELElement[] { proc }, K_VW2.BPProcessDiagramViewNode).OfType<ELElement>().OfType<BPDiaProcessViewNode>().ToList();
        var diagrams = Navigate(viewNodes, K_VW2.BPDiagramProcessViewNode).OfType<ELElement>().OfType<BPDia>().ToList();
        var collabs = Navigate(diagrams, K_VW2.BPDiaCollaborationViewNodeBPDiagram).OfType<ELElement>().OfType<BPDiaCollaborationViewNode>().ToList();
        var participants = Navigate(collabs, K_VW2.BPDiaCollaborationViewNodeParticipantNode).OfType<ELElement>().OfType<BPDiaParticipantNode>().ToList();
        var viewNode = Navigate(participants, K_VW2.BPDiaParticipantNodeBPDiagram).OfType<ELElement>().OfType<BPDiaProcessViewNode>().ToList();
        foreach (var element in Navigate(viewNode, K_VW2.BPDiaProcessViewNodeBPProcess))
        {
          if (element is API.BPProcess processLocal && !setProcess.Contains(processLocal))
          {
            if (!listCollabLocal.Contains(processLocal))
            {
              listCollabLocal.Add(processLocal);
            }
            if (!dicCollab.ContainsKey(processLocal))
            {
              dicCollab[processLocal] = proc;
            }
          }
        }
      }

      // Collaboration processes join setProcess, so FetchFile and the ForceArchiMate check treat
      // them like given ones.
      setProcess.AddRange(listCollabLocal);
    }

    ArchiMateStructure structure;
    // FetchFile is repeated while HasCached is true, and only the structure from the last pass is
    // used.
    do
    {
      structure = FetchFile(setProcess, configArchiMate);
    } while (_factory.HasCached());

    // Runs after FetchFile but before any file is written, so a failure leaves no new export
    // behind.
    if (configArchiMate.ForceArchiMate && configArchiMate.ProcessProcess != null)
    {
      foreach (var process in setProcess)
      {
        var relProcessProcess = Navigate(new ELElement[] { process }, configArchiMate.ProcessProcess);
        if (relProcessProcess.Count == 0)
        {
          throw new IOException(string.Format(NlsBpandaConnector.ErrNoProcessProcess, ((ELElement)process).DisplayName));
        }
      }
    }

    var filename = Path.Combine(exportPath, XML_FILE);
    // A null return means nothing was exported, and the path is then not reported.
    var item = ExportPureArchiMate(structure.ListArchiMate, filename);
    if (!string.IsNullOrEmpty(item))
    {
      result.Add(item);
    }

    // The second XML exists only to be read back; its path is not returned, but its relationships
    // rewrite ListProcessRelation.
    if (structure.File.ListElement.Count != 0)
    {
      var filename2 = Path.Combine(exportPath, XML_FILE2);
      var export2File = ExportPureArchiMate(structure.File.ListElement, filename2);
      if (!string.IsNullOrEmpty(export2File) && File.Exists(export2File))
      {
        structure.File.ListProcessRelation = ImportArchiMate(structure.File.ListProcessRelation, export2File);
      }
    }

    // Relations of each collaboration process are relabeled with its origin's id, then entries
    // sharing that id are merged. For example, if P1 collaborates with Q, Q's entry and relation
    // ids become P1's id; the first entry with that id receives the other entries' relations, and
    // those entries are removed.
    if (withCollab)
    {
      foreach (var item2 in dicCollab)
      {
        var oldId = GetId(item2.Key);
        var newId = GetId(item2.Value);
        foreach (var pr in structure.File.ListProcessRelation)
        {
          if (pr.Id == oldId)
          {
            pr.Id = newId;
          }

          foreach (var relation in pr.ListRelation)
          {
            if (relation.Id == oldId)
            {
              relation.Id = newId;
            }
          }
        }
        var firstProcessRelation = structure.File.ListProcessRelation.FirstOrDefault(r => r.Id == newId);
        if (firstProcessRelation != null)
        {
          foreach (var part in structure.File.ListProcessRelation.Where(r => r.Id == newId && r != firstProcessRelation))
          {
            firstProcessRelation.ListRelation.AddRange(part.ListRelation);
          }

          structure.File.ListProcessRelation.RemoveAll(r => r.Id == newId && r != firstProcessRelation);
        }
      }
    }

    // The JSON of structure.File replaces any earlier .ami file; the IConfigService registration
    // is then replaced with null.
    var json = JsonHelper.Serialize2(structure.File);
    var filename3 = Path.Combine(exportPath, AMI_FILE);
    if (global::SOLNONEX.Innovator.Util.FileHelper.Exists(filename3))
    {
      File.Delete(filename3);
    }

    global::SOLNONEX.Innovator.Util.FileHelper.Write(json, filename3);
    Dep.RegisterSingleton<IConfigService>(null);

    if (global::SOLNONEX.Innovator.Util.FileHelper.Exists(filename3))
    {
      result.Add(filename3);
    }

    return result;
  }

  /// <summary>
  /// Builds three lists. ListArchiMate holds concepts and connections for the plain export,
  /// File.ListElement holds elements related by ProcessProcess with their connections and end
  /// concepts, and File.ListProcessRelation holds one ArchiMateProcess per distinct non-null
  /// process.
  /// </summary>
  private ArchiMateStructure FetchFile(
    IEnumerable<API.BPProcess> setProcess,
    ConfigArchiMate config)
  {
    var setConcept = new List<ELElement>();
    var synElements = new List<ELElement>();
    var setProcess2 = new List<ELElement>();
    var setContent = new List<ELElement>();

    setProcess2.AddRange(setProcess);
    setProcess2 = setProcess2.Distinct().Where(x => x != null).ToList();

    // Elements related by ProcessProcess go into both the export set and the synchronized set.
    var cachedProcess = Navigate(setProcess2, config.ProcessProcess);

    setConcept.AddRange(cachedProcess);
    synElements.AddRange(cachedProcess);

    var sourceProcesses = Navigate(cachedProcess, K_VW2.BP_ProcessSourceConnection);
    synElements.AddRange(sourceProcesses);

    var concept = Navigate(sourceProcesses, K_VW2.GC_ConceptDestinationConnection);
    synElements.AddRange(concept);
    setConcept.AddRange(concept);

    var targetProcesses = Navigate(cachedProcess, K_VW2.BP_ProcessTargetConnection);
    synElements.AddRange(targetProcesses);

    concept = Navigate(targetProcesses, K_VW2.GC_ConceptSourceConnection);
    synElements.AddRange(concept);
    setConcept.AddRange(concept);

    // setContent is kept after filtering because the per-process loop below only relates content
    // that passed config.Content.
    setContent = Navigate(setProcess2, config.ProcessContent);
    setContent = Filter(setContent, config.Content);

    var setContentConcepts = Navigate(setContent, config.ContentConcept);
    setContentConcepts = Filter(setContentConcepts, config.Concept);
    setConcept.AddRange(setContentConcepts);

    // The final concept filter can drop ProcessProcess elements from ListArchiMate while they stay
    // in synElements.
    setConcept = setConcept.Distinct().Where(x => x != null).ToList();
    setConcept = Filter(setConcept, config.Concept);


    var structureFileArchiMate = new ArchiMateStructure();

    structureFileArchiMate.ListArchiMate.AddRange(setConcept);
    // Stamped with the current login and UTC time formatted with the invariant culture as
    // yyyy-MM-ddTHH:mm:ssZ.
    structureFileArchiMate.File = new ArchiMateFile
    {
      ImportedBy = Ino.Site.Login.UserName,
      ImportedAt = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture)
    };
    structureFileArchiMate.File.ListElement.AddRange(synElements);

    // A connection enters ListArchiMate only if the first concept at its other end is also in
    // setConcept; a connection found from both sides is added twice and deduplicated later.
    var conceptConnectSource = Navigate(Filter(setConcept, typeof(GCConcept)), K_VW2.BP_ProcessSourceConnection);
    conceptConnectSource = Filter(conceptConnectSource, config.Concept);
    var conceptConnectionDestination = Navigate(Filter(setConcept, typeof(GCConcept)), K_VW2.BP_ProcessTargetConnection);
    conceptConnectionDestination = Filter(conceptConnectionDestination, config.Concept);

    foreach (var con in conceptConnectSource)
    {
      var destination = Navigate(new ELElement[] { con }, K_VW2.GC_ConceptDestinationConnection).FirstOrDefault();
      if (setConcept.Contains(destination))
      {
        structureFileArchiMate.ListArchiMate.Add(con);
      }
    }

    foreach (var con in conceptConnectionDestination)
    {
      var source = Navigate(new ELElement[] { con }, K_VW2.GC_ConceptSourceConnection).FirstOrDefault();

      if (setConcept.Contains(source))
      {
        structureFileArchiMate.ListArchiMate.Add(con);
      }
    }
    // Every concept that ends up in some relation is recorded here, and the pruning step below
    // keeps only these.
    var allElementConnected = new List<ELElement>();

    foreach (var process in setProcess2)
    {
      // Only the first ProcessProcess element of each process is used, even if there are several.
      var processRelation = Navigate(new ELElement[] { process }, config.ProcessProcess).FirstOrDefault();

      var eleProcessRelation = new ArchiMateProcess
      {
        Title = _configName.GetLocalizedString2(process, _factory),
        Id = GetId(process)
      };

      // Process-level relations reuse the process Title and Id, which is how ImportArchiMate tells
      // them apart from content relations.
      if (processRelation != null)
      {
        allElementConnected.Add(processRelation);

        eleProcessRelation.ArchiMateTitle = _configName.GetLocalizedString2(processRelation, _factory);
        eleProcessRelation.ArchiMateId = config.ConceptKey.GetProperty(processRelation, _factory);

        // Process to Target
        var targetProcessProcess = Navigate(processRelation, K_VW2.BP_ProcessSourceConnection);
        foreach (var process2 in Navigate(targetProcessProcess, K_VW2.GC_ConceptDestinationConnection))
        {
          if (config.Concept.Applies(_factory, process2))
          {
            var relationProc = new ArchiMateRelation
            {
              Title = eleProcessRelation.Title,
              Id = eleProcessRelation.Id,
              ArchiMateTitle = _configName.GetLocalizedString2(process2, _factory),
              ArchiMateId = config.ConceptKey.GetProperty(process2, _factory)
            };
            eleProcessRelation.ListRelation.Add(relationProc);

            allElementConnected.Add(process2);
          }
        }

        // Process from Source
        var sourceProcessProcess = Navigate(processRelation, K_VW2.BP_ProcessTargetConnection);
        foreach (var process2 in Navigate(sourceProcessProcess, K_VW2.GC_ConceptSourceConnection))
        {
          if (config.Concept.Applies(_factory, process2))
          {
            var relationProc = new ArchiMateRelation
            {
              Title = eleProcessRelation.Title,
              Id = eleProcessRelation.Id,
              ArchiMateTitle = _configName.GetLocalizedString2(process2, _factory),
              ArchiMateId = config.ConceptKey.GetProperty(process2, _factory)
            };
            eleProcessRelation.ListRelation.Add(relationProc);

            allElementConnected.Add(process2);
          }
        }
      }

      // ProcessContent -> Concept
      foreach (var content in Navigate(new ELElement[] { process }, config.ProcessContent))
      {
        if (setContent.Contains(content))
        {
          var targetContentConcept = Navigate(new ELElement[] { content }, config.ContentConcept);
          targetContentConcept = Filter(targetContentConcept, config.Concept);

          foreach (var contentConcept in targetContentConcept)
          {
            var relationContent = new ArchiMateRelation
            {
              Title = _configName.GetLocalizedString2(content, _factory),
              Id = GetId(content),
              ArchiMateTitle = _configName.GetLocalizedString2(contentConcept, _factory),
              ArchiMateId = config.ConceptKey.GetProperty(contentConcept, _factory),
              Kind = ArchiMateRelationshipKind.ArchitectureReference,
              Direction = ArchiMateDirectionKind.BpmnToAe
            };
            eleProcessRelation.ListRelation.Add(relationContent);

            allElementConnected.Add(contentConcept);
          }
        }
      }

      structureFileArchiMate.File.ListProcessRelation.Add(eleProcessRelation);
    }

    // Clean ListArchiMate from not Connected Element 
    structureFileArchiMate.ListArchiMate = structureFileArchiMate.ListArchiMate.Distinct().ToList();
    var listToRemove = new List<ELElement>();
    // Concepts are dropped when unrelated; connections are dropped when either end is unrelated,
    // so one may be listed twice, which RemoveAll tolerates.
    foreach (var element in structureFileArchiMate.ListArchiMate)
    {
      if (element is GCConcept)
      {
        if (!allElementConnected.Contains(element))
        {
          listToRemove.Add(element);
        }
      }
      else if (element is GCConceptConnection)
      {
        var destination = Navigate(element, K_VW2.GC_ConceptDestinationConnection);
        var source = Navigate(element, K_VW2.GC_ConceptSourceConnection);
        if (!allElementConnected.Intersect(destination).Any())
        {
          listToRemove.Add(element);
        }
        if (!allElementConnected.Intersect(source).Any())
        {
          listToRemove.Add(element);
        }
      }
    }
    structureFileArchiMate.ListArchiMate.RemoveAll(listToRemove.Contains);
    return structureFileArchiMate;
  }

  /// <summary>
  /// Always deletes an existing file; for an empty list nothing is exported and null is returned.
  /// Elements are ordered by ClientId before export, and the path is returned only if the file
  /// exists afterwards.
  /// </summary>
  private string ExportPureArchiMate(List<ELElement> listElement, string filename)
  {
    string theResult = null;

    if (global::SOLNONEX.Innovator.Util.FileHelper.Exists(filename))
    {
      File.Delete(filename);
    }
    var configuration = new ExportConfigurationArgs
    {
      ScopeMode = default(ExportConfigurationArgs.SelectionScope)
    };

    var elementSet = ElementSet.FromEnumerable(listElement.OrderBy(x => x.ClientId));

    if (elementSet.Any())
    {
      ExportService.Instance.BatchExport(filename, (global::SOLNONEX.Innovator.API.srv.Model)_factory.Model, configuration, elementSet);
      if (global::SOLNONEX.Innovator.Util.FileHelper.Exists(filename))
      {
        theResult = filename;
      }
    }

    return theResult;
  }

  /// <summary>
  /// Returns new ArchiMateProcess objects built from each entry, enriched from the relationships
  /// and property definitions in filename2, which is loaded once for each.
  /// </summary>
  private List<ArchiMateProcess> ImportArchiMate(List<ArchiMateProcess> listProcess, string filename2)
  {
    var theResult = new List<ArchiMateProcess>();
    var listRelationship = ReadRelationships(filename2);
    var listProperty = ReadPropertyDefinitions(filename2);

    foreach (var processRelation in listProcess)
    {
      var newProcess = new ArchiMateProcess(processRelation);
      foreach (var newRelation in newProcess.ListRelation)
      {
        // Only process-level relations are matched against the file's relationships.
        if (Equals(newRelation.Id, newProcess.Id))
        {
          // A relationship from the process's ArchiMate id to the relation's id means BpmnToAe,
          // and the reverse means AeToBpmn. If both exist, the direction ends as AeToBpmn while
          // the kind and properties come from the forward relationship.
          var relationshipTarget = listRelationship.FirstOrDefault(x => x.SourceId == newProcess.ArchiMateId && x.TargetId == newRelation.ArchiMateId);
          if (relationshipTarget != null)
          {
            newRelation.Direction = ArchiMateDirectionKind.BpmnToAe;
          }

          var relationshipSource = listRelationship.FirstOrDefault(x => x.TargetId == newProcess.ArchiMateId && x.SourceId == newRelation.ArchiMateId);
          if (relationshipSource != null)
          {
            newRelation.Direction = ArchiMateDirectionKind.AeToBpmn;
          }

          var relationship = relationshipTarget ?? relationshipSource;
          if (relationship != null)
          {
            newRelation.Kind = ArchiMateRelationshipKindParser.Parse(relationship.Type);

            foreach (var property in relationship.Properties)
            {
              // Properties whose definition reference is not among the definitions are skipped.
              var propertyDefinition = listProperty.FirstOrDefault(x => x.Identifier == property.DefinitionRef);
              if (propertyDefinition != null)
              {
                var newProperty = new Property
                {
                  Key = propertyDefinition.Identifier,
                  Type = ValueTypeKindParser.Parse(propertyDefinition.Type),
                  Value = property.Value
                };
                newProperty.Title.DefaultLanguage = processRelation.Title.DefaultLanguage;

                foreach (var kvp in propertyDefinition.Names)
                {
                  var lang = kvp.Key;
                  var value = kvp.Value;
                  // A name read without xml:lang is stored under an empty key and is therefore
                  // skipped here.
                  if (!string.IsNullOrEmpty(lang) && !string.IsNullOrEmpty(value))
                  {
                    newProperty.Title.ListTranslation.Add(new StringTranslation2
                    {
                      Language = lang,
                      Value = value
                    });
                  }
                }

                newRelation.ListProperty.Add(newProperty);
              }
            }
          }
        }
      }

      theResult.Add(newProcess);
    }

    // For each process, later process-level relations with the same ArchiMate id overwrite earlier
    // ones. Relations still Unknown with BpmnToAe then take the kind and direction recorded for
    // their ArchiMate id.
    foreach (var processRelation in theResult)
    {
      var processRelationByArchimateIdByRelationApi = new Dictionary<string, (ArchiMateRelationshipKind kind, ArchiMateDirectionKind dir)>();

      foreach (var relation in processRelation.ListRelation.Where(x => x.Id is var procId && procId == processRelation.Id))
      {
        processRelationByArchimateIdByRelationApi[relation.ArchiMateId] = (relation.Kind, relation.Direction);
      }

      foreach (var relation in processRelation.ListRelation)
      {
        if (relation.Kind == ArchiMateRelationshipKind.Unknown && relation.Direction == ArchiMateDirectionKind.BpmnToAe)
        {
          if (processRelationByArchimateIdByRelationApi.TryGetValue(relation.ArchiMateId, out var value))
          {
            relation.Kind = value.kind;
            relation.Direction = value.dir;
          }
        }
      }
    }

    return theResult;
  }

  /// <summary>
  /// A missing root or missing relationships container gives an empty list; the lookup uses the
  /// ArchiMate exchange namespace.
  /// </summary>
  private IReadOnlyList<ArchiMateXmlRelationship> ReadRelationships(string xmlPath)
  {
    var doc = XDocument.Load(xmlPath);
    var root = doc.Root;

    var relsEl = root?.Element(ArchiNs + "relationships");

    return relsEl is not null
        ? relsEl.Elements(ArchiNs + "relationship")
            .Select(ReadRelationship)
            .ToList()
        : [];
  }

  /// <summary>
  /// Missing attributes become null through the explicit string casts, and the type comes from
  /// xsi:type.
  /// </summary>
  private ArchiMateXmlRelationship ReadRelationship(XElement rel)
  {
    var result = new ArchiMateXmlRelationship
    {
      Identifier = (string)rel.Attribute("identifier"),
      SourceId = (string)rel.Attribute("source"),
      TargetId = (string)rel.Attribute("target"),
      Type = (string)rel.Attribute(XsiNs + "type")
    };

    var propsEl = rel.Element(ArchiNs + "properties");

    // A relationship without a properties container gets no properties.
    var props = propsEl?.Elements(ArchiNs + "property").Select(ReadProperty)
             ?? Enumerable.Empty<ArchiMateXmlProperty>();

    result.Properties.AddRange(props);

    return result;
  }

  /// <summary>
  /// Without a value child, Language and Value are both null.
  /// </summary>
  private ArchiMateXmlProperty ReadProperty(XElement prop)
  {
    var dataEl = prop.Element(ArchiNs + "value");

    return new ArchiMateXmlProperty
    {
      DefinitionRef = (string)prop.Attribute("propertyDefinitionRef"),
      Language = (string)dataEl?.Attribute(XNamespace.Xml + "lang"),
      Value = dataEl?.Value,
    };
  }

  /// <summary>
  /// Same lookup as ReadRelationships, for the propertyDefinitions container.
  /// </summary>
  private IReadOnlyList<ArchiMateXmlPropertyDefinition> ReadPropertyDefinitions(string xmlPath)
  {
    var doc = XDocument.Load(xmlPath);
    var root = doc.Root;

    var defsEl = root?.Element(ArchiNs + "propertyDefinitions");

    return defsEl is not null
        ? defsEl.Elements(ArchiNs + "propertyDefinition")
            .Select(ReadPropertyDefinition)
            .ToList()
        : [];
  }

  /// <summary>
  /// Names are keyed by xml:lang, with a missing language stored as an empty key; a repeated
  /// language keeps the last name.
  /// </summary>
  private ArchiMateXmlPropertyDefinition ReadPropertyDefinition(XElement def)
  {
    var result = new ArchiMateXmlPropertyDefinition
    {
      Identifier = (string)def.Attribute("identifier"),
      Type = (string)def.Attribute("type")
    };

    foreach (var nameEl in def.Elements(ArchiNs + "name"))
    {
      var lang = (string)nameEl.Attribute(XNamespace.Xml + "lang") ?? string.Empty;
      result.Names[lang] = nameEl.Value;
    }

    return result;
  }

  /// <summary>
  /// ArchiNs qualifies every element read from the exchange file, and XsiNs is used only for the
  /// relationship type attribute.
  /// </summary>
  private static readonly XNamespace ArchiNs = "http://www.opengroup.org/xsd/archimate/3.0/";
  private static readonly XNamespace XsiNs = "http://www.w3.org/2001/XMLSchema-instance";
}
