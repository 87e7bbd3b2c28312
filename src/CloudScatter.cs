/*
 * Spawns numToSpawn random cloud prefabs as children in Awake, spread uniformly over a square of
 * side areaWidth centred on this object, at heights between minHeight and maxHeight, each with a
 * random yaw.
 */
using UnityEngine;

public class CloudScatter : MonoBehaviour {

	public Transform[] cloudPrefabs;
	public float areaWidth;
	public float minHeight;
	public float maxHeight;

	public float numToSpawn;

	void Awake () {
		float min        = -this.areaWidth * 0.5f;
		float max        = this.areaWidth * 0.5f;
		Vector3 position = new Vector3();
		Transform self   = transform;
		Transform cloud;
		int       count  = this.cloudPrefabs.Length;
		for (int i = 0; i < this.numToSpawn; i++) {
			position.x        = Random.Range(min, max);
			position.z        = Random.Range(min, max);
			position.y        = Mathf.Lerp(this.minHeight, this.maxHeight, Random.value);
         // The int overload of Random.Range excludes its maximum, so count can select any of the
         // prefabs.
         cloud =  Instantiate(this.cloudPrefabs[Random.Range(0, count)]) as Transform;
         cloud.parent           = self;
         cloud.localPosition    = position;
         cloud.Rotate(Vector3.up, Random.Range(0.0f, 360.0f));
		}
	}
}
