/*
 * Publishes the most recently awakened instance through the static _instance field.
 */
using UnityEngine;

public class PersonalIndentManager : MonoBehaviour {
    public static PersonalIndentManager _instance;
    void Awake()
    {
        _instance = this;
    }
    void Start () {
	
	}
	
	void Update () {
	
	}
}
