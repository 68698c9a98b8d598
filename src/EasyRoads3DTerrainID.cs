using UnityEngine;

/// <summary>
/// Data-only component with no methods; it just stores the ID string.
/// </summary>
public class EasyRoads3DTerrainID : MonoBehaviour
{
	// This terrain's ID:
	public string terrainid;

}
