/*
 * Read-only block entry with an id, a name and a flag telling whether the block has child entries
 * below it.
 */
namespace Oblavel
{
    public class TbBlockNode
    {
        public TbBlockNode(string blockId, string blockName, bool hasChildren)
        {
            P_BlockId = blockId;
            P_BlockName = blockName;
            P_HasChildren = hasChildren;
        }

        public string P_BlockId { get; private set; }

        public string P_BlockName { get; private set; }

        public bool P_HasChildren { get; private set; }
    }
}
