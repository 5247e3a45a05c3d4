/*
 * Tags a pooled object with the first pool it is given, and later calls cannot change it. Destroy
 * returns the object to that pool instead of destroying it.
 */
using UnityEngine;

public class ObjectPoolInstance : MonoBehaviour {
	
	ObjectPool _objectPool = null;
	
	public ObjectPool pool { get { return _objectPool; } }
	
	public void Spawn(ObjectPool p) {
		if(p != _objectPool && _objectPool != null)
			return;
			
		_objectPool = p;
	}
	
	public void Destroy() {
		_objectPool.Destroy(gameObject);
	}
}
