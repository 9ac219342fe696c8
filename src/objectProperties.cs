/*
 * Tags an NPC with its NpcType; only Robberfly counts as managed as a predator.
 */
using UnityEngine;

public class ObjectProperties : MonoBehaviour {

  public NpcType Type;

  public bool ManagedAsPreditor {
    get { return ObjectProperties.IsManagedAsPreditor(Type); }
  }

  public static bool IsManagedAsPreditor(NpcType type) {
    return (type == NpcType.Robberfly);
  }
}
