// Stand-in for the SmoothMoves bone animation plugin (not its code): records the clip playing, its queue, clip speeds and colours; clips are blank art.
// PlayMode is UnityEngine's (the engine stand-in declares it); SmoothMoves declares none.
using System.Collections.Generic;
using UnityEngine;

namespace SmoothMoves
{
	public delegate void UserTriggerDelegate(UserTriggerEvent triggerEvent);

	public class UserTriggerEvent
	{
		public string tag;
	}

	/// <summary>Per-clip playback state.</summary>
	public class AnimationStateSM
	{
		public float speed = 1f;
	}

	public class BoneAnimation : MonoBehaviour
	{
		public Renderer mRenderer;

		string mCurrent;
		float mElapsed;
		readonly Queue<string> mQueue = new Queue<string>();
		readonly Dictionary<string, AnimationStateSM> mStates = new Dictionary<string, AnimationStateSM>();
		readonly Dictionary<string, Color> mBoneColors = new Dictionary<string, Color>();
		Color mMeshColor = Color.white;

		public AnimationStateSM this[string clip]
		{
			get
			{
				AnimationStateSM state;
				if (!mStates.TryGetValue(clip, out state))
				{
					state = new AnimationStateSM();
					mStates[clip] = state;
				}
				return state;
			}
		}

		public void Play(string clip)
		{
			Play(clip, PlayMode.StopSameLayer);
		}

		public void Play(string clip, PlayMode mode)
		{
			mQueue.Clear();
			Begin(clip);
		}

		/// <summary>Plays clip after the current one has run its length, or at once when nothing plays.</summary>
		public void PlayQueued(string clip)
		{
			if (mCurrent == null)
			{
				Begin(clip);
			}
			else
			{
				mQueue.Enqueue(clip);
			}
		}

		public void Stop()
		{
			mCurrent = null;
			mQueue.Clear();
		}

		public void SetBoneColor(string bone, Color color)
		{
			mBoneColors[bone] = color;
		}

		public void SetBoneColor(string bone, Color color, float blendWeight)
		{
			mBoneColors[bone] = color;
		}

		public void SetMeshColor(Color color)
		{
			mMeshColor = color;
		}

		/// <summary>Clips here carry no user triggers, so the handler is never called.</summary>
		public void RegisterUserTriggerDelegate(UserTriggerDelegate handler)
		{
		}

		void Begin(string clip)
		{
			mCurrent = clip;
			mElapsed = 0f;
		}

		void Update()
		{
			if (mCurrent == null)
			{
				return;
			}
			Animation a = animation;
			if (!a.enabled)
			{
				return;
			}
			mElapsed += Time.deltaTime;
			if (mQueue.Count > 0 && mElapsed >= a[mCurrent].length)
			{
				Begin(mQueue.Dequeue());
			}
		}
	}
}
