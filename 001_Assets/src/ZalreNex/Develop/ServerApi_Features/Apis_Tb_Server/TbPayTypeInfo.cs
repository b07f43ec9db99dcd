/*
 * Read-only payment account record holding a payment type string, an account name, a bank id and
 * the account holder's real name, all set by the constructor.
 */
namespace Oblavel
{
    public class TbPayTypeInfo
    {
        public TbPayTypeInfo(string type, string accName, string bankId, string realName)
        {
            P_Type = type;
            P_Account_Name = accName;
            P_Bank_ID = bankId;
            P_Real_Name = realName;
        }

        public string P_Type { get; private set; }

        public string P_Account_Name { get; private set; }

        public string P_Bank_ID { get; private set; }

        public string P_Real_Name { get; private set; }
    }
}
