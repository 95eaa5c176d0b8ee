/*
 * Stores a directed graph in flat arrays. Each node's outgoing edges occupy a contiguous range of
 * the edge array, with the ranges ordered by source node. Incoming edges are kept as a separate
 * list of edge indices grouped by target node, and that list is rebuilt lazily. Mutators update
 * output ranges and input counts at once but only mark the input list dirty; RebuildInputs
 * recomputes it, and every input lookup calls it first. Node and Edge are handles holding a graph
 * and an index, so after removals shift indices they refer to different data.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

/// <summary>
/// A directed acyclic graph with nodes and edges encoded in a modifiable array.
/// </summary>
public class OrientedGraph
{
	/// <summary>
	/// The capacity of the node data array.
	/// </summary>
	public int NodeCapacity
	{
		get => m_nodes.Length;
		set
		{
			// Clamped to the node count so shrinking never drops live nodes.
			value = Math.Max(value, m_nodeCount);
			Array.Resize(ref m_nodes, value);
		}
	}

	/// <summary>
	/// The capacity of the edge data arrays.
	/// </summary>
	public int EdgeCapacity
	{
		get => m_edges.Length;
		set
		{
			// Both edge arrays are resized together; RebuildInputs also reallocates the input
			// array whenever its length differs from the edge array.
			value = Math.Max(value, m_edgeCount);
			Array.Resize(ref m_edges, value);
			Array.Resize(ref m_inputEdges, value);
		}
	}

	public int NodeCount => m_nodeCount;

	public int EdgeCount => m_edgeCount;

	public Node this[int nodeIndex] => new Node(this, nodeIndex);

	public Node GetNode(int nodeIndex)
	{
		return new Node(this, nodeIndex);
	}

	public Edge GetEdge(int edgeIndex)
	{
		return new Edge(this, edgeIndex);
	}

	public void EnsureCapacity(int nodeCapacity, int edgeCapacity)
	{
		ArrayHelper.EnsureCapacity(ref m_nodes, nodeCapacity);
		ArrayHelper.EnsureCapacity(ref m_edges, edgeCapacity);
		ArrayHelper.EnsureCapacity(ref m_inputEdges, edgeCapacity);
	}

	public void Clear()
	{
		// Only live node entries are zeroed so input counts start fresh; with no edges left the
		// input list is trivially current, so it is marked clean.
		Array.Clear(m_nodes, 0, m_nodeCount);
		m_nodeCount = 0;
		m_edgeCount = 0;
		m_inputsDirty = false;
	}

	public void AddNode(params int[] outputNodeIndices)
	{
		AddNode(new ArrayReader<int>.Enumerator(outputNodeIndices));
	}

	public void AddNode<TOutputEnumerator>(TOutputEnumerator outputEnumerator)
		where TOutputEnumerator : IEnumerator<int>
	{
		// The new node takes the next index and its edges go at the end of the edge array, so its
		// output range follows every existing range.
		int outputStart = m_edgeCount;
		int outputCount = 0;
		while (outputEnumerator.MoveNext())
		{
			EdgeData edgeData;
			edgeData.TargetNodeIndex = outputEnumerator.Current;
			edgeData.SourceNodeIndex = m_nodeCount;
			ArrayHelper.Add(ref m_edges, ref m_edgeCount, edgeData);

			outputCount += 1;

			// A target may be a node not added yet, so the array grows to cover it and its input
			// count is recorded ahead of time; when that node is added later only its output
			// fields are set, keeping the count.
			ArrayHelper.EnsureCapacity(ref m_nodes, edgeData.TargetNodeIndex + 1);
			m_nodes[edgeData.TargetNodeIndex].InputCount += 1;
		}

		ArrayHelper.EnsureCapacity(ref m_nodes, m_nodeCount + 1);
		m_nodes[m_nodeCount].OutputStart = outputStart;
		m_nodes[m_nodeCount].OutputCount = outputCount;
		m_nodeCount += 1;

		m_inputsDirty = true;
	}

	public void RemoveNode(int nodeIndex)
	{
		// Removing inputs and then outputs leaves no edge touching the node, so the renumbering
		// below never meets its own index.
		RemoveInputEdges(nodeIndex);
		RemoveOutputEdges(nodeIndex);

		// This cannot be throttled by m_inputsDirty since it's a global change.
		for (int i = 0; i < m_edgeCount; ++i)
		{
			DecrementNodeIndex(ref m_edges[i], nodeIndex);
		}

		ArrayHelper.RemoveAt(m_nodes, ref m_nodeCount, nodeIndex);

		m_inputsDirty = true;
	}

	public int AddEdge(int sourceNodeIndex, int targetNodeIndex)
	{
		// The edge is inserted right after the source's last output, keeping that node's outputs
		// contiguous; later nodes' ranges shift up by one below. Example: outputs at 4 and 5 give
		// the new edge index 6.
		int edgeIndex = m_nodes[sourceNodeIndex].OutputStart + m_nodes[sourceNodeIndex].OutputCount;

		EdgeData edgeData;
		edgeData.TargetNodeIndex = targetNodeIndex;
		edgeData.SourceNodeIndex = sourceNodeIndex;
		ArrayHelper.Insert(ref m_edges, ref m_edgeCount, edgeIndex, edgeData);

		m_nodes[sourceNodeIndex].OutputCount += 1;
		// Increment all OutputStart indices of nodes after sourceNodeIndex.
		for (int i = sourceNodeIndex + 1; i < m_nodeCount; ++i)
		{
			m_nodes[i].OutputStart += 1;
		}

		ArrayHelper.EnsureCapacity(ref m_nodes, targetNodeIndex + 1);
		m_nodes[targetNodeIndex].InputCount += 1;

		m_inputsDirty = true;

		return edgeIndex;
	}

	public void RemoveEdge(int edgeIndex)
	{
		EdgeData edgeData = m_edges[edgeIndex];
		// Edges after this index shift down by one, which is why later nodes' OutputStart is
		// decremented; stored input indices stay stale until rebuilt.
		ArrayHelper.RemoveAt(m_edges, ref m_edgeCount, edgeIndex);

		m_nodes[edgeData.TargetNodeIndex].InputCount -= 1;

		m_nodes[edgeData.SourceNodeIndex].OutputCount -= 1;
		// Decrement all OutputStart indices of nodes after sourceNodeIndex.
		for (int i = edgeData.SourceNodeIndex + 1; i < m_nodeCount; ++i)
		{
			m_nodes[i].OutputStart -= 1;
		}

		m_inputsDirty = true;
	}

	/// <summary>
	/// Gets relative input edge index.
	/// </summary>
	public int GetInputIndex(int edgeIndex, out int targetNodeIndex)
	{
		RebuildInputs();
		targetNodeIndex = m_edges[edgeIndex].TargetNodeIndex;
		// The result is the edge's position among its target's inputs, found by a linear search
		// after the rebuild.
		return FindNodeInputIndex(targetNodeIndex, edgeIndex, out _);
	}

	/// <summary>
	/// Gets relative output edge index.
	/// </summary>
	public int GetOutputIndex(int edgeIndex, out int sourceNodeIndex)
	{
		sourceNodeIndex = m_edges[edgeIndex].SourceNodeIndex;
		// Outputs are contiguous, so the position is an offset from the node's first output and
		// needs no rebuild. Example: OutputStart 4 and edge 6 give 2.
		return edgeIndex - m_nodes[sourceNodeIndex].OutputStart;
	}

	private int FindNodeInputEdgeIndex(int nodeIndex, int edgeIndex)
	{
		// Adding the node's input start turns the relative position into a slot in the input edge
		// array.
		return FindNodeInputIndex(nodeIndex, edgeIndex, out int inputStart) + inputStart;
	}

	/// <summary>
	/// Finds input index for given node and edge index.
	/// </summary>
	private int FindNodeInputIndex(int nodeIndex, int edgeIndex, out int inputStart)
	{
		RebuildInputs();
		NodeData node = m_nodes[nodeIndex];
		inputStart = node.InputStart;
		for (int i = 0; i < node.InputCount; ++i)
		{
			if (m_inputEdges[inputStart + i] == edgeIndex)
			{
				return i;
			}
		}

		// Reached only when the edge does not target this node.
		throw new InvalidOperationException("Oriented graph inconsistent!");
	}

	public void SwapEdgeTargets(int edgeIndex, int otherEdgeIndex)
	{
		int nodeIndex = m_edges[edgeIndex].TargetNodeIndex;
		int otherNodeIndex = m_edges[otherEdgeIndex].TargetNodeIndex;
		// The inputs are marked for rebuilding rather than patched, so each node's inputs stay in
		// ascending edge order, which RemoveInputEdges relies on. Input counts do not change.
		m_edges[edgeIndex].TargetNodeIndex = otherNodeIndex;
		m_edges[otherEdgeIndex].TargetNodeIndex = nodeIndex;

		m_inputsDirty = true;
	}

	public int RemoveInputEdges(int nodeIndex)
	{
		RebuildInputs();
		NodeData node = m_nodes[nodeIndex];
		// Edges are removed from the highest index down; since the input list is ascending, each
		// removal shifts only edges above those still pending, so the cached list stays usable
		// without a rebuild between removals.
		for (int i = node.InputCount - 1; i >= 0; --i)
		{
			RemoveEdge(m_inputEdges[node.InputStart + i]);
		}

		// node is a copy taken before the loop, so this is the number of edges removed.
		return node.InputCount;
	}

	public int RemoveOutputEdges(int nodeIndex)
	{
		NodeData node = m_nodes[nodeIndex];
		if (node.OutputCount > 0)
		{
			// Decrement all OutputStart indices of nodes after sourceNodeIndex.
			for (int i = nodeIndex + 1; i < m_nodeCount; ++i)
			{
				// Later ranges shift by the whole removed count at once instead of one step per
				// edge.
				m_nodes[i].OutputStart -= node.OutputCount;
			}

			for (int i = 0; i < node.OutputCount; ++i)
			{
				m_nodes[m_edges[node.OutputStart + i].TargetNodeIndex].InputCount -= 1;
			}

			// The whole contiguous range goes in one call; this node's OutputStart is left as is
			// and now equals the start of the next node's range.
			ArrayHelper.RemoveAt(m_edges, ref m_edgeCount, node.OutputStart, node.OutputCount);

			m_nodes[nodeIndex].OutputCount = 0;

			m_inputsDirty = true;
		}

		// Read from the copy taken before removal, so it is the number of edges removed.
		return node.OutputCount;
	}

	public bool Validate()
	{
		RebuildInputs();
		for (int i = 0; i < m_nodeCount; ++i)
		{
			Node node = this[i];
			for (int j = 0; j < node.InputCount; ++j)
			{
				Edge edge = node.GetInputEdge(j);
				// An input must be an in-range edge, with an in-range source, that targets node i;
				// outputs are checked the same way with source and target swapped. The first
				// mismatch returns false.
				if (!(edge.IsValid && edge.Source.IsValid && edge.Target.Index == i))
				{
					return false;
				}
			}
			for (int j = 0; j < node.OutputCount; ++j)
			{
				Edge edge = node.GetOutputEdge(j);
				if (!(edge.IsValid && edge.Target.IsValid && edge.Source.Index == i))
				{
					return false;
				}
			}
		}
		return true;
	}

	private static void Swap(ref int x, ref int y)
	{
		int z = x;
		x = y;
		y = z;
	}

	private static void DecrementNodeIndex(ref EdgeData edgeData, int nodeIndex)
	{
		// Example: with node 2 removed, an edge 3→5 becomes 2→4 and an edge 0→1 is unchanged.
		if (edgeData.SourceNodeIndex > nodeIndex)
		{
			edgeData.SourceNodeIndex -= 1;
		}
		if (edgeData.TargetNodeIndex > nodeIndex)
		{
			edgeData.TargetNodeIndex -= 1;
		}
	}

	public void RebuildInputs()
	{
		if (m_inputsDirty)
		{
			int totalInputCount = 0;
			// The first pass turns input counts into start offsets by a running sum and zeroes the
			// counts; the second pass counts them back up while placing each edge. Example: counts
			// 0, 2, 1 give starts 0, 0, 2.
			for (int i = 0; i < m_nodeCount; ++i)
			{
				InitInputStart(ref m_nodes[i], ref totalInputCount);
			}

			if (m_inputEdges.Length != m_edges.Length)
			{
				m_inputEdges = new int[m_edges.Length];
			}

			// Edges are visited in ascending order, so each node's input list is ascending, which
			// RemoveInputEdges relies on.
			for (int i = 0; i < m_edgeCount; ++i)
			{
				int inputEdgeIndex = AddInputIndex(ref m_nodes[m_edges[i].TargetNodeIndex]);
				m_inputEdges[inputEdgeIndex] = i;
			}

			m_inputsDirty = false;
		}
	}

	private static void InitInputStart(ref NodeData node, ref int totalInputCount)
	{
		node.InputStart = totalInputCount;
		totalInputCount += node.InputCount;
		node.InputCount = 0;
	}

	private static int AddInputIndex(ref NodeData node)
	{
		return node.InputStart + node.InputCount++;
	}

	public struct Node
	{
		public readonly OrientedGraph Graph;
		public readonly int Index;

		/// <summary>
		/// Only a range check; it does not confirm the handle still means the same node after
		/// removals.
		/// </summary>
		public bool IsValid => Index >= 0 && Index < Graph.m_nodeCount;
		public int OutputCount => Graph.m_nodes[Index].OutputCount;
		public int InputCount => Graph.m_nodes[Index].InputCount;

		public Node(OrientedGraph graph, int index)
		{
			Graph = graph;
			Index = index;
		}

		public Edge GetOutputEdge(int outputIndex)
		{
			int outputStart = Graph.m_nodes[Index].OutputStart;
			return new Edge(Graph, outputStart + outputIndex);
		}

		public Edge GetInputEdge(int inputIndex)
		{
			// Input lookups need a current input list, so they rebuild first; output lookups read
			// the output range directly.
			Graph.RebuildInputs();
			int inputStart = Graph.m_nodes[Index].InputStart;
			return new Edge(Graph, Graph.m_inputEdges[inputStart + inputIndex]);
		}

		public Node GetOutput(int outputIndex)
		{
			int outputStart = Graph.m_nodes[Index].OutputStart;
			return new Node(Graph, Graph.m_edges[outputStart + outputIndex].TargetNodeIndex);
		}

		public Node GetInput(int inputIndex)
		{
			Graph.RebuildInputs();
			int inputStart = Graph.m_nodes[Index].InputStart;
			int inputEdgeIndex = Graph.m_inputEdges[inputStart + inputIndex];
			return new Node(Graph, Graph.m_edges[inputEdgeIndex].SourceNodeIndex);
		}
	}

	public struct Edge
	{
		public readonly OrientedGraph Graph;
		public readonly int Index;

		public bool IsValid => Index >= 0 && Index < Graph.m_edgeCount;
		public Node Source => new Node(Graph, Graph.m_edges[Index].SourceNodeIndex);
		public Node Target => new Node(Graph, Graph.m_edges[Index].TargetNodeIndex);

		public Edge(OrientedGraph graph, int index)
		{
			Graph = graph;
			Index = index;
		}
	}

	private NodeData[] m_nodes = EmptyArray<NodeData>.Value;
	private EdgeData[] m_edges = EmptyArray<EdgeData>.Value;
	/// <summary>
	/// Edge indices grouped by target node, each group starting at that node's InputStart; valid
	/// only while m_inputsDirty is false.
	/// </summary>
	private int[] m_inputEdges = EmptyArray<int>.Value;
	private int m_nodeCount;
	private int m_edgeCount;
	/// <summary>
	/// Set by every mutation; cleared by RebuildInputs and Clear.
	/// </summary>
	private bool m_inputsDirty;

	private struct EdgeData
	{
		public int SourceNodeIndex;
		public int TargetNodeIndex;
	}

	private struct NodeData
	{
		public int OutputStart;
		public int OutputCount;
		/// <summary>
		/// Only valid after RebuildInputs, unlike InputCount, which mutators keep current.
		/// </summary>
		public int InputStart;
		public int InputCount;
	}
}
