/*
 * Shows one product's name and thumbnail and reports clicks to the scene's JhShowProInfoManager
 * with the product's Good_ID. SetEquipDate must run before a click, because the click handler
 * reads the stored product. The thumbnail arrives later through the UI tool's loader callback.
 */
using UnityEngine;
using UnityEngine.UI;
using Oblavel;

public class EquipButton : MonoBehaviour {
    Text nameTe;
    Image showIma;
    TbProductInfoBase product;
    JhShowProInfoManager jspMsg;
    void Awake()
    {
        this.nameTe = this.transform.Find("Text").GetComponent<Text>();
        this.showIma = this.transform.Find("Image/ShowIma").GetComponent<Image>();
        this.GetComponent<Button>().onClick.AddListener(OnBtnClick);
        this.jspMsg = GameObject.FindObjectOfType<JhShowProInfoManager>();
    }

    void Start()
    {
    }
    /// <summary>
    /// 设置装备的数据
    /// </summary>
    /// <param name="product"></param>
    public void SetEquipDate(TbProductInfoBase product)
    {
        this.product = product;
        this.nameTe.text = product.Name;
        ApplicationUiTool.Singleton.LoadTexture2DByPath(product.ThumbUrl, SetShowImaReturn);
    }

    private void SetShowImaReturn(bool arg1, Texture2D arg2)
    {
        if (arg1)
        {
            // The image changes only when loading succeeded; the sprite spans the whole texture
            // with its pivot at the bottom-left corner.
            showIma.sprite = Sprite.Create(arg2, new Rect(0, 0, arg2.width, arg2.height), Vector2.zero);
        }
    }
    void OnBtnClick()
    {
        Debug.Log("OnButtonClick-----------"+product.Name);
        jspMsg.OnEquipItemBtnClick(product.Good_ID);
    }
}
