/*
 * Opens the single-show view for a touched object. It scales the 3D scene, closes the extent UI,
 * shows the single-show canvas and asks the server bridge to show the product. When a BaseTag is
 * found for the object, that tag's object and the touched part are stored in shared Util fields.
 * The UI manager and world root then switch to the single-show state, and the entity root replaces
 * the scene root.
 */
using dataCenter;
using UnityEngine;

public class DoubleTapMe : MonoBehaviour {
	private GameObject singleShowGo = null;

    void OnEnable()
    {
        EasyTouch.On_DoubleTap += this.On_DoubleTap;
    }

    void OnDisable()
    {
        UnsubscribeEvent();
    }

    void OnDestroy()
    {
        UnsubscribeEvent();
    }

    void UnsubscribeEvent()
    {
        EasyTouch.On_DoubleTap -= this.On_DoubleTap;
    }

    private void On_DoubleTap(Gesture gesture)
    {
    }

    private void ShowSinglePanel(GameObject touchObject)
    {
        if (null != Scene3D.Me)
        {
            Scene3D.Me.ScaleAnimator();
        }

        UtilToolFunction.CloseExtent(false);

        // The canvas is looked up once and cached for later calls.
        if (singleShowGo == null) {
			singleShowGo = UIManagerController.Me.transform.Find ("UICamera/Cancvas_SingleShow").gameObject;
		}
		singleShowGo.SetActive (true);
        
		Oblavel.TbServerBridge.Singleton.TbCommand_To_IndieShowProduct (Oblavel.ProductShowOption.FromGameObject, touchObject, null);
		//进单场景，需要纪录SpecialEntity，用于详情显示商品名称

		BaseTag baseTag = CoreUtility.FindInParents<BaseTag> (touchObject);
		if (null != baseTag) {
			Util.SpecialEntity = baseTag.gameObject;
			Util.SpecialSubObj = touchObject;
			// The entity's name is used as the ID when its EntityID is empty.
			if (Util.SpecialEntity.GetComponent<EntityID>().ID != string.Empty) {
								Util.SpecialID = Util.SpecialEntity.GetComponent<EntityID> ().ID;
						} else {
								Util.SpecialID = Util.SpecialEntity.name;
						}
            UIManagerController.Me.ShowXPanelCloseOther("Cancvas_SingleShow");
			WorldRootController.Me.ExceptCurrentHideOther ("EasyTouch");
            Util.SceneRoot.SetActive(false);
            Util.EntityRoot.SetActive(true);
		}
	}
}
