// A product shown alone in VR: InitData sets it before the VR camera at the distance that frames it.
using UnityEngine;

public class RotateScaleProductInVr : MonoBehaviour
{
    public ControlType ControlType;

    public void InitData(Camera cam, GameObject product, bool useBoundCenter)
    {
        float distance = TbAmConstantData.Tb_FrameCameraOnMeshObject_DistOnly(cam, product.transform, useBoundingCenter: useBoundCenter);
        product.transform.position = cam.transform.position + cam.transform.forward * distance;
    }
}
