using NUnit.Framework;
using Drarora.CodeContracts.Translation;
using Drarora.Model.PIM;
using static Drarora.Tests.CodeContracts.Types.TypesTestUtils;

namespace Drarora.Tests.CodeContracts.Types
{
    [TestFixture]
    public class ClassTests
    {
        [Test]
        public void ClassTest()
        {
            var s = new PIMSchema();
            var a = s.AddClass("A");
            var b = s.AddClass("B");
            s.AddAttribute(a, "name", s.String);
            s.AddAttribute(a, "age", s.Integer);
            s.AddAssociation(a, b, "owner", "items", 0, 1, 0, PIMSchema.Unlimited);
            s.AddOperation(a, "run");
            var files = Translate(s, "context A inv: self.age >= 0", out var errors);
            CollectionAssert.IsEmpty(errors);
            AssertFile(files, "A.cs", "using System; using System.Collections.Generic; using System.Diagnostics.Contracts; using Drarora.SupportingClasses; " +
                "public class A { public virtual string Name { get; set; } public virtual int Age { get; set; } public virtual IEnumerable<B> Items { get; set; } " +
                "public virtual void Run() { throw new NotImplementedException(); } [ContractInvariantMethod] private void Invariants() { " +
                "Contract.Invariant(this.Name != null); Contract.Invariant(this.Items != null); Contract.Invariant((bool)(Ocl.Integer(this.Age) >= Ocl.Integer(0))); } }");
            var shop = new PIMSchema();
            shop.AddAttribute(shop.AddClass("Shop"), "stock", shop.Integer);
            files = Translate(shop, "context Shop inv: let n = self.stock in n > 0", out errors, new TranslationSettings { InvalidLet = true });
            CollectionAssert.IsEmpty(errors);
            AssertFile(files, "Shop.cs", "using System; using System.Diagnostics.Contracts; using Drarora.SupportingClasses; public class Shop { public virtual int Stock { get; set; } " +
                "[ContractInvariantMethod] private void Invariants() { Contract.Invariant((bool)Ocl.Let<Func<OclInteger>, OclBoolean>(() => Ocl.Integer(this.Stock), n => n() > Ocl.Integer(0))); } }");
        }

        [Test]
        public void DeclarationsAndPropertiesTest()
        {
            var s = new PIMSchema();
            var a = s.AddClass("A");
            a.IsAbstract = true;
            var b = s.AddClass("B");
            s.AddGeneralization(a, b);
            s.AddRealization(b, s.AddInterface("I"));
            var c = s.AddClass("C");
            c.IsFinal = true;
            s.AddAttribute(a, "abstr", s.Integer).IsAbstract = true;
            s.AddAttribute(b, "abstr", s.Integer);
            s.AddAttribute(a, "virt", s.Integer);
            s.AddAttribute(b, "virt", s.Integer);
            s.AddAttribute(c, "count", s.Integer).IsStatic = true;
            s.AddAttribute(c, "n", s.Integer);
            var files = Translate(s, null, out _, new TranslationSettings { AutomaticProperties = false });
            AssertFile(files, "A.cs", "public abstract class A { public abstract int Abstr { get; } private int virt; public virtual int Virt { get { return this.virt; } set { this.virt = value; } } }");
            AssertFile(files, "B.cs", "using System; public class B : A, I { public override int Abstr { get { throw new NotImplementedException(); } } " +
                "public override int Virt { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } } }");
            AssertFile(files, "C.cs", "public sealed class C { private static int count; public static int Count { get { return C.count; } set { C.count = value; } } " +
                "private int n; public int N { get { return this.n; } set { this.n = value; } } }");
        }

        [Test]
        public void MultiplicityTest()
        {
            var s = new PIMSchema();
            var a = s.AddClass("A");
            s.AddAttribute(a, "lower", s.Integer, 5, PIMSchema.Unlimited);
            s.AddAttribute(a, "upper", s.Integer, 0, 7);
            s.AddAttribute(a, "both", s.Integer, 9, 10);
            var files = Translate(s, null, out _);
            AssertFile(files, "A.cs", "using System.Collections.Generic; using System.Diagnostics.Contracts; using System.Linq; " +
                "public class A { public virtual IEnumerable<int> Lower { get; set; } public virtual IEnumerable<int> Upper { get; set; } public virtual IEnumerable<int> Both { get; set; } " +
                "[ContractInvariantMethod] private void Invariants() { Contract.Invariant(this.Lower != null && this.Lower.Count() >= 5); " +
                "Contract.Invariant(this.Upper != null && this.Upper.Count() <= 7); Contract.Invariant(this.Both != null && this.Both.Count() >= 9 && this.Both.Count() <= 10); } }");
        }

        [Test]
        public void NamesTest()
        {
            var s = new PIMSchema();
            var a = s.AddClass("A");
            s.AddClass("a");
            s.AddAttribute(a, "x y", s.Integer);
            s.AddAttribute(a, "xY", s.Integer);
            s.AddParameter(s.AddOperation(a, "dash-name"), "class", s.Integer);
            var files = Translate(s, null, out var errors);
            AssertFile(files, "A.cs", "using System; public class A { public virtual int XY { get; set; } public virtual int XY1 { get; set; } " +
                "public virtual void DashName(int @class) { throw new NotImplementedException(); } }");
            AssertFile(files, "A1.cs", "public class A1 { }");
            CollectionAssert.AreEqual(new[] { "Conflicting name XY used!", "Conflicting name A used!" }, errors);
        }
    }
}
