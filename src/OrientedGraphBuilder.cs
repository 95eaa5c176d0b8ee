using System;
using System.Collections.Generic;

/// <summary>
/// This collects the distinct non-null nodes reachable from the roots and numbers them in
/// post-order, so every child gets a smaller index than its parent.
/// </summary>
public class OrientedGraphBuilder<T>
{
	public OrientedGraphBuilder(int capacity = 0, IEqualityComparer<T> comparer = null)
	{
		m_tmpNodeIndices = new OrderedDictionary<T, int>(capacity, comparer);
		m_tmpNodes = new HashSet<T>(comparer ?? EqualityComparer<T>.Default);
	}

	/// <summary>
	/// Rebuilds the <see cref="OrientedGraph"/> with nodes found by traversing a tree of children.
	/// </summary>
	/// <typeparam name="TEnumerator">Type of the enumerator over nodes in the tree.</typeparam>
	/// <param name="graph">The <see cref="OrientedGraph"/> to build.</param>
	/// <param name="nodeData">The produced array of node data.</param>
	/// <param name="enumerator">Enumerator over nodes in the tree.</param>
	/// <param name="childEnumeratorGetter">
	/// A function that returns an enumerator over children of the given node.
	/// </param>
	/// <param name="childrenFirst">
	/// If <see langword="true"/>, this will follow the order defined by the tree depth-first with
	/// children preceeding parents in the data and sequence. If <see langword="false"/>, parents
	/// will be closer to the begining of the sequence.
	/// </param>
	public void Rebuild<TEnumerator, TChildEnumerator>(
		OrientedGraph graph, ref T[] nodeData, TEnumerator enumerator,
		Func<T, TChildEnumerator> childEnumeratorGetter, bool childrenFirst = false)
		where TEnumerator : IEnumerator<T>
		where TChildEnumerator : IEnumerator<T>
	{
		try
		{
			while (enumerator.MoveNext())
			{
				AddNode(enumerator.Current, childEnumeratorGetter);
			}

			// The graph and the output array are reset only after traversal has succeeded.
			graph.Clear();
			Array.Clear(nodeData, 0, nodeData.Length);
			ArrayHelper.EnsureCapacity(ref nodeData, m_tmpNodeIndices.Count);
			if (childrenFirst)
			{
				foreach (var node in m_tmpNodeIndices)
				{
					nodeData[node.Value] = node.Key;
					graph.AddNode(new ChildEnumerator<TChildEnumerator>(m_tmpNodeIndices, childEnumeratorGetter(node.Key), false));
				}
			}
			else
			{
				// In parent-first mode, indices are mirrored (Count-1-i), so parents come before
				// children. Child indices get the same mirroring through ChildEnumerator.
				foreach (var node in m_tmpNodeIndices.Reversed)
				{
					nodeData[m_tmpNodeIndices.Count - 1 - node.Value] = node.Key;
					// The child enumerator is requested again here, so childEnumeratorGetter must
					// yield the same children each time it is called.
					graph.AddNode(new ChildEnumerator<TChildEnumerator>(m_tmpNodeIndices, childEnumeratorGetter(node.Key), true));
				}
			}

			graph.RebuildInputs();
		}
		finally
		{
			// The temporary sets are emptied even on an exception, so the builder can be reused.
			m_tmpNodes.Clear();
			m_tmpNodeIndices.Clear();
		}
	}

	private void AddNode<TChildEnumerator>(
		T current, Func<T, TChildEnumerator> childEnumeratorGetter)
		where TChildEnumerator : IEnumerator<T>
	{
		// The node is added to the set before recursing, which stops a cycle from repeating
		// forever. Its index is assigned only after all its children are numbered.
		if (current != null && m_tmpNodes.Add(current))
		{
			TChildEnumerator childEnumerator = childEnumeratorGetter(current);
			while (childEnumerator.MoveNext())
			{
				AddNode(childEnumerator.Current, childEnumeratorGetter);
			}

			m_tmpNodeIndices.Add(current, m_tmpNodeIndices.Count);
		}
	}

	private struct ChildEnumerator<TChildEnumerator> : IEnumerator<int>
		where TChildEnumerator : IEnumerator<T>
	{
		private readonly OrderedDictionary<T, int> m_nodes;
		private TChildEnumerator m_childEnumerator;
		private readonly bool m_reverseIndex;

		public int Current
		{
			get
			{
				// Every child is already in m_nodes, because traversal registered it; MoveNext
				// skips the null children that traversal skipped.
				int index = m_nodes[m_childEnumerator.Current];
				return m_reverseIndex ? m_nodes.Count - 1 - index : index;
			}
		}

		public ChildEnumerator(
			OrderedDictionary<T, int> nodes, TChildEnumerator childEnumerator, bool reverseIndex)
		{
			m_nodes = nodes;
			m_childEnumerator = childEnumerator;
			m_reverseIndex = reverseIndex;
		}

		object System.Collections.IEnumerator.Current => Current;

		public void Dispose()
		{
			m_childEnumerator.Dispose();
		}

		public bool MoveNext()
		{
			while (m_childEnumerator.MoveNext())
			{
				if (m_childEnumerator.Current != null)
					return true;
			}
			return false;
		}

		public void Reset()
		{
			m_childEnumerator.Reset();
		}
	}

	private OrderedDictionary<T, int> m_tmpNodeIndices;
	private HashSet<T> m_tmpNodes;
}
