/*
 * Forwards a touch from this trigger to the root object's Attack handler, but only when the
 * touched collider has a trophy, player or enemy tag and lies outside this object's own hierarchy.
 */
using UnityEngine;

public class AttackCS : MonoBehaviour
{
	void OnTriggerEnter(Collider other) {
		if(other == this.gameObject)
		    return;
		if(transform.root.gameObject == other.gameObject)
		    return;
		if(transform.root.gameObject == other.gameObject.transform.root.gameObject)
		    return;

		if(other.tag.Contains("trofi") || other.tag.Contains("Player") || other.tag.Contains("enemy")) {
			if(Debug.isDebugBuild) {
				Debug.Log("AttackCS: OnTriggerEnter ("+transform.root.gameObject.name+" with ["+other.gameObject.name+"/"+other.gameObject.transform.root.gameObject.name+"] )");
				Debug.Log("Pre"+this.gameObject.name+"Attack");
			}
			// SendMessage calls Attack on the root object's components and passes the touched
			// collider.
			transform.root.gameObject.SendMessage("Attack", other);
		}		
	}
}
