/*
 * Gives this object's renderer, or its particle system's renderer, a private copy of its shared
 * material with m_renderQueue applied, and destroys that copy along with the component.
 */
using UnityEngine;

public class Component_SetRenderQueue : MonoBehaviour {
	const int k_DEFAULT_RENDER_QUEUE = 3000;
	public int m_renderQueue = k_DEFAULT_RENDER_QUEUE;

	private Material m_material;
	
	/// <summary>
	/// Only takes effect if called before Start.
	/// </summary>
	public void Init( int renderQueue ) {
		m_renderQueue = renderQueue;
	}
	
	void Start() {	
		Renderer renderer = GetComponent<Renderer>();

		if ( renderer == null ) {
			ParticleSystem ps = GetComponent<ParticleSystem>();
			if ( ps != null ) {
				renderer = ps.GetComponent<Renderer>();
			}
		}	

		if ( renderer != null ) {
			m_material = new Material( renderer.sharedMaterial );
			m_material.renderQueue = m_renderQueue;
			renderer.material = m_material;

		}
	}
	
	void OnDestroy() {
		if ( m_material != null ) {
			Destroy( m_material );
		}
	}
}
