// Stand-in for the host's element model: an element is one object for its whole life, holding its values by K_CW2
// and its related elements by K_VW2 (a view may take a parameter element); typed members read and write that store.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using SOLNONEX.Innovator.API.srv;

namespace SOLNONEX.Innovator.API.icw2elem
{
    /// <summary>The store behind every element; one implementation class per element interface derives from it.</summary>
    public abstract class ElementBase
    {
        private static readonly ModuleBuilder Module = AssemblyBuilder
            .DefineDynamicAssembly(new AssemblyName("SOLNONEX.Innovator.Elements"), AssemblyBuilderAccess.Run)
            .DefineDynamicModule("SOLNONEX.Innovator.Elements");
        private static readonly ConcurrentDictionary<Type, Type> Impls = new ConcurrentDictionary<Type, Type>();

        internal readonly Dictionary<K_CW2, object> Values = new Dictionary<K_CW2, object>();
        internal readonly Dictionary<(K_VW2, ELElement), List<ELElement>> Views = new Dictionary<(K_VW2, ELElement), List<ELElement>>();

        public int Id { get; private set; }
        public Type ElementType { get; private set; }
        public SrvContext Model { get; private set; }

        /// <summary>Creates an element of the given interface type in a model (the host's create calls end here).</summary>
        public static T Create<T>(SrvContext model, ELElement owner) where T : ELElement => (T)Create(typeof(T), model, owner);

        public static ELElement Create(Type type, SrvContext model, ELElement owner)
        {
            Type impl;
            lock (Impls) // GetOrAdd may run the factory twice at once, and a type can be defined only once
            {
                impl = Impls.GetOrAdd(type, t =>
                {
                    var tb = Module.DefineType(t.FullName + "Impl", TypeAttributes.Public | TypeAttributes.Sealed, typeof(ElementBase), new[] { t });
                    tb.DefineDefaultConstructor(MethodAttributes.Public);
                    return tb.CreateType();
                });
            }
            var el = (ElementBase)Activator.CreateInstance(impl);
            el.Id = ++model.LastId;
            el.ElementType = type;
            el.Model = model;
            model.Elements.Add((ELElement)el);
            if (typeof(ELUUIDAble).IsAssignableFrom(type))
            {
                el.Values[K_CW2.UUID] = Guid.NewGuid().ToString();
            }
            if (owner != null)
            {
                ((ELElement)el).Owner = owner;
            }
            return (ELElement)el;
        }

        internal static ElementBase Of(ELElement element) => (ElementBase)element;

        public override string ToString() => ElementType.Name + " " + Id + " " + (Values.TryGetValue(K_CW2.NAME, out var name) ? name : "");
    }

    /// <summary>Reads and writes an element's store (what the host's typed members and bulk calls use).</summary>
    public static class ElementStore
    {
        public static object GetValue(this ELElement element, K_CW2 key) => ElementBase.Of(element).Values.TryGetValue(key, out var v) ? v : null;

        public static T GetValue<T>(this ELElement element, K_CW2 key) => element.GetValue(key) is T v ? v : default;

        public static void SetValue(this ELElement element, K_CW2 key, object value) => ElementBase.Of(element).Values[key] = value;

        public static List<ELElement> GetView(this ELElement element, K_VW2 key, ELElement parameter = null) =>
            ElementBase.Of(element).Views.TryGetValue((key, parameter), out var list) ? list : new List<ELElement>();

        public static void AddView(this ELElement element, K_VW2 key, ELElement target, ELElement parameter = null)
        {
            var views = ElementBase.Of(element).Views;
            if (!views.TryGetValue((key, parameter), out var list))
            {
                views[(key, parameter)] = list = new List<ELElement>();
            }
            list.Add(target);
        }

        public static void SetView(this ELElement element, K_VW2 key, IEnumerable<ELElement> targets) =>
            ElementBase.Of(element).Views[(key, null)] = targets.ToList();
    }

    public partial interface ELElement
    {
        SrvContext Context => ElementBase.Of(this).Model;

        int ClientId => ElementBase.Of(this).Id;

        string DisplayName => this.GetValue<string>(K_CW2.NAME);

        ELElement Owner
        {
            get => this.GetView(K_VW2.K_VW2_OWNER).FirstOrDefault();
            set
            {
                Owner?.GetView(K_VW2.OWNEDELEMENT).Remove(this);
                this.SetView(K_VW2.K_VW2_OWNER, value == null ? new ELElement[0] : new[] { value });
                value?.AddView(K_VW2.OWNEDELEMENT, this);
            }
        }
    }

    public partial interface ELNamedElement
    {
        static K_CW2 P_NAME => K_CW2.P_NAME;

        string Name { get => this.GetValue<string>(K_CW2.NAME); set => this.SetValue(K_CW2.NAME, value); }
    }

    public partial interface ELUUIDAble
    {
        string UUID { get => this.GetValue<string>(K_CW2.UUID); set => this.SetValue(K_CW2.UUID, value); }
    }
}
