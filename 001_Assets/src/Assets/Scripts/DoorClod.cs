/*
 * Records in curTime when the object is about to render, logs on visibility changes, casts a ray
 * toward the IOCcam instance every frame, and shows or hides whatever denoter object
 * DoorDenoterLogic returns for a hit collider.
 */
using UnityEngine;
using com.welvilin;
public class DoorClod : MonoBehaviour {

    public bool isRendering;
    float lastTime;
    float curtTime;
    Ray r;
    RaycastHit h;
    // Use this for initialization
    void Start () {
		
	}

    void OnWillRenderObject()
    {
        curtTime = Time.time;
    }

    void OnBecameInvisible()
    {
        Debug.LogError("yse");
    }

    void OnBecameVisible()
    {
        Debug.LogError("no"); 
    }

   void Update()
   {
       // The ray runs from this object toward the IOCcam instance's transform and is limited to
       // its viewDistance.
       r = new Ray(transform.position, SingletonMonoBehaviour<IOCcam>.Instance.transform.position - transform.position);
       if (Physics.Raycast(r, out h, SingletonMonoBehaviour<IOCcam>.Instance.viewDistance) )
       {
           if(h.transform.tag != SingletonMonoBehaviour<IOCcam>.Instance.tag)
           {
               return;
           }
       }
   }

   public void ShowUI(RaycastHit h)
   {
       if (DoorDenoterLogic.Me != null)
       {
           // Nothing is shown when DoorDenoterLogic is absent or returns null; CloseUI mirrors
           // this with SetActive(false).
           GameObject tmp = DoorDenoterLogic.Me.GetShowDenoter(h.collider.gameObject);
           if (null != tmp)  tmp.SetActive(true);
       }
   }
   public  void CloseUI(RaycastHit h)
   {
       if (DoorDenoterLogic.Me != null)
       {
           GameObject tmp = DoorDenoterLogic.Me.GetShowDenoter(h.collider.gameObject);
           if (null != tmp) tmp.SetActive(false);
       }
   }
}
