/*
 * Describes the XML elements of the export: each entry pairs a local name with a namespace. The
 * export elements also carry a sort level, which model classes report through ElementTag and
 * SortLevel, as Reference does. The INO entries describe extension child names such as label, text
 * and stereotype.
 */
namespace SOLNONEX.Innovator.Plugins.ProcessMapExport.Model
{
    public class Schema
    {

        /// <summary>
        /// The INO entries set no SortLevel, so it stays at the int default of 0.
        /// </summary>
        internal static readonly Schema InoLabel = new Schema { Name = "label", Ns = Namespace.INO };
        internal static readonly Schema InoText = new Schema { Name = "text", Ns = Namespace.INO };
        internal static readonly Schema InoNode = new Schema { Name = "node", Ns = Namespace.INO };
        internal static readonly Schema InoStereotypename = new Schema { Name = "stereotypename", Ns = Namespace.INO };
        internal static readonly Schema InoStereotype = new Schema { Name = "stereotype", Ns = Namespace.INO };
        internal static readonly Schema InoProfilename = new Schema { Name = "profilename", Ns = Namespace.INO };
        internal static readonly Schema InoProperty = new Schema { Name = "property", Ns = Namespace.INO };

        //ProcessMap definition in SchemaDefinitions
        internal static readonly Schema ProcessMap = new Schema { Name = "processMap", Ns = Namespace.XMLNS, SortLevel = 10 };
        /// <summary>
        /// Levels rise from processMap (10) through title (15), description (20) and
        /// processMapElement (30) to reference (40).
        /// </summary>
        internal static readonly Schema Title = new Schema { Name = "title", Ns = Namespace.XMLNS, SortLevel = 15 };
        internal static readonly Schema Description = new Schema { Name = "description", Ns = Namespace.XMLNS, SortLevel = 20 };
        internal static readonly Schema ProcessMapElement = new Schema { Name = "processMapElement", Ns = Namespace.XMLNS, SortLevel = 30 };
        internal static readonly Schema Reference = new Schema { Name = "reference", Ns = Namespace.XMLNS, SortLevel = 40 };
        public Namespace Ns { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Entries that do not set it keep 0.
        /// </summary>
        public int SortLevel { get; set; }
    }
}
