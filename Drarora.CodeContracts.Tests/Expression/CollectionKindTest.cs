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
            Translate(settings, "Set{1,2}->collect(x|x*2)", "new OclSet(OclInteger.Type, Ocl.Integer(1), Ocl.Integer(2)).CollectToBag<OclInteger>(OclInteger.Type, x => x * Ocl.Integer(2))");
            Translate(settings, "OrderedSet{2,1}->sortedBy(x|x)", "new OclOrderedSet(OclInteger.Type, Ocl.Integer(2), Ocl.Integer(1)).SortedByToOrderedSet<OclInteger, OclInteger>(x => x)");
        }

        [Test]
        public void OperationNamesFollowKindTest()
        {
            Translate(settings, "Bag{Bag{1}}->flatten()", "new OclBag(OclCollectionType.Bag(OclInteger.Type), new OclBag(OclInteger.Type, Ocl.Integer(1))).FlattenToBag()");
            Translate(settings, "(1).oclAsSet()", "Ocl.AsSet(Ocl.Integer(1), OclInteger.Type)");
        }

        [Test]
        public void RangeTest()
        {
            Translate(settings, "Sequence{1..3, 5}", "new OclSequence(OclInteger.Type, Ocl.Range(Ocl.Integer(1), Ocl.Integer(3)), Ocl.Integer(5))");
        }
    }
}
