/*
 * Tree node for a piece of equipment: an id, named string settings and child nodes, with both
 * collections created empty.
 */
using System.Collections.Generic;

namespace lorvivio.Utility
{
    public class EquipmentInfo
    {
        public EquipmentInfo(string id)
        {
            Id = id;
            Settings = new Dictionary<string, string>();
            Children = new List<EquipmentInfo>();
        }

        public string Id { get; private set; }
        public Dictionary<string, string> Settings { get; private set; }
        public List<EquipmentInfo> Children { get; set; }
    }
}
