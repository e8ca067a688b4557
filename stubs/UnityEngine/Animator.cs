// Stand-in for the engine's Animator and RuntimeAnimatorController. Not the engine: no clips are played; the
// animator keeps its current state's name and a normalized time that advances with scaled time (1 s per pass)
// while it is enabled, active and has a controller.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class RuntimeAnimatorController : Object
	{
		readonly string[] mStates;
		/// <summary>The state names listed in the .controller file, one a line.</summary>
		public string[] states => mStates;
		internal RuntimeAnimatorController(string text)
		{
			mStates = text.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
		}
	}

	public struct AnimatorStateInfo
	{
		public float normalizedTime { get; internal set; }
	}

	public sealed class Animator : Behaviour
	{
		internal static List<Animator> all = new List<Animator>();
		public RuntimeAnimatorController runtimeAnimatorController;
		public float speed = 1;
		[NonSerialized] internal float time;
		/// <summary>The state last given to Play or CrossFade.</summary>
		public string currentState { get; private set; }

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			if (!float.IsNegativeInfinity(normalizedTime)) time = normalizedTime;
			else if (stateName != currentState) time = 0;
			currentState = stateName;
		}
		public void CrossFade(string stateName, float normalizedTransitionDuration) { Play(stateName, -1, 0); }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { normalizedTime = time }; }
	}
}
