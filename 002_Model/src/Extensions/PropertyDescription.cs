/*
 * Name, id and value record for one exported property, with a helper that builds records from
 * attribute enum members and appends them to a caller's list.
 */
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.srv;
using SOLNONEX.Innovator.Util.Server;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Extensions
{
    class PropertyDescription
    {
        #region Properties

        public string LogicName { get; set; }
        public string ModelName { get; set; }
        public string Id { get; set; }
        public string Value { get; set; }

        #endregion
        #region Public Methods

        public static void ExportProperty(SrvContext context, K_VATTR attr, string value, ref List<PropertyDescription> listProperty)
        {
            //attribute with additional descriptions
            var logicName = ServerUtil.GetEnumName(K_ENUM.E_K_VATTR, (int)attr, context);
            var modelName = attr.ToString();
            // The model name drops everything up to the first underscore, e.g.
            // BP_ACTIVITYRESOURCE_ROLE gives ACTIVITYRESOURCE_ROLE; an identifier without an
            // underscore is kept whole.
            var numIndex = modelName.IndexOf("_", System.StringComparison.Ordinal);
            if (numIndex > -1)
                modelName = modelName.Substring(numIndex + 1);
            
            // The first two arguments land crosswise: LogicName receives the shortened identifier
            // and ModelName the server's enum name. The id is "property_" plus the full
            // identifier.
            CreatePropertyWithNameValue(modelName, logicName, "property_"+attr.ToString(), value, ref listProperty);
        }

        public static void CreatePropertyWithNameValue(string logicName, string modelName, string id, string value, ref List<PropertyDescription> listProperty)
        {
            listProperty.Add(new PropertyDescription() { Id = id, Value = value, LogicName = logicName, ModelName = modelName});
        }

        #endregion
    }
}
