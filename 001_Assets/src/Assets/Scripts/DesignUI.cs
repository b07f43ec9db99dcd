/*
 * A panel that publishes itself through the static Me while alive and asks the server bridge to
 * load the scene whose id is held in the static ID field.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Common.Config;
using Common.Enums;
using Oblavel;
using Oblavel.Design;
using com.welvilin;

public class DesignUI : PanelBase
{

    public static DesignUI Me;
    public static String ID = string.Empty;
    public override void OnDestroy()
    {
        // Cleared so the static reference does not point at a destroyed panel.
        Me = null;
        base.OnDestroy();
    }

    public override void OnEnable()
    {
        base.OnEnable();
    }

    public override void Awake()
    {
        Me = this;

    }

    public void LoadScene()
    {
        
        // Opens the scene identified by ID as editable, in the design-set start mode.
        TbServerBridge.Singleton.TbCommand_To_Load_Scene(ID, Start3DSceneOption.Start_DesignSet, EditOption.CanEdit, 0,false);
    }

    public void TestScene()
    {
    }

    public void LoadBrandSubScene()
    {
    }

}
