using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using Drarora.Model.PIM;
using Drarora.Tests.CodeContracts.Types;

namespace Drarora.Tests.CodeContracts.Expression
{
    [TestFixture]
    public class ModelCallTest
    {
        private static string TranslateA(string ocl, out List<string> errors)
        {
            var s = new PIMSchema();
            var a = s.AddClass("A");
            s.AddAttribute(a, "n", s.Integer);
            s.AddAttribute(a, "items", s.Integer, 0, PIMSchema.Unlimited);
            s.AddAttribute(a, "count", s.Integer).IsStatic = true;
            s.AddParameter(s.AddOperation(a, "inc", s.Integer), "k", s.Integer);
            s.AddOperation(a, "make", s.Integer).IsStatic = true;
            return TypesTestUtils.Fold(TypesTestUtils.Translate(s, ocl, out errors).Single().Code);
        }

        [Test]
        public void OldValueTest()
        {
            var code = TranslateA("context A::inc(k : Integer) : Integer post: self.n = self.n@pre + k post: self.items->forAll(i | i > self.inc@pre(k))", out var errors);
            CollectionAssert.IsEmpty(errors);
            StringAssert.Contains("Contract.Ensures((bool)(Ocl.Integer(this.N) == Ocl.Integer(Contract.OldValue(this.N)) + Ocl.Integer(k)));", code);
            StringAssert.Contains("Contract.Ensures((bool)Ocl.IntegerSet(this.Items).ForAll<OclInteger>(i => i > Ocl.Integer(Contract.OldValue(this.Inc(k)))));", code);
        }

        [Test]
        public void StaticTest()
        {
            var code = TranslateA("context A inv: A.count >= 0 and A.make() > 0", out var errors);
            CollectionAssert.IsEmpty(errors);
            StringAssert.Contains("Contract.Invariant((bool)Ocl.And(() => Ocl.Integer(A.Count) >= Ocl.Integer(0), () => Ocl.Integer(A.Make()) > Ocl.Integer(0)));", code);
        }

        [Test]
        public void ModelErrorsTest()
        {
            var code = TranslateA("context A::make() : Integer post: self.n > 0\ncontext A inv: self.count > 0\n" +
                                  "context A::inc(k : Integer) : Integer post: result.abs@pre() > 0\ncontext A inv: A.allInstances()->notEmpty()", out var errors);
            CollectionAssert.AreEquivalent(new[] { "self can not be used with operations! (by default self is not listed as parameter)",
                "Static property of type A accessed non-statically! Use A.count instead.", "Expression with @pre expected, but some other expression used!",
                "Class literals not supported!" }, errors);
            StringAssert.Contains("Contract.Invariant((bool)(Ocl.Error<OclInteger>() > Ocl.Integer(0)));", code);
        }
    }
}
