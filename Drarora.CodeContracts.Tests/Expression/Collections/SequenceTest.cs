/*
 * Checks the C# produced for OCL Sequence expressions, using the inherited Translate helper and
 * settings. A literal becomes an OclSequence built with its element type first and then each
 * element. Each collection operation, iterator or conversion becomes a method call on that object.
 * The expected strings show which calls take the element type as an explicit argument and which
 * take it as a generic type argument. They also show which result kind each iterator produces.
 */
using System;
using System.Linq;
using NUnit.Framework;
using Drarora.CodeContracts;
using Drarora.SupportingClasses;
using Drarora.Model.PIM;

namespace Drarora.Tests.CodeContracts.Expression
{
    [TestFixture]
    public class SequenceTest : ExpressionTest
    {
        [Test]
        public void LiteralTest()
        {
            // The element type OclInteger.Type comes from the literals and is passed before them.
            Translate(settings, "Sequence{1,2}", "new OclSequence(OclInteger.Type, Ocl.Integer(1), Ocl.Integer(2))");
        }

        [Test]
        public void OperationTest()
        {
            Translate(settings, "Sequence{1,2}->size()", "new OclSequence(OclInteger.Type, Ocl.Integer(1), Ocl.Integer(2)).Size()");
            Translate(settings, "Sequence{1,1}->count(1)", "new OclSequence(OclInteger.Type, Ocl.Integer(1), Ocl.Integer(1)).Count(Ocl.Integer(1))");
            // Sequence equality maps to the C# == operator between the two constructed objects.
            Translate(settings, "Sequence{1,2} = Sequence{1,2}", "new OclSequence(OclInteger.Type, Ocl.Integer(1), Ocl.Integer(2)) == new OclSequence(OclInteger.Type, Ocl.Integer(1), Ocl.Integer(2))");
            // Operations that can add elements, such as union, append, prepend, insertAt and
            // including, receive the element type as their first argument. By contrast, excluding,
            // count, reverse and subSequence do not.
            Translate(settings, "Sequence{1,2}->union(Sequence{1,2})", "new OclSequence(OclInteger.Type, Ocl.Integer(1), Ocl.Integer(2)).Union(OclInteger.Type, new OclSequence(OclInteger.Type, Ocl.Integer(1), Ocl.Integer(2)))");
            // For nested literals the outer element type is the collection type
            // OclCollectionType.Sequence(OclInteger.Type), and flatten becomes FlattenToSequence.
            Translate(settings, "Sequence{Sequence{1,2}, Sequence{3,4}}->flatten()", "new OclSequence(OclCollectionType.Sequence(OclInteger.Type), new OclSequence(OclInteger.Type, Ocl.Integer(1), Ocl.Integer(2)), new OclSequence(OclInteger.Type, Ocl.Integer(3), Ocl.Integer(4))).FlattenToSequence()");
            Translate(settings, "Sequence{1,2}->append(2)", "new OclSequence(OclInteger.Type, Ocl.Integer(1), Ocl.Integer(2)).Append(OclInteger.Type, Ocl.Integer(2))");
            Translate(settings, "Sequence{1,2}->prepend(1)", "new OclSequence(OclInteger.Type, Ocl.Integer(1), Ocl.Integer(2)).Prepend(OclInteger.Type, Ocl.Integer(1))");
            Translate(settings, "Sequence{'a','b'}->insertAt(2, 'c')", "new OclSequence(OclString.Type, Ocl.String(\"a\"), Ocl.String(\"b\")).InsertAt(OclString.Type, Ocl.Integer(2), Ocl.String(\"c\"))");
            Translate(settings, "Sequence{true, true, false, false}->subSequence(2, 3)", "new OclSequence(OclBoolean.Type, Ocl.True, Ocl.True, Ocl.False, Ocl.False).SubSequence(Ocl.Integer(2), Ocl.Integer(3))");
            // The at, first and last calls take the element type OclInteger as a generic argument,
            // which types the element they return.
            Translate(settings, "Sequence{1,2}->at(1)", "new OclSequence(OclInteger.Type, Ocl.Integer(1), Ocl.Integer(2)).At<OclInteger>(Ocl.Integer(1))");
            Translate(settings, "Sequence{1,2}->indexOf(2)", "new OclSequence(OclInteger.Type, Ocl.Integer(1), Ocl.Integer(2)).IndexOf(Ocl.Integer(2))");
            Translate(settings, "Sequence{1,2}->first()", "new OclSequence(OclInteger.Type, Ocl.Integer(1), Ocl.Integer(2)).First<OclInteger>()");
            Translate(settings, "Sequence{1,2}->last()", "new OclSequence(OclInteger.Type, Ocl.Integer(1), Ocl.Integer(2)).Last<OclInteger>()");
            Translate(settings, "Sequence{1,2}->including(3)", "new OclSequence(OclInteger.Type, Ocl.Integer(1), Ocl.Integer(2)).Including(OclInteger.Type, Ocl.Integer(3))");
            Translate(settings, "Sequence{2,2}->excluding(2)", "new OclSequence(OclInteger.Type, Ocl.Integer(2), Ocl.Integer(2)).Excluding(Ocl.Integer(2))");
            Translate(settings, "Sequence{1,2}->reverse()", "new OclSequence(OclInteger.Type, Ocl.Integer(1), Ocl.Integer(2)).Reverse()");
            // The sum call receives the addition as the lambda (a, b) => a + b, together with the
            // generic element type.
            Translate(settings, "Sequence{1,2}->sum()", "new OclSequence(OclInteger.Type, Ocl.Integer(1), Ocl.Integer(2)).Sum<OclInteger>((a, b) => a + b)");
        }

        
        [Test]
        public void IteratorTest()
        {
            // Iterator bodies become C# lambdas whose parameter keeps the OCL iterator name. The
            // select, reject and collect calls get a ToSequence suffix that names the result kind.
            Translate(settings, "Sequence{1,2}->select(x|x>1)", "new OclSequence(OclInteger.Type, Ocl.Integer(1), Ocl.Integer(2)).SelectToSequence<OclInteger>(x => x > Ocl.Integer(1))");
            Translate(settings, "Sequence{1,2}->reject(x|x>1)", "new OclSequence(OclInteger.Type, Ocl.Integer(1), Ocl.Integer(2)).RejectToSequence<OclInteger>(x => x > Ocl.Integer(1))");
            // The collect and collectNested calls also take the result element type, which is
            // OclInteger.Type for x*2.
            Translate(settings, "Sequence{1,2}->collect(x|x*2)", "new OclSequence(OclInteger.Type, Ocl.Integer(1), Ocl.Integer(2)).CollectToSequence<OclInteger>(OclInteger.Type, x => x * Ocl.Integer(2))");
            Translate(settings, "Sequence{1,2}->forAll(x|x<3)", "new OclSequence(OclInteger.Type, Ocl.Integer(1), Ocl.Integer(2)).ForAll<OclInteger>(x => x < Ocl.Integer(3))");
            Translate(settings, "Sequence{1,2}->exists(x|x>1)", "new OclSequence(OclInteger.Type, Ocl.Integer(1), Ocl.Integer(2)).Exists<OclInteger>(x => x > Ocl.Integer(1))");
            // On a Sequence, closure yields an ordered set through ClosureToOrderedSet. The nested
            // literal in its body is translated the same way as a top-level one.
            Translate(settings, "Sequence{1,2}->closure(x|Sequence{(x + 2).mod(12),(x + 3).mod(12)})", "new OclSequence(OclInteger.Type, Ocl.Integer(1), Ocl.Integer(2)).ClosureToOrderedSet<OclInteger>(OclInteger.Type, x => new OclSequence(OclInteger.Type, (x + Ocl.Integer(2)).Mod(Ocl.Integer(12)), (x + Ocl.Integer(3)).Mod(Ocl.Integer(12))))");
            // The isUnique and sortedBy calls carry two generic arguments: the element type and
            // the type of the body's result.
            Translate(settings, "Sequence{2,4}->isUnique(x|x.div(2))", "new OclSequence(OclInteger.Type,  Ocl.Integer(2), Ocl.Integer(4)).IsUnique<OclInteger, OclInteger>(x => x.Div(Ocl.Integer(2)))");
            Translate(settings, "Sequence{1,2}->any(x|x=1)", "new OclSequence(OclInteger.Type, Ocl.Integer(1), Ocl.Integer(2)).Any<OclInteger>(x => x == Ocl.Integer(1))");
            Translate(settings, "Sequence{1,2}->one(x|x=2)", "new OclSequence(OclInteger.Type, Ocl.Integer(1), Ocl.Integer(2)).One<OclInteger>(x => x == Ocl.Integer(2))");
            Translate(settings, "Sequence{1,2}->collectNested(x|x*2)", "new OclSequence(OclInteger.Type, Ocl.Integer(1), Ocl.Integer(2)).CollectNestedToSequence<OclInteger, OclInteger>(OclInteger.Type, x => x * Ocl.Integer(2))");
            Translate(settings, "Sequence{1,2}->sortedBy(x|1-x)", "new OclSequence(OclInteger.Type, Ocl.Integer(1), Ocl.Integer(2)).SortedByToSequence<OclInteger, OclInteger>(x => Ocl.Integer(1) - x)");
        }

        [Test]
        public void IterateTest()
        {
            // The iterate call passes the accumulator's initial value first, and its lambda takes
            // the iterator before the accumulator, as (x, a).
            Translate(settings, "Sequence{1,2}->iterate(x;a:Integer=1|a*x)", "new OclSequence(OclInteger.Type, Ocl.Integer(1), Ocl.Integer(2)).Iterate<OclInteger, OclInteger>(Ocl.Integer(1), (x, a) => a * x)");
        }

        [Test]
        public void MultiIteratorTest()
        {
            // Two iterator variables become a lambda with two parameters; the declared type
            // Integer does not appear in the output.
            Translate(settings, "Sequence{1,3}->forAll(x, y: Integer|x<>y)", "new OclSequence(OclInteger.Type, Ocl.Integer(1), Ocl.Integer(3)).ForAll<OclInteger>((x, y) => x != y)");
            Translate(settings, "Sequence{1,3,6,7}->exists(v1, v2 : Integer| v1+v2=10)", "new OclSequence(OclInteger.Type, Ocl.Integer(1), Ocl.Integer(3), Ocl.Integer(6), Ocl.Integer(7)).Exists<OclInteger>((v1, v2) => v1 + v2 == Ocl.Integer(10))");
        }

        [Test]
        public void ConversionTest()
        {
            // Each conversion is a parameterless call, including asSequence on a sequence.
            Translate(settings, "Sequence{1,2}->asBag()", "new OclSequence(OclInteger.Type, Ocl.Integer(1), Ocl.Integer(2)).AsBag()");
            Translate(settings, "Sequence{1,2}->asSet()", "new OclSequence(OclInteger.Type, Ocl.Integer(1), Ocl.Integer(2)).AsSet()");
            Translate(settings, "Sequence{1,2}->asSequence()", "new OclSequence(OclInteger.Type, Ocl.Integer(1), Ocl.Integer(2)).AsSequence()");
            Translate(settings, "Sequence{1,2}->asOrderedSet()", "new OclSequence(OclInteger.Type, Ocl.Integer(1), Ocl.Integer(2)).AsOrderedSet()");
        }
    }
}
