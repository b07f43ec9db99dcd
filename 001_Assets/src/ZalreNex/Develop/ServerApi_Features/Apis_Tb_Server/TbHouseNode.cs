/*
 * Read-only house entry holding an id, a name and the id of the empty scene tied to that house.
 */
namespace Oblavel
{
    public class TbHouseNode
    {
        public TbHouseNode(string houseId, string houseName, string emptySceneId)
        {
            P_HouseId = houseId;
            P_HouseName = houseName;
            P_EmptySceneID = emptySceneId;
        }

        public string P_HouseId { get; private set; }

        public string P_HouseName { get; private set; }

        public string P_EmptySceneID { get; private set; }
    }
}
