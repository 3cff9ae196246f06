using UnityEngine;

public class rotatingCam : MonoBehaviour {

	public float speed;
	private GameObject player;
	private bool rotating = true;
	
	void Start () {
		player = GameObject.FindGameObjectWithTag("Player");
	}
	
	// Update is called once per frame
	void Update () {
		//turn around the excavator while no control is used
		if(rotating){
			transform.RotateAround(player.transform.position, Vector3.up, speed*Time.deltaTime);
		}
	}
	void activate(){
		rotating=true;
	}
	void deactivate(){
		rotating=false;
	}
}
