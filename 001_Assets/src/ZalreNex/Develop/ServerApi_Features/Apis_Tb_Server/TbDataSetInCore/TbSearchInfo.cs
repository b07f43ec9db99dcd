/*
 * Search condition entry that adds a catalog and a condition id to TbBasicInfo, passing the name,
 * thumbnail and index to the base constructor.
 */
namespace Oblavel
{
    public class TbSearchInfo : TbBasicInfo
    {
        public TbSearchInfo(string catalog, string conditionId, string conditionName, string imgThumb, int selIndex)
            : base(conditionName, imgThumb, selIndex)
        {
            Catalog = catalog;
            ConditionId = conditionId;
        }

        public string Catalog { get; private set; }

        public string ConditionId { get; private set; }

    }
}
