/*
 * Finds the quality level whose name matches levelName and ticks this toggle if that level is
 * active; turning the toggle on applies that level and regenerates the terrain at the matching
 * detail level.
 */
using UnityEngine;
using UnityEngine.UI;

public class QualityToggle : MonoBehaviour {

    public string levelName;
    public int terrainDetail;

    int qualityIndex;
    Toggle toggle;

	// Use this for initialization
    void Start() {
        toggle = GetComponent<Toggle>();

        string[] names = QualitySettings.names;
        // -1 marks "not found", and the current quality level is never -1, so the check below
        // leaves an unmatched toggle off.
        qualityIndex = -1;

        for (int i = 0; i < names.Length; i++) {
            if (names[i] == levelName) {
                qualityIndex = i;
            }
        }

        if (qualityIndex == -1) {
            Destroy(this);
        }

        if (QualitySettings.GetQualityLevel() == qualityIndex) {
            toggle.isOn = true;
        }
    }

    public void ChangeQuality(bool isOn) {
        if (isOn) {
            QualitySettings.SetQualityLevel(qualityIndex, true);
            // The detail level must be set before UpdateTerrain, because the terrain is
            // regenerated from it.
            LPPTerrain.detailLevel = terrainDetail;
            TerrainQualityController.UpdateTerrain();
        }
    }
}
