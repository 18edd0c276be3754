using UnityEngine;

public class UIRotator : MonoBehaviour {
    public float roundsPerSecond = 1f;

	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
        transform.localEulerAngles = Vector3.forward * Time.time * -360 * roundsPerSecond;
    }
}
