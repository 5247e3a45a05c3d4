/*
 * Keeps a single NPC alive at this point while its upgrade is unlocked, and spawns only while the
 * spawner is out of view. Locking the upgrade removes the NPC.
 */
using UnityEngine;

public class NPCSpawner : MonoBehaviour {
	
	public GameObject npcObject;
	GameObject spawned;
	
	public int unlockID;
	
	bool canSpawn = true;
	
	void OnBecameVisible()
	{
		canSpawn = false;
	}
	
	void OnBecameInvisible()
	{
		canSpawn = true;
	}
	
	float checkTimer;
	public LayerMask playerMask;
	
	void Update()
	{
		if(Game.Instance.upgrades[unlockID].unlocked)
		{
			// While the spawner is visible, a linecast to the player against playerMask runs at
			// most every 0.5 seconds. A hit allows spawning even while the spawner is in view.
			if(!canSpawn && spawned == null && Time.time - checkTimer >= 0.5f)
			{
				checkTimer = Time.time;
				if(Physics.Linecast(transform.position, PlayerController.instance.transform.position, playerMask))
				{
					canSpawn = true;
				}
			}
			
			if(spawned == null && canSpawn)
			{
				// spawned compares equal to null once the NPC is destroyed, which lets a new one
				// spawn.
				spawned = Instantiate(npcObject, transform.position, transform.rotation);
			}
		}
		else
		{
			if(spawned != null)
				Destroy(spawned);
		}
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.blue;
		Gizmos.DrawSphere(transform.position, 1f);
		Gizmos.DrawSphere(transform.position + transform.forward, 0.5f);
		Gizmos.color = Color.white;
	}
	
}
