/*
 * Scene component exposing OpenShareP, a share entry point taking a share type and an ID.
 */
using UnityEngine;
using Oblavel;

public class ShareManager : MonoBehaviour
{
    public void OpenShareP(ShareType shareType, string ID)
    {

    }
}
