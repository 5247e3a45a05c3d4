// Stand-in for Unity's cameras, renderers, audio and effects (Camera, Renderer, Material, AudioSource,
// AudioClip, ParticleSystem, LensFlare, CanvasGroup): they keep their state and draw or play nothing.
using System;

namespace UnityEngine {
	public class Camera : Behaviour {
		public float fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000;

		/// <summary>
		/// The first enabled camera tagged MainCamera in the running scene.
		/// </summary>
		public static Camera main {
			get {
				foreach (GameObject go in Engine.Running()) {
					Camera cam = go.tag == "MainCamera" ? go.GetComponent<Camera>() : null;
					if (cam != null && cam.enabled) return cam;
				}
				return null;
			}
		}

		/// <summary>
		/// Perspective projection: x and y run 0..1 across the view, z is the depth in front.
		/// </summary>
		public Vector3 WorldToViewportPoint(Vector3 position) {
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float aspect = (float)Screen.width / Screen.height;
			return new Vector3(0.5f + p.x / (p.z * h * aspect) * 0.5f, 0.5f + p.y / (p.z * h) * 0.5f, p.z);
		}

		internal bool Sees(Vector3 position) {
			Vector3 v = WorldToViewportPoint(position);
			return v.z > nearClipPlane && v.z < farClipPlane && v.x >= 0 && v.x <= 1 && v.y >= 0 && v.y <= 1;
		}
	}

	public class Material {
		public Color color = Color.white;
		public void SetColor(string name, Color value) {
			if (name == "_Color") color = value;
		}
	}

	public class Renderer : Component {
		public bool enabled = true;
		Material _material;
		/// <summary>
		/// Whether the main camera sees this object's position, updated each frame.
		/// </summary>
		public bool isVisible { get; internal set; }
		public Material material { get { return _material ?? (_material = new Material()); } }
	}

	public class AudioClip : Object {
		public float length = 1;
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1;
		float endTime = -1;

		public bool isPlaying { get { return clip != null && Time.time < endTime; } }
		public void Play() { endTime = Time.time + (clip != null ? clip.length : 0); }
		public void Stop() { endTime = -1; }
	}

	public class ParticleSystem : Component {
		public float duration = 1;
		float endTime = -1;

		public bool isPlaying { get { return Time.time < endTime; } }
		public void Play() { endTime = Time.time + duration; }
	}

	public class LensFlare : Behaviour {
		public float brightness = 1;
	}

	public class CanvasGroup : Component {
		public float alpha = 1;
	}
}
