using UnityEngine;

public class MoveSpeed : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKey(KeyCode.LeftShift))
		{
			// The shift key sets speed every frame, so releasing it drops back to 5.
			transform.GetComponent<NavMeshAgent>().speed=10f;
		}else
		{
			transform.GetComponent<NavMeshAgent>().speed=5f;
		}
	}
}
