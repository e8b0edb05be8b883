using UnityEngine;

/// <summary>
/// Keeps objects that are out of play: a pooled object is made inactive and kept under the pool.
/// </summary>
[System.Serializable]
public class ObjectPool : MonoBehaviour
{
	public void PoolObject(GameObject pooled)
	{
		pooled.SetActive(false);
		pooled.transform.parent = transform;
	}
}
