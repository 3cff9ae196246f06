// Stand-in for the MouseLook script of Unity's standard assets, as the excavator's joints use it:
// each frame the joint's local angle about x is its starting angle plus rotationY.
using UnityEngine;

public class MouseLook : MonoBehaviour {
	public float rotationY;
	Vector3 startAngles;
	void Start () {
		startAngles = transform.localEulerAngles;
	}
	void Update () {
		transform.localEulerAngles = new Vector3(startAngles.x + rotationY, startAngles.y, startAngles.z);
	}
}
