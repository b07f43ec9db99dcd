/*
 * Read-only pair of a bank's id and display name, both set only by the constructor.
 */
namespace Oblavel
{
    public class TbBankInfoLite
    {
        public TbBankInfoLite(string id, string name)
        {
            P_ID = id;
            P_Name = name;
        }

        public string P_ID { get; private set; }

        public string P_Name { get; private set; }
    }
}
