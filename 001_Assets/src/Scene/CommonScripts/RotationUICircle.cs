/*
 * Turns drags on a circular UI widget into 15-degree rotation steps for Util.SpecialEntity and
 * mirrors EntityRotationAngleChange events in a text label and a rotating image. OnEnable records
 * the widget's screen centre as the pivot. OnPointerDown picks the sub-object and attaches
 * ExternForceLimitEditorProducts to it, or CombineInForce to the entity's combine object. OnDrag
 * hands each step to whichever was attached through AfterRotationResult, and OnPointerUp removes
 * it. Drag state lives in fields, so the handlers rely on the down, drag, up order.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RotationUICircle : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    /// <summary>
    /// Screen position of the widget's centre, used as the pivot for drag angles; it is set in
    /// OnEnable.
    /// </summary>
    private UnityEngine.Vector2 screen_start_position = UnityEngine.Vector2.zero;
    private Vector2 preProjectScreenPoint = Vector2.zero;
    private Vector2 curProjectScreenPoint = Vector2.zero;
    //绕同轴目标物体旋转的最大角度
    private float angleOnce;
    private float angle;

    private bool convertRotate;

    private GameObject parentObject;
    private Text angle_text;
    private GameObject rotation_image;
    ExternForceLimitEditorProducts extern_force_limit;            //记录编辑终参物体的外力约束

    CombineInForce combineInForce;
    CombineData combineData;

    void Start()
    {
        angle_text  = CoreUtility.findGameObjectComponent<Text>(this.gameObject, "rotation_angle");
        rotation_image = CoreUtility.findGameObject(this.gameObject, "rotation_image");
        if (TSingletonX<UtilGlobalEvent>.Me != null)
        {
            TSingletonX<UtilGlobalEvent>.Me.RegisterEvent((int)UtilEventID.EntityRotationAngleChange, EntityRotationAngleChange);
        }
    }

    void OnDestroy()
    {
        if (TSingletonX<UtilGlobalEvent>.Me != null)
        {
            TSingletonX<UtilGlobalEvent>.Me.UnregisterEvent((int)UtilEventID.EntityRotationAngleChange, EntityRotationAngleChange);
        }
    }

    public void EntityRotationAngleChange(object angle)
    {
        if (angle is float)
        {
            float ang = (float)angle;
            // Example: 45.6 shows as "46", and the image turns by -45.6 degrees about z.
            angle_text.text = ang.ToString("F0");
            rotation_image.transform.localRotation = Quaternion.Euler(0, 0, -ang);
        }
    }

    void OnDisable()
    {
        
    }

    void OnEnable()
    {
        screen_start_position = UnityEngine.Vector2.zero;
        preProjectScreenPoint = Vector2.zero;
        curProjectScreenPoint = Vector2.zero;
        // For a Screen Space Overlay canvas the conversion takes a null camera; other modes use
        // the canvas's worldCamera.
        Canvas canvas = gameObject.transform.GetComponentInParent<Canvas>();
        if (null != canvas)
        {
            if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
            {
                screen_start_position = RectTransformUtility.WorldToScreenPoint(null, gameObject.transform.position);
            }
            else
            {
                screen_start_position = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, gameObject.transform.position);
            }
        }
    }
    
    public void OnPointerDown(PointerEventData eventData)
    {
        preProjectScreenPoint = eventData.pressPosition;
        curProjectScreenPoint = eventData.pressPosition;
        angleOnce = 15;
        angle = 0;
        parentObject = Util.SpecialEntity;
        // With no sub-object chosen yet, the entity's first child MeshCollider is preferred, then
        // a BoxCollider.
        if (null == Util.SpecialSubObj)
        {
            if (null == parentObject)
            {
                return;
            }
            MeshCollider mc = parentObject.GetComponentInChildren<MeshCollider>();
            BoxCollider bc = parentObject.GetComponentInChildren<BoxCollider>();
            if (null != mc)
            {
                Util.SpecialSubObj = mc.gameObject;
            }
            else if(null != bc)
            {
                Util.SpecialSubObj = bc.gameObject;
            }
        }

        // A non-null result means the entity belongs to a combine, so the limiter goes on the
        // combine object instead of the sub-object.
        combineData = TSingleton<CombineUtil>.Me.Object_to_Combine(Util.SpecialEntity); 
        if(combineData == null)
        {
            extern_force_limit = Util.SpecialSubObj.GetComponent<ExternForceLimitEditorProducts>();
            if (null == extern_force_limit)
            {
                extern_force_limit = Util.SpecialSubObj.AddComponent<ExternForceLimitEditorProducts>();
            }
        }
        else
        {
            combineInForce = combineData.combineObject.GetComponent<CombineInForce>();
            if(combineInForce == null)
            {
                combineInForce = combineData.combineObject.AddComponent<CombineInForce>();
            }
            combineInForce.combine_data = combineData;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        preProjectScreenPoint = Vector2.zero;
        curProjectScreenPoint = Vector2.zero;
        // Only a limiter created or found in OnPointerDown is destroyed; the field is nulled so a
        // later release does nothing.
        if (null != Util.SpecialSubObj && null != extern_force_limit)
        {
            DestroyImmediate(extern_force_limit);
            extern_force_limit = null;
        }

        if(combineInForce != null)
        {
            if(combineInForce.combine_data != null)
            {
                // The combine's data restores its size, centre or direction before its
                // CombineInForce is destroyed.
                combineInForce.combine_data.OrigionSizeOrCenterOrDirect();
            }
            DestroyImmediate(combineInForce);
            combineInForce = null;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        curProjectScreenPoint = eventData.position;
        // Both vectors start at the widget centre, so the angle between them is the sweep of the
        // pointer around the circle.
        Vector2 v1 = preProjectScreenPoint - screen_start_position;
        Vector2 v2 = curProjectScreenPoint - screen_start_position;
        // The sign of the z cross product gives the screen direction: counterclockwise 1,
        // clockwise -1, zero counts as 1.
        int dir = Vector3.Dot(new Vector3(0, 0, 1), Vector3.Cross(v1, v2)) < 0 ? -1 : 1;
        float dragAngle =  Vector3.Angle(v1, v2) * dir;
        if (convertRotate)
        {
            dir = -dir;
        }
        if (angleOnce == 0)
        {
            dragAngle = Vector2.Angle(v1, v2) * dir;
        }
        else
        {
            dragAngle = Vector2.Angle(v1, v2) * dir;
            if (Mathf.Abs(dragAngle) < angleOnce)
            {
                // Returning before preProjectScreenPoint moves keeps the sweep measured from the
                // last applied point: a 10-degree drag does nothing, and once it reaches 16
                // degrees +15 is applied and the anchor jumps to the current point.
                return;
            }
            dragAngle = dragAngle < 0 ? -angleOnce : angleOnce;
        }
        // Steps go to the sub-object's limiter for plain entities and to CombineInForce for
        // combined ones.
        if(combineData == null)
        {
            if (null != extern_force_limit)
            {
                extern_force_limit.AfterRotationResult(dragAngle);
            }
        }
        else{            
            if(combineInForce != null)
            {
                combineInForce.AfterRotationResult(dragAngle);
            }
        }

        dragAngle = 0;
        // The anchor advances only after a step is applied.
        preProjectScreenPoint = curProjectScreenPoint;
    }
}
