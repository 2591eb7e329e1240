/*
 * Builds a tree of XML structures for the BPMN extension content found under each model element,
 * then hands each top-level structure to registered handlers when the element is created. Build is
 * called per parsed XML node: nested nodes are attached to their parent structure through
 * _mapping, and top-level nodes are queued per model element in _additionalInfos. Create later
 * replays that queue for one element: each handler sees the structure, namespaces claimed by any
 * handler are stripped, and the NotHandledBpmn fallback stores whatever is left. Clear resets the
 * per-import state between runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.Plugins.BPMNImport.Logging;
using SOLNONEX.Innovator.Plugins.BPMNImport.Model;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Extensions
{
    public class ExtensionHandler : IConfiguration
    {
        /// <summary>
        /// Handlers consulted by Create and checked for namespace ownership; the fallback handler
        /// is kept apart in _notHandled.
        /// </summary>
        internal List<IBpmnExtension> Extensions = new List<IBpmnExtension>();
        /// <summary>
        /// Top-level extension structures queued per model element until Create processes them;
        /// nested ones live only inside their parent's Children.
        /// </summary>
        private readonly Dictionary<BPMNModelElement, List<XmlStructure>> _additionalInfos = new Dictionary<BPMNModelElement, List<XmlStructure>>();
        /// <summary>
        /// Links each extension node returned by Build to its XML structure so later child nodes
        /// can find where to attach.
        /// </summary>
        private readonly Dictionary<BpmnExtension, XmlStructure> _mapping = new Dictionary<BpmnExtension, XmlStructure>();
        private readonly BPMNImportModelElementFactory _factory;
        private readonly IBpmnExtension _notHandled;
        /// <summary>
        /// Per-handler memo of namespace answers, kept across Clear so each handler is asked about
        /// each namespace only once.
        /// </summary>
        private readonly Dictionary<IBpmnExtension, Dictionary<string, bool>> _cachedHandledNamespaces = new Dictionary<IBpmnExtension, Dictionary<string, bool>>();

        /// <summary>
        /// Only handlers already in Extensions when the logger is assigned receive it, plus the
        /// fallback handler.
        /// </summary>
        internal IInoApiLogger Logger
        {
            set
            {
                Extensions.ForEach(x => x.SetLogger(value));
                _notHandled.SetLogger(value);
            }
        }

        /// <summary>
        /// The fallback handler receives this instance as its configuration, so template lookups
        /// reach the factory through GetTemplate.
        /// </summary>
        internal ExtensionHandler(BPMNImportModelElementFactory factory)
        {
            _factory = factory;
            _notHandled = new NotHandledBpmn();
            _notHandled.SetConfiguration(this);
        }

        internal BPMNModelElement Build(BPMNModelElement parent, string elementTag, string nsUri, string nsPrefix, List<XmlProperty> lProperties)
        {
            if (parent == null)
                return null;

            BpmnExtension ext = parent as BpmnExtension;

            // extensions within BPMN must be named independent from namespace in their xmlStructure
            if (Namespace.BPMN.URI.Equals(nsUri) && string.IsNullOrEmpty(nsPrefix) && ext != null)
            {
                // An unprefixed BPMN-namespace child of an extension node takes its parent's
                // namespace; for example, under an element in namespace X, a property in the BPMN
                // namespace is rewritten to X while other properties keep their own.
                var parentProperties = new List<XmlProperty>();
                foreach (var xmlProperty in lProperties)
                {
                    parentProperties.Add(new XmlProperty(xmlProperty.Name,
                        xmlProperty.NamespaceUri.Equals(nsUri) ? ext.XmlStructure.NamespaceUri : xmlProperty.NamespaceUri,
                        xmlProperty.NamespacePrefix, xmlProperty.Value));
                }

                lProperties = parentProperties;
                nsUri = ext.XmlStructure.NamespaceUri;
                nsPrefix = ext.XmlStructure.NamespacePrefix;
            }

            var pExtension = new BpmnExtension(lProperties);
            var xmlStructure = new XmlStructure(elementTag, nsUri, nsPrefix, lProperties);
            pExtension.XmlStructure = xmlStructure;

            // Registered before the parent check, so this node can itself serve as the parent of
            // later nodes.
            _mapping[pExtension] = xmlStructure;

            // A parent that is an extension node means this is a nested element, which is attached
            // to the parent's structure instead of being queued on a model element.
            if (ext != null)
            {
                if (_mapping.ContainsKey(ext))
                {
                    var extParent = _mapping[ext];
                    // After the rewrite above this only matters for prefixed BPMN elements, which
                    // also move into the parent's namespace.
                    if (xmlStructure.NamespaceUri.Equals(Namespace.BPMN.URI))
                        xmlStructure.NamespaceUri = extParent.NamespaceUri;
                    extParent.Children.Add(xmlStructure);
                }
                return pExtension;
            }

            // The first extension seen for a model element creates its list; later ones append in
            // document order.
            if (!_additionalInfos.ContainsKey(parent))
                _additionalInfos.Add(parent, new List<XmlStructure>());

            _additionalInfos[parent].Add(xmlStructure);
            return pExtension;
        }

        internal void Create(BPMNModelElement parent, ELContainerAble ohParent, bool isChild = false)
        {
            if (ohParent == null)
                return;

            if (!_additionalInfos.ContainsKey(parent))
                return;

            // Elements with no queued structures, or a null target object, produce no work.
            foreach (var xmlStructure in _additionalInfos[parent])
            {
                var info = xmlStructure;
                // Every handler sees the full structure first, before any namespaces are removed.
                Extensions.ForEach(x => x.Handle(ohParent, info, isChild));

                // Stripping claimed namespaces before the fallback runs keeps their content out of
                // the stored leftover XML.
                foreach (var xmlNamespace in info.GetNamespaces())
                {
                    if (Extensions.Any(x => IsNamespaceHandled(x, xmlNamespace)))
                        info.RemoveNamespace(xmlNamespace);
                }

                // The fallback always runs last, on the structure reduced to namespaces no handler
                // claims.
                _notHandled.Handle(ohParent, info, isChild);
            }
        }

        /// <summary>
        /// Lets handlers ask for creation templates without holding the factory themselves.
        /// </summary>
        public MMCreateTemplate GetTemplate(Type type, int subtype = 0, string profilename = null,
            string stereotypename = null)
        {
            return _factory.GetTemplate(type, subtype, profilename, stereotypename);
        }

        /// <summary>
        /// Handlers and the namespace cache are kept; only per-import structures are dropped.
        /// </summary>
        public void Clear()
        {
            _additionalInfos.Clear();
            _mapping.Clear();
        }

        /// <summary>
        /// A false answer is cached too, so unhandled namespaces are not queried again.
        /// </summary>
        private bool IsNamespaceHandled(IBpmnExtension extension, string xmlNamespace)
        {
            if (_cachedHandledNamespaces.ContainsKey(extension))
            {
                if (_cachedHandledNamespaces[extension].ContainsKey(xmlNamespace))
                {
                    return _cachedHandledNamespaces[extension][xmlNamespace];
                }
            }
            else
            {
                _cachedHandledNamespaces.Add(extension, new Dictionary<string, bool>());
            }

            // Reached on the first query for this handler and namespace pair.
            var isHandled = extension.IsNamespaceHandled(xmlNamespace);
            _cachedHandledNamespaces[extension].Add(xmlNamespace, isHandled);

            return isHandled;
        }
    }
}
