/*
 * Exposes this object's LPPTerrain through a static instance so other code can regenerate it.
 */
using UnityEngine;

public class TerrainQualityController : MonoBehaviour {

    LPPTerrain terrain;
    private static TerrainQualityController instance;

	// Use this for initialization
	void Awake () {
        instance = this;

        terrain = GetComponent<LPPTerrain>();
	}

    public static void UpdateTerrain() {
        // This works only after Awake has set instance; the last TerrainQualityController to wake
        // is the one regenerated.
        instance.terrain.GenerateTerrain();
    }
}
