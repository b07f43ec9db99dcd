// Stand-in for NGUI's widgets and containers (UIWidget, UILabel, UISprite, UITexture, UIButton, UIGrid, UITable, UIRoot): the state the app sets and reads, no drawing.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public int width = 100;
    public int height = 100;
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UISprite : UIWidget
{
    float m_FillAmount = 1f;

    public float fillAmount
    {
        get { return m_FillAmount; }
        set { m_FillAmount = Mathf.Clamp01(value); }
    }
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
    public Material material;
}

public class UIButton : MonoBehaviour
{
}

public class UIGrid : MonoBehaviour
{
}

public class UITable : MonoBehaviour
{
}

public class UIRoot : MonoBehaviour
{
    public enum Scaling
    {
        Flexible,
        Constrained,
        ConstrainedOnMobiles
    }

    public Scaling scalingStyle = Scaling.Flexible;
}
