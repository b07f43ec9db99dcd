/*
 * Shows one saved delivery address as a row with a default toggle, name, phone and address text,
 * plus edit and delete buttons. Every user action is forwarded to
 * PersonalCenterPanelManager.instance with this row. SetItem copies the address record into both
 * the labels and the public properties, so callers can read the row's values without the text
 * components. Toggling replaces the stored record with a copy carrying the new default flag before
 * the panel manager is notified.
 */
using UnityEngine;
using UnityEngine.UI;
using Oblavel;

public class ReceiveAddressItemUI : MonoBehaviour {
    private Toggle isSelectTog;
    private Text nameTe;
    private Text phoneNumberTe;
    private Text addressTe;
    private Button editeBtn;
    private Button delegeteBtn;

    private TbUserAddressInfoLite _addressInfo;

    private bool isSelect;
    public bool IsSelect
    {
        get { return isSelect; }
        set { isSelect = value; }
    }

    private string receiveName;
    public  string ReceiveName
    {
        get { return receiveName; }
        set { receiveName = value; }
    }

    private string phoneNumber;
    public string PhoneNumber
    {
        get { return phoneNumber; }
        set { phoneNumber = value; }
    }

    private string address;
    public string Address
    {
        get { return address; }
        set { address = value; }
    }

    public TbUserAddressInfoLite AddressInfo
    {
        get { return this._addressInfo; }
        set { this._addressInfo = value; }
    }

    void Awake()
    {
        // Child names must match the prefab; if Find returns null, the following GetComponent call
        // throws and Awake stops.
        this.isSelectTog = this.transform.Find("SelectTog").GetComponent<Toggle>();
        this.isSelectTog.onValueChanged.AddListener(OnTogValueChange);

        this.nameTe = this.transform.Find("Name").GetComponent<Text>();
        this.phoneNumberTe = this.transform.Find("PhoneNumber").GetComponent<Text>();
        this.addressTe = this.transform.Find("Address").GetComponent<Text>();

        this.editeBtn = this.transform.Find("EditBtn").GetComponent<Button>();
        this.editeBtn.onClick.AddListener(OnEditBtnClick);

        this.delegeteBtn = this.transform.Find("DelegeteBtn").GetComponent<Button>();
        this.delegeteBtn.onClick.AddListener(OnDelegeteBtnClick);
    }
    public void SetItem(TbUserAddressInfoLite addressInfo)
    {
        AddressInfo = addressInfo;
        // AddressInfo is assigned on the line before this one because changing isOn fires
        // onValueChanged, and that handler rebuilds the record from AddressInfo.
        this.isSelectTog.isOn = this.IsSelect = addressInfo.IsDefaultAddress;
        this.nameTe.text = this.ReceiveName = addressInfo.AddressName;
        this.phoneNumberTe.text = this.PhoneNumber = addressInfo.MobileNumber;
        this.addressTe.text = this.Address = addressInfo.Address;
    }

    //开关值改变
    void OnTogValueChange(bool isOn)
    {
      // A new record is built that copies every other field of the current one and takes its
      // default flag from isOn.
      this.AddressInfo=  new TbUserAddressInfoLite(this.AddressInfo.AddressID, this.AddressInfo.AddressName, 
                       this.AddressInfo.UserID, this.AddressInfo.Country, this.AddressInfo.Province, this.AddressInfo.City, 
                       this.AddressInfo.Address, this.AddressInfo.MobileNumber, isOn,this.AddressInfo.SelIndex);
        // The manager is notified after the rebuild, so it sees the new default flag through this
        // row.
        PersonalCenterPanelManager.instance.SetNomalReceiveAddress(this);
    }
    //编辑按下
    void OnEditBtnClick()
    {
        PersonalCenterPanelManager.instance.OnReceiveItemEditBtnClick(this);
    }
    //删除按下
    void OnDelegeteBtnClick()
    {
        PersonalCenterPanelManager.instance.OnReceiveItemDeleteBtnClick(this);
    }
}
