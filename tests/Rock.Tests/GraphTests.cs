/*
 * Checks the graph and grouping code on small hand-traced cases: OrientedGraph edits,
 * GroupAlgorithm's group and slot arrays, Grouping's incremental groups and OrientedGraphBuilder's
 * node numbering. Expected arrays list neighbour node indices, so they record how node and edge
 * numbers shift after each edit.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Rock.Tests
{
    public class GraphTests
    {
        /// <summary>
        /// Gives the node indices at the far end of each output edge, in list order; Inputs gives
        /// the sources of the input edges the same way.
        /// </summary>
        private static int[] Outputs(OrientedGraph graph, int node)
            => Enumerable.Range(0, graph[node].OutputCount).Select(i => graph[node].GetOutput(i).Index).ToArray();

        private static int[] Inputs(OrientedGraph graph, int node)
            => Enumerable.Range(0, graph[node].InputCount).Select(i => graph[node].GetInput(i).Index).ToArray();

        [Fact]
        public void OrientedGraph_EditsNodesAndEdges()
        {
            // Outputs may name nodes not added yet, so the edges are 0 to 1, 0 to 2 and 1 to 2.
            var graph = new OrientedGraph();
            graph.AddNode(1, 2);
            graph.AddNode(2);
            graph.AddNode();
            Assert.Equal(new[] { 0, 1 }, Inputs(graph, 2));
            Assert.True(graph.Validate());

            // AddEdge returns the new edge's slot in node 0's output list. Node 1's edge to node 2
            // moved from number 2 to 3, so edge numbers follow the sources' output lists.
            Assert.Equal(2, graph.AddEdge(0, 0));
            Assert.Equal(new[] { 1, 2, 0 }, Outputs(graph, 0));
            Assert.Equal(1, graph.GetInputIndex(3, out var target));
            Assert.Equal(2, target);
            Assert.Equal(0, graph.GetOutputIndex(3, out var source));
            Assert.Equal(1, source);
            Assert.True(graph.Validate());

            // Edge 0 now goes to node 2, and edge 3 becomes node 1's self-loop, which counts as
            // both its output and its input.
            graph.SwapEdgeTargets(0, 3);
            Assert.Equal(new[] { 2, 2, 0 }, Outputs(graph, 0));
            Assert.Equal(new[] { 1 }, Outputs(graph, 1));
            Assert.Equal(new[] { 1 }, Inputs(graph, 1));
            Assert.True(graph.Validate());

            // Edge 2 is node 0's self-loop, which was also its only input.
            graph.RemoveEdge(2);
            Assert.Equal(new[] { 2, 2 }, Outputs(graph, 0));
            Assert.Equal(0, graph[0].InputCount);
            Assert.True(graph.Validate());

            // The self-loop goes with node 1, and node 2 is renumbered 1.
            graph.RemoveNode(1);
            Assert.Equal((2, 2), (graph.NodeCount, graph.EdgeCount));
            Assert.Equal(new[] { 1, 1 }, Outputs(graph, 0));
            Assert.Equal(new[] { 0, 0 }, Inputs(graph, 1));
            Assert.True(graph.Validate());

            // Swapping edge 0 (node 0 to 2) with edge 3 (node 1 to 3) sends both of node 0's edges
            // to node 3, so removing node 3 drops them too.
            graph = new OrientedGraph();
            graph.AddNode(2, 3);
            graph.AddNode(2, 3);
            graph.AddNode();
            graph.AddNode();
            Assert.True(graph.Validate());
            graph.SwapEdgeTargets(0, 3);
            graph.RemoveNode(3);
            Assert.Equal(new[] { 2, 2 }, Enumerable.Range(0, 3).SelectMany(node => Outputs(graph, node)));
            Assert.Equal(new[] { 1, 1 }, Inputs(graph, 2));
            Assert.True(graph.Validate());
        }

        [Fact]
        public void GroupAlgorithm_BuildsGroupsAndFinalOrder()
        {
            // A is seen first, so its group gets offset 0 and size 2, and B gets offset 2. The ref
            // arrays start empty and are grown, so only their leading entries are checked.
            ArraySlice<string> keys = new[] { "A", "B", "A" };
            var groups = new Group<string>[0];
            var elementToGroup = new int[0];

            Assert.Equal(2, GroupAlgorithm.BuildGroups(keys, new System.Collections.Generic.Dictionary<string, int>(), ref groups, ref elementToGroup));
            Assert.Equal(new[] { ("A", 0, 2), ("B", 2, 1) }, groups.Take(2).Select(g => (g.Key, g.Offset, g.Size)));
            Assert.Equal(new[] { 0, 1, 0 }, elementToGroup.Take(3));

            var finalIndex = new int[0];
            // finalIndex gives each element its slot in group order: the second A takes slot 1 and
            // B takes slot 2.
            Assert.Equal(2, GroupAlgorithm.BuildFinalOrder(keys, new System.Collections.Generic.Dictionary<string, int>(), ref groups, ref finalIndex));
            Assert.Equal(new[] { 0, 2, 1 }, finalIndex.Take(3));
            Assert.Equal(new[] { ("A", 0, 2), ("B", 2, 1) }, groups.Take(2).Select(g => (g.Key, g.Offset, g.Size)));

            // Groups 4, 2 and 7 own slots 0-2, 3-4 and 5. Each element takes its group's next free
            // slot, which gives 0, 3, 1, 2, 5, 4.
            ArraySlice<int> fiveKeys = new[] { 4, 2, 4, 4, 7, 2 };
            var intGroups = new Group<int>[0];
            int[] finalOfFive = new int[0], groupOfFive = new int[0];
            GroupAlgorithm.BuildFinalOrder(fiveKeys, new System.Collections.Generic.Dictionary<int, int>(), ref intGroups, ref finalOfFive, ref groupOfFive);
            Assert.Equal(new[] { 0, 3, 1, 2, 5, 4 }, finalOfFive.Take(6));

            var grouped = new int[3];
            // Writes the element held in each slot, the inverse of finalIndex; here finalIndex is
            // its own inverse.
            GroupAlgorithm.CalculateElements(finalIndex, grouped, 3);
            Assert.Equal(new[] { 0, 2, 1 }, grouped);
        }

        [Fact]
        public void Grouping_GroupsEqualItems()
        {
            // Groups keep first-seen order (b, a, c) and gather every item with their key. A later
            // item joins its existing group.
            var grouping = new Grouping<string>(4, 4);
            foreach (var word in new[] { "b", "a", "b", "c", "a", "b" })
                grouping.Add(word);

            var groups = grouping.Groups;

            Assert.Equal(3, groups.Count);
            Assert.Equal(new[] { "b", "a", "c" }, Enumerable.Range(0, 3).Select(groups.GetKey));
            Assert.Equal(new[] { 3, 2, 1 }, Enumerable.Range(0, 3).Select(i => groups[i].Count));
            Assert.Equal(new[] { "a", "a" }, groups[1].ToArray());

            grouping.Add("c");
            Assert.Equal(new[] { "c", "c" }, grouping.Groups[2].ToArray());
        }

        [Fact]
        public void OrientedGraphBuilder_Rebuild_NumbersATreeWithASharedChild()
        {
            var children = new Dictionary<string, string[]>
            {
                ["A"] = new[] { "B", "C" }, ["B"] = new[] { "D" }, ["C"] = new[] { "D" }, ["D"] = new string[0],
            };
            var builder = new OrientedGraphBuilder<string>();
            var graph = new OrientedGraph();
            var nodes = new string[0];

            // With true, children are numbered before parents (D, B, C, A), and the shared D
            // becomes one node with two inputs.
            builder.Rebuild(graph, ref nodes, new[] { "A" }.GetArrayEnumerator(), n => children[n].GetArrayEnumerator(), true);
            Assert.Equal(new[] { "D", "B", "C", "A" }, nodes);
            Assert.Equal(new[] { 1, 2 }, Outputs(graph, 3));
            Assert.Equal(new[] { 0 }, Outputs(graph, 2));
            Assert.Equal(2, graph[0].InputCount);

            // Without the flag, parents come first and C is numbered before B, while A's outputs
            // keep child order, B then C. The count of 4 edges shows the graph was replaced, not
            // appended to.
            builder.Rebuild(graph, ref nodes, new[] { "A" }.GetArrayEnumerator(), n => children[n].GetArrayEnumerator());
            Assert.Equal(new[] { "A", "C", "B", "D" }, nodes);
            Assert.Equal(new[] { 2, 1 }, Outputs(graph, 0));
            Assert.Equal(new[] { 3 }, Outputs(graph, 1));
            Assert.Equal(4, graph.EdgeCount);
            Assert.True(graph.Validate());

            // A null child is skipped, in the edges as in the traversal.
            children["D"] = new string[] { null };
            builder.Rebuild(graph, ref nodes, new[] { "A" }.GetArrayEnumerator(), n => children[n].GetArrayEnumerator());
            Assert.Equal(new[] { "A", "C", "B", "D" }, nodes);
            Assert.Equal(4, graph.EdgeCount);
        }
    }
}
