// The reflection-probe factory: one probe point per room (at the centre of the room's floor, by the floor's tag) and one that follows the product shown alone.
using System.Collections.Generic;
using com.welvilin;
using UnityEngine;

/// <summary>
/// Room probes are kept by floor tag, and there is one product probe. All of them are plain
/// GameObjects parented under this object, so destroying this object removes them too.
/// </summary>
public class ReflectFatory : SingletonSpawningMonoBehaviour<ReflectFatory>
{
    /// <summary>
    /// World units above the floor bounds centre; a floor centred at y=0 gets its probe at y=1.5.
    /// </summary>
    private const float ProbeHeight = 1.5f;

    private Dictionary<string, Transform> m_roomProbes = new Dictionary<string, Transform>();
    private Transform m_productProbe;

    /// <summary>
    /// Creates the probe lazily. resetPosition calls this, so the product probe exists even if init
    /// was never called.
    /// </summary>
    public void init()
    {
        if (null == m_productProbe)
        {
            m_productProbe = new GameObject("ProductProbe").transform;
            m_productProbe.SetParent(transform, false);
        }
    }

    public void CreateReflectionPros()
    {
        // Clearing first makes repeated calls rebuild the probes instead of piling new ones next
        // to the old.
        ClearRoomProbes();
        if (null == Util.SceneRoot)
        {
            return;
        }
        int floorLayer = LayerMask.NameToLayer("Floor");
        foreach (Collider floor in Util.SceneRoot.GetComponentsInChildren<Collider>())
        {
            string room = floor.gameObject.tag;
            // Only the first Floor-layer collider per tag makes a probe. A room split over two
            // floor colliders gets its probe over the first one found, not over their combined
            // centre.
            if (floor.gameObject.layer != floorLayer || room == "Untagged" || m_roomProbes.ContainsKey(room))
            {
                continue;
            }
            Transform probe = new GameObject("Probe_" + room).transform;
            probe.SetParent(transform, false);
            probe.position = floor.bounds.center + Vector3.up * ProbeHeight;
            m_roomProbes.Add(room, probe);
        }
    }

    public Transform GetReflectionProTransform(string room)
    {
        Transform probe;
        // Returns null for a room without a probe, including every room before
        // CreateReflectionPros has run.
        return m_roomProbes.TryGetValue(room, out probe) ? probe : null;
    }

    public void resetPosition(Vector3 position)
    {
        init();
        m_productProbe.position = position;
    }

    public void selectionItem(Transform item)
    {
        resetPosition(item.position);
    }

    public void Dispose()
    {
        ClearRoomProbes();
        if (null != m_productProbe)
        {
            Destroy(m_productProbe.gameObject);
            m_productProbe = null;
        }
    }

    private void ClearRoomProbes()
    {
        foreach (Transform probe in m_roomProbes.Values)
        {
            // This skips probes already destroyed elsewhere, because Unity's null comparison is
            // true for destroyed objects.
            if (null != probe)
            {
                Destroy(probe.gameObject);
            }
        }
        m_roomProbes.Clear();
    }
}
