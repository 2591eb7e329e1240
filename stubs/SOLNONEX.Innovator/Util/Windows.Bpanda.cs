// Stand-in for the host's busy cursor: it keeps the objects that are busy.
using System.Collections.Generic;

namespace SOLNONEX.Innovator.Util.Windows
{
    public partial class MouseCursor
    {
        public static HashSet<object> Busy { get; } = new HashSet<object>();

        public static object RegisterUntimedBusyObject(object owner)
        {
            lock (Busy)
            {
                Busy.Add(owner);
            }
            return owner;
        }

        public static void UnregisterUntimedBusyObject(object registration)
        {
            lock (Busy)
            {
                Busy.Remove(registration);
            }
        }
    }
}
