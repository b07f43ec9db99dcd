/*
 * Forwards a click on this picture to MainLogic.ClickBrandPic, passing its own transform so the
 * handler knows which one was hit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BrandPic : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    public Image childImage;
    void Start()
    {
    }
    void Update()
    {
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        MainLogic.Instance.ClickBrandPic(transform);
    }
}
