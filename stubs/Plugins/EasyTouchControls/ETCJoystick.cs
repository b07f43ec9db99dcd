// Stand-in for EasyTouch Controls' joystick: axis values the app reads, set by the Player/tests.
using UnityEngine;

public class ETCAxis
{
    public float axisValue;
}

public class ETCJoystick : MonoBehaviour
{
    public ETCAxis axisX = new ETCAxis();
    public ETCAxis axisY = new ETCAxis();
}
