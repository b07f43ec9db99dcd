/*
 * Extends TbHouseNode with display details: region and community names, an image URL, the house
 * type name and the area. The base constructor sets the id, the name and the empty scene id first.
 */
namespace Oblavel
{
    public class TbHouseNode_Full : TbHouseNode
    {
        public TbHouseNode_Full(string houseId, string houseName, string emptySceneId,
            string rName, string comName, string houseImg, string houseTypeName, string houseArea)
            : base(houseId, houseName, emptySceneId)
        {
            P_RegionName = rName;
            P_CommunityName = comName;
            P_HouseImg_URL = houseImg;
            P_HouseTypeName = houseTypeName;
            P_HouseArea = houseArea;
        }

        public string P_RegionName { get; private set; }

        public string P_CommunityName { get; private set; }

        public string P_HouseImg_URL { get; private set; }

        public string P_HouseTypeName { get; private set; }
        
        /// <summary>
        /// The area is kept as the string received; no unit or numeric parsing is applied here.
        /// </summary>
        public string P_HouseArea { get; private set; }
    }
}
