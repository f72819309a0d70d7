// Stand-in for Unity's animation components and data: Animator (with states, triggers and events that
// the scene gives, StateMachineBehaviour, AnimatorStateInfo), the legacy Animation component
// (AnimationState, AnimationClip, AnimationEvent, WrapMode) and AnimationCurve / Keyframe. Nothing is
// posed: they keep state time, move between states and send their events to the object's scripts
// (SendMessage), as Unity documents. Only the members the game, the other stand-ins and the host use.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	// Finds the moments an event at time `e` of a state of `length` is passed while the state time goes
	// from prev to cur (prev < t <= cur, or prev <= t on the first step after entering). A looping state
	// passes the event once per loop; a state that does not loop only up to its end.
	static class EventCrossing
	{
		internal static void Collect(float e, float length, bool loop, float prev, float cur, bool inclusive, int index, List<KeyValuePair<float, int>> into)
		{
			if (!loop || length <= 0f)
			{
				if (e <= length && (e > prev || (inclusive && e >= prev)) && e <= cur)
					into.Add(new KeyValuePair<float, int>(e, index));
				return;
			}
			int first = (int)Math.Floor(prev / length), last = (int)Math.Floor(cur / length);
			for (int k = first; k <= last; k++)
			{
				float t = e + k * length;
				if ((t > prev || (inclusive && t >= prev)) && t <= cur)
					into.Add(new KeyValuePair<float, int>(t, index));
			}
		}

		internal static void Sort(List<KeyValuePair<float, int>> list)
		{
			// Stable by time, so events at the same time keep the order they were added in.
			for (int i = 1; i < list.Count; i++)
			{
				KeyValuePair<float, int> x = list[i];
				int j = i - 1;
				while (j >= 0 && list[j].Key > x.Key) { list[j + 1] = list[j]; j--; }
				list[j + 1] = x;
			}
		}
	}

	// ---------------------------------------------------------------- Animator

	public struct AnimatorStateInfo
	{
		readonly string m_Name;

		internal AnimatorStateInfo(string name)
		{
			m_Name = name;
		}

		// Takes the state's name or "Layer.Name" (the only layer is "Base Layer").
		public bool IsName(string name) => m_Name != null && (name == m_Name || name == "Base Layer." + m_Name);
	}

	// A script on a state of an Animator. Each Animator works with its own instances: one that another
	// Animator already uses (Instantiate copies the reference) is copied on first use.
	public abstract class StateMachineBehaviour : Object
	{
		[NonSerialized] internal Animator m_Owner;

		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }

		// A new instance with this one's serialized fields (public or [SerializeField]), as Unity copies.
		internal StateMachineBehaviour CopyForAnimator()
		{
			StateMachineBehaviour copy = (StateMachineBehaviour)Activator.CreateInstance(GetType());
			for (Type t = GetType(); t != typeof(StateMachineBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.GetCustomAttribute<NonSerializedAttribute>() != null || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null))
						continue;
					f.SetValue(copy, f.GetValue(this));
				}
			}
			copy.name = name;
			return copy;
		}
	}

	public class Animator : Behaviour
	{
		[Serializable]
		class AnimatorEvent
		{
			public float time;
			public string function;
			public object arg;
		}

		[Serializable]
		class AnimatorStateData
		{
			public string name;
			public float length;
			public bool loop;
			public string trigger;
			public string next;
			public List<AnimatorEvent> events = new List<AnimatorEvent>();
			public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
		}

		// What the scene gives; the first state is the default state. Instantiate copies every field of
		// a built-in component, so the run-time state below is kept in indices and plain lists.
		[SerializeField] List<AnimatorStateData> m_States = new List<AnimatorStateData>();

		public float speed = 1f;
		public bool fireEvents = true;

		int m_Current = -1;
		int m_Frame;
		float m_Time;
		bool m_Fresh;
		readonly List<string> m_Triggers = new List<string>();
		// The behaviours of the states and this Animator's instances of them (pairs whose instance
		// belongs to another Animator were copied with it and are not used).
		readonly List<StateMachineBehaviour> m_OwnKeys = new List<StateMachineBehaviour>();
		readonly List<StateMachineBehaviour> m_OwnValues = new List<StateMachineBehaviour>();

		AnimatorStateData Current => m_Current >= 0 ? m_States[m_Current] : null;

		// Host API: a state of `length` seconds. A SetTrigger(trigger) enters it from any state (again
		// from itself); when it ends it goes to the state `next` (a looping state goes on instead, a
		// state without next stays at its end).
		public void AddState(string name, float length, bool loop = false, string trigger = null, string next = null)
		{
			m_States.Add(new AnimatorStateData { name = name, length = length, loop = loop, trigger = trigger, next = next });
		}

		// Host API: an animation event: at `time` seconds into `state` the method `function` of the
		// object's scripts is called (with arg when given).
		public void AddEvent(string state, float time, string function, object arg = null)
		{
			Find(state).events.Add(new AnimatorEvent { time = time, function = function, arg = arg });
		}

		// Host API: puts a StateMachineBehaviour on a state.
		public void AddBehaviour(StateMachineBehaviour behaviour, string state)
		{
			Find(state).behaviours.Add(behaviour);
		}

		AnimatorStateData Find(string name)
		{
			foreach (AnimatorStateData s in m_States)
				if (s.name == name)
					return s;
			return null;
		}

		StateMachineBehaviour Own(StateMachineBehaviour b)
		{
			for (int i = 0; i < m_OwnKeys.Count; i++)
				if (ReferenceEquals(m_OwnKeys[i], b) && ReferenceEquals(m_OwnValues[i].m_Owner, this))
					return m_OwnValues[i];
			StateMachineBehaviour own = b.m_Owner == null || ReferenceEquals(b.m_Owner, this) ? b : b.CopyForAnimator();
			own.m_Owner = this;
			m_OwnKeys.Add(b);
			m_OwnValues.Add(own);
			return own;
		}

		public T GetBehaviour<T>() where T : StateMachineBehaviour
		{
			foreach (AnimatorStateData s in m_States)
				foreach (StateMachineBehaviour b in s.behaviours)
					if (b is T)
						return (T)Own(b);
			return null;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			if (m_Current >= 0)
				return new AnimatorStateInfo(Current.name);
			return new AnimatorStateInfo(m_States.Count > 0 ? m_States[0].name : null);
		}

		// Unity puts an Animator that was disabled or inactive back to its default state: one not
		// updated last frame starts over.
		void Wake()
		{
			if (m_Frame != 0 && m_Frame < Time.frameCount - 1)
			{
				m_Current = -1;
				m_Triggers.Clear();
			}
			m_Frame = Time.frameCount;
		}

		public void SetTrigger(string name)
		{
			Wake();
			if (!m_Triggers.Contains(name))
				m_Triggers.Add(name);
		}

		// layer -1 or 0 (there is one layer). Without normalizedTime a state already playing goes on and
		// another one starts at 0, as in Unity.
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Wake();
			AnimatorStateData s = Find(stateName);
			if (s == null)
				return;
			if (float.IsNegativeInfinity(normalizedTime))
			{
				if (s == Current)
					return;
				normalizedTime = 0f;
			}
			Enter(s, normalizedTime * s.length);
		}

		void Enter(AnimatorStateData s, float time)
		{
			AnimatorStateData old = Current;
			if (old != null)
			{
				AnimatorStateInfo oldInfo = new AnimatorStateInfo(old.name);
				foreach (StateMachineBehaviour b in old.behaviours.ToArray())
					Own(b).OnStateExit(this, oldInfo, 0);
			}
			m_Current = m_States.IndexOf(s);
			m_Time = time;
			m_Fresh = true;
			AnimatorStateInfo info = new AnimatorStateInfo(s.name);
			foreach (StateMachineBehaviour b in s.behaviours.ToArray())
				Own(b).OnStateEnter(this, info, 0);
		}

		internal override void EngineUpdate(float deltaTime)
		{
			Wake();
			if (m_Current < 0)
			{
				if (m_States.Count == 0)
					return;
				Enter(m_States[0], 0f);
			}

			// A set trigger stays set until a state takes it.
			for (int i = 0; i < m_Triggers.Count; i++)
			{
				AnimatorStateData target = null;
				foreach (AnimatorStateData s in m_States)
					if (s.trigger == m_Triggers[i]) { target = s; break; }
				if (target == null)
					continue;
				m_Triggers.RemoveAt(i);
				i--;
				Enter(target, 0f);
			}

			AnimatorStateData state = Current;
			float prev = m_Time, cur = m_Time + deltaTime * speed;
			bool inclusive = m_Fresh;
			m_Fresh = false;
			m_Time = cur;

			if (fireEvents && state.events.Count > 0)
			{
				List<KeyValuePair<float, int>> hits = new List<KeyValuePair<float, int>>();
				for (int i = 0; i < state.events.Count; i++)
					EventCrossing.Collect(state.events[i].time, state.length, state.loop, prev, cur, inclusive, i, hits);
				EventCrossing.Sort(hits);
				foreach (KeyValuePair<float, int> hit in hits)
				{
					AnimatorEvent ev = state.events[hit.Value];
					gameObject.SendMessage(ev.function, ev.arg);
					// An event that changed the state (or removed the object) ends this state's events.
					if (Current != state || this == null)
						return;
				}
			}

			if (!state.loop && state.next != null && m_Time >= state.length)
			{
				AnimatorStateData next = Find(state.next);
				if (next != null)
					Enter(next, 0f);
			}
		}
	}

	// ---------------------------------------------------------------- legacy Animation

	public enum WrapMode
	{
		Default = 0,
		Loop = 2,
		ClampForever = 8,
	}

	public class AnimationEvent
	{
		public string functionName;
		// Clip time in seconds.
		public float time;
	}

	// An asset: shared by every Animation that has it (and its Instantiate copies), so added events
	// stay on it for all of them, as in Unity.
	public class AnimationClip : Object
	{
		float m_Length;
		readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

		// Host API: a clip of `length` seconds.
		public AnimationClip(string name, float length, WrapMode wrapMode = WrapMode.Default)
		{
			this.name = name;
			m_Length = length;
			this.wrapMode = wrapMode;
		}

		public float length => m_Length;

		// Default and Once stop at the end, Loop starts over, ClampForever stays at the end playing.
		public WrapMode wrapMode;

		public AnimationEvent[] events => m_Events.ToArray();

		public void AddEvent(AnimationEvent evt)
		{
			m_Events.Add(evt);
		}
	}

	public class AnimationState
	{
		internal bool m_Fresh;

		internal AnimationState(string name, AnimationClip clip)
		{
			this.name = name;
			this.clip = clip;
		}

		public string name { get; }
		public AnimationClip clip { get; }
		public float speed = 1f;
		// Seconds played; going on past length while a looping clip plays.
		public float time;
	}

	public class Animation : Behaviour
	{
		// The default clip, played on start.
		public AnimationClip clip;

		[SerializeField] List<AnimationClip> m_Clips = new List<AnimationClip>();
		[SerializeField] List<string> m_ClipNames = new List<string>();

		// Run-time state in plain lists and an index (Instantiate copies every field of a built-in).
		readonly List<AnimationState> m_States = new List<AnimationState>();
		readonly List<string> m_Queue = new List<string>();
		int m_PlayingIndex = -1;
		bool m_Started;

		AnimationState m_Playing
		{
			get => m_PlayingIndex >= 0 ? m_States[m_PlayingIndex] : null;
			set => m_PlayingIndex = value == null ? -1 : m_States.IndexOf(value);
		}

		// Adds (or replaces) the clip played under newName.
		public void AddClip(AnimationClip clip, string newName)
		{
			int i = m_ClipNames.IndexOf(newName);
			if (i >= 0)
				m_Clips[i] = clip;
			else
			{
				m_ClipNames.Add(newName);
				m_Clips.Add(clip);
			}
			for (int s = 0; s < m_States.Count; s++)
				if (m_States[s].name == newName)
				{
					if (s == m_PlayingIndex)
						m_PlayingIndex = -1;
					m_States[s] = new AnimationState(newName, clip);
				}
		}

		public AnimationClip GetClip(string name)
		{
			int i = m_ClipNames.IndexOf(name);
			return i >= 0 ? m_Clips[i] : null;
		}

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState s in m_States)
					if (s.name == name)
						return s;
				AnimationClip c = GetClip(name);
				if (c == null)
					return null;
				AnimationState state = new AnimationState(name, c);
				m_States.Add(state);
				return state;
			}
		}

		// Plays the default clip.
		bool Play()
		{
			if (clip == null)
				return false;
			int i = m_Clips.IndexOf(clip);
			if (i < 0)
			{
				AddClip(clip, clip.name);
				i = m_Clips.IndexOf(clip);
			}
			return Play(m_ClipNames[i]);
		}

		// Stops the others (and what was queued); one already playing goes on without rewinding.
		bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null)
				return false;
			m_Queue.Clear();
			Start(state);
			return true;
		}

		void Start(AnimationState state)
		{
			if (m_Playing == state)
				return;
			if (m_Playing != null)
				m_Playing.time = 0f;
			m_Playing = state;
			state.m_Fresh = true;
		}

		// No blending here: the same as Play.
		public void CrossFade(string animation, float fadeLength = 0.3f)
		{
			Play(animation);
		}

		// Starts after the others have stopped (at once when nothing plays).
		public AnimationState PlayQueued(string animation)
		{
			AnimationState state = this[animation];
			if (state == null)
				return null;
			if (m_Playing == null)
				Start(state);
			else
				m_Queue.Add(animation);
			return state;
		}

		public AnimationState CrossFadeQueued(string animation, float fadeLength = 0.3f)
		{
			return PlayQueued(animation);
		}

		internal override void EngineUpdate(float deltaTime)
		{
			if (!m_Started)
			{
				m_Started = true;
				if (clip != null && m_Playing == null)
					Play();
			}

			AnimationState state = m_Playing;
			if (state == null)
				return;
			AnimationClip c = state.clip;
			bool loop = c.wrapMode == WrapMode.Loop;
			float prev = state.time, cur = state.time + deltaTime * state.speed;
			bool inclusive = state.m_Fresh;
			state.m_Fresh = false;
			state.time = cur;

			AnimationEvent[] events = c.events;
			if (events.Length > 0)
			{
				List<KeyValuePair<float, int>> hits = new List<KeyValuePair<float, int>>();
				for (int i = 0; i < events.Length; i++)
					EventCrossing.Collect(events[i].time, c.length, loop, prev, cur, inclusive, i, hits);
				EventCrossing.Sort(hits);
				foreach (KeyValuePair<float, int> hit in hits)
				{
					gameObject.SendMessage(events[hit.Value].functionName);
					if (m_Playing != state || this == null)
						return;
				}
			}

			if (!loop && c.wrapMode != WrapMode.ClampForever && cur >= c.length)
			{
				state.time = 0f;
				m_Playing = null;
				while (m_Playing == null && m_Queue.Count > 0)
				{
					AnimationState queued = this[m_Queue[0]];
					m_Queue.RemoveAt(0);
					if (queued != null)
						Start(queued);
				}
			}
		}
	}

	// ---------------------------------------------------------------- curves

	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
		}
	}

	// Linear between keys, held at the first and last key's value outside them.
	[Serializable]
	public class AnimationCurve
	{
		[SerializeField] Keyframe[] m_Keys;

		public AnimationCurve(params Keyframe[] keys)
		{
			m_Keys = (Keyframe[])keys.Clone();
			Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time));
		}

		public float Evaluate(float time)
		{
			if (m_Keys.Length == 0)
				return 0f;
			if (time <= m_Keys[0].time)
				return m_Keys[0].value;
			for (int i = 1; i < m_Keys.Length; i++)
			{
				Keyframe a = m_Keys[i - 1], b = m_Keys[i];
				if (time <= b.time)
					return b.time > a.time ? a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time) : b.value;
			}
			return m_Keys[m_Keys.Length - 1].value;
		}
	}
}
