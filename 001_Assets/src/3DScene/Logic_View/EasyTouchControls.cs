// The touch-controls panel (the walk and look joysticks under the UI camera).
public class EasyTouchControls : PanelBase
{
    public static EasyTouchControls Me;

    public override void Awake()
    {
        Me = this;
    }

    public override void OnDestroy()
    {
        if (Me == this)
        {
            Me = null;
        }
    }
}
