// Stand-in for the host's typed element attributes that only the BPMN import writes and reads (no other part reads them by a
// K_CW2/K_VW2 key): kept per element by member name. Whatever another part reads lives in the element store (icw2elem.Element.cs).
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace SOLNONEX.Innovator.API.icw2elem
{
    public static partial class PropertyStore
    {
        private static readonly ConditionalWeakTable<ELElement, Dictionary<string, object>> Properties = new ConditionalWeakTable<ELElement, Dictionary<string, object>>();

        public static T Prop<T>(this ELElement element, [CallerMemberName] string name = null) =>
            Properties.TryGetValue(element, out var values) && values.TryGetValue(name, out var value) && value is T typed ? typed : default;

        public static void Prop<T>(this ELElement element, T value, [CallerMemberName] string name = null) =>
            Properties.GetOrCreateValue(element)[name] = value;

        public static List<T> PropList<T>(this ELElement element, [CallerMemberName] string name = null)
        {
            var values = Properties.GetOrCreateValue(element);
            if (!(values.TryGetValue(name, out var value) is true && value is List<T> list))
            {
                values[name] = list = new List<T>();
            }
            return list;
        }
    }
}
