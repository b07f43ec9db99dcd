/*
 * Shows one order row. Awake finds the child widgets by path through ApplicationUiTool, and
 * SetItem fills them with the product's name, price, shipping time and color. SetItem also loads
 * the thumbnail asynchronously and maps the order status to a label. The toggle writes its state
 * into isSelect. Serialized backing fields keep the id, selection, product and status visible to
 * Unity's serializer while their setters stay private.
 */
using Oblavel;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 我的订单里面的Item
/// </summary>
public class IndentItemUI:MonoBehaviour
{
    ApplicationUiTool ut;

    Toggle isSelectTog;
    Image showIma;
    Text nameTe;
    Text priceTe;
    Text titleTe;
    Image goodColorIma;
    Text statusTe;

    [SerializeField]private string _goodID;
             public string goodID
    {
        private set { _goodID = value; }
        get { return _goodID; }
    }

    [SerializeField] private bool _isSelect;
             public bool  isSelect
    {
        private set { _isSelect = value; }
        get { return _isSelect; }
    }

    [SerializeField] private TbProductInfoLite _proInfo;
             public TbProductInfoLite proInfo
    {
        private set { _proInfo = value; }
        get { return _proInfo; }
    }

    [SerializeField] private OrderStatus _orderStatus;
    public OrderStatus orderStatus
    {
        private set { _orderStatus = value; }
        get { return _orderStatus; }
    }

    private void Awake()
    {
        ut = ApplicationUiTool.Singleton;
        isSelectTog = ut.GetToggle(transform, "SelectTog");
        isSelectTog.onValueChanged.AddListener(OnTogValueChange);
        showIma = ut.GetImage(transform, "ShowIma");
        nameTe = ut.GetText(transform, "Name");
        priceTe = ut.GetText(transform, "Price");
        titleTe = ut.GetText(transform, "Title");
        goodColorIma = ut.GetImage(transform, "ShowColor");
        statusTe = ut.GetText(transform, "State/Text");
    }
    public void SetItem(TbProductInfoLite proInfo,OrderStatus orderStatus)
    {
        Debug.Log("set Item  is call");
        this.proInfo = proInfo;
        this.orderStatus = orderStatus;


        goodID = proInfo.Good_ID;
        ut.LoadTexture2DByPath(proInfo.ThumbUrl, TestFun);
        nameTe.text = proInfo.Name;
        priceTe.text = proInfo.Good_Price;
        // The title text shows the estimated shipping time as a string.
        titleTe.text = proInfo.EstimatedShippingTime.ToString();
        goodColorIma.color = proInfo.Good_Color;

        // Any other status leaves the label text unchanged from the prefab or an earlier call.
        switch (orderStatus)
        {
            case OrderStatus.PendingPayment:
                statusTe.text ="待付款" ;
                break;

            case OrderStatus.Paid:
                statusTe.text = "已付款";
                break;


            case OrderStatus.Refunded:
                statusTe.text = "退款";
                break;

            default:
                break;
        }

    }
    /// <summary>
    /// On success the sprite covers the whole loaded texture. On failure only a log is written and
    /// the image stays as it was.
    /// </summary>
    void TestFun(bool arg1,Texture2D arg2)
    {
        if (arg1)
        {
            showIma.sprite = Sprite.Create(arg2, new Rect(0, 0, arg2.width, arg2.height), Vector2.zero);
        }
        else
        {
            Debug.Log("设置TestFun失败");
        }
    }

    /// <summary>
    /// Only the product and status are copied from the other row. goodID is derived again from the
    /// product, and the other row's selection is not copied.
    /// </summary>
    public void SetItem(IndentItemUI indentItemUI)
    {
        SetItem(indentItemUI.proInfo, indentItemUI.orderStatus);
    }

    private void OnTogValueChange(bool isOn)
    {
        // isSelect changes only through the toggle, because its setter is private.
        isSelect = isOn;
    }
}
