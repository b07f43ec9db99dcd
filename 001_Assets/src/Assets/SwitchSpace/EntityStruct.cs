/*
 * Component attaching one free text string to a GameObject, empty by default.
 */
using UnityEngine;

public class EntityStruct : MonoBehaviour
{
    public string text = string.Empty;
}
