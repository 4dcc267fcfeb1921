using UnityEngine;
using System.Collections.Generic;

public class ObjectPool : MonoBehaviour
{
	private GameObject		prefab;

	private Queue<GameObject>	pool;

    public GameObject Prefab
    {
        get { return prefab; }
        set { prefab = value; }
    }

    public int Count
    {
        get { return pool.Count; }
    }

	public void Awake ()
	{
		pool = new Queue<GameObject>();
	}

	public GameObject Instantiate (Vector3 position, Quaternion rotation)
	{
		// No object
	    GameObject obj;
	    // An empty pool creates a fresh object. It only joins the pool once passed to Recycle.
	    if (pool.Count < 1)
	    {
		    obj = Object.Instantiate(prefab, position, rotation) as GameObject;
            return obj;
	    }
	        
	    obj = pool.Dequeue();
        // Detaches it from the pool object it was parked under.
        obj.transform.parent = null;

	    obj.transform.position = position;
	    obj.transform.rotation = rotation;

	    // Make it visible.
	    obj.SetActiveRecursively(true);

	    // Tell it to reset [ie; if it's a particle emitter]
	    obj.SendMessage("Start", SendMessageOptions.DontRequireReceiver);

	    return obj;
	}

	public void Recycle (GameObject obj)
	{
		// Make sure can't see it
        obj.active = false;
        

		// Recycles the object
        obj.transform.parent = this.gameObject.transform;
        
		// Objects come back out in the order they were recycled. Recycling one twice queues it
		// twice.
		pool.Enqueue(obj);
	}
}
