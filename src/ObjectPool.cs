/*
 * Recycles a fixed set of GameObjects between two arrays of equal size. Each array is packed from
 * index 0, with nulls trailing. Spawn moves the first inactive object to the end of the active
 * array. When the active array is full, it reuses the oldest active object, unless protection is
 * on, in which case it returns null. Kill moves objects back to the inactive array under the
 * parent transform. allObjects keeps every object for KillAll and Destroy.
 */
using UnityEngine;

[System.Serializable]
public class ObjectPool {
	
	bool activeProtection;
	Transform transformParent;
	
	public GameObject[] activeObjects = new GameObject[0];
	public GameObject[] inactiveObjects = new GameObject[0];
	public GameObject[] allObjects = new GameObject[0];

	public ObjectPool()
	{
		activeProtection = false;
	}
	
	public ObjectPool(bool protect, Transform t) {
		transformParent = t;
		activeProtection = protect;
		
		int max = 0;
		// Counting the children first sizes both arrays, so each child fills the next free slot
		// without shifting.
		foreach(Transform child in t)
		{
			max++;
		}
		
		activeObjects = new GameObject[max];
		inactiveObjects = new GameObject[max];
		
		int c = 0;
		foreach(Transform child in t)
		{
			child.gameObject.SetActive(false);
			ArrayAddAt("inactive", child.gameObject, c);
			c++;
		}
		
		allObjects = new GameObject[inactiveObjects.Length];
		for(int i = 0; i < inactiveObjects.Length; i++) {
			allObjects[i] = inactiveObjects[i];
		}
	}

	public ObjectPool(bool protect, GameObject obj, Transform t, int max) {
		transformParent = t;
		activeProtection = protect;
		
		activeObjects = new GameObject[max];
		inactiveObjects = new GameObject[max];
		
		for(int i = 0; i < max; i++) {
			GameObject newObj = MonoBehaviour.Instantiate(obj, t.position, t.rotation);
			newObj.SetActive(false);
			ArrayAddAt("inactive", newObj, i);
			newObj.transform.parent = transformParent;
		}
		
		allObjects = new GameObject[inactiveObjects.Length];
		for(int i = 0; i < inactiveObjects.Length; i++) {
			allObjects[i] = inactiveObjects[i];
		}
	}

	
	public GameObject Spawn(Vector3 pos, Quaternion rot)
	{
		return SpawnAction(pos, rot, false);
	}
	
	public GameObject Spawn(Vector3 pos, Quaternion rot, bool randomize)
	{	
		return SpawnAction(pos, rot, randomize);
	}
	
	public GameObject SpawnAction(Vector3 pos, Quaternion rot, bool randomize)
	{	
		GameObject activeObj = null;
		int lastActiveIndex = GetLastActive();
		
		// Example with four slots and protection on: when lastActiveIndex is 3, nothing spawns and
		// null is returned.
		if(!activeProtection || lastActiveIndex < activeObjects.Length - 1)
		{
			
			// With the active array full and no protection, the oldest object at index 0 is moved
			// to the end and reused.
			if(lastActiveIndex == activeObjects.Length - 1)
			{
				activeObj = Reuse();
			}
			else
			{
				activeObj = ActivateTransfer(randomize);
			}
			
		}
		
		if(activeObj != null)
		{
		
			// Spawned objects leave the pool parent, and only non-kinematic bodies have their
			// velocity cleared.
			activeObj.transform.parent = null;
			activeObj.transform.position = pos;
			activeObj.transform.rotation = rot;
			
			if(activeObj.GetComponent<Rigidbody>() && !activeObj.GetComponent<Rigidbody>().isKinematic)
			{
				activeObj.GetComponent<Rigidbody>().velocity = Vector3.zero;
				activeObj.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
			}
			
		}
		
		return activeObj;
	}	
	
	
	/// <summary>
	/// Returns true when no inactive object remains, which means every pooled object is in use.
	/// </summary>
	public bool IsEmpty()
	{
		bool ret = true;
		
		for(int i = 0; i < inactiveObjects.Length; i++)
		{
			if(inactiveObjects[i]) {
				ret = false;
				break;
			}
		}
		
		return ret;
	}
	
	public void Destroy()
	{
		for(int i = 0; i < allObjects.Length; i++) {
			MonoBehaviour.Destroy(allObjects[i]);
		}
	}
	
	public void Destroy(GameObject obj)
	{
		// Kill keeps both arrays packed and at their full length.
		Kill(obj);
	}
	
	/// <summary>
	/// Returns the oldest active object at index 0 to the pool, resetting its local position and
	/// rotation.
	/// </summary>
	public void Kill()
	{
		int lastActiveIndex = GetLastActive();
		if(lastActiveIndex >= 0) {
			DeactivateTransfer(true);
		}
	}
	
	/// <summary>
	/// Rebuilds the inactive array in allObjects order, with no transform reset.
	/// </summary>
	public void KillAll()
	{
		for(int i = 0; i < allObjects.Length; i++)
		{
			allObjects[i].transform.parent = transformParent;
			allObjects[i].SetActive(false);
			inactiveObjects[i] = allObjects[i];
			activeObjects[i] = null;
		}
	}
	
	/// <summary>
	/// Removes obj from the middle of the active array by shifting later entries down one slot,
	/// then appends obj after the last inactive object. Its position is left as it was.
	/// </summary>
	public void Kill(GameObject obj)
	{
		int actualIndex = -1;
		for(int i = 0; i < activeObjects.Length; i++)
		{
			if(activeObjects[i] == obj) {
				actualIndex = i;
				break;
			}
		}
		
		if(actualIndex >= 0)
		{
			GameObject objS = activeObjects[actualIndex];
			objS.SetActive(false);
			objS.transform.parent = transformParent;
			
			int lastActiveIndex = GetLastActive();
			for(int i = actualIndex; i < activeObjects.Length - 1; i++) {
				if(activeObjects[i] == null)
					break;
				activeObjects[i] = activeObjects[i + 1];
			}
			if(lastActiveIndex >= 0)
				activeObjects[lastActiveIndex] = null;
	
			int lastInactiveIndex = GetLastInactive();
			inactiveObjects[lastInactiveIndex + 1] = objS;
		}
	}
	
	private GameObject Reuse()
	{
		int lastActiveIndex = GetLastActive();
	
		//save obj
		GameObject obj = ArrayPop("active");
		// After the pop the last slot is free, so the reused object lands at the newest end
		// without shifting.
		ArrayAddAt("active", obj, lastActiveIndex);

		//setup
		obj.transform.parent = null;
		obj.SetActive(true);
		
		return obj;
	}
	
	private GameObject ActivateTransfer(bool randomize)
	{
		int lastActiveIndex = GetLastActive();
		
		if(randomize) 
		{
			// Swaps a random inactive object into index 0, which is the slot ArrayPop takes.
			int n = Random.Range(0, GetLastInactive() + 1);
			GameObject swap = inactiveObjects[n];
			inactiveObjects[n] = inactiveObjects[0];
			inactiveObjects[0] = swap;
		}
	
		//save obj
		GameObject obj = ArrayPop("inactive");
		ArrayAddAt("active", obj, lastActiveIndex + 1);

		//setup
		obj.transform.parent = null;
		obj.SetActive(true);

		// The marker is added only once, so an object keeps its first pool on later spawns.
		if(obj.GetComponent<ObjectPoolInstance>() == null) {
			obj.AddComponent<ObjectPoolInstance>().Spawn(this);
		}

		return obj;
	}
	
	private GameObject DeactivateTransfer(bool shouldKill)
	{
		int lastInactiveIndex = GetLastInactive();
		GameObject obj = activeObjects[0];
		if(shouldKill)
			obj.SetActive(false);
		
		obj.transform.parent = transformParent;
		inactiveObjects[lastInactiveIndex + 1] = obj;
		
		//save obj
		ArrayPop("active");
		inactiveObjects[lastInactiveIndex + 1].transform.parent = transformParent;
		inactiveObjects[lastInactiveIndex + 1].transform.localPosition = Vector3.zero;
		inactiveObjects[lastInactiveIndex + 1].transform.rotation = Quaternion.identity;
		
		return inactiveObjects[lastInactiveIndex + 1];
	}
	 
   /// <summary>
   /// Returns the index of the last non-null entry before the first null, or -1 when the array is
   /// empty.
   /// </summary>
   private int GetLastActive()
   {
		int pos = -1;
		for(int i = 0; i < activeObjects.Length; i++)
		{
			if(activeObjects[i] != null) {
				if(i == activeObjects.Length - 1 || activeObjects[i + 1] == null) {
					pos = i;
					break;
				}
			}
		}
		return pos;
   }
	
   private int GetLastInactive()
   {
		int pos = -1;
		for(int i = 0; i < inactiveObjects.Length; i++)
		{
			if(inactiveObjects[i] != null) {
				if(i == inactiveObjects.Length - 1 || inactiveObjects[i + 1] == null) {
					pos = i;
					break;
				}
			}
		}
		return pos;
   }

	/// <summary>
	/// If index is occupied, entries shift right by one and the last one drops off. The dropped
	/// entry is returned. Example: inserting X at 1 into [A,B,null] gives [A,X,B] and returns null.
	/// </summary>
	private GameObject ArrayAddAt(string arrName, GameObject obj, int index)
	{
		GameObject removed = null;
		GameObject[] tmpList;
		
		if(arrName == "inactive") {
			tmpList = inactiveObjects;
		}
		else {
			tmpList = activeObjects;
		}
		
		if(tmpList[tmpList.Length - 1] != null)
			removed = tmpList[tmpList.Length - 1];
		
		if(tmpList[index] != null) {
			for(int i = 0; i < tmpList.Length; i++) {
				if(i == index) {
					for(int j = tmpList.Length - 1; j > index; j--) {
						tmpList[j] = tmpList[j - 1];
					}
					break;
				}
			}
		}
		
		tmpList[index] = obj;
		
		if(arrName == "inactive") {
			inactiveObjects = tmpList;
		}
		else {
			activeObjects = tmpList;
		}
		
		return removed;
	}
	
	/// <summary>
	/// This is the pool's capacity, not the number of active objects.
	/// </summary>
	public int GetCount()
	{
		return activeObjects.Length;
	}
	
	/// <summary>
	/// Takes entry 0 and shifts the rest left, then clears the old last slot. Example: [A,B,C,null]
	/// becomes [B,C,null,null] and returns A.
	/// </summary>
	private GameObject ArrayPop(string arrName)
	{
		GameObject[] tmpList;
		
		if(arrName == "inactive") {
			tmpList = inactiveObjects;
		}
		else {
			tmpList = activeObjects;
		}
		
		int index;
		if(arrName == "inactive") {
			index = GetLastInactive();
		}
		else {
			index = GetLastActive();
		}
		
		
		GameObject removed = tmpList[0];

		for(int i = 0; i < tmpList.Length - 1; i++) {
			if(tmpList[i] == null)
				break;
			tmpList[i] = tmpList[i + 1];
		}
		
		if(index >= 0)
			tmpList[index] = null;
		else
			tmpList[0] = null;
		
		if(arrName == "inactive") {
			inactiveObjects = tmpList;
		}
		else {
			activeObjects = tmpList;
		}
	
		return removed;
	}
}
