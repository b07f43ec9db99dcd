// Stand-in for the Highlighting System's HighlightableObject: the flashing state is kept, nothing is drawn.
using UnityEngine;

public class HighlightableObject : MonoBehaviour
{
    bool m_Flashing;

    public void FlashingOn(Color color1, Color color2, float freq)
    {
        m_Flashing = true;
    }

    public void FlashingOff()
    {
        m_Flashing = false;
    }
}
