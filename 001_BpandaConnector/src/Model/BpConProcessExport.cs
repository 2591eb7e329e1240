/*
 * Exports the selected model processes as BPMN and hands the resulting bytes to a callback. It
 * also builds a JSON map from processes to their lanes and to the org units and roles tied to
 * those lanes. Execute resolves the selection through the shared element factory and empties a
 * fixed temp folder. A BackgroundWorker then discovers BPMN extension types by reflection, runs
 * the export, and writes extra risk and competence files when the shared extension singletons
 * gathered items. A modal abort dialog blocks the caller until a worker path closes it, and
 * ExportFinished returns one XML file or a ZIP of all files through the ShowResultCallback.
 * GetOrgUnitsToProcessLanes walks model relations, loads id properties for all visited elements in
 * one batch, then serializes the lane assignments.
 */
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2br;
using SOLNONEX.Innovator.API.icw2gc;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2pres;
using SOLNONEX.Innovator.ApplicationFramework.Public;
using SOLNONEX.Innovator.Util;
using SOLNONEX.Innovator.Windows.StandardDialog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Threading;
using SOLNONEX.Innovator.Nls;
using System.Reflection;
using SOLNONEX.Innovator.Plugins.BPMNExport;
using SOLNONEX.Innovator.Plugins.BPMNExport.Extensions;
using SOLNONEX.Innovator.Plugins.BPMNExport.Model;
using SOLNONEX.Innovator.Plugins.BPMNExport.Public;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Competence;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Risk;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Configuration;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Dependency;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Innovator;
using SOLNONEX.Innovator.Util.Public;
using SOLNONEX.Innovator.Util.Zip;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model;

/// <summary>
///     Handles the export of BPMN diagrams
/// </summary>
internal class BpConProcessExport
{
	/// <summary>
	///     Name of the file that holds the exported BPMN diagram
	/// </summary>
	private const string BPMN_FILE = "InnovatorBpandaProcesses.bpmn";

	/// <summary>
	///     Name of the business rule export file. 
	/// </summary>
	private const string RMI_FILE = "InnovatorBpandaProcesses.rmi";

	/// <summary>
	///     Name of the ZIP file
	/// </summary>
	private const string ZIP_FILE = "InnovatorBpandaProcesses.zip";

	/// <summary>
	///     Name of the directory
	/// </summary>
	private const string DIRECTORY = "InnovatorBpandaProcesses";

	/// <summary>
	///     Element factory
	/// </summary>
	private readonly ElementFactory _factory;

	/// <summary>
	///     Callback to show the result of the diagram export 
	/// </summary>
	private readonly ShowResultCallback _showResultCb;

	/// <summary>
	/// Dependency service
	/// </summary>
	private readonly IDependencyService _dep;

	/// <summary>
	///     Constructor
	/// </summary>
	/// <param name="cb">Callback to show the result of the diagram export</param>
	/// <param name="factory">Element factory</param>
	/// <param name="dependencyService">Dependency Service</param>
	internal BpConProcessExport(ShowResultCallback cb, ElementFactory factory, IDependencyService dependencyService)
	{
		_showResultCb = cb;
		_factory = factory;
		_dep = dependencyService;
	}

	/// <summary>
	///     Exports the processes given as JSON arguments
	/// </summary>
	public void Execute(object json)
	{
		// In translation mode the export is refused with an error result before the factory or the
		// temp folder is touched.
		if (ModelLogin.InTranslation)
		{
			_showResultCb(new ImportResult(ImportStatus.ERROR, NlsBpandaConnector.ErrorDisplayLanguage, null, null));
			return;
		}
		// The factory is cleared before this request's ids are resolved through it.
		_factory.Clear();

		var selection = new ElementSet();
		bool withSvg = false;
		bool withCollab = false;

		// A non-string argument leaves the selection empty and both flags false, and the export
		// still runs. A null result from deserialization flows on as a null id list and false
		// flags.
		if (json is string jsonString)
		{
			var processes = Util.JsonHelper.Deserialize<ProcessList>(jsonString);
			foreach (var element in _factory.GetElements(processes?.Ids))
			{
				// Only ADClientAble elements enter the selection. Other elements returned for the
				// ids are dropped.
				if (element is ADClientAble elem)
				{
					selection.Add(elem);
				}
			}

			withSvg = processes?.WithSvg ?? false;
			withCollab = processes?.WithCollab ?? false;
		}

		// The export folder is a fixed name under the temp path, so each export wipes and reuses
		// it. ExportFinished rebuilds the same path to place its locale folders.
		string exportPath = Path.Combine(Path.GetTempPath(), DIRECTORY);
		if (Directory.Exists(exportPath))
		{
			// Files and subfolders are removed before the folder itself, because the non-recursive
			// Directory.Delete fails on a non-empty folder. An IOException ends the export with an
			// error result. Other exception types are not caught here.
			try
			{
				var di = new DirectoryInfo(exportPath);
				foreach (FileInfo file in di.EnumerateFiles())
				{
					file.Delete();
				}
				foreach (DirectoryInfo dir in di.EnumerateDirectories())
				{
					dir.Delete(true);
				}
				Directory.Delete(exportPath);
			}
			catch (IOException e)
			{
				_showResultCb(new ImportResult(ImportStatus.ERROR, e.Message, null, null));
				return;
			}
		}
		Directory.CreateDirectory(exportPath);

		// The dialog text depends only on withSvg. ShowDialog is called at the end of Execute, and
		// the dialog is closed from the worker's completion paths.
		AbortDialog abortDlg = new AbortDialog
		{
			Text = withSvg ? NlsBpandaConnector.GeneratingDiagram : NlsBpandaConnector.GeneratingProcess,
			Title = NlsBpandaConnector.BpandaToolWinHeader
		};

		BackgroundWorker worker = new BackgroundWorker();
		// DoWork runs off the UI thread. It sets e.Result to true only after handing the final
		// step to a later callback, which tells RunWorkerCompleted to leave the dialog open for
		// that callback to close.
		worker.DoWork += (sender, e) =>
		{
			List<Type> listType = new List<Type>();
			// Each non-dynamic loaded assembly is scanned for concrete public types implementing
			// either extension interface. Dynamic assemblies are skipped because GetExportedTypes
			// is not supported on them. An assembly whose types fail to load is logged and skipped
			// without stopping the scan.
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				try
				{
					if (assembly.IsDynamic) continue;

					var listLoadBpmn = assembly.GetExportedTypes().Where(x => !x.IsAbstract)
						.ToList().Where(type => typeof(IBpmnExtension).IsAssignableFrom(type) ||
												typeof(IBpmnExtensionV2).IsAssignableFrom(type));
					listType.AddRange(listLoadBpmn);
				}
				catch (Exception ex)
				{
					Logger.ExceptionOut(string.Format(NlsErr.ErrorReadingFileMsg, assembly.FullName), ex, false);
				}
			}

			List<IBpmnExtension> extensions = new List<IBpmnExtension>();
			List<IBpmnExtensionV2> extensionsV2 = new List<IBpmnExtensionV2>();

			// Only types with a public parameterless constructor are instantiated. A type
			// implementing both interfaces goes only into the first list because of the continue.
			foreach (Type type in listType)
			{
				ConstructorInfo defaultConstructor = type.GetConstructor(Type.EmptyTypes);

				if (!(defaultConstructor == null))
				{
					object instance = defaultConstructor.Invoke(null);
					if (instance is IBpmnExtension ibpmnExtension)
					{
						extensions.Add(ibpmnExtension);
						continue;
					}
					if (instance is IBpmnExtensionV2 ibpmnExtensionV2)
					{
						extensionsV2.Add(ibpmnExtensionV2);
					}
				}
			}
			// The three types tested here are put first, in this fixed order, and all other V2
			// extensions follow. OrderBy is stable, so the others keep their discovery order.
			extensionsV2 = extensionsV2.OrderBy(x =>
			{
				if (x is InoBpmn) return 0;
				if (x is bpandaBpmn) return 1;
				if (x is SignavioBpmn) return 2;
				return 3;
			}).ToList();

			// With SVG output and more than one selected process, the diagrams are not split into
			// one file each. For example, 3 selected processes set OneFilePerDiagram to false,
			// while 1 process keeps the mode's value. withCollab turns off process-only output.
			// UseInnovatorId is reset to false and then taken from the config service when one is
			// registered.
			var exportMode = ExportMode.GetExportMode("bpanda");
			if (withSvg && selection.Count > 1)
			{
				exportMode.OneFilePerDiagram = false;
			}
			if (withCollab)
			{
				exportMode.OnlyProcess = false;
			}

			exportMode.UseInnovatorId = false;
			IConfigService configService = _dep?.GetDependency<IConfigService>();
			if (configService != null)
			{
				exportMode.UseInnovatorId = configService.UseUuid;
			}

			var bpmnExtends = new BPMNDefinitions
			{
				Extensions = extensions,
				ExtensionsV2 = extensionsV2
			};
			// If the old file cannot be deleted, an error is reported and e.Result stays unset, so
			// RunWorkerCompleted closes the dialog.
			var targetFile = Path.Combine(exportPath, BPMN_FILE);
			if (File.Exists(targetFile))
			{
				try
				{
					File.Delete(targetFile);
				}
				catch (IOException ex)
				{
					_showResultCb(new ImportResult(ImportStatus.ERROR, ex.Message, null, null));
					return;
				}
			}

			// The risk and competence singletons are read after Export to decide on extra files.
			// They are cleared first so that entries left from an earlier run do not trigger those
			// files.
			RiskExtension.Instance.SetTask.Clear();
			RiskExtension.Instance.SetProcess.Clear();
			CompetenceExtension.Instance.SetProcess.Clear();

			// The BPMN target is appended to the returned list. The list is then reduced to paths
			// that exist and de-duplicated, so a target Export did not write is dropped. An empty
			// list later turns into a cancel result in ExportFinished.
			var listFile = bpmnExtends.Export(selection, targetFile, exportMode);
			listFile.Add(targetFile);
			listFile = listFile.Where(File.Exists).Distinct().ToList();

			// Abort is polled only at checkpoints like this one, so a running Export call is not
			// interrupted. It only stops the steps that follow.
			if (abortDlg.IsAborted)
			{
				_showResultCb(new ImportResult(ImportStatus.CANCEL, null, null, null));
				return;
			}

			// An RMI file is written only when risk items were collected. Any stale copy is
			// removed first, and a failed delete ends the export with an error result.
			if (RiskExtension.Instance.SetTask.Any() || RiskExtension.Instance.SetProcess.Any())
			{
				var targetBusinessRule = Path.Combine(exportPath, RMI_FILE);
				if (File.Exists(targetBusinessRule))
				{
					try
					{
						File.Delete(targetBusinessRule);
					}
					catch (IOException ex)
					{
						_showResultCb(new ImportResult(ImportStatus.ERROR, ex.Message, null, null));
						return;
					}
				}

				var riskExport = new RiskExporter(_factory, _dep);
				riskExport.Export(RiskExtension.Instance.SetTask, RiskExtension.Instance.SetProcess, targetBusinessRule);
				listFile.Add(targetBusinessRule);
				listFile = listFile.Where(File.Exists).Distinct().ToList();
			}

			// The competence export may return several files. All are appended and filtered again
			// for existence and duplicates. An IOException from it ends the export with an error
			// result.
			if (CompetenceExtension.Instance.SetProcess.Any())
			{
				var competenceExport = new CompetenceExporter(_factory, _dep);
				try
				{
					var fileResult = competenceExport.Export(CompetenceExtension.Instance.SetProcess, exportPath);
					listFile.AddRange(fileResult);
				}
				catch (IOException ex)
				{
					_showResultCb(new ImportResult(ImportStatus.ERROR, ex.Message, null, null));
					return;
				}
				listFile = listFile.Where(File.Exists).Distinct().ToList();
			}

			if (abortDlg.IsAborted)
			{
				_showResultCb(new ImportResult(ImportStatus.CANCEL, null, null, null));
				return;
			}

			// SVG output needs the diagram list of the extension type tested here. A missing
			// extension or an empty list ends the export with an error result.
			var listPresContext = new List<PRPresContext>();
			if (withSvg)
			{
				if (bpmnExtends.ExtensionsV2.Any(x => x is bpandaBpmn))
				{
					listPresContext.AddRange(bpmnExtends.ExtensionsV2.OfType<bpandaBpmn>().First().ListDiagram);
					if (!listPresContext.Any())
					{
						_showResultCb(new ImportResult(ImportStatus.ERROR, NlsBpandaConnector.ErrNoDiagram, null, null));
						return;
					}
				}
				else
				{
					_showResultCb(new ImportResult(ImportStatus.ERROR, NlsBpandaConnector.ErrNoBpandaExtension, null, null));
					return;
				}

				// ExportGraphics gets a completion callback and a per-file callback. The
				// completion callback closes the dialog and passes its flag to ExportFinished as
				// the cancel flag. The per-file callback returns false to stop on abort or on an
				// exception, each reported once, and true to go on. Setting e.Result to true
				// afterwards leaves closing the dialog to these callbacks.
				new GraphicService().ExportGraphics(listPresContext, exportPath, b =>
	{
		abortDlg?.Close();
		abortDlg = null;
		ExportFinished(b, listFile);
	}, (context, svgFile, ex) =>
	{
		if (abortDlg.IsAborted)
		{
			_showResultCb(new ImportResult(ImportStatus.CANCEL, null, null, null));
			return false;
		}

		if (ex != null)
		{
			_showResultCb(new ImportResult(ImportStatus.ERROR, ex.Message, null, null));
			return false;
		}

		// Empty paths, paths to missing files and paths already listed are skipped without
		// stopping the export, so each SVG is added once.
		if (string.IsNullOrEmpty(svgFile))
		{
			return true;
		}

		if (!File.Exists(svgFile))
		{
			return true;
		}

		if (listFile.Contains(svgFile))
		{
			return true;
		}

		listFile.Add(svgFile);
		return true;
	});
				e.Result = true;
				return;
			}

			// Without SVG output, the final step is posted to the main window's dispatcher at idle
			// priority. Closing the dialog and ExportFinished therefore run on the UI thread once
			// ShowDialog is pumping messages.
			Ino.Window.Dispatcher?.BeginInvoke(DispatcherPriority.ApplicationIdle, new System.Threading.SendOrPostCallback(b =>
			{
				abortDlg?.Close();
				abortDlg = null;
				ExportFinished(false, listFile);
			}), null);
			e.Result = true;
		};
		// An exception escaping DoWork is reported as an error. The dialog is closed here when
		// DoWork failed or returned without e.Result set to true, which covers each early error or
		// cancel return above.
		worker.RunWorkerCompleted += (sender, e) =>
		{
			if (e.Error != null)
			{
				_showResultCb(new ImportResult(ImportStatus.ERROR, e.Error.Message, null, null));
			}
			if (e.Error != null || !(e.Result is bool handled && handled))
			{
				abortDlg?.Close();
				abortDlg = null;
			}
		};
		// The worker starts before ShowDialog, which blocks Execute until one of the closing paths
		// closes the dialog.
		worker.RunWorkerAsync();

		abortDlg.ShowDialog();
	}

	/// <summary>
	/// Cancel only reports a cancel result. It does not stop a running worker or close the dialog.
	/// </summary>
	public void Cancel()
	{
		_showResultCb(new ImportResult(ImportStatus.CANCEL, null, null, null));
	}

	/// <summary>
	/// A cancel flag or an empty list gives a cancel result. More than one file is zipped and
	/// returned as "application/zip". Exactly one file is returned raw as "text/xml". Any exception
	/// inside becomes an error result carrying its message.
	/// </summary>
	internal void ExportFinished(bool isCancelled, List<string> listFile)
	{
		if (isCancelled || !listFile.Any())
		{
			_showResultCb(new ImportResult(ImportStatus.CANCEL, null, null, null));
			return;
		}
		
		try
		{
			// SVG files are grouped by their parent folder. The default-locale folder is the last
			// SVG folder whose path contains the first two letters of the model locale code. For
			// example, a code starting with "en" matches any such path containing "en". A code
			// shorter than two characters throws, and the catch below reports it.
			if (listFile.Count > 1)
			{
				var listDiagramCode = new Dictionary<string, List<string>>();
				var listLocale = Ino.Site.Model.AsExcellenceModel.ModelRoot.GetM2LocaleDetails();
				var localeDefault = listLocale.FirstOrDefault(x => x.IsModelLocale);
				string dirLocaleDefault = string.Empty;

				foreach (var file in listFile)
				{
					if (file.EndsWith(".svg"))
					{
						var dirDiagram = Path.GetDirectoryName(file);
						if (dirDiagram != null)
						{
							if (localeDefault != null && dirDiagram.Contains(localeDefault.Code.Substring(0, 2)))
							{
								dirLocaleDefault = dirDiagram;
							}

							if (!listDiagramCode.ContainsKey(dirDiagram))
							{
								listDiagramCode[dirDiagram] = new List<string>();
							}

							if (file.EndsWith("svg"))
							{
								listDiagramCode[dirDiagram].Add(file);
							}
						}
					}
				}

				var exportPath = Path.Combine(Path.GetTempPath(), DIRECTORY);

				// Copying happens only when a default-locale SVG folder was found among the
				// grouped folders.
				if (listDiagramCode.ContainsKey(dirLocaleDefault))
				{
					// copy the diagrams of the default locale into the folder of each translated locale
					foreach (var locale in listLocale)
					{
						// For each locale with OhTrans set, the default-locale SVGs are copied
						// into a folder named after the locale's two-letter prefix under the
						// export folder. Files already present there are not overwritten. Copied
						// files join listFile so they end up in the archive.
						if (locale.OhTrans != null)
						{
							var localeCode = locale.Code.Substring(0, 2);
							var localeTmpFolder = Path.Combine(exportPath, localeCode);
							if (!Directory.Exists(localeTmpFolder))
							{
								Directory.CreateDirectory(localeTmpFolder);
							}

							foreach (var svgFile in listDiagramCode[dirLocaleDefault])
							{
								var fileName = Path.GetFileName(svgFile);
								var targetFile = Path.Combine(localeTmpFolder, fileName);
								if (!File.Exists(targetFile) && System.IO.File.Exists(svgFile))
								{
									File.Copy(svgFile, targetFile);
									if (File.Exists(targetFile))
									{
										listFile.Add(targetFile);
									}
								}
							}
						}
					}
				}
				// Instead of sending a stream response directly the file is zipped
				// (so that we only have to send a single file).
				string zipFile = Path.GetTempPath() + ZIP_FILE;
				// GetTempPath ends with a separator, so the archive lands in the temp root beside
				// the export folder. An archive left from an earlier run is deleted first, and
				// File.Delete does not throw when the file is missing.
				File.Delete(zipFile);
				using (ZipStorer zip = ZipStorer.Create(zipFile, zipFile))
				{
					foreach (string file in listFile)
					{
						if (!File.Exists(file))
							continue;

						string? localeFileName = Path.GetFileName(file);

						if (string.IsNullOrEmpty(localeFileName))
							continue;

						// SVG entries are named with their parent folder name plus the file name,
						// so same-named diagrams from different locale folders stay distinct in
						// the archive. All other files sit at the archive root.
						if (localeFileName.EndsWith("svg"))
						{
							localeFileName = Path.Combine(Path.GetFileName(Path.GetDirectoryName(file)) ?? string.Empty, localeFileName);
						}

						zip.AddFile(ZipStorer.Compression.Deflate, file, localeFileName, localeFileName);
					}
				}

				if (!string.IsNullOrEmpty(zipFile) && File.Exists(zipFile))
				{
					// The whole archive is read into one buffer. The length goes through
					// Convert.ToInt32, so a file larger than int.MaxValue bytes throws an
					// OverflowException, which the catch reports.
					byte[] buffer;
					using (FileStream fsSource = new FileStream(zipFile, FileMode.Open, FileAccess.Read))
					{
						buffer = new byte[fsSource.Length];
						fsSource.Read(buffer, 0, Convert.ToInt32(fsSource.Length));
					}
					_showResultCb(new ImportResult(ImportStatus.SUCCESS, null, buffer, "application/zip"));
				}
				else
				{
					_showResultCb(new ImportResult(ImportStatus.ERROR, string.Format(NlsErr.FileNotFound, zipFile), null, null));
				}
			}
			else if (!string.IsNullOrEmpty(listFile[0]) && File.Exists(listFile[0]))
			{
				byte[] buffer;
				using (FileStream fsSource = new FileStream(listFile[0], FileMode.Open, FileAccess.Read))
				{
					buffer = new byte[fsSource.Length];
					fsSource.Read(buffer, 0, Convert.ToInt32(fsSource.Length));
				}
				_showResultCb(new ImportResult(ImportStatus.SUCCESS, null, buffer, "text/xml"));
			}
			else
			{
				_showResultCb(new ImportResult(ImportStatus.ERROR, string.Format(NlsErr.FileNotFound, listFile[0]), null, null));
			}
		}
		catch (Exception ex)
		{
			_showResultCb(new ImportResult(ImportStatus.ERROR, ex.Message, null, null));
		}
	}

	/// <summary>
	/// Receives each result, error and cancellation produced by this class.
	/// </summary>
	internal delegate void ShowResultCallback(ImportResult result);

	
	/// <summary>
	/// Method for the Change Manager dialog, to get the OrgUnit for each process and their lanes
	/// </summary>
	/// <param name="json">List of all processes</param>
	/// <returns>List of all processes with their lanes with the used Orgunits. Duplicates are removed</returns>
	public string GetOrgUnitsToProcessLanes(string json)
	{
		// Four maps collect process to lanes and lane to org units, roles and concepts.
		// listProcessedElUuidAble records each visited element so that properties can be loaded in
		// one batch and repeated selections are skipped.
		var processToLanes = new Dictionary<BPProcess, List<BPLane>>();
		var laneToOrgUnit = new Dictionary<BPLane, List<BROrgUnit>>();
		var laneToOrgRole = new Dictionary<BPLane, List<BRRole>>();
		var laneToGCConcept = new Dictionary<BPLane, List<GCConcept>>();
		var listProcessedElUuidAble = new List<ELUUIDAble>();

		// A null argument skips the walk. Property loading and the config lookup still run, and
		// the result holds an empty process list.
		if (json != null)
		{
			var listSelectedElement = Util.JsonHelper.Deserialize<SelectedElements>(json);

			foreach (ELUUIDAble elemUuid in _factory.GetElements(listSelectedElement.Ids))
			{
				// Four element kinds are handled and all others are ignored. A process expands
				// down to its lane sets, lanes and lane resources. An org unit, role or concept
				// expands up through its lanes and lane sets to the owning processes.
				switch (elemUuid)
				{
					case BPProcess bpProcess:
					{
						// Inside the switch, continue moves on to the next selected element.
						if (listProcessedElUuidAble.Contains(bpProcess)) continue;
						var process = bpProcess;
						listProcessedElUuidAble.Add(process);
						// The entry is assigned, not merged. Lanes recorded for this process by an
						// earlier org unit, role or concept element are replaced by the lanes read
						// here, and the same holds for the per-lane lists.
						processToLanes[process] = new List<BPLane>();
						var listDiagram = Cache.Instance.GetList(process, K_VW2.I3b2a496300ccaf9880e4ab8b4b0583d7d49a84);
						var listLaneSet = listDiagram.OfType<BPLaneSet>();
						foreach (var laneSet in listLaneSet)
						{
							var listLane = Cache.Instance.GetList(laneSet, K_VW2.Iaaeab20fb1144c16948935e616681fe442fd5b88);
							var listBpLane = listLane.OfType<BPLane>();
							foreach (var lane in listBpLane)
							{
								listProcessedElUuidAble.Add(lane);
								processToLanes[process].Add(lane);
								laneToOrgUnit[lane] = new List<BROrgUnit>();
								laneToOrgRole[lane] = new List<BRRole>();
								laneToGCConcept[lane] = new List<GCConcept>();
								// Each resource link of a lane is followed to its target, and the
								// target is sorted by kind into the matching lane list. Other
								// targets are ignored. Unlike the other branches, this path adds
								// lanes and targets without Contains checks.
								var listResources = Cache.Instance.GetList(lane, K_VW2.I95044562b0d26396e8162939fa04584cd6cf0f6a);
								foreach (var resource in listResources)
								{
									var process2R = resource as BPResourceAtLane;
									if (process2R == null) continue;
									var r = Cache.Instance.Get(process2R, K_VW2.I369c2b26c6eb8795571963c290ea08d1326a3400);

									//Orgunits
									if (r is BROrgUnit orgUnit)
									{
										listProcessedElUuidAble.Add(orgUnit);
										laneToOrgUnit[lane].Add(orgUnit);
									}
									else if (r is BRRole orgRole)
									{
										//Orgrole
										listProcessedElUuidAble.Add(orgRole);
										laneToOrgRole[lane].Add(orgRole);
									}
									else if (r is GCConcept gcConcept)
									{
										//GCConcept
										listProcessedElUuidAble.Add(gcConcept);
										laneToGCConcept[lane].Add(gcConcept);
									}
								}
							}
						}
					}
						break;

					// Missing map entries are created on demand. Contains checks keep each lane
					// listed once per process and each org unit once per lane, even when several
					// selected units share a lane.
					case BROrgUnit brOrgUnit:
					{
						if (listProcessedElUuidAble.Contains(brOrgUnit)) continue;
						var orgUnit = brOrgUnit;
						listProcessedElUuidAble.Add(orgUnit);
						var listLanes = Cache.Instance.GetList(orgUnit, K_VW2.Ib2d5a2d6e557ee9380303824374037e9aa741f4a);
						var listBpLane = listLanes.OfType<BPLane>();
						foreach (var lane in listBpLane)
						{
							var listBpSet = Cache.Instance.GetList(lane, K_VW2.Id277f8d3e61f60a2fb9808c04fb5ea529808dee7);
							foreach (var laneSet in listBpSet)
							{
								var listBpProcess = Cache.Instance.GetList(laneSet, K_VW2.Iebf9cc6b002de824f3692516b18add4b32ad3e86).OfType<BPProcess>();
								foreach (var bpProcess in listBpProcess)
								{
									if (!processToLanes.ContainsKey(bpProcess))
									{
										processToLanes[bpProcess] = new List<BPLane>();
									}

									if (!processToLanes[bpProcess].Contains(lane))
									{
										processToLanes[bpProcess].Add(lane);
									}

									if (!laneToOrgUnit.ContainsKey(lane))
									{
										laneToOrgUnit[lane] = new List<BROrgUnit>();
									}

									if (!laneToOrgUnit[lane].Contains(orgUnit))
									{
										laneToOrgUnit[lane].Add(orgUnit);
									}

									if (!listProcessedElUuidAble.Contains(lane))
									{
										listProcessedElUuidAble.Add(lane);
									}


									if (!listProcessedElUuidAble.Contains(lane))
									{
										listProcessedElUuidAble.Add(lane);
									}
								}
							}
						}
					}
						break;

					// Same upward walk as for org units, but the role is recorded in the lane's
					// role list.
					case BRRole brRole:
					{
						if (listProcessedElUuidAble.Contains(brRole)) continue;
						var orgRole = brRole;
						listProcessedElUuidAble.Add(orgRole);
						var listLanes = Cache.Instance.GetList(orgRole, K_VW2.Ib2d5a2d6e557ee9380303824374037e9aa741f4a);
						var listBpLane = listLanes.OfType<BPLane>();
						foreach (var lane in listBpLane)
						{
							var listBpSet = Cache.Instance.GetList(lane, K_VW2.Id277f8d3e61f60a2fb9808c04fb5ea529808dee7);
							foreach (var laneSet in listBpSet)
							{
								var listBpProcess = Cache.Instance.GetList(laneSet, K_VW2.Iebf9cc6b002de824f3692516b18add4b32ad3e86).OfType<BPProcess>();
								foreach (var bpProcess in listBpProcess)
								{
									if (!processToLanes.ContainsKey(bpProcess))
									{
										processToLanes[bpProcess] = new List<BPLane>();
									}

									if (!processToLanes[bpProcess].Contains(lane))
									{
										processToLanes[bpProcess].Add(lane);
									}


									if (!laneToOrgRole.ContainsKey(lane))
									{
										laneToOrgRole[lane] = new List<BRRole>();
									}

									if (!laneToOrgRole[lane].Contains(orgRole))
									{
										laneToOrgRole[lane].Add(orgRole);
									}



									if (!listProcessedElUuidAble.Contains(lane))
									{
										listProcessedElUuidAble.Add(lane);
									}

									if (!listProcessedElUuidAble.Contains(lane))
									{
										listProcessedElUuidAble.Add(lane);
									}
								}
							}
						}
					}
						break;
					// Same upward walk again. The concept goes into the lane's concept list, and
					// its final bucket is chosen later from the configuration.
					case GCConcept concept:
					{
						if (!listProcessedElUuidAble.Contains(concept))
						{
							var gcConcept = concept;
							listProcessedElUuidAble.Add(gcConcept);
							var listLanes = Cache.Instance.GetList(gcConcept, K_VW2.Ib2d5a2d6e557ee9380303824374037e9aa741f4a);
							var listBpLane = listLanes.OfType<BPLane>();
							foreach (var lane in listBpLane)
							{
								var listBpSet = Cache.Instance.GetList(lane, K_VW2.Id277f8d3e61f60a2fb9808c04fb5ea529808dee7);
								foreach (var laneSet in listBpSet)
								{
									var listBpProcess = Cache.Instance.GetList(laneSet, K_VW2.Iebf9cc6b002de824f3692516b18add4b32ad3e86).OfType<BPProcess>();
									foreach (var bpProcess in listBpProcess)
									{
										if (!processToLanes.ContainsKey(bpProcess))
										{
											processToLanes[bpProcess] = new List<BPLane>();
										}

										if (!processToLanes[bpProcess].Contains(lane))
										{
											processToLanes[bpProcess].Add(lane);
										}


										if (!laneToGCConcept.ContainsKey(lane))
										{
											laneToGCConcept[lane] = new List<GCConcept>();
										}

										if (!laneToGCConcept[lane].Contains(gcConcept))
										{
											laneToGCConcept[lane].Add(gcConcept);
										}



										if (!listProcessedElUuidAble.Contains(lane))
										{
											listProcessedElUuidAble.Add(lane);
										}

										if (!listProcessedElUuidAble.Contains(lane))
										{
											listProcessedElUuidAble.Add(lane);
										}
									}
								}
							}
						}
					}
						break;
				}
			}
		}

		// All visited elements are loaded for the two property keys read below in one call, so the
		// GetPropertyString calls in the loop find the values already loaded.
		var keyValuePairs = new Dictionary<K_CW2, List<ELUUIDAble>>
		{
			[K_CW2.Iafa72b88ce5039866ff3956e334466ec4df570b] = new List<ELUUIDAble>()
		};
		keyValuePairs[K_CW2.Iafa72b88ce5039866ff3956e334466ec4df570b].AddRange(listProcessedElUuidAble);
		keyValuePairs[K_CW2.I33f8c96761c83ffd029be0433023f44efc90738c] = new List<ELUUIDAble>();
		keyValuePairs[K_CW2.I33f8c96761c83ffd029be0433023f44efc90738c].AddRange(listProcessedElUuidAble);
		_factory.LoadProperty(keyValuePairs);
		// If no config service is registered, one is parsed from the Innovator service's
		// configuration value, or else from the application configuration file. Read and parse
		// errors are swallowed. A parsed config is registered as a singleton, so later calls find
		// it directly.
		var configService = _dep.GetDependency<IConfigService>();
		if (configService == null)
		{
			var innovatorService = _dep.GetDependency<IInnovatorService>();
			var getMsgSanCredentials = innovatorService?.ReadConfiguration();
			string credentialsJson = getMsgSanCredentials?.ConfigValue;
			if (credentialsJson == null && File.Exists(Util.Values.ApplicationConfigurationFile))
			{
				try
				{
					credentialsJson = File.ReadAllText(Util.Values.ApplicationConfigurationFile, Util.IOHelper.GetEncoding(Util.Values.ApplicationConfigurationFile));
				}
				catch (Exception)
				{
					// ignored
				}
			}
			if (credentialsJson != null)
			{
				try {
					configService = Util.JsonHelper.Deserialize<ConfigService>(credentialsJson);
					if (configService != null) _dep.RegisterSingleton<IConfigService>(configService);
				}
				catch (Exception) 
				{
				}
			}
		}

		// Without a config, ids are built with useUuid false.
		var useUuid = configService?.UseUuid ?? false;
		var processesOrgUnits = new ProcessesOrgUnits()
		{
			ListProcessAndOrgUnits = new List<ProcessOrgUnits>()
		};
		// Each process becomes one entry whose id comes from a SelectedElement built from two
		// loaded properties and the type property. Its lanes are handled the same way.
		foreach (var process2Lane in processToLanes)
		{
			var sId = _factory.GetPropertyString(process2Lane.Key, K_CW2.Iafa72b88ce5039866ff3956e334466ec4df570b);
			var sItemId = _factory.GetPropertyString(process2Lane.Key, K_CW2.I33f8c96761c83ffd029be0433023f44efc90738c);
			var type2 = _factory.GetPropertyString(process2Lane.Key, K_CW2.Iafa72b88ce5039866ff3956e334466ec4df570b2);
			var selectElement = new SelectedElement(sItemId, sId, "PROCESS", type2, useUuid);
			var processAndOrgUnits = new ProcessOrgUnits()
			{
				Id = selectElement.Id,
				ListLane = new List<LaneOrgUnits>()
			};
			processesOrgUnits.ListProcessAndOrgUnits.Add(processAndOrgUnits);
			foreach (var lane in process2Lane.Value)
			{
				var laneSId = _factory.GetPropertyString(lane, K_CW2.Iafa72b88ce5039866ff3956e334466ec4df570b);
				var laneItemId = _factory.GetPropertyString(lane, K_CW2.I33f8c96761c83ffd029be0433023f44efc90738c);
				var type = _factory.GetPropertyString(lane, K_CW2.Iafa72b88ce5039866ff3956e334466ec4df570b2);
				var selectLaneElement = new SelectedElement(laneItemId, laneSId, "PROCESS", type, useUuid);
				var laneAndOrgUnits = new LaneOrgUnits()
				{
					Id = selectLaneElement.Id,
					ListOrgUnit = new List<string>(),
					ListOrgRole = new List<string>()
				};

				
				processAndOrgUnits.ListLane.Add(laneAndOrgUnits);

				// Org unit and role ids are the loaded property prefixed with an underscore.
				if (laneToOrgUnit.ContainsKey(lane))
				{
					foreach (var orgUnit in laneToOrgUnit[lane])
					{
						var id = "_" + _factory.GetPropertyString(orgUnit, K_CW2.Iafa72b88ce5039866ff3956e334466ec4df570b);
						laneAndOrgUnits.ListOrgUnit.Add(id);
					}
				}

				if (laneToOrgRole.ContainsKey(lane))
				{
					foreach (var orgRole in laneToOrgRole[lane])
					{
						var id = "_" + _factory.GetPropertyString(orgRole, K_CW2.Iafa72b88ce5039866ff3956e334466ec4df570b);
						laneAndOrgUnits.ListOrgRole.Add(id);
					}
				}

				// Concepts are emitted only when the config has an Org section. A concept goes to
				// unit ids when there is no OrgUnit filter or that filter returns false for its
				// stereotype's type and stereotype names. Otherwise it goes to role ids when there
				// is no Role filter or that filter returns false. When both filters return true,
				// it is left out.
				if (laneToGCConcept.ContainsKey(lane))
				{
					if (configService?.Org != null)
					{
						foreach (var gcConcept in laneToGCConcept[lane])
						{
							var id = "_" + _factory.GetPropertyString(gcConcept, K_CW2.Iafa72b88ce5039866ff3956e334466ec4df570b);
							var stereotype = _factory.GetElement<MMStereotype>(gcConcept, K_VW2.I8df918b615b1a0ef98b87b0d4c2761ed3a145a5d);

							if (configService.Org.OrgUnit == null)
							{
								laneAndOrgUnits.ListOrgUnit.Add(id);
							}
							else if (!configService.Org.OrgUnit.Filter(Util.Converter.Instance.GetTypeName(stereotype), Util.Converter.Instance.GetStereotypeName(stereotype)))
							{
								laneAndOrgUnits.ListOrgUnit.Add(id);
							}
							else if (configService.Org.Role == null)
							{
								laneAndOrgUnits.ListOrgRole.Add(id);
							}
							else if (!configService.Org.Role.Filter(Util.Converter.Instance.GetTypeName(stereotype), Util.Converter.Instance.GetStereotypeName(stereotype)))
							{
								laneAndOrgUnits.ListOrgRole.Add(id);
							}
						}
					}
				}
			}
		}

		// The trace counts distinct unit ids across all lanes. Concepts placed among unit ids are
		// included, and roles are not.
		string processes = Util.JsonHelper.Serialize(processesOrgUnits);
		Util.Utils.TracerOut($"{processesOrgUnits.ListProcessAndOrgUnits.SelectMany(x => x.ListLane).SelectMany(x => x.ListOrgUnit).Distinct().Count()} organizational units collected");

		return processes;
	}

	/// <summary>
	/// Builds a SelectedElement for each element and adds it, registering the element in the
	/// factory under the new id, unless that id is already in state.listProcessId. Repeats within
	/// listSelectedElement itself are not checked.
	/// </summary>
	private void InsertToListSelectElement(IEnumerable<ELUUIDAble> listElUuidAble2, string type, ref (BpConProcessExport bpConProcessExport, bool useUuid, List<string> listProcessId, List<SelectedElement> listSelectedElement) state)
	{
		foreach (ELUUIDAble selectElementUuidAble in listElUuidAble2)
		{
			var sId = _factory.GetPropertyString(selectElementUuidAble, K_CW2.Iafa72b88ce5039866ff3956e334466ec4df570b);
			var sItemId = _factory.GetPropertyString(selectElementUuidAble, K_CW2.I33f8c96761c83ffd029be0433023f44efc90738c);
			var type2 = _factory.GetPropertyString(selectElementUuidAble, K_CW2.Iafa72b88ce5039866ff3956e334466ec4df570b2);
			var selectElement = new SelectedElement(sItemId, sId, type, type2, state.useUuid);
			if (!state.listProcessId.Contains(selectElement.Id))
			{
				state.listSelectedElement.Add(selectElement);
				_factory.AddElement(selectElement.Id, selectElementUuidAble);
			}
		}
	}


	/// <summary>
	/// Json arguments when the export is called
	/// </summary>
	[DataContract]
	internal class ProcessList
	{
		/// <summary>
		/// A missing withCollab stays null, and Execute treats null as false. A missing withSvg
		/// deserializes as false.
		/// </summary>
		[DataMember(Name = "withSvg", Order = 1)]
		public bool WithSvg { get; set; }

		[DataMember(Name = "withCollab", IsRequired = false, EmitDefaultValue = false, Order = 2)]
		public bool? WithCollab { get; set; }

		[DataMember(Name = "ids", Order = 3)]
		public List<string> Ids { get; set; }
	}


	/// <summary>
	/// Serialized shape is {"processes":[{"id","lanes":[{"id","unitIds","orgRoleIds"}]}]}, filled
	/// by GetOrgUnitsToProcessLanes.
	/// </summary>
	[DataContract]
	private class ProcessesOrgUnits
	{
		[DataMember(Name = "processes")]
		public List<ProcessOrgUnits> ListProcessAndOrgUnits { get; set; }
	}

	[DataContract]
	private class ProcessOrgUnits
	{
		[DataMember(Name = "id")]
		public string Id { get; set; }

		/// <summary>
		/// A public field, not a property. DataContract serialization still includes it because of
		/// the DataMember attribute.
		/// </summary>
		[DataMember(Name = "lanes", IsRequired = false)]
		public List<LaneOrgUnits> ListLane;
	}

	[DataContract]
	private class LaneOrgUnits
	{
		[DataMember(Name = "id")]
		public string Id { get; set; }

		[DataMember(Name = "unitIds", IsRequired = false)]
		public List<string> ListOrgUnit;

		[DataMember(Name = "orgRoleIds", IsRequired = false)]
		public List<string> ListOrgRole;
	}
}
