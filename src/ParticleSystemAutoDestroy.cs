/*
 * Sets its particle system's sorting layer to "FX" and destroys the GameObject once the system is
 * missing or no longer alive.
 */
using UnityEngine;

public class ParticleSystemAutoDestroy : MonoBehaviour
{
	private ParticleSystem ps;
		
	public void Awake()
	{
		ps = GetComponent<ParticleSystem>();
		ps.renderer.sortingLayerName = "FX";
	}
	public void Update()
	{
		if(ps == null || !ps.IsAlive())
		{
			Destroy(gameObject);
		}
	}
}
