/*
 * Read-only community entry with an id and a name. Unlike the region, block and building nodes,
 * its child flag is kept as a raw string.
 */
namespace Oblavel
{
    public class TbCommunityNode
    {
        public TbCommunityNode(string communityId, string communityName, string hasChildren)
        {
            P_CommunityId = communityId;
            P_CommunityName = communityName;
            P_HasChildren = hasChildren;
        }

        public string P_CommunityId { get; private set; }

        public string P_CommunityName { get; private set; }

        /// <summary>
        /// Stored exactly as received, so callers must interpret the text themselves.
        /// </summary>
        public string P_HasChildren { get; private set; }
    }
}
