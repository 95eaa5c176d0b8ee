/*
 * Tests the reflection helpers against fixture types that cover each member kind: public, private,
 * static, constant, inherited and non-serialized fields, plus properties, methods, an event and a
 * nested struct. Accessors and delegates are built from field, method and property infos and run
 * against Person instances. Compile turns IL member chains into DynamicMethods, and the attribute
 * cache is checked before and after an assembly is loaded at run time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Xunit;

namespace Rock.Tests
{
    /// <summary>
    /// MarkedType is the only type in this assembly carrying this attribute, which the cache test
    /// relies on.
    /// </summary>
    public class MarkedAttribute : CachedAttribute
    {
    }

    [Marked]
    public class MarkedType
    {
    }

    public class TagAttribute : Attribute
    {
        /// <summary>
        /// This initialiser gives the Name that GetAttributeOrDefault shows when a type has no
        /// TagAttribute.
        /// </summary>
        public string Name = "default";
    }

    /// <summary>
    /// Generic base for Person. Limit is found as an inherited constant, and the private members
    /// are found only by the lookups that search base classes.
    /// </summary>
    public class Base<T>
    {
        public const int Limit = 3;
        private int m_baseField = 1;
        public int Level;

        private int BaseOnly() => m_baseField;
    }

    /// <summary>
    /// Fixture for each member kind the helpers tell apart. m_hidden is private but marked to be
    /// serialized, and Inner is a value type, so accessors must work on boxed and returned copies.
    /// </summary>
    [Tag(Name = "derived")]
    public class Person : Base<string>, IComparable<Person>
    {
        public const int Max = 7;
        public const string Label = "x";
        public static string Shared = "shared";
        public int Age;
        [NonSerialized] public int Skipped;
        [UnityEngine.SerializeField] private int m_hidden = 0;
        public Inner Data;
        public object Tag;

        public string Name { get; set; }
        public static int Instances { get; set; }
        public int Hidden => m_hidden;
        public Inner Copy => Data;
        public event Action Changed;

        public string GetName() => Name;
        public object GetTag() => Tag;
        public void SetName(string name) => Name = name;
        public void Reset() => Name = "";
        public string Greet(string other) => Name + "+" + other;
        public int Add(int x) => Age + x;
        public int Sub(int x) => Age - x;
        public int CompareTo(Person other) => Age.CompareTo(other.Age);
        private static int Twice(int x) => x * 2;
        public void Raise() => Changed?.Invoke();

        public struct Inner
        {
            public int Number;
            public string Text { get; set; }
            public int Next() => Number + 1;
        }
    }

    public class ReflectionTests
    {
        private static readonly Type P = typeof(Person);

        [Fact]
        public void FieldInfoExtensions_MakeAccessorsAndReadSerialization()
        {
            var person = new Person { Age = 3 };
            // ToAccessor returns a Getter/Setter pair, and ToSetter and ToGetter also reach the
            // private field. A static field's getter takes no instance.
            var age = P.GetField("Age").ToAccessor<Person, int>();
            Assert.Equal(3, age.Getter(person));
            age.Setter(person, 4);
            Assert.Equal(4, person.Age);
            P.GetInstanceField("m_hidden").ToSetter<Person, int>()(person, 9);
            Assert.Equal(9, P.GetInstanceField("m_hidden").ToGetter<Person, int>()(person));
            Assert.Equal("shared", P.GetField("Shared").ToGetter<string>()());

            // An object-typed accessor boxes the int field and unboxes on set, while an int getter
            // on the object field Tag unboxes 42.
            var boxedAge = P.GetField("Age").ToAccessor<Person, object>();
            boxedAge.Setter(person, 77);
            Assert.Equal((77, 77), (person.Age, boxedAge.Getter(person)));
            person.Tag = 42;
            Assert.Equal(42, P.GetField("Tag").ToGetter<Person, int>()(person));
            // The setter writes into the boxed struct itself, so the getter reads 6 back from the
            // same box.
            object boxedInner = new Person.Inner();
            typeof(Person.Inner).GetField("Number").ToSetter<object, int>()(boxedInner, 6);
            Assert.Equal(6, typeof(Person.Inner).GetField("Number").ToGetter<object, int>()(boxedInner));

            // Public instance fields and private fields marked for serialization count as
            // serialized; NonSerialized and static fields do not.
            Assert.True(P.GetField("Age").IsSerialized());
            Assert.False(P.GetField("Skipped").IsSerialized());
            Assert.True(P.GetInstanceField("m_hidden").IsSerialized());
            Assert.False(P.GetField("Shared").IsSerialized());

            // A value type that does not match the field, or an owner type that does not declare
            // it, throws ArgumentException.
            Assert.Throws<ArgumentException>(() => P.GetField("Age").ToGetter<Person, string>());
            Assert.Throws<ArgumentException>(() => P.GetField("Age").ToSetter<string, int>());
        }

        [Fact]
        public void MemberAndMethodInfoExtensions_MakeDelegates()
        {
            var person = new Person { Name = "ann", Age = 2 };
            // A getter method yields an accessor with no Setter, and a setter method one with no
            // Getter. A property gives both, an event no Getter, and Greet, which takes an
            // argument and returns a value, no Setter.
            var getter = P.GetMethod("GetName").ToAccessor<Person, string>();
            Assert.Equal(("ann", true), (getter.Getter(person), getter.Setter == null));
            var setter = P.GetMethod("SetName").ToAccessor<Person, string>();
            setter.Setter(person, "bob");
            Assert.Equal(("bob", true), (person.Name, setter.Getter == null));
            var property = P.GetProperty("Name").ToAccessor<Person, string>();
            property.Setter(person, "cy");
            Assert.Equal("cy", property.Getter(person));
            Assert.Null(P.GetEvent("Changed").ToAccessor<Person, string>().Getter);
            Assert.Null(P.GetMethod("Greet").ToAccessor<Person, string>().Setter);

            P.GetMethod("Reset").ToAction<Person>()(person);
            Assert.Equal("", person.Name);
            person.Name = "di";
            Assert.Equal("di+x", P.GetMethod("Greet").ToFunc<Person, string, string>()(person, "x"));
            Assert.Equal("di", P.GetMethod("GetName").ToGetter<Person, string>()(person));
            P.GetMethod("SetName").ToSetter<Person, string>()(person, "ed");
            // ToDelegate builds an open delegate that takes the instance first, or, when person is
            // passed, one bound to it.
            Assert.Equal("ed", P.GetMethod("GetName").ToDelegate<Func<Person, string>>()(person));
            Assert.Equal("ed", P.GetMethod("GetName").ToDelegate<Func<string>>(person)());
            // The boxed getters box a string or int result into object, or unbox an object result
            // into int.
            Assert.Equal("ed", P.GetMethod("GetName").ToGetterBoxed<Person, object>()(person));
            Assert.Equal(0, P.GetProperty("Hidden").GetGetMethod().ToGetterBoxed<Person, object>()(person));
            person.Tag = 42;
            Assert.Equal(42, P.GetMethod("GetTag").ToGetterBoxed<Person, int>()(person));
            Assert.Throws<NotSupportedException>(() => GetterSetterHelper.Factory<object, int>.Create(typeof(int)));

            // GetPath joins member names with dots. GetPathWithType prefixes the first member's
            // declaring type name, and an empty path yields the supplied fallback.
            var path = new MemberInfo[] { P.GetProperty("Name"), typeof(string).GetProperty("Length") };
            Assert.Equal("Name.Length", path.GetPath());
            Assert.Equal("Person.Name.Length", path.GetPathWithType());
            Assert.Equal("none", new MemberInfo[0].GetPathWithType("none"));
            // Fields, properties and methods report their value type, and an event throws
            // NotSupportedException.
            Assert.Equal(typeof(int), typeof(string).GetProperty("Length").GetReturnType());
            Assert.Equal(typeof(int), P.GetField("Age").GetReturnType());
            Assert.Equal(typeof(string), P.GetMethod("GetName").GetReturnType());
            Assert.Throws<NotSupportedException>(() => P.GetEvent("Changed").GetReturnType());

            // A parameterless method returning a value counts as a member access; a void method or
            // one taking an argument does not.
            Assert.True(P.GetMethod("GetName").IsMemberAccess());
            Assert.False(P.GetMethod("Reset").IsMemberAccess());
            Assert.False(P.GetMethod("Greet").IsMemberAccess());
            Assert.Equal(typeof(string), P.GetMethod("Greet").GetParameterType(0));
            Assert.Null(P.GetMethod("Greet").GetParameterType(1));
            // For the extension method GetFirstPart the this-parameter is dropped, leaving char.
            // For an instance method the declaring type is prepended, while a static method keeps
            // only its own parameters.
            Assert.Equal(new[] { typeof(char) }, typeof(StringExtensions).GetMethod("GetFirstPart").GetParameterTypesExceptFirst());
            Assert.Equal(new[] { P, typeof(string) }, P.GetMethod("Greet").GetParameterTypesIncludingThis());
            Assert.Equal(new[] { typeof(int) }, P.GetMethod("Twice", BindingFlags.Static | BindingFlags.NonPublic).GetParameterTypesIncludingThis());
            // Matching is exact. Greet fits an open Func that takes Person first, but a string
            // return does not match object, and a Func without the instance does not match an
            // instance method.
            Assert.True(P.GetMethod("Greet").MatchesSignature<Func<Person, string, string>>());
            Assert.False(P.GetMethod("GetName").MatchesSignature<Func<Person, object>>());
            Assert.False(P.GetMethod("GetName").MatchesSignature<Func<string>>());
        }

        /// <summary>
        /// Emits a method that loads its Person argument, lets EmitMemberAccess walk the member
        /// chain to a TResult, and returns that result.
        /// </summary>
        private static Func<Person, TResult> Compile<TResult>(params MemberInfo[] members)
        {
            var method = new DynamicMethod("access", typeof(TResult), new[] { P }, true);
            var il = method.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.EmitMemberAccess(members, P, typeof(TResult));
            il.Emit(OpCodes.Ret);
            return method.ToDelegate<Func<Person, TResult>>();
        }

        [Fact]
        public void ILGeneratorExtensions_EmitMemberChains()
        {
            var person = new Person { Data = new Person.Inner { Number = 5, Text = "abc" }, Tag = 42 };
            var data = P.GetField("Data");
            var number = typeof(Person.Inner).GetField("Number");

            // Field, property and method steps chain through the struct field Data: Text is read
            // and upper-cased to ABC.
            Assert.Equal("ABC", Compile<string>(data, typeof(Person.Inner).GetProperty("Text"), typeof(string).GetMethod("ToUpper", Type.EmptyTypes))(person));
            Assert.Equal(5, Compile<int>(data, number)(person));
            // Requesting object boxes the int result, and Tag's boxed 42 unboxes to int.
            Assert.Equal(5, Compile<object>(data, number)(person));
            Assert.Equal(42, Compile<int>(P.GetField("Tag"))(person));
            // Copy returns Inner by value, and a field read or the Next call (5 + 1 = 6) still
            // works on that returned copy.
            Assert.Equal(5, Compile<int>(P.GetProperty("Copy"), number)(person));
            Assert.Equal(6, Compile<int>(P.GetProperty("Copy"), typeof(Person.Inner).GetMethod("Next"))(person));

            var type = P;
            // EmitMemberAccess rejects a static field, a method taking a parameter, a void method
            // and an event with ArgumentException. This generator never becomes a finished method.
            var il = new DynamicMethod("bad", null, Type.EmptyTypes).GetILGenerator();
            Assert.Throws<ArgumentException>(() => il.EmitMemberAccess(P.GetField("Shared"), ref type));
            Assert.Throws<ArgumentException>(() => il.EmitMemberAccess(P.GetMethod("Greet"), ref type));
            Assert.Throws<ArgumentException>(() => il.EmitMemberAccess(P.GetMethod("Reset"), ref type));
            Assert.Throws<ArgumentException>(() => il.EmitMemberAccess((MemberInfo)P.GetEvent("Changed"), ref type));
        }

        [Fact]
        public void TypeExtensions_FindMembers()
        {
            // Is follows inheritance one way: Person is a Base<string>, but not the reverse.
            Assert.True(P.Is<IComparable<Person>>());
            Assert.True(P.Is(typeof(Base<string>)));
            Assert.False(typeof(Base<string>).Is(P));
            // The int constants come from both Person and its base, and the string Label is left
            // out. The names are sorted so the check does not depend on their order.
            Assert.Equal(new[] { "Limit:3", "Max:7" }, P.GetConstants<int>().Select(c => c.Info.Name + ":" + c.Value).OrderBy(s => s));

            // Plain lookups search only the declared type, so the base's private field and method
            // need the Inherited forms. With inheritance on, the public Level appears once.
            Assert.NotNull(P.GetInstanceField("m_hidden"));
            Assert.Null(P.GetInstanceField("m_baseField"));
            Assert.NotNull(P.GetInstanceFieldInherited("m_baseField"));
            Assert.Contains(P.GetInstanceFields(true), f => f.Name == "m_baseField");
            Assert.DoesNotContain(P.GetInstanceFields(false), f => f.Name == "m_baseField");
            Assert.Single(P.GetInstanceFields(true), f => f.Name == "Level");
            Assert.NotNull(P.GetStaticField("Shared"));
            Assert.Null(P.GetStaticField("Age"));
            Assert.NotNull(P.GetInstanceProperty("Name"));
            Assert.NotNull(P.GetStaticProperty("Instances"));
            Assert.NotNull(P.GetInstanceMethod("Reset"));
            Assert.NotNull(P.GetStaticMethod("Twice"));
            Assert.Null(P.GetInstanceMethod("BaseOnly"));
            Assert.NotNull(P.GetInstanceMethodInherited("BaseOnly"));

            var person = new Person { Age = 10 };
            // The delegate type picks the form: a Person first parameter gives an open delegate,
            // and passing person binds it.
            Assert.Equal(12, P.GetInstanceMethod<Func<Person, int, int>>("Add")(person, 2));
            Assert.Equal(8, P.GetInstanceMethod<Func<int, int>>("Sub", person)(2));
            Assert.Equal(6, P.GetStaticMethod<Func<int, int>>("Twice")(3));
            // FindMethod searches by signature alone. Twice is Person's only private static
            // int-to-int method, no public static method returns double, and both Add and Sub fit
            // Func<Person, int, int>, so that lookup throws.
            Assert.Equal(4, P.FindMethod<Func<int, int>>(BindingFlags.Static | BindingFlags.NonPublic)(2));
            Assert.Null(P.FindMethod<Func<double>>(BindingFlags.Static | BindingFlags.Public));
            Assert.Throws<InvalidOperationException>(() => P.FindMethod<Func<Person, int, int>>(BindingFlags.Instance | BindingFlags.Public));
        }

        [Fact]
        public void TypeExtensions_DescribeTypes()
        {
            Assert.Equal("int", typeof(int).GetTypeNameAlias());
            Assert.Equal("Person", P.GetTypeNameAlias());
            Assert.True(typeof(int?).IsNullable());
            Assert.False(typeof(int).IsNullable());
            // Friendly names give generic arguments by their CLR names inside angle brackets, keep
            // + for nested types, and show the parameter name for an open type. TypeNameCache's
            // Name drops the outer type.
            Assert.Equal("Dictionary<Int32, List<String>>", typeof(Dictionary<int, List<string>>).GetFriendlyName());
            Assert.Equal("Person+Inner", TypeNameCache<Person.Inner>.FriendlyName);
            Assert.Equal("List<T>", typeof(List<>).GetFriendlyName());
            Assert.EndsWith("+Enumerator", typeof(Dictionary<int, string>.Enumerator).GetFriendlyName());
            Assert.Equal("Inner", TypeNameCache<Person.Inner>.Name);

            // Person is not generic itself, so the match comes from its base Base<string>, whose
            // arguments are handed back. On a miss the out argument is null.
            Assert.True(P.IsGenericType(typeof(Base<>), out Type[] args) && args[0] == typeof(string));
            Assert.True(typeof(Dictionary<int, string>).IsGenericType(typeof(Dictionary<,>), out Type key, out Type value));
            Assert.Equal((typeof(int), typeof(string)), (key, value));
            Assert.False(P.IsGenericType(typeof(List<>), out Type arg0));
            Assert.Null(arg0);

            // GetAttribute returns null when the attribute is absent, while GetAttributeOrDefault
            // gives an instance whose Name is the field default.
            Assert.Equal("derived", P.GetAttribute<TagAttribute>().Name);
            Assert.Null(typeof(int).GetAttribute<TagAttribute>());
            Assert.Equal("default", typeof(int).GetAttributeOrDefault<TagAttribute>().Name);
            Assert.True(P.TryGetDefaultConstructor(out var constructor) && constructor != null);
            Assert.False(typeof(string).HasDefaultConstructor());
            // Only base classes are searched, so Base<int> does not count as having Base<> as a
            // base, whereas IList<int> counts as implementing IList<>.
            Assert.True(P.HasGenericBaseClass(typeof(Base<>), out var baseType) && baseType == typeof(Base<string>));
            Assert.False(typeof(Base<int>).HasGenericBaseClass(typeof(Base<>), out _));
            Assert.True(P.ImplementsGenericInterface(typeof(IComparable<>), out var implemented) && implemented == typeof(IComparable<Person>));
            Assert.True(typeof(IList<int>).ImplementsGenericInterface(typeof(IList<>), out implemented) && implemented == typeof(IList<int>));
            Assert.False(typeof(int[]).ImplementsGenericInterface(typeof(IDictionary<,>), out implemented));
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
            // The plugin is saved to a memory stream and loaded from its bytes, after which the
            // cache lists its Marked type after MarkedType.
            var stream = new MemoryStream();
            plugin.Save(stream);
            var assembly = Assembly.Load(stream.ToArray());
            Assert.Equal(assembly.GetType("Marked"), AttributeCache.GetTypesWithAttribute<MarkedAttribute>()[1]);
        }
    }
}
