/*
 * Sets up a host model for the BPMN import tests: a "BPMN" profile package with one stereotype and
 * create template for each element type to import, and a "Processes" package that receives the
 * imports. The constructor builds the templates, creates the target package and sets the static
 * Ino.Site to this model. Import then builds a factory with the given extensions and runs the
 * importer over data files from the BPMNImport folder beside the test binaries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SOLNONEX.Innovator.API.icw2bc;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2bpdia;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.API.srv.excellence;
using SOLNONEX.Innovator.ApplicationFramework.Public;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;
using SOLNONEX.Innovator.Plugins.BPMNImport.Model;
using SOLNONEX.Innovator.Plugins.BPMNImport.Public;

namespace SOLNONEX.Innovator.Plugins.Tests
{
    /// <summary>
    /// A model as the host holds it for the BPMN import: a BPMN profile with a stereotype and a create template for each
    /// element type the import creates (each stereotype with the text "BPMN extension"), and a package to import into.
    /// </summary>
    internal class BPMNImportModel
    {
        /// <summary>
        /// Default set of element types given a stereotype and a create template when the
        /// constructor receives no types.
        /// </summary>
        internal static readonly Type[] TYPES =
        {
            typeof(BPProcess), typeof(BPCollaboration), typeof(BPParticipant), typeof(BPLaneSet), typeof(BPLane),
            typeof(BPTaskNode), typeof(BPEventNode), typeof(BPGateway), typeof(BPSequenceFlow), typeof(BPDataObject),
            typeof(BPDataIOAssociation), typeof(BCExpression), typeof(BPDia),
            typeof(BPMessageFlow), typeof(BPMessage), typeof(BPTimerEventDefinition)
        };

        internal ExcellenceModel Model { get; } = new ExcellenceModel();
        internal MEPackage Package { get; }
        /// <summary>
        /// Create templates keyed by the element type they create, filled by the constructor.
        /// </summary>
        internal Dictionary<Type, MMCreateTemplate> Templates { get; } = new Dictionary<Type, MMCreateTemplate>();

        internal BPMNImportModel(params Type[] types)
        {
            var profile = Model.CreateElement<MEPackage>(Model.ModelRoot);
            profile.Name = "BPMN";
            // Passing types restricts the templates to them; passing none uses all of TYPES.
            foreach (var type in types.Length > 0 ? types : TYPES)
            {
                Templates[type] = AddTemplate(profile, type, type.Name);
            }
            Package = Model.CreateElement<MEPackage>(Model.ModelRoot);
            Package.Name = "Processes";
            // Ino.Site is static, so the model built last is the one it points at.
            Ino.Site = new ModelDockSite { Model = Model };
        }

        /// <summary>
        /// Each stereotype is bound to its element type and gets a detail attribute, a "BPMN
        /// extension" text and a create template. The template carries its own UUID, the display
        /// name and a generic category attribute, and is registered back on the stereotype.
        /// </summary>
        internal MMCreateTemplate AddTemplate(MEPackage profile, Type type, string name)
        {
            var stereotype = Model.CreateElement<MMStereotype>(profile);
            stereotype.Name = name;
            stereotype.M2Class = type;
            stereotype.AddView(K_VW2.VLIST_DETAIL, Model.CreateElement<MM2Attribute>(stereotype));
            var text = Model.CreateElement<MMText>(stereotype);
            text.Name = "BPMN extension";
            var template = Model.CreateElement<MMCreateTemplate>(stereotype);
            template.Stereotype = stereotype;
            template.InstanceType = type;
            template.SetValue(K_CW2.VAPP_CREATE_TEMPLATE_UUID, template.UUID);
            template.SetValue(K_CW2.VAPP_CREATE_TEMPLATE_DISPLAY_NAME, name);
            template.SetValue(K_CW2.VAPP_STEREO_PROPERTY_VALUE, true);
            template.AddView(K_VW2.VLIST_V2PP_CREATE_TEMPLATE_GENERIC_CATEGORY, Model.CreateElement<MM2Attribute>(template));
            stereotype.AddView(K_VW2.VLIST_VAPP_CREATE_TEMPLATE_CONTEXT, template);
            return template;
        }

        /// <summary>
        /// A factory over this model with the other three arguments null.
        /// </summary>
        internal BPMNImportModelElementFactory Factory() => new BPMNImportModelElementFactory(Model, null, null, null);

                /// <summary>
                /// Imports with an empty extension list.
                /// </summary>
                internal BPMNImportModelElementFactory Import(params string[] files) => Import(new List<IBpmnExtension>(), files);

        /// <summary>Imports the files (data files below tests/BPMNImport) into the package and returns the factory.</summary>
        internal BPMNImportModelElementFactory Import(List<IBpmnExtension> extensions, params string[] files)
        {
            var factory = Factory();
            factory.Extensions = extensions;
            var configuration = new Configuration { Container = Package };
            // Each file name is turned into a path under the BPMNImport data folder before the
            // importer runs, and the import goes into the package.
            new BPMNImporter(factory).Import(configuration, new List<string>(Array.ConvertAll(files, Data)));
            return factory;
        }

        /// <summary>
        /// Resolves a data file name to the BPMNImport folder under the test run's base directory.
        /// </summary>
        internal static string Data(string name) => Path.Combine(AppContext.BaseDirectory, "BPMNImport", name);
    }
}
