using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using System.Text;
using Rock.Runtime;
using Xunit;

namespace Rock.Tests
{
    public class MarkedAttribute : CachedAttribute
    {
    }

    [Marked]
    public class MarkedType
    {
    }

    /// <summary>
    /// One test for each job that runs through a type the build added.
    /// </summary>
    public class JobTests
    {
        public delegate int IntFunc(int value);

        [Fact]
        public void Grouping_GroupsEqualItems()
        {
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

            builder.Rebuild(graph, ref nodes, new[] { "A" }.GetArrayEnumerator(), n => children[n].GetArrayEnumerator(), true);
            Assert.Equal(new[] { "D", "B", "C", "A" }, nodes);
            Assert.Equal(new[] { 1, 2 }, GraphTests.Outputs(graph, 3));
            Assert.Equal(new[] { 0 }, GraphTests.Outputs(graph, 2));
            Assert.Equal(2, graph[0].InputCount);

            builder.Rebuild(graph, ref nodes, new[] { "A" }.GetArrayEnumerator(), n => children[n].GetArrayEnumerator());
            Assert.Equal(new[] { "A", "C", "B", "D" }, nodes);
            Assert.Equal(new[] { 2, 1 }, GraphTests.Outputs(graph, 0));
            Assert.Equal(new[] { 3 }, GraphTests.Outputs(graph, 1));
            Assert.Equal(4, graph.EdgeCount);
            Assert.True(graph.Validate());

            // A null child is skipped, in the edges as in the traversal.
            children["D"] = new string[] { null };
            builder.Rebuild(graph, ref nodes, new[] { "A" }.GetArrayEnumerator(), n => children[n].GetArrayEnumerator());
            Assert.Equal(new[] { "A", "C", "B", "D" }, nodes);
            Assert.Equal(4, graph.EdgeCount);
        }

        [Fact]
        public void AttributeCache_FindsTypesWithAttribute()
        {
            var types = AttributeCache.GetTypesWithAttribute<MarkedAttribute>();

            Assert.Equal(1, types.Count);
            Assert.Equal(typeof(MarkedType), types[0]);

            // An assembly loaded later, with a type whose base cannot be loaded, still has its marked
            // type listed.
            var missing = new PersistedAssemblyBuilder(new AssemblyName("Missing"), typeof(object).Assembly);
            var missingBase = missing.DefineDynamicModule("Missing").DefineType("Base", TypeAttributes.Public);
            var plugin = new PersistedAssemblyBuilder(new AssemblyName("Plugin"), typeof(object).Assembly);
            var module = plugin.DefineDynamicModule("Plugin");
            var marked = module.DefineType("Marked", TypeAttributes.Public);
            marked.SetCustomAttribute(new CustomAttributeBuilder(typeof(MarkedAttribute).GetConstructor(Type.EmptyTypes), new object[0]));
            marked.DefineField("Attribute", typeof(CachedAttribute), FieldAttributes.Public);
            marked.CreateType();
            module.DefineType("Broken", TypeAttributes.Public, missingBase.CreateType()).CreateType();
            var stream = new MemoryStream();
            plugin.Save(stream);
            var assembly = Assembly.Load(stream.ToArray());
            Assert.Equal(assembly.GetType("Marked"), AttributeCache.GetTypesWithAttribute<MarkedAttribute>()[1]);
        }

        [Fact]
        public void ListAsSpan_ReadsAndWritesTheItems()
        {
            var list = new List<int> { 1, 2, 3 };

            var span = list.AsSpan();
            span[1] = 20;

            Assert.Equal(3, span.Length);
            Assert.Equal(new[] { 1, 20, 3 }, list);
        }

        [Fact]
        public void Filtered_YieldsOnlyPassingItems()
        {
            var result = new List<int>();
            foreach (var item in new[] { 1, 2, 3, 4, 5 }.Filtered(x => x % 2 == 1))
                result.Add(item);

            Assert.Equal(new[] { 1, 3, 5 }, result);
        }

        [Fact]
        public void NativeDelegateCache_Get_ReadsTheVtableSlot()
        {
            IntFunc doubler = x => x * 2;
            IntPtr vtable = Marshal.AllocHGlobal(IntPtr.Size * 2);
            IntPtr instance = Marshal.AllocHGlobal(IntPtr.Size);
            try
            {
                Marshal.WriteIntPtr(vtable, 0, IntPtr.Zero);
                Marshal.WriteIntPtr(vtable, IntPtr.Size, Marshal.GetFunctionPointerForDelegate(doubler));
                Marshal.WriteIntPtr(instance, vtable);

                Assert.Equal(42, NativeDelegateCache<IntFunc>.Get(instance, 1)(21));
            }
            finally
            {
                Marshal.FreeHGlobal(instance);
                Marshal.FreeHGlobal(vtable);
                GC.KeepAlive(doubler);
            }
        }

        [Fact]
        public void Subformat_GetWriter_WritesAStringBuilder()
        {
            var subformat = new SubformatStringBuilder(new StringBuilder("abc"));
            var result = new StringBuilder("x");

            Subformat.GetWriter<SubformatStringBuilder>()(in subformat, default, result);

            Assert.Equal("xabc", result.ToString());
        }

        [Fact]
        public void TextBuilder_AppendsAndGrows()
        {
            var builder = new TextBuilder(4);

            builder.Append("ab");
            builder.Append('c');
            builder.Append(new[] { 'x', 'y', 'z' }, 1, 2);
            builder.AppendStringBuilder(new StringBuilder("12345"), 1, 3);

            Assert.Equal("abcyz234", builder.ToString());
            Assert.Equal(8, builder.Length);
            Assert.True(builder.Capacity >= 8);
        }

        [Fact]
        public void HashSetReader_Intersect()
        {
            var set = new HashSetReader<int>(new HashSet<int> { 1, 2, 3, 4 });

            var result = set.Intersect(new HashSet<int> { 3, 4, 5 }).ToList();

            result.Sort();
            Assert.Equal(new[] { 3, 4 }, result);
        }

        [Fact]
        public void DictionaryReader_OrEmptyAndContainsKeys()
        {
            Dictionary<string, int> missing = null;
            var dictionary = new Dictionary<string, int> { ["a"] = 1, ["b"] = 2 };

            Assert.Equal(0, missing.OrEmpty().Count);
            Assert.True(dictionary.OrEmpty().TryGetValue("b", out var value) && value == 2);
            Assert.True(dictionary.ContainsAnyKey(new[] { "x", "a" }.GetArrayEnumerator()));
            Assert.False(dictionary.ContainsAllKeys(new[] { "x", "a" }.GetArrayEnumerator()));
            Assert.True(dictionary.ContainsAllKeys(new[] { "b", "a" }.GetArrayEnumerator()));
        }
    }
}
