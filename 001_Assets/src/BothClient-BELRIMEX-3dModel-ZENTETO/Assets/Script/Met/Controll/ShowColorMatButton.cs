/*
 * Handles a click on one material button in a grid. In the Wall or Curtain state of Scene3D, it
 * turns the button's local position into a data index through GridAndLoopOnAB and passes that
 * entry of MainLogic.Instance.Mat_Data to the matching selection controller; other states ignore
 * the click.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ShowColorMatButton : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    public Image childImage; // 目标子图片

    [SerializeField]
    public Text childText; // 目标子文本

    private Vector2 lastClick;

    void Start()
    {
        // The UI raycaster only hits an enabled Image, and that hit is what lets OnPointerClick
        // fire.
        gameObject.GetComponent<Image>().enabled = true;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        UnityEngine.Debug.LogErrorFormat("OnPointerClick()" + UnityEngine.Time.realtimeSinceStartup);
        switch (Scene3D.Me.OnClickState)
        {
            case Scene3D.OnState.None:
                break;
            case Scene3D.OnState.Fitment:
                break;
            case Scene3D.OnState.Wall:
                int index=GridAndLoopOnAB.Instance.getRealIndex(transform.localPosition);
                // An index at or past Mat_Data.Count is logged and skipped instead of being used
                // to index the list.
                if(index< MainLogic.Instance.Mat_Data.Count) { 
                    WallSelectController.Singleton.OnMaterialBtnClick(MainLogic.Instance.Mat_Data[GridAndLoopOnAB.Instance.getRealIndex((Vector2)transform.localPosition)]);
                }
                else
                {
                    Debug.LogError("数组超出返回，忽略！");
                }
                break;
            case Scene3D.OnState.Curtain:
                int curtainIndex = GridAndLoopOnAB.Instance.getRealIndex((Vector2)transform.localPosition);
                if (curtainIndex < MainLogic.Instance.Mat_Data.Count)
                {
                    CurtainSelectController.Singleton.OnMaterialBtnClick(MainLogic.Instance.Mat_Data[curtainIndex]);
                }
                else
                {
                    Debug.LogError("数组超出返回，忽略！");
                }
                break;
            default:
                break;
        }
    }
}
