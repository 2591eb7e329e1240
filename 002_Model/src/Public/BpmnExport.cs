/*
 * Public entry point for BPMN export of a selection. When the export mode asks for extensions, it
 * finds extension classes by reflection and ranks them. It then passes them and the selection to
 * BPMNDefinitions, which writes the file. Finally it validates the written file and logs schema
 * problems as warnings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;

using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.Nls;
using SOLNONEX.Innovator.Plugins.BPMNExport.Extensions;
using SOLNONEX.Innovator.Plugins.BPMNExport.Model;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;
using SOLNONEX.Innovator.Util;
using SOLNONEX.Innovator.Util.Public;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Public
{
    public class BpmnExport
    {
        #region Function : Export

        /// <summary>
        /// Export of business processes to BPMN 2.0 files. Creates a new file per business process diagram.
        /// </summary>
        public string Export(API.srv.Model model, ModelLogin login, List<ADClientAble> listElement,
                             string filename, ExportMode exportMode)
        {
            IBPMNLoggerInterface logger = BPMNLogger.Instance;
            string nameSpace = @"BPMNExport:Export ";
            // The null-conditional count means a null selection is still logged, with a blank
            // count, before the null check returns.
            logger.LogInfo(nameSpace + listElement?.Count + " " + filename);
            string returnStr = "";

            // Only a null list is rejected with the nothing-selected message; an empty list goes
            // on to export.
            if (listElement == null)
            {
                return NlsErr.NothingSelected;
            }

            BPMNDefinitions bpmnDefinitions = new BPMNDefinitions();
            var extensions = new List<IBpmnExtension>();
            var extensionsV2 = new List<IBpmnExtensionV2>();

            if (exportMode.HasInnovatorExtension)
            {
                var typeList = new List<Type>();
                // Scans every assembly loaded in the current domain; one assembly that fails is
                // logged, and the scan continues.
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    try
                    {
                        // Dynamic assemblies are skipped because GetExportedTypes throws
                        // NotSupportedException for them.
                        if (assembly.IsDynamic == true) continue;
                        // Keeps public, non-abstract types that implement either extension
                        // interface; the interfaces themselves are abstract and so are excluded.
                        var typefilter = assembly.GetExportedTypes()
                                                 .Where(x => !x.IsAbstract).ToList()
                                                 .Where(type => typeof(IBpmnExtension).IsAssignableFrom(type) ||
                                                                typeof(IBpmnExtensionV2).IsAssignableFrom(type));
                        typeList.AddRange(typefilter);
                    }
                    catch (Exception ex)
                    {
                        Logger.ExceptionOut(string.Format(NlsErr.ErrorReadingFileMsg, assembly.FullName), ex);
                    }
                }

                foreach (var type in typeList)
                {
                    // Only types with a public parameterless constructor are instantiated; others
                    // are skipped without a log entry.
                    ConstructorInfo constructor = type.GetConstructor(Type.EmptyTypes);
                    if (constructor == null) continue;
                    object extension = constructor.Invoke(null);

                    // A class implementing both interfaces is created once, and the same instance
                    // goes into both lists.
                    IBpmnExtensionV2 extensionV2 = extension as IBpmnExtensionV2;
                    IBpmnExtension extensionV1 = extension as IBpmnExtension;

                    if (extensionV1 != null)
                    {
                        extensions.Add(extensionV1);
                    }

                    if (extensionV2 != null)
                    {
                        extensionsV2.Add(extensionV2);
                    }
                }
            }

            // Ranks V2 extensions InoBpmn, then bpanda, then Signavio, then all others; OrderBy is
            // stable, so the others keep their discovery order.
            extensionsV2 = extensionsV2
                .OrderBy(x =>
                {
                    if (x is InoBpmn) return 0;
                    if (x is bpandaBpmn) return 1;
                    if (x is SignavioBpmn) return 2;
                    return 3;
                })
                .ToList();

            bpmnDefinitions.Extensions = extensions;
            bpmnDefinitions.ExtensionsV2 = extensionsV2;

            ElementSet setElement = new ElementSet();
            listElement.ForEach(x => setElement.Add(x));
            bpmnDefinitions.Export(setElement, filename, exportMode);
            // Validation runs on the file after the export has written it; each schema problem is
            // reported to XmlValidationHandler.
            bpmnDefinitions.Validate(filename, XmlValidationHandler);

            BPMNLogger.Instance.LogInfo(nameSpace + "finished " + returnStr);

            // On this path the result is always the empty string, so an empty return means the
            // export ran.
            return returnStr;
        }

        /// <summary>
        /// Builds a warning that includes the file and line when the sender is an XmlReader with a
        /// base URI, and otherwise only the message; the line defaults to 0 without line info.
        /// </summary>
        private void XmlValidationHandler(object sender, ValidationEventArgs validationEventArgs)
        {
            string baseUri = "";
            int lineNumber = 0;

            IXmlLineInfo lineInfo = sender as IXmlLineInfo;
            XmlReader reader = sender as XmlReader;
            if (reader != null)
            {
                baseUri = reader.BaseURI;
            }

            if (lineInfo != null)
            {
                lineNumber = lineInfo.LineNumber;
            }

            string warning = !string.IsNullOrEmpty(baseUri) ?
                             string.Format(NlsBPMNExport.WarningInvalidXmlFile, baseUri, lineNumber, validationEventArgs.Message) :
                             string.Format(NlsBPMNExport.WarningInvalidXml, validationEventArgs.Message);

            BPMNLogger.Instance.LogWarning(warning);
        }

        #endregion
    }
}
