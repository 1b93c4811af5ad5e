/*
 * Builds C# boolean expressions that check multiplicity: a non-null check alone, or for
 * collections combined with bounds on the element count.
 */
using Drarora.CodeContracts.Code;
using Drarora.Model.OCL.Types;

namespace Drarora.CodeContracts.Translation
{
    internal static class MultiplicityUtils
    {
        public static Expression CreateNullCheck(Expression expression)
        {
            return new BinaryOperator(BinaryOperator.OperatorKind.NotEqual, expression, new Keyword("null"));
        }

        /// <summary>
        /// Example: lower 0 and upper int.MaxValue (unbounded) give only x != null; lower 1 and
        /// upper 3 give x != null &amp;&amp; x.Count() &gt;= 1 &amp;&amp; x.Count() &lt;= 3.
        /// </summary>
        public static Expression CreateCollectionMultiplicityConstraint(Expression expression, IHasCardinality modelElement)
        {
            Expression count = new Call(new MemberAccess(expression, new Identifier("Count")));
            Expression result = CreateNullCheck(expression);
            if (modelElement.Lower > 0)
                result = new BinaryOperator(BinaryOperator.OperatorKind.And, result,
                    new BinaryOperator(BinaryOperator.OperatorKind.GreaterOrEqual, count, new Int32Literal(modelElement.Lower)));
            if (modelElement.Upper != int.MaxValue)
                result = new BinaryOperator(BinaryOperator.OperatorKind.And, result,
                    new BinaryOperator(BinaryOperator.OperatorKind.LessOrEqual, count, new Int32Literal(modelElement.Upper)));
            return result;
        }
    }
}
