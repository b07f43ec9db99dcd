/*
 * Panel that stores itself in the static Me during Awake so other components can reach its
 * GameObject; Me stays null until Awake runs, and a later instance replaces it.
 */
using UnityEngine;

public class AddEntity : PanelBase
{
    private static AddEntity ms_instance = null;
    public static AddEntity Me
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
    public void Start()
    {
    }
    public override void OnEnable()
    {
    }
    public override void OnDisable()
    {
    }
    public void InitCatData()
    {
    }
}
