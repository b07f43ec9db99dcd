/*
 * Read-only building entry holding an id, a name and a boolean child flag, the same shape as the
 * region and block nodes.
 */
namespace Oblavel
{
    public class TbBuildingNode
    {
        public TbBuildingNode(string buildingId, string buildingName, bool hasChildren)
        {
            P_BuildingId = buildingId;
            P_BuildingName = buildingName;
            P_HasChildren = hasChildren;
        }

        public string P_BuildingId { get; private set; }

        public string P_BuildingName { get; private set; }

        public bool P_HasChildren { get; private set; }
    }
}
