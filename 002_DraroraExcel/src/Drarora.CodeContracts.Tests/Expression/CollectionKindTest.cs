using NUnit.Framework;

namespace Drarora.Tests.CodeContracts.Expression
{
    [TestFixture]
    public class CollectionKindTest : ExpressionTest
    {
        [Test]
        public void IteratorNamesFollowKindTest()
        {
            Translate(settings, "Set{1,2}->select(x|x>1)", "new OclSet(OclInteger.Type, Ocl.Integer(1), Ocl.Integer(2)).SelectToSet<OclInteger>(x => x > Ocl.Integer(1))");
            Translate(settings, "Bag{1}->reject(x|x>1)", "new OclBag(OclInteger.Type, Ocl.Integer(1)).RejectToBag<OclInteger>(x => x > Ocl.Integer(1))");
            Translate(settings, "Set{1,2}->collect(x|x*2)", "new OclSet(OclInteger.Type, Ocl.Integer(1), Ocl.Integer(2)).CollectToBag<OclInteger>(OclInteger.Type, x => x * Ocl.Integer(2))");
            Translate(settings, "OrderedSet{2,1}->sortedBy(x|x)", "new OclOrderedSet(OclInteger.Type, Ocl.Integer(2), Ocl.Integer(1)).SortedByToOrderedSet<OclInteger, OclInteger>(x => x)");
            Translate(settings, "Set{1}->closure(x|Set{x})", "new OclSet(OclInteger.Type, Ocl.Integer(1)).ClosureToSet<OclInteger>(OclInteger.Type, x => new OclSet(OclInteger.Type, x))");
        }

        [Test]
        public void OperationNamesFollowKindTest()
        {
            Translate(settings, "Bag{Bag{1}}->flatten()", "new OclBag(OclCollectionType.Bag(OclInteger.Type), new OclBag(OclInteger.Type, Ocl.Integer(1))).FlattenToBag()");
            Translate(settings, "Set{1}->including('a')", "new OclSet(OclInteger.Type, Ocl.Integer(1)).Including(OclAny.Type, Ocl.String(\"a\"))");
            Translate(settings, "OrderedSet{1}->union(OrderedSet{2.5})", "new OclOrderedSet(OclInteger.Type, Ocl.Integer(1)).Union(OclReal.Type, new OclOrderedSet(OclReal.Type, Ocl.Real(2.5D)))");
            Translate(settings, "(1).oclAsSet()", "Ocl.AsSet(Ocl.Integer(1), OclInteger.Type)");
            Translate(settings, "Set{1} - Set{2}", "new OclSet(OclInteger.Type, Ocl.Integer(1)) - new OclSet(OclInteger.Type, Ocl.Integer(2))");
        }

        [Test]
        public void RangeTest()
        {
            Translate(settings, "Sequence{1..3, 5}", "new OclSequence(OclInteger.Type, Ocl.Range(Ocl.Integer(1), Ocl.Integer(3)), Ocl.Integer(5))");
        }
    }
}
