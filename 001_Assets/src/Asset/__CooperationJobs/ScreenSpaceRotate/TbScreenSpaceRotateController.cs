/*
 * Turns a transform around a given axis through its own position by following the finger's angle
 * around the object on screen. Callers must call Tb_ScreenSpaceRotate_OnStart at finger down, then
 * Tb_ScreenSpaceRotate for each move, then Tb_ScreenSpaceRotate_OnExit. The object's screen point
 * is captured only at start and stays the pivot until the next start.
 */
using UnityEngine;
public class TbScreenSpaceRotateController
{
    private Transform _objToRotate;
    private Vector3 _rotateAroundAxis;
    private Vector3 _initScreenDir_Vec3;
    private Vector2 _lastScreenDir;
    private Vector2 _objScreenPos_Origin;
    private Camera _whichCam;

    private bool _canUpdate;

    public bool IsEnable;

    public TbScreenSpaceRotateController()
    {
        _objToRotate = null;
        _canUpdate = false;
        IsEnable = true;
    }

    public void Tb_ScreenSpaceRotate_OnStart(Transform objToRotate, Vector3 rotateAroundAxis,Vector2 fingerScreenPos,Camera whichCam)
    {
        if(!IsEnable) return;

        _whichCam = whichCam;

        _objToRotate = objToRotate;
        _rotateAroundAxis = rotateAroundAxis;

        _objScreenPos_Origin = _whichCam.WorldToScreenPoint(objToRotate.position);

        _lastScreenDir = (fingerScreenPos - _objScreenPos_Origin).normalized;
        _initScreenDir_Vec3 = _lastScreenDir;

        _canUpdate = true;
    }

    public void Tb_ScreenSpaceRotate(Vector2 fingerScreenPos)
    {
        if(_objToRotate == null || !_canUpdate || !IsEnable) return;

        Vector2 curObjScreenDir = (fingerScreenPos - _objScreenPos_Origin).normalized;
        Vector3 curObjScreenDir_Vec3 = curObjScreenDir;

        // The z of the cross product gives the turn direction. For a last direction (1,0) and a
        // current one (0,1), z is +1, so the unsigned 90 from Vector2.Angle becomes +90. A z of 0
        // gives sign 1.
        Vector3 cross = Vector3.Cross(_initScreenDir_Vec3,curObjScreenDir_Vec3);
        float cross_sign = Mathf.Sign(cross.z);

        float deltaAngle = Vector2.Angle(_lastScreenDir,curObjScreenDir) * cross_sign;
        _objToRotate.RotateAround(_objToRotate.position,_rotateAroundAxis,deltaAngle);

        // Each move is measured from the previous finger direction, so rotation builds up in small
        // steps rather than from the start point.
        _lastScreenDir = curObjScreenDir;
        _initScreenDir_Vec3 = _lastScreenDir;
    }

    public void  Tb_ScreenSpaceRotate_OnExit()
    {
        _canUpdate = false;

        _objToRotate = null;
    }
}
