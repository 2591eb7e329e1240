/*
 * Turns a list of model elements into SelectedElement entries of one type. Only the first element
 * with a given id is kept, and each kept element is registered with the factory under that id.
 */
using SOLNONEX.Innovator.API.icw2elem;
using System.Collections.Generic;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Search
{
    internal partial class BpConSavedSearcher
    {
        /// <summary>
        /// Adds the elements not yet collected (by id) as <see cref="SelectedElement"/> of the given type
        /// </summary>
        private void GetSelectedElement(List<ELUUIDAble> list, string type, bool useUuid, HashSet<string> setId, List<SelectedElement> result)
        {
            foreach (var elUuidAble in list)
            {
                var name = this._factory.GetPropertyString(elUuidAble, K_CW2.NAME);
                var uuid = this._factory.GetPropertyString(elUuidAble, K_CW2.UUID);
                // Only the type string "PROCESS" reads a business identifier, the object start id;
                // every other type gets an empty one.
                var businessIdentifier = string.Equals(type, "PROCESS") ? this._factory.GetPropertyString(elUuidAble, K_CW2.CWOBJECT_START_ID) : string.Empty;
                var selectedElement = new SelectedElement(name, uuid, type, businessIdentifier, useUuid);
                // setId is passed in, so an id already collected by this or an earlier call is
                // skipped; HashSet.Add returns false for it.
                if (!setId.Add(selectedElement.Id))
                {
                    continue;
                }

                result.Add(selectedElement);
                // Registration happens only for the first element with an id, under the same id
                // put into the result.
                this._factory.AddElement(selectedElement.Id, elUuidAble);
            }
        }
    }
}
