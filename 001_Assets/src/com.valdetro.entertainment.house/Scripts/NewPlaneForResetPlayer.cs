/*
 * Reacts when an object named Player or occ enters this plane: it reports an error event and sends
 * the player back to the space for the current channel. After more than three entries the trigger
 * turns solid; ResetNewPlaneStates makes it a trigger again and clears the count.
 */
using UnityEngine;

public class NewPlaneForResetPlayer : MonoBehaviour
{
    private int count = 0;
    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.name == "Player" || col.gameObject.name == "occ")
        {
            count++;
            if (count > 3)
            {
                if (TSingletonX<UtilGlobalEvent>.Me != null)
                {
                    TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(RecordInfoCode.Error, string.Format("检测到木有设置地板碰撞器"));
                }
                BoxCollider boxCollider = gameObject.GetComponent<BoxCollider>();
                if (null != boxCollider)
                {
                    boxCollider.isTrigger = false;
                }
            }
            else
            {
                if (TSingletonX<UtilGlobalEvent>.Me != null)
                {
                    TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(RecordInfoCode.Error, string.Format("检测角色穿过地板碰撞器"));
                }
            }
            // Each entry restarts a 10-second timer, so count returns to 0 only after 10 seconds
            // with no entries; for example, a fourth entry within 10 s of the third makes the
            // collider solid.
            if (TSingletonX<UtilGlobalTimer>.Me != null)
            {
                TSingletonX<UtilGlobalTimer>.Me.RemoveTimer(Timeout);
                TSingletonX<UtilGlobalTimer>.Me.AddOnceTimer(10f, Timeout);
            }
            if (null != LoadingPanel.Me)
            {
                LoadingPanel.Me.QuickGoSpaceFromChannel(TSingleton<UtilParam>.Me.channel);
            }
        }
    }

    void Timeout()
    {
        count = 0;
    }

    public void ResetNewPlaneStates()
    {
        BoxCollider boxCollider = gameObject.GetComponent<BoxCollider>();
        if (null != boxCollider)
        {
            boxCollider.isTrigger = true;
        }
        count = 0;
    }
}
