/*
 * Gives each eye its own copy of the centre-cross canvas and lets number-pad keys drive its
 * animator. Awake clones the left-eye cross, parents the clone under this object and points its
 * Canvas at the right VR camera. Update maps keypad keys 2 to 5 to the "FucusConvert" integer
 * values 1, 0, 2 and 3 on the left cross's Animator.
 */
using UnityEngine;

public class CameraEffect : MonoBehaviour
{
    Animator ani = null;
    void Awake () {
        GameObject leftCross = CoreUtility.findGameObject(this.gameObject, "LeftCameraCrossEffect");
        if(null != leftCross)
        {
            GameObject rightCross = GameObject.Instantiate(leftCross) as GameObject;
            if(null != rightCross)
            {
                // SetParent keeps the clone's world position, so it sits where the left cross is.
                rightCross.transform.SetParent(this.transform);
                Canvas canvas = rightCross.GetComponent<Canvas>();
                if(null != canvas)
                {
                    GameObject rightObject = CoreUtility.findGameObject(Util.MainRootObj.gameObject, "MojingRoot/MojingMain/MojingVrHead/VR Camera Right");
                    if(null != rightObject)
                    {
                        canvas.worldCamera = rightObject.GetComponent<Camera>();
                    }
                }
            }
        }  
	}
	
	void Start () {
	
	}

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Keypad2))
        {
            Debug.LogErrorFormat("KeyCode.Keypad2");

            GameObject leftCross = CoreUtility.findGameObject(this.gameObject, "LeftCameraCrossEffect");
            if (null != leftCross)
            {
                // Only Keypad2 fetches the Animator, so keys 3 to 5 do nothing until Keypad2 has
                // been pressed once.
                ani = leftCross.GetComponent<Animator>();
                if(null != ani)
                {
                    Debug.LogErrorFormat("null != ani");
                }
            }

            if(null != ani)
            {
                // Only the left cross's Animator is driven; the clone made in Awake is not touched
                // here.
                ani.SetInteger("FucusConvert", 1);
            }
        }
        if (Input.GetKeyDown(KeyCode.Keypad3))
        {
            Debug.LogErrorFormat("KeyCode.Keypad3");
            if (null != ani)
            {
                ani.SetInteger("FucusConvert", 0);
            }
        }
        if (Input.GetKeyDown(KeyCode.Keypad4))
        {
            Debug.LogErrorFormat("KeyCode.Keypad4");
            if (null != ani)
            {
                ani.SetInteger("FucusConvert", 2);
            }
        }
        if (Input.GetKeyDown(KeyCode.Keypad5))
        {
            Debug.LogErrorFormat("KeyCode.Keypad5");
            if (null != ani)
            {
                ani.SetInteger("FucusConvert", 3);
            }
        }
    }
}
