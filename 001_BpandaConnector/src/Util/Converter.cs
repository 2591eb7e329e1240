/*
 * A single shared instance maps stereotypes to their names and type names, and API name strings to
 * K_VW2 and K_CW2 values. Each lookup dictionary is filled on the first query that finds it empty.
 * Clean empties all of them, so the next query reloads. Stereotype data come from Ino.Model when
 * it is an ExcellenceModel, and the view and property maps are built from the enum member names.
 * Unknown keys give an empty string or enum value 0 rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.srv;
using SOLNONEX.Innovator.API.srv.excellence;
using SOLNONEX.Innovator.ApplicationFramework.Public;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Util
{
    class Converter
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default mode creates one instance on first access, and every later
        /// call returns that same object.
        /// </summary>
        public static Converter Instance
        {
            get { return LAZY.Value; }
        }

        /// <summary>
        /// Both stereotype maps are filled together by LoadStereotype and share the same
        /// MMStereotype keys.
        /// </summary>
        private readonly Dictionary<MMStereotype, string> _dictStereotypeName =
            new Dictionary<MMStereotype, string>();

        private readonly Dictionary<MMStereotype, string> _dictStereotypeType =
            new Dictionary<MMStereotype, string>();

        private readonly Dictionary<string, K_VW2> _dictView =
            new Dictionary<string, K_VW2>();

        private readonly Dictionary<string, K_CW2> _dictProperty =
            new Dictionary<string, K_CW2>();

        private Converter()
        {

        }

        /// <summary>
        /// After this, the next Get call rebuilds its dictionary from the model current at that
        /// time.
        /// </summary>
        internal void Clean()
        {
            _dictStereotypeName.Clear();
            _dictStereotypeType.Clear();
            _dictView.Clear();
            _dictProperty.Clear();
        }

        internal string GetTypeName(MMStereotype mmStereotype)
        {
            var type = "";
            if (mmStereotype == null)
            {
                return type;
            }
            // If the model is not an ExcellenceModel, loading adds nothing, so the map stays empty
            // and each call tries to load again.
            if (!_dictStereotypeType.Any())
            {
                LoadStereotype();
            }

            if (_dictStereotypeType.ContainsKey(mmStereotype))
            {
                type = _dictStereotypeType[mmStereotype];
            }

            return type;
        }

        internal string GetStereotypeName(MMStereotype mmStereotype)
        {
            var name = "";
            if (mmStereotype == null)
            {
                return name;
            }
            if (!_dictStereotypeName.Any())
            {
                LoadStereotype();
            }

            if (_dictStereotypeName.ContainsKey(mmStereotype))
            {
                // A stored null name is returned as "".
                name = _dictStereotypeName[mmStereotype] ?? "";
            }

            return name;
        }

        internal K_VW2 GetView(string apiName)
        {
            // Empty or unknown names yield K_VW2 value 0.
            var view = (K_VW2)0;
            if (string.IsNullOrEmpty(apiName))
            {
                return view;
            }
            if (!_dictView.Any())
            {
                LoadView();
            }

            if (_dictView.ContainsKey(apiName))
            {
                view = _dictView[apiName];
            }

            return view;
        }

        /// <summary>
        /// Enum.TryParse accepts member names and also numeric strings, so "5" returns 5. Empty or
        /// unparsable input returns 0.
        /// </summary>
        public int GetContAsgnKind(string kind)
        {
            if (string.IsNullOrEmpty(kind))
            {
                return 0;
            }
            else if (Enum.TryParse(kind, out K_CONTASGN k))
            {
                return (int)k;
            }
            return 0;
        }

        /// <summary>
        /// There is no empty check here, and Dictionary.ContainsKey throws on a null key, so
        /// apiName must not be null.
        /// </summary>
        internal K_CW2 GetProperty(string apiName)
        {
            var property = (K_CW2) 0;
            if (!_dictProperty.Any())
            {
                LoadProperty();
            }

            if (_dictProperty.ContainsKey(apiName))
            {
                property = _dictProperty[apiName];
            }
            return property;
        }

        private void LoadStereotype()
        {
            if (!(Ino.Model is ExcellenceModel excellenceModel))
            {
                return;
            }

            foreach (var stereo in excellenceModel.ModelRoot.GetAllStereotype())
            {
                var type = stereo.VoclM2Class;
                var name = stereo.NameStereo;
                var mmStereotype = stereo.OhStereo;

                // Names are set through the indexer and overwrite, but types go through Add. A
                // repeated OhStereo therefore throws ArgumentException and stops the loading
                // partway.
                _dictStereotypeName[mmStereotype] = name;
                _dictStereotypeType.Add(mmStereotype, type.Name);
            }
        }

        private void LoadView()
        {
            foreach (var key in Enum.GetNames(typeof(K_VW2)))
            {
                // Each key comes from GetNames, so the parse always succeeds.
                var view = Enum.Parse<K_VW2>(key);
                // The returned name is not used. The cast throws if Ino.Model is not a SrvContext.
                var ignored = ApplicationFramework.Util.InoServerUtil.GetEnumName(K_ENUM.VEW, (int)view, (SrvContext)Ino.Model);
                _dictView.Add(key, view);
            }
        }

        private void LoadProperty()
        {
            foreach (var key in Enum.GetNames(typeof(K_CW2)))
            {
                var property = Enum.Parse<K_CW2>(key);
                var ignored = ApplicationFramework.Util.InoServerUtil.GetEnumName(K_ENUM.CAT, (int)property, (SrvContext)Ino.Model);
                _dictProperty.Add(key, property);
            }
        }

        private static readonly Lazy<Converter> LAZY =
           new Lazy<Converter>(() => new Converter());
    }
}
