using UnityEngine;

/// <summary>
/// Start and Update are empty; this component holds no logic.
/// </summary>
public class Loading : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
