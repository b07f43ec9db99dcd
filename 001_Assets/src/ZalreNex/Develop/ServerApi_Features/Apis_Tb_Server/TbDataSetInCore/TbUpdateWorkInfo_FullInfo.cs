/*
 * Read-only record of a design work being saved or updated. It holds the ids of the work, the
 * designer, and the design, price and area types, plus the name, thumbnail, description and rooms
 * as TbUpdateWorkInfo_RoomInfo entries.
 */
namespace Oblavel
{
    public class TbUpdateWorkInfo_FullInfo
    {
        public TbUpdateWorkInfo_FullInfo(
            string workId, string workName, string designerId, string designTypeId, string priceTypeId,
            string areaTypeId, string designWkThumb, string description, TbUpdateWorkInfo_RoomInfo[] workRooms)
        {
            P_DesignWorkID = workId;
            P_Name = workName;
            P_DesignerID = designerId;
            P_DesignTypeID = designTypeId;
            P_PriceTypeID = priceTypeId;
            P_AreaTypeID = areaTypeId;
            P_DesignWorkThumb = designWkThumb;
            P_Description = description;
            // The constructor stores the caller's array reference, so later changes to that
            // array's elements show through this property.
            P_DesignWorksRooms = workRooms;
        }

        public string P_DesignWorkID { get; private set; }

        public string P_Name { get; private set; }

        public string P_DesignerID { get; private set; }

        public string P_DesignTypeID { get; private set; }

        public string P_PriceTypeID { get; private set; }

        public string P_AreaTypeID { get; private set; }

        public string P_DesignWorkThumb { get; private set; }

        public string P_Description { get; private set; }

        public TbUpdateWorkInfo_RoomInfo[] P_DesignWorksRooms { get; private set; }
    }
}
