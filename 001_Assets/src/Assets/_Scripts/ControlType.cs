// What drives an object's rotation and scaling: the mouse, touches or the VR controller.
public enum ControlType
{
    /// <summary>
    /// Whichever value is used decides which input path rotates and scales the object.
    /// </summary>
    MouseControl,
    TouchControl,
    VrControl,
}
