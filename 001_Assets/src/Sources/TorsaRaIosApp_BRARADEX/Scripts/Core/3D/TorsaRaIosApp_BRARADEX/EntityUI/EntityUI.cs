/*
 * Closes the single-product 3D view and returns to the scene. If a special entity is present, a
 * copy of the first product under the entity root takes its place, keeping its pose and parent.
 * The root is then emptied and the scene, player and touch controls shown again. Me holds the
 * instance set in Awake.
 */
using UnityEngine.UI;
using UnityEngine;

public class EntityUI : PanelBase
{
    private static EntityUI ms_instance = null;
    public static EntityUI Me
    {
        get
        {
            return ms_instance;
        }
    }

    public override void Awake()
    {
        ms_instance = this;
    }

    public override void OnEnable()
    {
        CoreUtility.findGameObject(gameObject, "Content3D/SeriesProduct").SetActive(true);
    }

    public void ExitBtnClick()
    {
        Debug.LogError("xxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxx");
        TSingleton<UtilParam>.Me.singlePattern = false;

        if (null != Util.SpecialEntity)
        {
            // If the root has no product to copy, the method returns before anything is restored.
            if (Util.EntityProductRoot.transform.childCount <= 0)
            {
                return;
            }

            // 新建一个模型 用来当做克隆体
            var tempClone = GameObject.Instantiate(Util.EntityProductRoot.transform.GetChild(0).gameObject);
            // The copy loses its RotateScaleController3D, so it no longer takes rotate and scale
            // input.
            GameObject.DestroyImmediate(tempClone.GetComponent<RotateScaleController3D>());
            // Instantiate adds "(Clone)" to the name, so the product's own name is copied back.
            tempClone.name = Util.EntityProductRoot.transform.GetChild(0).gameObject.name;
            tempClone.SetActive(true);
            //设置父节点
            tempClone.transform.position = Util.SpecialEntity.transform.position;
            tempClone.transform.rotation = Util.SpecialEntity.transform.rotation;
            tempClone.transform.SetParent(Util.SpecialEntity.transform.parent);

            // 销毁 特殊模型
            GameObject.DestroyImmediate(Util.SpecialEntity);
            Util.SpecialEntity = null;
        }

        // This runs only after the copy exists, because emptying the root first would leave
        // nothing to clone.
        CoreUtility.DestroyAllChildrenImmediate(Util.EntityProductRoot);
        Util.EntityCameraObject.SetActive(false);

        Me.visible = false;
        Scene3D.Me.visible = true;
        EasyTouchControls.Me.visible = true;
        Util.SceneRoot.SetActive(true);
        Util.PlayerRoot.SetActive(true);
        Util.EasyTouch.SetActive(true);
        Util.SceneEntity.SetActive(true);
    }
}
