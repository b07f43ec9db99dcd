/*
 * Creates a 0.8-scale quad named "Quad" at start and destroys its MeshRenderer, so the quad exists
 * in the scene but is not drawn.
 */
using UnityEngine;

public class RoadDirection : MonoBehaviour {
	private GameObject quad;
	// Use this for initialization
	void Start () {
		quad = GameObject.CreatePrimitive(PrimitiveType.Quad);
		quad.name = "Quad";
		quad.transform.localScale = new Vector3(0.8f, 0.8f, 1);
		MeshRenderer meshrender = quad.GetComponent<MeshRenderer> ();
		if (null != meshrender) {
			DestroyImmediate(meshrender);	
		}
	}

}
