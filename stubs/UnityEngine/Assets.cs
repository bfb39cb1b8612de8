// Stand-in for the Unity engine: assets (Sprite, Texture2D, Material, AudioClip) and the media components (Animator, AudioSource, ParticleSystem, Canvas), holding plain state.
namespace UnityEngine
{
	public class Texture2D : Object
	{
		public int width, height;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;
		public Vector2 pivot;
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture.name };
		}
	}

	public class Material : Object { }
	public class AudioClip : Object { }

	public class Animator : Behaviour
	{
		public string lastTrigger;
		/// <summary>
		/// Only records the name in lastTrigger, while Unity's Animator sets the trigger parameter
		/// so its state machine can change state.
		/// </summary>
		public void SetTrigger(string name) { lastTrigger = name; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		bool m_playing;
		public bool isPlaying { get { return m_playing; } }
		public void Play() { m_playing = true; }
		public void Stop() { m_playing = false; }
		public void Pause() { m_playing = false; }
	}

	public class ParticleSystem : Component
	{
		bool m_playing;
		public bool isPlaying { get { return m_playing; } }
		public void Play(bool withChildren) { m_playing = true; }
		public void Stop(bool withChildren) { m_playing = false; }
	}

	public class Canvas : Behaviour
	{
		/// <summary>
		/// Does nothing here, while Unity recalculates the layout of all canvases.
		/// </summary>
		public static void ForceUpdateCanvases() { }
	}
}
