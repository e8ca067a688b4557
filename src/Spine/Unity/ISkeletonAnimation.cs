namespace Spine.Unity {
	/// <summary>
	/// Handlers receive the animation itself, so one handler can serve several skeletons.
	/// </summary>
	public delegate void UpdateBonesDelegate (ISkeletonAnimation skeletonRenderer);

	/// <summary>
	/// Per the notes below, the events run in declaration order: UpdateLocal, UpdateWorld, then
	/// UpdateComplete.
	/// </summary>
	public interface ISkeletonAnimation {
		/// <summary>
		/// Occurs after the animations are applied and before world space values are resolved.
		/// Use this callback when you want to set bone local values.</summary>
		event UpdateBonesDelegate UpdateLocal;

		/// <summary>
		/// Occurs after the Bone’s local values are applied and just before the Skeleton.UpdateWorldTransform() method is called.
		/// Use this callback when you want to set bone world values before the Skeleton updates its world values for the first time.</summary>
		event UpdateBonesDelegate UpdateWorld;

		/// <summary>
		/// Occurs at the end of the Update() method right after the Skeleton.UpdateWorldTransform() method is called.
		/// Use this callback when you want to set bone world values after the Skeleton updates its world values so you can overwrite its output.</summary>
		event UpdateBonesDelegate UpdateComplete;

		/// <summary>
		/// Calculates the Mesh for rendering. This is called by SkeletonRenderer or GeneratedMesh (MonoBehaviour) to prepare the Mesh that will render the Skeleton.</summary>
		void LateUpdate ();

		/// <summary>
		/// The skeleton whose bones the three events expose.
		/// </summary>
		Skeleton Skeleton { get; }
	}
}
