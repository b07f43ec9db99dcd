/*
 * Component giving a GameObject a string ID, empty until assigned.
 */
using UnityEngine;

public class EntityID : MonoBehaviour
{
    public string ID = string.Empty;
}
