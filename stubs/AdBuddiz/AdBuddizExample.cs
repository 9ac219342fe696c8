// Stands in for the ad SDK's example component; ads are not rebuilt here.
using UnityEngine;

public class AdBuddizExample : MonoBehaviour {
}
