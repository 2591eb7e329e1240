/*
 * Tests the process-map export through the services it calls. Each test builds a fresh model with
 * ProcessMapExportModel, which also makes that model the open one. The test then drives
 * InnovatorService, ProcessMapExportService or SvgCleaner. It checks the stored configuration, the
 * zip handed to a callback, or the last result dialog. ExportToBPanda takes three things: a flag
 * choosing uuids over business identifiers, the selected elements, and an optional callback;
 * without a callback, the outcome is read from ResultDlg.Last. The tests share the static open
 * model and result dialog. The class therefore sits in the Ino.Site collection, so xUnit does not
 * run it in parallel with the other tests of that collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.ApplicationFramework.Public;
using SOLNONEX.Innovator.Plugins.ProcessMapExport;
using SOLNONEX.Innovator.Plugins.ProcessMapExport.BPanda.Graphic;
using SOLNONEX.Innovator.Plugins.ProcessMapExport.Services;
using SOLNONEX.Innovator.Plugins.ProcessMapExport.Utilities;
using SOLNONEX.Innovator.Util.Public;
using SOLNONEX.Innovator.Windows.StandardDialog;
using Xunit;

namespace SOLNONEX.Innovator.Plugins.Tests
{
    /// <summary>
    /// Part 004, the process-map export. ProcessMapExportComponent implements host interfaces whose signatures name WPF
    /// types, so it cannot be loaded here: its jobs are tested from the layers it calls (InnovatorService,
    /// ProcessMapExportService, SvgCleaner).
    /// </summary>
    [Collection("Ino.Site")]
    public class ProcessMapExportTests
    {
        /// <summary>
        /// Names "Link" as the stereotype property that holds a concept's external URL. The
        /// connector test sets that property on the Portal concept and expects its value back as
        /// the reference url.
        /// </summary>
        private const string Config = "{\"ExternUrlStereoProp\":\"Link\"}";

        // Plug-in start (INITIALIZE): the default configuration is written into a model that has none, and read back.
        [Fact]
        public void DefaultConfigurationIsWrittenIntoTheModelAndReadBack()
        {
            // The model is built first because its constructor sets the open model, which
            // InnovatorService writes into and reads back from.
            var model = new ProcessMapExportModel();

            // A fresh ConfigService is serialized as the default configuration; the last assert
            // shows that its ExternUrlStereoProp defaults to the empty string.
            InnovatorService.WriteConfiguration(JsonHelper.Serialize(new ConfigService()));

            // Afterwards exactly one configuration with the plug-in's purpose must exist, and it
            // must be named Default.
            var cfg = Assert.Single(model.Model.ModelRoot.GetApplicationConfigurationByPurpose(ProcessMapExportModel.Purpose));
            Assert.Equal("Default", cfg.DisplayName);
            // ReadConfiguration must return the very object stored in the model.
            Assert.Same(cfg, InnovatorService.ReadConfiguration(true));
            Assert.Equal("", JsonHelper.Deserialize<ConfigService>(cfg.ConfigValue).ExternUrlStereoProp);
        }

        [Fact]
        public void WritingTheConfigurationAgainChangesTheOneThatExists()
        {
            // The model starts with a configuration whose property is empty, so the write has to
            // update it rather than add a second one. The new value is read through the reference
            // kept from before the write.
            var model = new ProcessMapExportModel();
            var cfg = model.AddConfiguration("{\"ExternUrlStereoProp\":\"\"}");

            InnovatorService.WriteConfiguration(Config);

            Assert.Single(model.Model.ModelRoot.GetApplicationConfigurationByPurpose(ProcessMapExportModel.Purpose));
            Assert.Equal("Link", JsonHelper.Deserialize<ConfigService>(cfg.ConfigValue).ExternUrlStereoProp);
        }

        // Export for the Bpanda connector: the callback gets the zip with the XML and one SVG per map.
        [Fact]
        public void ExportForTheConnectorHandsTheZipOfXmlAndPicturesToTheCallback()
        {
            // Map A (business id PM-A) holds three concepts that each lead somewhere: Bill to map
            // B, Ship to a process, and Portal to a URL through the Link property. A fourth
            // concept is unnamed and typed junction. Map B has no business id, so its id falls
            // back to an underscore plus its UUID.
            var model = new ProcessMapExportModel();
            model.AddConfiguration(Config);
            var mapA = model.AddMap("Order to cash", "PM-A");
            var mapB = model.AddMap("Billing");
            var toMap = model.AddConcept(mapA, "Bill", 10, 10);
            toMap.AddView(K_VW2.DIARESPONSIBLE, mapB);
            var toProcess = model.AddConcept(mapA, "Ship", 200, 10);
            var process = model.AddProcess("Shipping");
            toProcess.AddView(K_VW2.DIARESPONSIBLE, process);
            var toUrl = model.AddConcept(mapA, "Portal", 400, 10);
            model.SetStereotypeProperty(toUrl, "Link", "http://portal.example/orders");
            model.AddConcept(mapA, "", 300, 100).SetValue(ELConcept.P_OBJ_TYPE, "junction");
            model.AddConcept(mapB, "Invoice", 10, 10);
            // A German translation of map A's label and of its description text adds de entries
            // beside the model's own en ones.
            var german = model.AddTranslation(K_LOCALE.de_DE);
            model.Translate(german, mapA, "Auftrag bis Zahlung", "P_LABEL_TEXT");
            var description = model.AddFlowText(mapA, "Description", "<FlowDocument><Paragraph><Run>Cash in</Run></Paragraph></FlowDocument>");
            model.Translate(german, description, "Geld rein");

            // Both values start unset, so the asserts prove the callback ran. Passing false means
            // business identifiers are used wherever a map has one.
            bool? cancelled = null;
            string zipPath = null;
            ProcessMapExportService.ExportToBPanda(false, new ElementSet { mapA, mapB }, (c, z) => (cancelled, zipPath) = (c, z));

            Assert.False(cancelled);
            using var zip = ZipFile.OpenRead(zipPath);
            var idB = "_" + mapB.UUID;
            // Entries are sorted ordinally so the check does not depend on the order the zip was
            // written in. Each SVG is named after its map's id: PM-A for map A, the
            // underscore-prefixed UUID for map B.
            Assert.Equal(new[] { "PM-A.svg", idB + ".svg", "processMaps.xml" }, zip.Entries.Select(e => e.FullName).OrderBy(x => x, StringComparer.Ordinal));

            var xml = XDocument.Load(zip.GetEntry("processMaps.xml").Open());
            var maps = xml.Root.Elements("processMap").ToList();
            // Maps keep the selection order, and each points to its SVG through the diagram
            // attribute.
            Assert.Equal(new[] { "PM-A", idB }, maps.Select(m => (string)m.Attribute("uuid")));
            Assert.Equal(new[] { "PM-A.svg", idB + ".svg" }, maps.Select(m => (string)m.Attribute("diagram")));
            // Titles and descriptions list the model's language first, then each translation. The
            // description is the flow document's text without its markup.
            Assert.Equal(new[] { "en:Order to cash", "de:Auftrag bis Zahlung" }, maps[0].Elements("title").Select(t => t.Attribute("lang").Value + ":" + t.Value));
            Assert.Equal(new[] { "en:Cash in", "de:Geld rein" }, maps[0].Elements("description").Select(t => t.Attribute("lang").Value + ":" + t.Value));

            var elements = maps[0].Elements("processMapElement").ToList();
            // Only the three concepts that lead somewhere appear; the unnamed junction concept
            // does not.
            Assert.Equal(new[] { "Bill", "Ship", "Portal" }, elements.Select(e => e.Element("title").Value));
            Assert.Equal("_" + toMap.UUID, (string)elements[0].Attribute("uuid"));
            var references = elements.Select(e => e.Element("reference")).ToList();
            // The reference type follows the concept's target: PROCESSMAP for a map, PROCESS for a
            // process, and OTHER for the URL. The OTHER reference has no uuid and keeps the URL in
            // its own attribute. The map reference uses the same id the map got in the zip.
            Assert.Equal(new[] { "PROCESSMAP", "PROCESS", "OTHER" }, references.Select(r => (string)r.Attribute("type")));
            Assert.Equal(new[] { idB, "_" + process.UUID, null }, references.Select(r => (string)r.Attribute("uuid")));
            Assert.Equal("http://portal.example/orders", (string)references[2].Attribute("url"));

            var svg = XDocument.Load(zip.GetEntry("PM-A.svg").Open());
            // The drawn SVG in the zip must hold no element with the id imageMapGroup.
            Assert.DoesNotContain(svg.Descendants(), e => (string)e.Attribute("id") == "imageMapGroup");
        }

        // Ids: a map's business identifier unless the caller asks for Innovator's uuids.
        [Fact]
        public void UseUuidExportsTheUuidInsteadOfTheBusinessIdentifier()
        {
            // With the flag set to true, the business id PM-A is ignored. Both the processMap uuid
            // and the SVG name use an underscore plus the UUID.
            var model = new ProcessMapExportModel();
            model.AddConfiguration(Config);
            var map = model.AddMap("Order to cash", "PM-A");
            // a model without translations: the description in the model's language
            model.AddFlowText(map, "Description", "<FlowDocument><Paragraph><Run>Cash in</Run></Paragraph></FlowDocument>");

            string zipPath = null;
            ProcessMapExportService.ExportToBPanda(true, new ElementSet { map }, (c, z) => zipPath = z);

            using var zip = ZipFile.OpenRead(zipPath);
            var xml = XDocument.Load(zip.GetEntry("processMaps.xml").Open());
            Assert.Equal("_" + map.UUID, (string)xml.Root.Element("processMap").Attribute("uuid"));
            // Without translations the description appears once, as a single element holding the
            // plain text.
            Assert.Equal("Cash in", (string)xml.Root.Element("processMap").Element("description"));
            Assert.NotNull(zip.GetEntry("_" + map.UUID + ".svg"));
        }

        // Export from the ribbon: no callback, the result goes to the result dialog with the zip.
        [Fact]
        public void ExportFromTheRibbonShowsTheResultWithTheZip()
        {
            var model = new ProcessMapExportModel();
            model.AddConfiguration(Config);
            var map = model.AddMap("Order to cash");
            model.AddConcept(map, "Bill", 10, 10);

            // With no callback, the outcome is read from ResultDlg.Last, which must report
            // Finished together with the path of a zip that exists on disk.
            ProcessMapExportService.ExportToBPanda(false, new ElementSet { map });

            Assert.Equal(ResultType.Information, ResultDlg.Last.Type);
            Assert.Equal(NlsProcessMap.Finished, ResultDlg.Last.Message);
            Assert.True(File.Exists(ResultDlg.Last.File));
        }

        [Fact]
        public void NothingSelectedGivesNoZip()
        {
            var model = new ProcessMapExportModel();
            model.AddConfiguration(Config);

            bool? cancelled = null;
            // zipPath starts non-null, so a null afterwards proves the callback set it. A
            // selection holding only a process has no map, so the export ends without cancelling
            // and without a zip.
            string zipPath = "";
            ProcessMapExportService.ExportToBPanda(false, new ElementSet { model.AddProcess("Shipping") }, (c, z) => (cancelled, zipPath) = (c, z));
            Assert.False(cancelled);
            Assert.Null(zipPath);

            // An empty selection with no callback is reported as an error whose log contains the
            // nothing-selected message.
            ProcessMapExportService.ExportToBPanda(false, new ElementSet());
            Assert.Equal(ResultType.Error, ResultDlg.Last.Type);
            Assert.Contains(NlsProcessMap.MsgNothingSelected, ResultDlg.Last.Log);
        }

        // A missing or an ambiguous configuration is reported as an error of the export.
        [Theory]
        [InlineData(0, "No application configuration")]
        [InlineData(2, "More than one application configuration")]
        public void MissingOrAmbiguousConfigurationIsAnError(int configurations, string error)
        {
            // Adds zero or two configurations with the plug-in's purpose. Either way the export
            // must fail with ErrExportFailed and log the given text.
            var model = new ProcessMapExportModel();
            for (int i = 0; i < configurations; i++)
            {
                model.AddConfiguration(Config);
            }
            var map = model.AddMap("Order to cash");

            ProcessMapExportService.ExportToBPanda(false, new ElementSet { map });

            Assert.Equal(ResultType.Error, ResultDlg.Last.Type);
            Assert.Equal(NlsProcessMap.ErrExportFailed, ResultDlg.Last.Message);
            Assert.Contains(error, ResultDlg.Last.Log);
        }

        [Fact]
        public void SvgCleanerRemovesTheImageMapGroupsOfEverySvgInTheFolder()
        {
            // Each run uses its own temp folder. b.svg sits in a subfolder to show that the
            // cleaning reaches nested folders.
            var folder = Directory.CreateTempSubdirectory().FullName;
            Directory.CreateDirectory(Path.Combine(folder, "en"));
            var files = new[] { Path.Combine(folder, "a.svg"), Path.Combine(folder, "en", "b.svg") };
            XNamespace svg = "http://www.w3.org/2000/svg";
            foreach (var file in files)
            {
                // Each file gets a content group and an imageMapGroup group. Only the latter must
                // go, and afterwards only the top-level g elements are checked.
                new XElement(svg + "svg", new XElement(svg + "g", new XAttribute("id", "content"), new XElement(svg + "rect")),
                    new XElement(svg + "g", new XAttribute("id", "imageMapGroup"), new XElement(svg + "a"))).Save(file);
            }
            // A file that is not well-formed XML must stay exactly as it was, without stopping the
            // other files from being cleaned.
            File.WriteAllText(Path.Combine(folder, "broken.svg"), "<svg");

            SvgCleaner.RemoveImageMapGroups(folder);

            foreach (var file in files)
            {
                var groups = XDocument.Load(file).Root.Elements(svg + "g").ToList();
                Assert.Equal("content", (string)Assert.Single(groups).Attribute("id"));
            }
            Assert.Equal("<svg", File.ReadAllText(Path.Combine(folder, "broken.svg")));
        }
    }
}
