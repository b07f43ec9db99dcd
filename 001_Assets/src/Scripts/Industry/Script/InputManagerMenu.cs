/*
 * Polls the cross-platform VR buttons each frame and routes them to the first menu
 * (MenuController) or the goods menu (SecondUiController). The static SecondUiController.show_flag
 * and VrUiEvent.instance.firstMenuOpen decide which menu gets the input. Each button is tested
 * with GetButton first, so the else-if GetButtonUp branch runs only on a frame when the button is
 * no longer held; most menu actions fire there, on release. MENU and CENTER only log. VrUiEvent
 * enables this component when the first menu opens and disables it when the menu closes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using MojingSample.CrossPlatformInput;

public class InputManagerMenu : MonoBehaviour {

    /// <summary>
    /// Optional: each use of this field checks it for null, so first-menu actions are skipped when
    /// it is unassigned.
    /// </summary>
    public MenuController menu_controller;

    public SecondUiController secondUi_controller;

    private void Update()
    {
        //OK
        if (CrossPlatformInputManager.GetButtonDown("OK"))
        {
            Debug.Log("OK-----GetButtonDown");
        }
        if (CrossPlatformInputManager.GetButton("OK"))
        {
            Debug.Log("OK-----GetButton");
        }
        else if (CrossPlatformInputManager.GetButtonUp("OK") || CrossPlatformInputManager.GetButtonUp("Submit"))
        {
            //Button
            if (menu_controller != null && VrUiEvent.instance.firstMenuOpen && !SecondUiController.show_flag)
            {
                menu_controller.PressCurrent();
            }
            //SecondMenu
            if (secondUi_controller != null && SecondUiController.show_flag)
            {
                secondUi_controller.PressCurrent();
            }
        }
        //C
        if (CrossPlatformInputManager.GetButtonDown("C"))
        {
            //Return Scene 
            if (UtilParam.Me.VrMode && null != VrController.Me)
            {
                if (VrUiEvent.instance.firstMenuOpen && !SecondUiController.show_flag && !VrController.Me.MonomerShow)
                {
                    VrUiEvent.instance.HideFirstMenu();
                    VrController.Me.Return3DScene();
                }
            }
            //Hide SecondMenu
            if (VrUiEvent.instance.firstMenuOpen && SecondUiController.show_flag)
            {
                VrUiEvent.instance.ReturnFirstMenu();
            }
            // While the single-object view is showing, C clears the detail board through the
            // global event and then closes the menu.
            if (VrUiEvent.instance.firstMenuOpen && VrController.Me.MonomerShow)
            {
                TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(EUTBToEntityGlobalEvent.eUTBToEntityGlobalEvent_DetailEventBox_ClearBoard, null);

                VrUiEvent.instance.HideFirstMenu();
            }
        }
        if (CrossPlatformInputManager.GetButton("C"))
        {
            Debug.Log("C-----GetButton");
        }
        else if (CrossPlatformInputManager.GetButtonUp("C"))
        {
        }
        //MENU
          if (CrossPlatformInputManager.GetButtonDown("MENU"))
        {
            Debug.Log("MENU-----GetButtonDown");
        }
        if (CrossPlatformInputManager.GetButton("MENU"))
        {
            Debug.Log("MENU-----GetButton");
        }
        else if (CrossPlatformInputManager.GetButtonUp("MENU"))
        {
            Debug.Log("MENU-----GetButtonUp");
        }
        //UP
        if (CrossPlatformInputManager.GetButton("UP"))
        {
            Debug.Log("UP-----GetButton");
        }
        else if (CrossPlatformInputManager.GetButtonUp("UP"))
        {
            //UP FirstMenu
            if (menu_controller != null && VrUiEvent.instance.firstMenuOpen && !SecondUiController.show_flag)
            {
                menu_controller.HoverPrev();
            }
            //UP SecondMenu
            else if (secondUi_controller != null && SecondUiController.show_flag)
            {
                secondUi_controller.HoverPrev();
            }
        }
        //Down
        if (CrossPlatformInputManager.GetButton("DOWN"))
        {
            Debug.Log("DOWN-----GetButton");
        }
        else if (CrossPlatformInputManager.GetButtonUp("DOWN"))
        {
            //Down FirstMenu
            if (menu_controller != null && VrUiEvent.instance.firstMenuOpen && !SecondUiController.show_flag)
            {
                menu_controller.HoverNext();
            }
            //Down SecondMenu
            else if (secondUi_controller != null && SecondUiController.show_flag)
            {
                secondUi_controller.HoverNext();
            }
        }

        //LEFT
        if (CrossPlatformInputManager.GetButton("LEFT"))
        {
            Debug.Log("LEFT-----GetButton");
        }
        else if (CrossPlatformInputManager.GetButtonUp("LEFT"))
        {
            //Hide SecondMenu
            if (!VrUiEvent.instance.LoadObjStyle)
            {
                if (MenuController.buttonCurIndex == 1)
                {
                    VrUiEvent.instance.ReturnFirstMenu();
                }
            }
        }
        //Right
        if (CrossPlatformInputManager.GetButton("RIGHT"))
        {
            Debug.Log("RIGHT-----GetButton");
        }
        else if (CrossPlatformInputManager.GetButtonUp("RIGHT"))
        {
            if (!VrUiEvent.instance.LoadObjStyle)
            {
                if (MenuController.buttonCurIndex == 1)
                {
                    secondUi_controller.Show();
                    SecondUiController.show_flag = true;
                    secondUi_controller.HoverNext();
                }
            }
        }
        if (CrossPlatformInputManager.GetButton("CENTER"))
        {
            Debug.Log("CENTER-----GetButton");
        }
        else if (CrossPlatformInputManager.GetButtonUp("CENTER"))
        {
            Debug.Log("CENTER-----GetButtonUp");
        }
       
    }
}
