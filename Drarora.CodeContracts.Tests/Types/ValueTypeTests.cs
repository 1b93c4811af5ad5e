using NUnit.Framework;
using Drarora.CodeContracts.Translation;
using Drarora.Model.PIM;
using static Drarora.Tests.CodeContracts.Types.TypesTestUtils;

namespace Drarora.Tests.CodeContracts.Types
{
    [TestFixture]
    public class ValueTypeTests
    {
        [Test]
        public void EnumerationTest()
        {
            var s = new PIMSchema();
            var e = s.AddEnumeration("E");
            s.AddEnumerationLiteral(e, "a");
            s.AddEnumerationLiteral(e, "b-c");
            s.AddAttribute(s.AddClass("A"), "e", e);
            var files = Translate(s, "context A inv: self.e <> E::a", out var errors);
            AssertFile(files, "E.cs", "public enum E { A, BC, }");
            AssertFile(files, "A.cs", "using System.Diagnostics.Contracts; using Drarora.SupportingClasses; public class A { public virtual E E { get; set; } " +
                "[ContractInvariantMethod] private void Invariants() { Contract.Invariant((bool)(Ocl.Enum<E>(this.E) != Ocl.Enum<E>(E.A))); } }");

            s = new PIMSchema();
            s.AddAttribute(s.AddClass("A"), "e", s.AddEnumeration("colour"));
            AssertFile(Translate(s, null, out errors), "A.cs", "public class A { public virtual Colour E { get; set; } }");
        }

        [Test]
        public void DataTypeTest()
        {
            var s = new PIMSchema();
            var d = s.AddDataType("D");
            s.AddAttribute(d, "v", s.Integer);
            s.AddAttribute(d, "w", s.Integer);
            s.AddOperation(d, "twice", s.Integer).IsQuery = true;
            var files = Translate(s, "context D inv: self.v > 0\ncontext D::twice() : Integer body: self.v * 2", out var errors);
            CollectionAssert.IsEmpty(errors);
            AssertFile(files, "D.cs", "using System.Diagnostics.Contracts; using Drarora.SupportingClasses; public struct D { " +
                "public int V { get; private set; } public int W { get; private set; } public D(int v, int w) : this() { this.V = v; this.W = w; } " +
                "public int Twice() { return Ocl.Let<D, int>(this, self => (int)(Ocl.Integer(self.V) * Ocl.Integer(2))); } [ContractInvariantMethod] private void Invariants() { " +
                "Contract.Invariant(Ocl.Let<D, bool>(this, self => (bool)(Ocl.Integer(self.V) > Ocl.Integer(0)))); } }");
        }

        [Test]
        public void DataTypeFieldsAndGeneralizationTest()
        {
            var s = new PIMSchema();
            var d = s.AddDataType("D");
            s.AddAttribute(d, "v", s.Integer);
            var e = s.AddDataType("E");
            s.AddGeneralization(d, e);
            var files = Translate(s, null, out var errors, new TranslationSettings { AutomaticProperties = false, MultiplicityConstraints = false });
            AssertFile(files, "D.cs", "public struct D { private readonly int v; public int V { get { return this.v; } } public D(int v) : this() { this.v = v; } }");
            AssertFile(files, "E.cs", "public struct E { private readonly int v; public int V { get { return this.v; } } public E(int v) : this() { this.v = v; } }");
            CollectionAssert.AreEqual(new[] { "Warning: Datatype extends datatype D, but creating static generalization!" }, errors);
        }
    }
}
