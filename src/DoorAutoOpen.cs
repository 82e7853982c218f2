using UnityEngine;

[RequireComponent(typeof(SphereCollider))]//测试类型  使用范围碰撞体，半径可以修改
//这是一个门自动打开的脚本练习文件

public class DoorAutoOpen : MonoBehaviour {
	bool needOpen = false;//开启碰撞困扰门
	public float iii=1.0f;
	// Use this for initialization
	void Start () {
		collider.isTrigger=true;//门要开启trigger
		// The one-degree turn moves yaw just below 360, so the closing branch stops near 355
		// instead of wrapping past zero.
		transform.Rotate (0, -1, 0);
	}
	
	// Update is called once per frame
	void Update () {
	
		if(needOpen )
		{
			//开门部分
			if(transform.eulerAngles.y>270)
			{
				// At 100 degrees per second the door stops just past 270.
				transform.Rotate (0,-Time.deltaTime*100,0 );
			}
		}
		else
		{			
			//关门部分
			if(transform.eulerAngles.y<355)
			{
				transform.Rotate (0,Time.deltaTime*100,0 );
			}
		}
	}
	void OnTriggerEnter(Collider col){
		if(col.GetComponent<CharacterController>()){//通用只有player有人物控制器cc
			Debug.Log("open Door");
		}
		// Any collider opens or closes the door; the controller check only chooses whether to log.
		needOpen=true;
	}
	void  OnTriggerExit(Collider col){
				if(col.GetComponent<CharacterController>()){
						Debug.Log("close Door");
				}
				needOpen=false;
		
		}
}
