/*
 * Picks one of mMaterials at random at start and copies its properties onto this renderer's
 * material, or onto the one at mMainMaterIndex when there are several.
 */
using UnityEngine;

public class GameRaceCreateObstacleTexture : MonoBehaviour {
	public Material[]   mMaterials;
	public int mMainMaterIndex;

	void Start () {
		int lRandIndex = Random.Range(0, mMaterials.Length);

		Renderer lRender = GetComponent<Renderer>();

		if (lRender.materials.Length > 1) {
			lRender.materials[mMainMaterIndex].CopyPropertiesFromMaterial(mMaterials[lRandIndex]);
		}
		else {
			lRender.material.CopyPropertiesFromMaterial(mMaterials[lRandIndex]);
		}
	}
}
