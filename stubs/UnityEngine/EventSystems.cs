// Stand-in for the engine's event system (UnityEngine.EventSystems) and UnityEvents (UnityEngine.Events).
// Not the engine: the start delivers UI clicks itself, calling the handlers below, and sets
// EventSystem.pointerOverUI while it does so.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	[Serializable]
	public class UnityEvent
	{
		[NonSerialized] readonly List<UnityAction> listeners = new List<UnityAction>();
		List<PersistentCall> calls = new List<PersistentCall>();
		public void AddListener(UnityAction call) { listeners.Add(call); }
		/// <summary>An inspector-set listener (as a scene or prefab file holds): Instantiate copies it, pointed at the copy.</summary>
		public void AddPersistentListener(UnityAction call) { calls.Add(new PersistentCall { target = (Object)call.Target, method = call.Method.Name }); }
		public void Invoke()
		{
			foreach (PersistentCall c in calls.ToArray()) ((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), c.target, c.method, false))();
			foreach (UnityAction a in listeners.ToArray()) a();
		}
		[Serializable] class PersistentCall { public Object target; public string method; }
	}
}

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected internal virtual void OnEnable() { }
		protected internal virtual void OnRectTransformDimensionsChange() { }
	}

	public class EventSystem : UIBehaviour
	{
		/// <summary>Set by the start while it delivers a click to a UI element.</summary>
		public static bool pointerOverUI;
		public static EventSystem current => EngineLoop.behaviours.OfType<EventSystem>().FirstOrDefault(e => e.enabled && e.gameObject.activeInHierarchy);
		public bool IsPointerOverGameObject() { return pointerOverUI; }
		public bool IsPointerOverGameObject(int pointerId) { return pointerOverUI; }
	}

	public class PointerEventData
	{
		public PointerEventData(EventSystem eventSystem) { }
		public Vector2 position { get; set; }
	}

	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
}

namespace UnityEngine.Analytics { internal static class Placeholder { } }
namespace UnityEngine.SceneManagement { internal static class Placeholder { } }
namespace UnityEngine.SocialPlatforms { internal static class Placeholder { } }
