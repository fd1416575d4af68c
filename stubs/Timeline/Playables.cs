// Stand-in for UnityEngine.Playables (director module): playables, script playables, behaviours and frame data; the graph is a small tree run by PlayableDirector.
using System;
using System.Collections.Generic;

namespace UnityEngine.Playables
{
	public enum PlayState
	{
		Paused,
		Playing
	}

	public struct FrameData
	{
		public float deltaTime { get; internal set; }
		public float weight { get; internal set; }
		public PlayState effectivePlayState { get; internal set; }
	}

	public interface IPlayableBehaviour
	{
		void OnGraphStart(Playable playable);
		void OnGraphStop(Playable playable);
		void OnBehaviourPlay(Playable playable, FrameData info);
		void OnBehaviourPause(Playable playable, FrameData info);
		void PrepareFrame(Playable playable, FrameData info);
		void ProcessFrame(Playable playable, FrameData info, object playerData);
	}

	public abstract class PlayableBehaviour : IPlayableBehaviour, ICloneable
	{
		public virtual void OnGraphStart(Playable playable) { }
		public virtual void OnGraphStop(Playable playable) { }
		public virtual void OnBehaviourPlay(Playable playable, FrameData info) { }
		public virtual void OnBehaviourPause(Playable playable, FrameData info) { }
		public virtual void PrepareFrame(Playable playable, FrameData info) { }
		public virtual void ProcessFrame(Playable playable, FrameData info, object playerData) { }

		public virtual object Clone()
		{
			return MemberwiseClone();
		}
	}

	public interface IPlayableAsset
	{
		double duration { get; }
		Playable CreatePlayable(PlayableGraph graph, GameObject owner);
	}

	public abstract class PlayableAsset : ScriptableObject, IPlayableAsset
	{
		public virtual double duration
		{
			get { return double.PositiveInfinity; }
		}

		public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
	}

	// One node of a graph: its behaviour (none for a plain playable), inputs and their weights, time and duration.
	internal sealed class PlayableNode
	{
		public GraphData graph;
		public IPlayableBehaviour behaviour;
		public readonly List<PlayableNode> inputs = new List<PlayableNode>();
		public readonly List<float> weights = new List<float>();
		public double time;
		public double duration = double.PositiveInfinity;
		public bool destroyed;

		public void SetInputCount(int count)
		{
			while (inputs.Count < count)
			{
				inputs.Add(null);
				weights.Add(0f);
			}
		}
	}

	internal sealed class GraphData
	{
		public readonly List<PlayableNode> nodes = new List<PlayableNode>();
		public bool destroyed;
	}

	public struct PlayableGraph
	{
		internal GraphData data;

		public static PlayableGraph Create()
		{
			return new PlayableGraph { data = new GraphData() };
		}

		public void Destroy()
		{
			if (data == null) return;
			data.destroyed = true;
			// Only marks the graph and its nodes destroyed, and the Playable methods here never
			// check that mark; Unity frees the playables.
			foreach (var n in data.nodes) n.destroyed = true;
		}

		internal PlayableNode NewNode(IPlayableBehaviour behaviour, int inputCount)
		{
			if (data == null) data = new GraphData();
			var node = new PlayableNode { graph = data, behaviour = behaviour };
			node.SetInputCount(inputCount);
			data.nodes.Add(node);
			return node;
		}
	}

	public struct Playable
	{
		internal PlayableNode node;

		internal Playable(PlayableNode node)
		{
			this.node = node;
		}

		public static Playable Null
		{
			get { return new Playable(null); }
		}

		public static Playable Create(PlayableGraph graph, int inputCount = 0)
		{
			return new Playable(graph.NewNode(null, inputCount));
		}

		public double GetDuration()
		{
			// A null playable gives a duration of 0 in this stub; on an invalid handle Unity does
			// not hand back a plain 0 like this.
			return node == null ? 0.0 : node.duration;
		}

		public void SetDuration(double value)
		{
			if (node != null) node.duration = value;
		}

		public void SetTime(double value)
		{
			if (node != null) node.time = value;
		}

		public int GetInputCount()
		{
			return node == null ? 0 : node.inputs.Count;
		}

		public Playable GetInput(int inputIndex)
		{
			if (node == null || inputIndex < 0 || inputIndex >= node.inputs.Count) return Null;
			return new Playable(node.inputs[inputIndex]);
		}

		public float GetInputWeight(int inputIndex)
		{
			if (node == null || inputIndex < 0 || inputIndex >= node.weights.Count) return 0f;
			return node.weights[inputIndex];
		}

		public void SetInputWeight(int inputIndex, float weight)
		{
			if (node == null) return;
			// An index past the last input adds inputs here (null playable, weight 0) up to that
			// index, unlike Unity, where setting a weight never changes the input count.
			node.SetInputCount(inputIndex + 1);
			node.weights[inputIndex] = weight;
		}

		internal void ConnectInput(int inputIndex, Playable input, float weight)
		{
			if (node == null) return;
			node.SetInputCount(inputIndex + 1);
			node.inputs[inputIndex] = input.node;
			node.weights[inputIndex] = weight;
		}
	}

	public struct ScriptPlayable<T> where T : class, IPlayableBehaviour, new()
	{
		internal PlayableNode node;

		internal ScriptPlayable(PlayableNode node)
		{
			this.node = node;
		}

		public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0)
		{
			return new ScriptPlayable<T>(graph.NewNode(new T(), inputCount));
		}

		public T GetBehaviour()
		{
			return node == null ? null : node.behaviour as T;
		}

		public static implicit operator Playable(ScriptPlayable<T> playable)
		{
			return new Playable(playable.node);
		}

		public static explicit operator ScriptPlayable<T>(Playable playable)
		{
			if (playable.node != null && !(playable.node.behaviour is T))
			{
				throw new InvalidCastException("Incompatible playable cast to ScriptPlayable<" + typeof(T).Name + ">");
			}
			return new ScriptPlayable<T>(playable.node);
		}
	}
}
