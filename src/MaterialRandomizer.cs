/*
 * Gives a renderer one material picked at random from a list when the object wakes. When the
 * component goes away, it destroys that renderer's material instance.
 */
using UnityEngine;

namespace Cynora {
	public class MaterialRandomizer : MonoBehaviour {

		public Renderer renderer;
		public Material[] materials;
		
		void Awake()
		{
			Init ();
			// Destroy(this) in Init does not stop the rest of Awake from running, so the inputs
			// are checked again here before assigning.
			if(renderer == null || materials == null || materials.Length == 0)
			{
				return;
			}
			renderer.material = SelectMaterial ();
		}
		
		void Init()
		{
			if(renderer == null)
			{
				// Only a MeshRenderer is looked up automatically; other renderer types must be
				// assigned.
				renderer = GetComponent<MeshRenderer>();
				if(renderer == null)
				{
					Debug.LogError ("No MeshRenderer specified or found.");
					Destroy (this);
					return;
				}
			}
			
			if(materials == null || materials.Length == 0)
			{
				Debug.LogError ("No materials specified.");
				Destroy (this);
				return;
			}
		}
		
		protected virtual Material SelectMaterial()
		{
			// The integer Random.Range excludes its maximum, so each index from 0 to Length - 1 is
			// equally likely.
			return materials[Random.Range (0, materials.Length)];
		}
		
		void OnDestroy()
		{
			if(renderer != null)
			{
				// Reading renderer.material yields the renderer's own material instance, created
				// by Unity when Awake assigned it. This removes that copy rather than the assets
				// in materials.
				DestroyImmediate(renderer.material);
			}
		}
	
	}
}
