/*
 * Runs three demonstrations in turn and prints each result: word counts from a Grouping, a
 * negative number written through a parsed two-section format, and the nodes of a small tree
 * collected by OrientedGraphBuilder, with its edge count.
 */
using System;
using System.Collections.Generic;
using Rock.Text;

// Words grouped with their counts.
var grouping = new Grouping<string>(8, 8);
foreach (var word in "the cat saw the dog and the cat ran".Split(' '))
    grouping.Add(word);

var groups = grouping.Groups;
for (int i = 0; i < groups.Count; i++)
    Console.WriteLine($"{groups.GetKey(i)}: {groups[i].Count}");

// A number formatted with a custom format.
var numberFormat = NumberFormat.Default;
FormatParser.ParseFormat("0,000.00 \\k\\g;(0,000.00)", ref numberFormat, out var format);
var text = new TextBuilder(64);
NumberWriter.Append(text, -1234567.891, ref format);
Console.WriteLine(text.ToString());

// The nodes of a small tree, children first.
var children = new Dictionary<string, string[]>
{
    ["root"] = new[] { "left", "right" },
    ["left"] = new[] { "leaf" },
    ["right"] = new[] { "leaf" },
    ["leaf"] = new string[0],
};
var graph = new OrientedGraph();
var nodes = new string[0];
// Every node the builder reaches must be a key of children, because the Dictionary indexer throws
// for a missing key; leaf is reached from both left and right.
new OrientedGraphBuilder<string>().Rebuild(graph, ref nodes, new[] { "root" }.GetArrayEnumerator(), node => children[node].GetArrayEnumerator(), true);
Console.WriteLine(string.Join(" ", nodes) + $" ({graph.EdgeCount} edges)");
