/*
 * Returns the object to the Manager's ObjectPool timeOut seconds after each enable, first
 * detaching its children if detachChildren is set.
 */
using UnityEngine;

[System.Serializable]
public class TimedObjectPooler : MonoBehaviour {
	public float timeOut=1;
	// detach all children in the hierarchy before pooling?
	public bool detachChildren = false;

	public void OnEnable () {
	  	Invoke ("PoolNow", timeOut);
	}
	
	public void PoolNow () {
	  	ObjectPool scr = GameObject.FindWithTag("Manager").GetComponent(typeof(ObjectPool)) as ObjectPool;
		if(detachChildren) {
			transform.DetachChildren();
		}
		scr.PoolObject(gameObject);
	}
}
