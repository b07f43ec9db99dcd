/*
 * Sends each value change of this item's Toggle to Choose_City, using the item's GameObject name
 * as the index.
 */
using UnityEngine;

using UnityEngine.UI;

public class Choose_City_ItemBtn : MonoBehaviour
{


    void Start()
    {
        transform.GetComponent<Toggle>().onValueChanged.AddListener(OnClick);
    }
    void OnClick(bool arg0)
    {
        MideNex.Choose_City.GetInstance().OnClickChooseItem(arg0, transform.name);
    }
    void Update()
    {
    }
}
