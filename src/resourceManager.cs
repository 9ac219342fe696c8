/*
 * Spawns juice objects at random child transforms of a locations object and keeps their number at
 * NumberLocations. When OnDeleteJuice reports a removal, it spawns one replacement.
 */
using UnityEngine;

public class ResourceManager : MonoBehaviour
{

  public GameObject JuiceLocations;
  public GameObject JuicePrefab;
  public int NumberLocations = 3;
	
  private int countJuice = 0;
  
	// Use this for initialization
	void Start()
	{
    Debug.Log("Start");
		if (JuiceLocations == null) {
			JuiceLocations = GameObject.Find("JuiceLocations");
		}
		
		Generate(JuiceLocations, JuicePrefab, ref this.countJuice);
	}
  
	private void Generate(GameObject locations, GameObject prefab, ref int count)
	{
		Component[] props = locations.GetComponentsInChildren(typeof(Transform));
		// Creates only the shortfall, capped by the transform count, which includes the locations
		// object itself. With NumberLocations 3 and count 2, one juice is made; indices may
		// repeat, so two juices can share a spot.
		int min = Mathf.Min(props.Length, NumberLocations - count);
		for (int i = 0; i < min; i++) {
			// Integer Random.Range excludes the upper bound, so every transform can be chosen.
			int idx = Random.Range(0, props.Length);
			GameObject res = Instantiate(prefab) as GameObject;
			res.transform.position = (props[idx] as Transform).position;
			Debug.Log("Generated new " + res.name + " at position #" + idx);
			count++;
		}
	}

  public void OnDeleteJuice() {
    this.countJuice--;
    this.Generate(JuiceLocations, JuicePrefab, ref this.countJuice);
  }
}
