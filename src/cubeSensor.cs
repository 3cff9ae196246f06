/*
 * Counts cubes resting inside a Finish trigger. Entering raises count and sends incCubes to the
 * object tagged MainCamera, and leaving lowers count and sends decCubes.
 */
using UnityEngine;

public class cubeSensor : MonoBehaviour {

	public int count;
	public GameObject mainCam;
	// Use this for initialization
	void Start () {
		
		mainCam=GameObject.FindGameObjectWithTag("MainCamera");
	}
	
	void FixedUpdate () {
		
	}
	void OnCollisionEnter(Collision other) {
		
		Debug.Log(other.gameObject.tag);
		
		
	}
	
	void OnTriggerEnter(Collider other) {
		
		Debug.Log(other.gameObject.tag);
		if(other.gameObject.tag=="Finish"){
			
			count++;
			mainCam.SendMessage("incCubes");
		}
	}
	void OnTriggerExit(Collider other) {
		if(other.gameObject.tag=="Finish"){
			
			count--;
			mainCam.SendMessage("decCubes");
		}
	}
}
