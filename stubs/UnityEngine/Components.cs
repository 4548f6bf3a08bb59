// Stand-in for Unity's engine (UnityEngine), written for this project: animator, audio, particles, navigation agent, camera and curves, as plain data with no device.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		[NonSerialized] readonly Dictionary<int, float> floats = new Dictionary<int, float>();
		[NonSerialized] readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();

		// Seconds the animator has been stepped: by Time.deltaTime each frame while enabled, and by Update.
		public float time { get; private set; }

		// FNV-1a over the UTF-8 bytes, so the same name gives the same id in every run.
		public static int StringToHash(string name)
		{
			uint hash = 2166136261;
			foreach (byte b in Encoding.UTF8.GetBytes(name)) hash = (hash ^ b) * 16777619;
			return (int)hash;
		}

		public void SetBool(int id, bool value) { bools[id] = value; }
		public bool GetBool(int id) { bool v; return bools.TryGetValue(id, out v) && v; }
		public void SetFloat(int id, float value) { floats[id] = value; }
		public float GetFloat(int id) { float v; return floats.TryGetValue(id, out v) ? v : 0f; }

		public void Update(float deltaTime) { time += deltaTime; }
	}

	public sealed class AudioClip : Object
	{
		AudioClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}

		// A blank clip of lengthSamples / frequency seconds.
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			return new AudioClip(name, (float)lengthSamples / frequency);
		}

		public float length { get; private set; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float pitch = 1f;
		public float volume = 1f;
		// The clip given to the last PlayOneShot, for checks.
		public AudioClip lastOneShot;
		bool playing;
		double playStart;

		// Playing until the clip's length has passed in game time, or for ever when looping.
		public bool isPlaying { get { return playing && clip != null && (loop || Engine.time - playStart < clip.length); } }

		public void Play()
		{
			playing = clip != null;
			playStart = Engine.time;
		}

		public void Stop() { playing = false; }

		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale) { lastOneShot = clip; }

		// As the engine does: a temporary "One shot audio" object plays the clip and is destroyed when it ends.
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1f); }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
			if (clip == null) return;
			var g = new GameObject("One shot audio");
			g.transform.position = position;
			var source = g.AddComponent<AudioSource>();
			source.clip = clip;
			source.volume = volume;
			source.Play();
			Object.Destroy(g, clip.length);
		}
	}

	public class ParticleSystem : Component
	{
		bool playing;

		public bool isPlaying { get { return playing; } }
		public bool isStopped { get { return !playing; } }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;

		public void Emit(int count) { }
	}

	// Walks straight toward its destination at its speed each frame, turning to face the way it goes.
	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		public float stoppingDistance;
		Vector3 m_Destination, m_Velocity;
		bool hasDestination;

		public Vector3 destination
		{
			set { m_Destination = value; hasDestination = true; }
		}

		public Vector3 velocity { get { return m_Velocity; } }

		internal void Step(float dt)
		{
			if (dt <= 0f) return;
			m_Velocity = Vector3.zero;
			if (!hasDestination) return;
			Vector3 position = transform.position, to = m_Destination - position;
			float distance = to.magnitude;
			if (distance < Mathf.Max(stoppingDistance, 1e-4f)) return;
			Vector3 move = to / distance * Mathf.Min(speed * dt, distance);
			transform.position = position + move;
			m_Velocity = move / dt;
			var flat = new Vector3(move.x, 0f, move.z);
			if (flat.sqrMagnitude > 1e-10f) transform.rotation = Quaternion.LookRotation(flat);
		}
	}

	public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1 }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float farClipPlane = 1000f;
		public RenderingPath renderingPath = RenderingPath.UsePlayerSettings;

		// The first enabled camera on an active object tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (GameObject g in Engine.scene)
					if (g.tag == "MainCamera" && !g.destroyed && g.activeInHierarchy)
						foreach (Component c in g.components)
						{
							var camera = c as Camera;
							if (camera != null && !camera.destroyed && camera.enabled) return camera;
						}
				return null;
			}
		}

		// Pinhole projection: pixels from the bottom left, z the depth in front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float focal = Screen.height * 0.5f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float depth = Math.Abs(p.z) < 1e-6f ? 1e-6f : p.z;
			return new Vector3(Screen.width * 0.5f + p.x * focal / depth, Screen.height * 0.5f + p.y * focal / depth, p.z);
		}
	}

	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;

		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	// Hermite segments between keys using their tangents; constant before the first key and after the last.
	[Serializable]
	public class AnimationCurve
	{
		Keyframe[] m_Keys;

		public AnimationCurve(params Keyframe[] keys)
		{
			m_Keys = keys == null ? new Keyframe[0] : (Keyframe[])keys.Clone();
			Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time));
		}

		public float Evaluate(float time)
		{
			int n = m_Keys.Length;
			if (n == 0) return 0f;
			if (time <= m_Keys[0].time) return m_Keys[0].value;
			if (time >= m_Keys[n - 1].time) return m_Keys[n - 1].value;
			int i = 1;
			while (m_Keys[i].time < time) i++;
			Keyframe k0 = m_Keys[i - 1], k1 = m_Keys[i];
			float dt = k1.time - k0.time;
			if (dt <= 0f) return k1.value;
			float t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
			return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * k0.outTangent * dt
				+ (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * k1.inTangent * dt;
		}
	}
}
