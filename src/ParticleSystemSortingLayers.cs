/*
 * Applies layerName to the particle renderer at Start, then destroys the GameObject once the
 * particles are no longer alive.
 */
using UnityEngine;

public class ParticleSystemSortingLayers : MonoBehaviour
{
	public string layerName = "FX";
	void Start ()
	{
		particleSystem.renderer.sortingLayerName = layerName;
	}

	void Update ()
	{
		if (!particleSystem.IsAlive())
		{
			Destroy (gameObject);
		}
	}
}
