// The app's finger registry: how many fingers rest on each touch control, by id (e.g. "JoystickRight").
using System.Collections.Generic;
using UnityEngine;

public class FingerManager : TSingleton<FingerManager>
{
    /// <summary>
    /// Maps each control id to a count. An id whose count drops to 0 is removed, so only ids with
    /// at least one finger stay in the map.
    /// </summary>
    private Dictionary<string, int> m_refCounts = new Dictionary<string, int>();

    public int GetTouchCount()
    {
        return Input.touchCount;
    }

    public int GetFingerRefCount(string fingerId)
    {
        int count;
        return m_refCounts.TryGetValue(fingerId, out count) ? count : 0;
    }

    public bool ExistFingerID(string fingerId)
    {
        return GetFingerRefCount(fingerId) > 0;
    }

    public bool IsShouldRemoveFingerId(string fingerId)
    {
        return !ExistFingerID(fingerId);
    }

    public void AddFingerID(string fingerId)
    {
        // Each call adds one: two AddFingerID("JoystickRight") calls need two RemoveFingerID calls
        // before ExistFingerID turns false.
        m_refCounts[fingerId] = GetFingerRefCount(fingerId) + 1;
    }

    /// <summary>
    /// The count never goes below zero; removing an id that isn't held returns 0 and leaves the map
    /// unchanged.
    /// </summary>
    public int RemoveFingerID(string fingerId)
    {
        int count = GetFingerRefCount(fingerId);
        if (count > 0)
        {
            count--;
        }
        if (count == 0)
        {
            m_refCounts.Remove(fingerId);
        }
        else
        {
            m_refCounts[fingerId] = count;
        }
        return count;
    }

    public void CheckNoFingerID()
    {
        // Clears all counts only when no touch is active and the left mouse button is up, which
        // drops counts left over from releases that were never removed.
        if (Input.touchCount == 0 && !Input.GetMouseButton(0))
        {
            ClearFingerStates();
        }
    }

    public Vector3 CurrentFingerMousePoint(string fingerId)
    {
        // fingerId is not used; every id gets the current mouse position.
        return Input.mousePosition;
    }

    public void ClearFingerStates()
    {
        m_refCounts.Clear();
    }
}
