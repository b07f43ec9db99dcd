// The app's global event bus: handlers registered under a numeric id are called when that id is triggered.
using System;
using System.Collections.Generic;

/// <summary>
/// A handler receives the payload passed to TriggerEvent, which is null when the caller gives none.
/// </summary>
public delegate void UtilEventHandler(object data);

public class UtilGlobalEvent : TSingletonX<UtilGlobalEvent>
{
    public enum EventType
    {
        AlertShow = (int)GloablEvent.Message_Tip,
        RotationAngle = (int)UtilEventID.EntityRotationAngleChange,
        /// <summary>
        /// RotationAngle and AdsorptionObjRotate share 202, so handlers registered for one also run
        /// for the other.
        /// </summary>
        AdsorptionObjRotate = (int)UtilEventID.EntityRotationAngleChange,
        AppSaveEmptyScene = 204,
        UnSelectProductEntity = 220,
        /// <summary>
        /// The members after UnSelectProductEntity count on from 220, so SelectProductEntity is 221
        /// and BuildingUiInVrReShow is 227.
        /// </summary>
        SelectProductEntity,
        ProductMove,
        ProductRotation,
        OpenVrDoor,
        OpenVrSingleEntity,
        CloseVrSingleEntity,
        BuildingUiInVrReShow,
    }

    public enum IntWhat
    {
        TurnBlinds_RealTimeSetAngle = (int)UtilEventID.EntityRotationAngleChange,
    }

    /// <summary>
    /// Handler lists keyed by id. A list stays in the dictionary after its last handler is removed.
    /// </summary>
    private Dictionary<int, List<UtilEventHandler>> m_handlers = new Dictionary<int, List<UtilEventHandler>>();

    public void RegisterEvent(int id, UtilEventHandler handler)
    {
        List<UtilEventHandler> list;
        if (!m_handlers.TryGetValue(id, out list))
        {
            list = new List<UtilEventHandler>();
            m_handlers.Add(id, list);
        }
        // A handler already listed for this id isn't added twice. Delegate equality compares
        // target and method, so the same method on the same object counts as a duplicate.
        if (!list.Contains(handler))
        {
            list.Add(handler);
        }
    }

    public void UnregisterEvent(int id, UtilEventHandler handler)
    {
        List<UtilEventHandler> list;
        if (m_handlers.TryGetValue(id, out list))
        {
            // Removing a handler or id that isn't registered does nothing.
            list.Remove(handler);
        }
    }

    public void TriggerEvent(int id, object data = null)
    {
        List<UtilEventHandler> list;
        if (m_handlers.TryGetValue(id, out list))
        {
            // Iterates over a copy, so handlers can register or unregister during the call. A
            // handler removed mid-trigger still runs this time.
            foreach (UtilEventHandler handler in list.ToArray())
            {
                // An exception thrown by a handler stops the remaining handlers for this trigger.
                handler(data);
            }
        }
    }

    public void TriggerEvent(Enum id, object data = null)
    {
        // Convert.ToInt32 gives the enum's numeric value; for example, GloablEvent.Message_Tip
        // becomes 200.
        TriggerEvent(Convert.ToInt32(id), data);
    }

    public void RegisterEvent(uint id, UtilEventHandler handler)
    {
        // The uint overloads cast unchecked to int, so an id above int.MaxValue wraps to a
        // negative key.
        RegisterEvent((int)id, handler);
    }

    public void UnregisterEvent(uint id, UtilEventHandler handler)
    {
        UnregisterEvent((int)id, handler);
    }

    public void TriggerEvent(uint id, object data = null)
    {
        TriggerEvent((int)id, data);
    }

    public void ClearAllEvent()
    {
        // Drops every handler for every id. Scripts registered earlier must register again to hear
        // events.
        m_handlers.Clear();
    }
}
