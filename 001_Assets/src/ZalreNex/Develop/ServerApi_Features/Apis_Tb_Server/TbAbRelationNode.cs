/*
 * Tree node for an asset-bundle relation hierarchy that links each node to its parent and, at most
 * once, to its children. Children are fixed either by a non-null array passed to the constructor
 * or by the first call to DoSetSubNodesIfHaveNotSet, and any later call is ignored.
 */
namespace Oblavel
{
    public class TbAbRelationNode
    {
        /// <summary>
        /// Becomes true once sub nodes are assigned and never goes back, so no later assignment can
        /// replace them.
        /// </summary>
        private bool _hasOneTimeOnlySetSubNodes;
        /// <summary>
        /// The parent is given up front, so a child can be built before its parent's sub node array
        /// is complete.
        /// </summary>
        public TbAbRelationNode(string id, string name, TbAbRelationNode parent, TbAbRelationNode[] subNodes = null)
        {
            _hasOneTimeOnlySetSubNodes = false;
            P_Id = id;
            P_Name = name;
            P_ParentNode = parent;
            if (subNodes == null) return;
            P_SubNode = subNodes;
            _hasOneTimeOnlySetSubNodes = true;
        }

        public TbAbRelationNode P_ParentNode { get; private set; }
        public TbAbRelationNode[] P_SubNode { get; private set; }
        public string P_Id { get; private set; }
        public string P_Name { get; private set; }

        /// <summary>
        /// Passing null still locks the node. TbUtils.GetAbRelationNode does this for leaves, so a
        /// leaf's P_SubNode stays null for good.
        /// </summary>
        public void DoSetSubNodesIfHaveNotSet(TbAbRelationNode[] subNodes)
        {
            if (_hasOneTimeOnlySetSubNodes) return;
            P_SubNode = subNodes;
            _hasOneTimeOnlySetSubNodes = true;
        }
    }
}
