/*
 * Declares a MonoBehaviour whose Start and Update bodies are both empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class DefineVrOr3D : MonoBehaviour
{
	void Start ()
    {
	
	}
	
	void Update ()
    {
	
    }
}
