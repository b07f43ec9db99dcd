/*
 * Declares the delegate signatures the UI buttons and input field use for their events, from
 * parameterless clicks to searches carrying names, conditions, page number and record count.
 */
namespace Assets.Scripts.UI.Manager
{
    /// <summary>
    /// 委托管理类
    /// </summary>
    public class DelegateManager
    {
        public delegate void BtnClickEvent();

        public delegate void BtnClickByPageEvent(int pageNum,int record);

        public delegate void BtnClickByNameEvent(string name);

        public delegate void BtnClickByNamesEvent(System.Collections.Generic.List<string> names);

        public delegate void BtnClickByIdEvent(int id);

        public delegate void BtnClickByNamesAndPageEvent(string searchName,System.Collections.Generic.List<string> searchCondition, int pageNum, int record);

        public delegate void BtnClickByIdAndPageEvent(int id, int pageNum, int record);
    }

}
