/*
 * Shows a short text tip in front of the VR camera when the global VrTipMessage event fires, then
 * hides it after 2.5 seconds. Registration happens in Start and removal in OnDestroy rather than
 * OnEnable/OnDisable, so the handler stays registered while the object is hidden and can
 * reactivate it.
 */
using UnityEngine;
using UnityEngine.UI;

public class VrTipMessage : MonoBehaviour
{
    void Start ()
    {
        if(UtilGlobalEvent.Me != null)
        {
            UtilGlobalEvent.Me.RegisterEvent((ushort)(EventGlobalId.VrTipMessage), TipMessage);
        }
    }
    
    void OnDestroy()
    {
        if (UtilGlobalEvent.Me != null)
        {
            UtilGlobalEvent.Me.UnregisterEvent((ushort)(EventGlobalId.VrTipMessage), TipMessage);
        }
    }

    public void TipMessage(object obj)
    {
        // A non-string payload gives null, which clears the text.
        string message = obj as string;
        // Copies only the camera parent's yaw, so the tip stays upright and 1.2 units ahead along
        // that parent's local forward.
        base.gameObject.transform.localEulerAngles = new Vector3(0.0f, VrController.Me.CenterCamera.transform.parent.localEulerAngles.y, 0.0f);
        base.gameObject.transform.position = VrController.Me.CenterCamera.transform.parent.TransformPoint(new Vector3(0, 0, 1)*1.2f);
        base.gameObject.SetActive(true);
        TextMesh tipMessageText = base.gameObject.GetComponent<TextMesh>();

        if(UtilGlobalTimer.Me != null)
        {
            // Cancels any pending hide first, so a tip arriving during another one restarts the
            // full 2.5-second countdown.
            UtilGlobalTimer.Me.RemoveTimer(relax_time);
        }

        if(null != tipMessageText)
        {
            tipMessageText.text = message;
            if (UtilGlobalTimer.Me != null)
            {
                UtilGlobalTimer.Me.AddOnceTimer(2.5f, relax_time);
            }
        }
    }

    public void relax_time()
    {
        base.gameObject.SetActive(false);
        TextMesh tipMessageText = base.gameObject.GetComponent<TextMesh>();
        if(null != tipMessageText)
        {
            tipMessageText.text=string.Empty;
        }
    }
}
