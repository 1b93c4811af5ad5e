using NUnit.Framework;
using Drarora.Model.PIM;
using static Drarora.Tests.CodeContracts.Types.TypesTestUtils;

namespace Drarora.Tests.CodeContracts.Types
{
    [TestFixture]
    public class ContractTests
    {
        private const string Usings = "using System; using System.Diagnostics.Contracts; using Drarora.SupportingClasses; ";

        [Test]
        public void OperationContractsTest()
        {
            var s = new PIMSchema();
            var a = s.AddClass("A");
            s.AddAttribute(a, "n", s.Integer);
            s.AddParameter(s.AddOperation(a, "f", s.Integer), "x", s.Integer);
            var files = Translate(s, "context A::f(x : Integer) : Integer pre: x > 0 post: result > x post onThrow: self.n = 0 body: x + 1", out var errors);
            CollectionAssert.IsEmpty(errors);
            AssertFile(files, "A.cs", Usings + "public class A { public virtual int N { get; set; } public virtual int F(int x) { " +
                "Contract.Requires((bool)(Ocl.Integer(x) > Ocl.Integer(0))); Contract.Ensures((bool)(Ocl.Integer(Contract.Result<int>()) > Ocl.Integer(x))); " +
                "Contract.EnsuresOnThrow<Exception>((bool)(Ocl.Integer(this.N) == Ocl.Integer(0))); return (int)(Ocl.Integer(x) + Ocl.Integer(1)); } }");
        }

        [Test]
        public void OutParametersAndAbstractOperationsTest()
        {
            var s = new PIMSchema();
            var a = s.AddClass("A");
            a.IsAbstract = true;
            var f = s.AddOperation(a, "f", s.Integer);
            s.AddParameter(f, "y", s.Integer, PIMParameterDirection.Out);
            s.AddParameter(f, "z", s.Integer, PIMParameterDirection.InOut);
            s.AddOperation(a, "g", s.Integer).IsAbstract = true;
            var b = s.AddClass("B");
            s.AddGeneralization(a, b);
            s.AddOperation(b, "g", s.Integer);
            var files = Translate(s, "context A::f(y : Integer, z : Integer) : Integer post: result.y = z body: z\n" +
                "context A::g() : Integer post: result > 0\ncontext B::g() : Integer pre: true", out var errors);
            CollectionAssert.AreEqual(new[] { "Warning: Function G already has preconditions or inherits them from a prior class in hierarchy. Ignoring precondition!" }, errors);
            AssertFile(files, "A.cs", Usings + "[ContractClass(typeof(AContract))] public abstract class A { public virtual int F(out int y, ref int z) { " +
                "Contract.Ensures((bool)(Ocl.Tuple(OclTuple.Part(\"result\", OclInteger.Type, Ocl.Integer(Contract.Result<int>())), OclTuple.Part(\"y\", OclInteger.Type, Ocl.Integer(y)), " +
                "OclTuple.Part(\"z\", OclInteger.Type, Ocl.Integer(z))).Get<OclInteger>(\"y\") == Ocl.Integer(z))); y = default(int); return (int)Ocl.Integer(z); } " +
                "public abstract int G(); } [ContractClassFor(typeof(A))] internal abstract class AContract : A { public override int G() { " +
                "Contract.Ensures((bool)(Ocl.Integer(Contract.Result<int>()) > Ocl.Integer(0))); throw new NotImplementedException(); } }");
        }

        [Test]
        public void PropertyConstraintsAndDefinitionsTest()
        {
            var s = new PIMSchema();
            var a = s.AddClass("A");
            s.AddAttribute(a, "n", s.Integer);
            s.AddAttribute(a, "d", s.Integer);
            var files = Translate(s, "context A::n : Integer init: 5\ncontext A::d : Integer derive: self.n * 2\n" +
                "context A def: twice(k : Integer) : Integer = k * 2\ncontext A def: half : Integer = self.twice(self.n).div(4)", out var errors);
            CollectionAssert.IsEmpty(errors);
            AssertFile(files, "A.cs", "using Drarora.SupportingClasses; public class A { private int n = 5; public virtual int N { get { return this.n; } set { this.n = value; } } " +
                "public virtual int D { get { return (int)(Ocl.Integer(this.N) * Ocl.Integer(2)); } } " +
                "public virtual OclInteger Half { get { return this.Twice(Ocl.Integer(this.N)).Div(Ocl.Integer(4)); } } " +
                "public virtual OclInteger Twice(OclInteger k) { return k * Ocl.Integer(2); } }");
        }

        [Test]
        public void InterfaceTest()
        {
            var s = new PIMSchema();
            var i = s.AddInterface("I");
            var j = s.AddInterface("J");
            s.AddGeneralization(i, j);
            s.AddAttribute(i, "size", s.Integer);
            s.AddOperation(i, "f", s.Integer);
            s.AddOperation(j, "g", s.Boolean);
            var files = Translate(s, "context J::g() : Boolean pre: self.size > 0\ncontext J inv: self.size >= 0", out var errors);
            CollectionAssert.IsEmpty(errors);
            AssertFile(files, "I.cs", "public interface I { int Size { get; } int F(); }");
            AssertFile(files, "J.cs", Usings + "[ContractClass(typeof(JContract))] public interface J : I { bool G(); } " +
                "[ContractClassFor(typeof(J))] internal abstract class JContract : J { public int Size { get { throw new NotImplementedException(); } } " +
                "public int F() { throw new NotImplementedException(); } public bool G() { Contract.Requires((bool)(Ocl.Integer(this.Size) > Ocl.Integer(0))); " +
                "throw new NotImplementedException(); } [ContractInvariantMethod] private void Invariants() { Contract.Invariant((bool)(Ocl.Integer(this.Size) >= Ocl.Integer(0))); } }");
        }
    }
}
