// Stand-in for Unity's built-in components (camera, canvas, audio, animator, particles) and for
// UnityEngine.UI, UnityEngine.Events and UnityEngine.EventSystems. Nothing is drawn or heard; the
// state the scripts set is kept so that the host can read it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public static Camera main;
	}

	public class Canvas : Behaviour
	{
		public Camera worldCamera;
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool playOnAwake = true;
		public bool isPlaying;
		public readonly List<string> Played = new List<string>();

		void Awake()
		{
			if (playOnAwake && clip != null)
				Play();
		}

		public void Play() { isPlaying = true; }

		public void Stop() { isPlaying = false; }

		public void Pause() { isPlaying = false; }

		public void UnPause() { isPlaying = true; }

		public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { Played.Add(clip.name); }
	}

	/// <summary>An animation event: the method that it calls at that time of its state, with its string argument if it has one.</summary>
	public class AnimationEvent
	{
		public string functionName;
		public float time;
		public string stringParameter;
	}

	/// <summary>Records the state played; an event registered for a state calls that method on the object, as an animation event does.</summary>
	public class Animator : Behaviour
	{
		public string state;
		public Dictionary<string, AnimationEvent> events = new Dictionary<string, AnimationEvent>();

		public void Play(string stateName)
		{
			state = stateName;
			AnimationEvent e;
			if (events.TryGetValue(stateName, out e))
				Host.StartCoroutine(this, FireEvent(e));
		}

		IEnumerator FireEvent(AnimationEvent e)
		{
			yield return new WaitForSeconds(e.time);
			object[] args = e.stringParameter == null ? new object[0] : new object[] { e.stringParameter };
			foreach (MonoBehaviour b in gameObject.components.OfType<MonoBehaviour>().ToList())
				Host.Call(b, e.functionName, args);
		}
	}

	public class ParticleSystem : Component { }

	public class ParticleSystemRenderer : Component
	{
		public Material material;
	}

	public static class RectTransformUtility
	{
		/// <summary>UI units are screen pixels here, so the local point is the screen point less the rect's position.</summary>
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = new Vector2(screenPoint.x - rect.position.x, screenPoint.y - rect.position.y);
			return true;
		}
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		internal List<Delegate> listeners = new List<Delegate>();

		internal UnityEventBase CopyEvent()
		{
			UnityEventBase copy = (UnityEventBase)MemberwiseClone();
			copy.listeners = new List<Delegate>(listeners);
			return copy;
		}

		public int GetPersistentEventCount() { return listeners.Count; }

		public string GetPersistentMethodName(int index) { return listeners[index].Method.Name; }

		public Object GetPersistentTarget(int index) { return listeners[index].Target as Object; }

		protected void Raise(params object[] args)
		{
			foreach (Delegate d in listeners.ToList())
				Host.Guard(() => d.DynamicInvoke(args));
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { listeners.Add(call); }

		public void Invoke() { Raise(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }

		public void Invoke(T0 arg0) { Raise(arg0); }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;

		public RectTransform rectTransform { get { return (RectTransform)transform; } }
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class RawImage : Graphic
	{
		public Texture2D texture;
	}

	public class Text : Graphic
	{
		public string text = string.Empty;
	}

	public class Button : MonoBehaviour
	{
		public class ButtonClickedEvent : UnityEvent { }

		public bool interactable = true;
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Slider : MonoBehaviour
	{
		public class SliderEvent : UnityEvent<float> { }

		public float minValue;
		public float maxValue = 1f;
		public SliderEvent onValueChanged = new SliderEvent();
		float _value;

		/// <summary>Setting a new value clamps it and raises onValueChanged, as dragging the handle does.</summary>
		public float value
		{
			get { return _value; }
			set
			{
				float v = Math.Clamp(value, minValue, maxValue);
				if (v == _value)
					return;
				_value = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class ScrollRect : MonoBehaviour
	{
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		public RectTransform content;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
		float _vertical = 1f;

		public float verticalNormalizedPosition
		{
			get { return _vertical; }
			set
			{
				_vertical = value;
				onValueChanged.Invoke(new Vector2(0, value));
			}
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
	}

	public interface IPointerDownHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}

	public interface IPointerClickHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}
}
