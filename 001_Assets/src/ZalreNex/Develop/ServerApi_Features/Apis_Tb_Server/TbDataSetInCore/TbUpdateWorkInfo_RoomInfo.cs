/*
 * Read-only room (space) entry listed inside TbUpdateWorkInfo_FullInfo, holding an id, a name, a
 * description and a thumbnail, all set once by the constructor.
 */
namespace Oblavel
{
    public class TbUpdateWorkInfo_RoomInfo
    {
        public TbUpdateWorkInfo_RoomInfo(string spaceId, string spaceName, string spaceDescrip, string spaceThumb)
        {
            P_Space_Id = spaceId;
            P_Space_Name = spaceName;
            P_Space_Description = spaceDescrip;
            P_Space_Thumb = spaceThumb;
        }

        public string P_Space_Id { get; private set; }

        public string P_Space_Name { get; private set; }

        public string P_Space_Description { get; private set; }

        public string P_Space_Thumb { get; private set; }
    }
}
