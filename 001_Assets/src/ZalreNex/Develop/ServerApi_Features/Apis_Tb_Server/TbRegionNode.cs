/*
 * Read-only region entry with an id, a name and a boolean flag telling whether sub entries exist
 * under it.
 */
namespace Oblavel
{
    public class TbRegionNode
    {
        public TbRegionNode(string regionId, string regionName, bool hasChildren)
        {
            P_RegionId = regionId;
            P_RegionName = regionName;
            P_HasChildren = hasChildren;
        }

        public string P_RegionId { get; private set; }

        public string P_RegionName { get; private set; }

        public bool P_HasChildren { get; private set; }
    }
}
