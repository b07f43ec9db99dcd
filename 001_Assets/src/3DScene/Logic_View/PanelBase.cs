// The app's panel base: a UI panel under the UI camera, shown and hidden through visible (its GameObject's active state).
using UnityEngine;

public class PanelBase : MonoBehaviour
{
    public bool visible
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }

    public virtual void Awake()
    {
    }

    public virtual void OnEnable()
    {
    }

    public virtual void OnDisable()
    {
    }

    public virtual void OnDestroy()
    {
    }
}
