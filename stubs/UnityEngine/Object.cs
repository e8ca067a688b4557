// Stand-in for the engine's object model: Object, GameObject, Component, Behaviour, Transform, RectTransform
// and Instantiate. Not the engine: a plain version that keeps the tree and runs the lifecycle through EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Objects live in a parent/child tree of transforms whose world pose is worked out from the
	/// parents on each read. Adding components, activating and changing parents pass the lifecycle
	/// through EngineLoop. Instantiate copies the whole tree by reflection and remaps references
	/// that point inside it to their copies.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }

	public class Object
	{
		[NonSerialized] internal string mName = "";
		[NonSerialized] internal bool mDestroyed;
		[NonSerialized] internal readonly int id = ++count;
		static int count;

		public string name
		{
			get { return this is Component c ? c.gameObject.mName : mName; }
			set { if (this is Component c) c.gameObject.mName = value; else mName = value; }
		}

		static bool Alive(Object o) { return (object)o != null && !o.mDestroyed; }
		public static implicit operator bool(Object exists) { return Alive(exists); }
		public static bool operator ==(Object a, Object b)
		{
			bool la = Alive(a), lb = Alive(b);
			return la && lb ? ReferenceEquals(a, b) : la == lb;
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object ob ? this == ob : o == null && !Alive(this); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, false, null); }
		public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, parent, false, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Instantiate(original, position, rotation, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			return Cloner.Clone(original, parent, true, Tuple.Create(position, rotation));
		}

		/// <summary>Destroyed at the end of the frame (EngineLoop.Frame).</summary>
		public static void Destroy(Object obj) { if (Alive(obj)) EngineLoop.destroyQueue.Add(obj); }
		public static void DestroyImmediate(Object obj) { EngineLoop.DestroyNow(obj); }
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> comps = new List<Component>();
		[NonSerialized] internal bool mActive = true, isPrefab;
		[NonSerialized] internal Transform mTransform;

		public GameObject() : this("New Game Object") { }
		/// <summary>`new GameObject(name, typeof(RectTransform))` gives a UI object; other types are added as components.</summary>
		public GameObject(string name, params Type[] components)
		{
			mName = name;
			bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
			Attach(rect ? new RectTransform() : new Transform());
			EngineLoop.objects.Add(this);
			foreach (Type t in components)
				if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
		}

		internal void Attach(Component c)
		{
			c.go = this;
			comps.Add(c);
			if (c is Transform t) mTransform = t;
		}

		public GameObject gameObject => this;
		public Transform transform => mTransform;
		/// <summary>
		/// Accepts any string, unlike Unity, which throws when the tag is not defined in the
		/// project's tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public bool activeSelf => mActive;
		public bool activeInHierarchy
		{
			get
			{
				if (!mActive) return false;
				Transform p = mTransform.mParent;
				return p != null ? p.go.activeInHierarchy : !isPrefab;
			}
		}

		public void SetActive(bool value)
		{
			if (mActive == value || mDestroyed) return;
			bool was = activeInHierarchy;
			mActive = value;
			EngineLoop.HierarchyChanged(this, was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (typeof(UI.Graphic).IsAssignableFrom(type) && GetComponent<CanvasRenderer>() == null)
				AddComponent(typeof(CanvasRenderer));	// the engine's RequireComponent on Graphic
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			EngineLoop.Register(c);
			if (c is MonoBehaviour mb && activeInHierarchy && !EngineLoop.loading) EngineLoop.AwakeAndEnable(mb);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in comps) if (type.IsInstanceOfType(c) && !c.mDestroyed) return c;
			return null;
		}
		public T[] GetComponents<T>()
		{
			List<T> r = new List<T>();
			foreach (Component c in comps) if (c is T t && !c.mDestroyed) r.Add(t);
			return r.ToArray();
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null); }
		/// <summary>Calls the method (private too; none or one argument) on every script of the object.</summary>
		public void SendMessage(string methodName, object value)
		{
			bool received = false;
			if (activeInHierarchy)
				foreach (Component c in comps.ToArray())
					if (c is MonoBehaviour mb && !mb.mDestroyed && EngineLoop.Call(mb, methodName, value, true)) received = true;
			if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go.mTransform;
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
	}

	public class Behaviour : Component
	{
		internal bool mEnabled = true;
		public bool enabled
		{
			get { return mEnabled; }
			set
			{
				if (mEnabled == value) return;
				mEnabled = value;
				if (this is MonoBehaviour mb && !mDestroyed && go.activeInHierarchy && !EngineLoop.loading)
				{
					if (value) EngineLoop.CallEnable(mb); else EngineLoop.CallDisable(mb);
				}
			}
		}
	}

	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform mParent;
		[NonSerialized] internal List<Transform> children = new List<Transform>();
		internal Vector3 mLocalPosition, mLocalScale = Vector3.one;
		internal Quaternion mLocalRotation = Quaternion.identity;

		public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
		public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }
		public Quaternion localRotation { get { return mLocalRotation; } set { mLocalRotation = value; } }

		public Transform parent { get { return mParent; } set { SetParent(value, true); } }
		public int childCount => children.Count;
		public Transform GetChild(int index) { return children[index]; }

		internal Vector3 TransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale;
			return position + rotation * new Vector3(p.x * s.x, p.y * s.y, p.z * s.z);
		}
		internal Vector3 InverseTransformPoint(Vector3 w)
		{
			Vector3 s = lossyScale, p = rotation.Inverse() * (w - position);
			return new Vector3(Div(p.x, s.x), Div(p.y, s.y), Div(p.z, s.z));
		}
		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

		public Vector3 position
		{
			get { return mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
			set { mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return mParent == null ? mLocalRotation : Quaternion.Mul(mParent.rotation, mLocalRotation); }
			set { mLocalRotation = mParent == null ? value : Quaternion.Mul(mParent.rotation.Inverse(), value); }
		}
		public Vector3 lossyScale
		{
			get
			{
				if (mParent == null) return mLocalScale;
				Vector3 p = mParent.lossyScale;
				return new Vector3(p.x * mLocalScale.x, p.y * mLocalScale.y, p.z * mLocalScale.z);
			}
		}

		public void Translate(Vector3 translation) { position += rotation * translation; }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == mParent) return;
			Vector3 pos = position, ls = lossyScale;
			Quaternion rot = rotation;
			bool was = go.activeInHierarchy;
			if (mParent != null) mParent.children.Remove(this);
			mParent = p;
			if (p != null) p.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				mLocalScale = new Vector3(Div(ls.x, ps.x), Div(ls.y, ps.y), Div(ls.z, ps.z));
			}
			EngineLoop.HierarchyChanged(go, was);
		}

		public void SetAsLastSibling()
		{
			if (mParent == null) return;
			mParent.children.Remove(this);
			mParent.children.Add(this);
		}

		/// <summary>A child by name, or a path of names separated by '/'.</summary>
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform found = null;
				foreach (Transform c in t.children) if (c.name == part) { found = c; break; }
				if (found == null) return null;
				t = found;
			}
			return t;
		}
		public Transform FindChild(string n) { return Find(n); }

		/// <summary>
		/// Enumerates a snapshot of the children, so reparenting while looping skips nothing,
		/// unlike Unity's enumerator, which indexes the live child list.
		/// </summary>
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}

	/// <summary>UI transform: anchoredPosition is the local x/y (anchors and pivot at the centre); sizeDelta is kept.</summary>
	public sealed class RectTransform : Transform
	{
		internal Vector2 mSizeDelta = new Vector2(100, 100);
		public Vector2 anchoredPosition
		{
			get { return mLocalPosition; }
			set { mLocalPosition = new Vector3(value.x, value.y, mLocalPosition.z); }
		}
		public Vector2 sizeDelta
		{
			get { return mSizeDelta; }
			set
			{
				if (mSizeDelta == value) return;
				mSizeDelta = value;
				if (go.activeInHierarchy)
					foreach (var b in go.GetComponents<EventSystems.UIBehaviour>()) b.OnRectTransformDimensionsChange();
			}
		}
	}

	/// <summary>Instantiate: copies an object tree with the serialized fields of its components.</summary>
	static class Cloner
	{
		internal static Object Clone(Object original, Transform parent, bool placed, Tuple<Vector3, Quaternion> at)
		{
			GameObject root = original is Component oc ? oc.gameObject : original as GameObject;
			// An Object that is neither a GameObject nor a Component comes back as the same
			// instance, whereas Unity's Instantiate makes a copy of any Object.
			if (root == null) return original;
			var map = new Dictionary<Object, Object>();
			var pairs = new List<KeyValuePair<Component, Component>>();
			bool wasLoading = EngineLoop.loading;
			EngineLoop.loading = true;
			GameObject copy = CopyTree(root, map, pairs);
			copy.mName = root.mName + "(Clone)";
			foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
			if (placed)
			{
				copy.mTransform.SetParent(parent, false);
				copy.mTransform.position = at.Item1;
				copy.mTransform.rotation = at.Item2;
			}
			else
			{
				copy.mTransform.mLocalPosition = parent == null ? root.mTransform.position : root.mTransform.mLocalPosition;
				copy.mTransform.mLocalRotation = parent == null ? root.mTransform.rotation : root.mTransform.mLocalRotation;
				copy.mTransform.SetParent(parent, false);
			}
			EngineLoop.loading = wasLoading;
			if (copy.activeInHierarchy && !wasLoading) EngineLoop.Activate(copy);
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject dst = new GameObject(src.mName, src.mTransform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
			dst.tag = src.tag;
			dst.mActive = src.mActive;
			map[src] = dst;
			foreach (Component c in src.comps)
			{
				if (c.mDestroyed) continue;
				Component d = c is Transform ? dst.mTransform : (Component)Activator.CreateInstance(c.GetType(), true);
				if (!(c is Transform)) { dst.Attach(d); EngineLoop.Register(d); }
				map[c] = d;
				pairs.Add(new KeyValuePair<Component, Component>(c, d));
			}
			foreach (Transform child in src.mTransform.children)
				if (!child.go.mDestroyed) CopyTree(child.go, map, pairs).mTransform.SetParent(dst.mTransform, false);
			return dst;
		}

		static readonly Assembly engine = typeof(Object).Assembly;

		/// <summary>Engine components copy their state; the game's fields are copied when the engine would serialize them.</summary>
		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
		{
			for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly) continue;
					bool engineField = t.Assembly == engine;
					if (!engineField && !((f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType))) continue;
					if (src is Transform && f.DeclaringType == typeof(Transform) && (f.Name == nameof(Transform.mParent) || f.Name == nameof(Transform.children))) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
				}
		}

		static bool Serializable(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && !IsList(t.GetElementType()) && Serializable(t.GetElementType());
			if (IsList(t)) { Type e = t.GetGenericArguments()[0]; return !IsList(e) && Serializable(e); }
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.Namespace == "UnityEngine" && t.IsValueType) return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || (t.Namespace ?? "").StartsWith("System")) return false;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}
		static bool IsList(Type t) { return t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)); }

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || (t.IsValueType && t.Namespace == "UnityEngine")) return v;
			if (v is Array a)
			{
				Array r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, depth), i);
				return r;
			}
			if (v is IList l && t.IsGenericType)
			{
				IList r = (IList)Activator.CreateInstance(t);
				foreach (object e in l) r.Add(CopyValue(e, map, depth));
				return r;
			}
			// Past a fixed nesting depth a plain serializable object becomes null in the copy,
			// while Unity's serializer goes down 10 nested levels.
			if (depth > 7 || !Serializable(t)) return null;
			object c = t.IsValueType || t.GetConstructor(Type.EmptyTypes) == null
				? System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t) : Activator.CreateInstance(t);
			CopyFields(v, c, map, depth + 1);
			return c;
		}
	}
}
