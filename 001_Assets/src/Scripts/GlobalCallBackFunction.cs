/*
 * Exposes one static PreDestroyEntityCallBack slot that any code can set or read.
 */
using UnityEngine;

public class GlobalCallBackFunction
{ 
    public static PreDestroyEntityCallBack preDestroyCB;
}
