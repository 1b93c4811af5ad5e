using NUnit.Framework;
using Drarora.Model.PIM;
using static Drarora.Tests.CodeContracts.Types.TypesTestUtils;

namespace Drarora.Tests.CodeContracts.Types
{
    [TestFixture]
    public class ErrorTests
    {
        [Test]
        public void MemberErrorsTest()
        {
            var s = new PIMSchema();
            var a = s.AddClass("A");
            s.AddParameter(s.AddOperation(a, "f", s.Integer), "y", s.Integer, PIMParameterDirection.Out);
            s.AddAttribute(a, "p", s.Integer);
            Translate(s, "context A::f(y : Integer) : Integer pre: y > 0 body: 1 body: 2\ncontext A::p : Integer init: 1 derive: 2\n", out var errors);
            CollectionAssert.AreEqual(new[] { "Cannot reference out parameter y!", "Only one operation constraint can be provided!",
                "Only one property constraint can be provided!" }, errors);
        }

        [Test]
        public void DataTypeErrorsTest()
        {
            var s = new PIMSchema();
            var d = s.AddDataType("D");
            d.IsAbstract = true;
            s.AddOperation(d, "q", s.Integer).IsAbstract = true;
            s.AddAttribute(d, "w", s.Integer).IsAbstract = true;
            Translate(s, null, out var errors);
            CollectionAssert.AreEqual(new[]
            {
                "Datatype is abstract but has no operation constraint!", "Warning: Datatype D has abstract operation Q without an operation constraint!",
                "Datatype operation is not a query!", "Warning: Datatype D has abstract property W without a property constraint!"
            }, errors);
        }
    }
}
