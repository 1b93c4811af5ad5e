/*
 * Turns an OCL if-then-else into a C# conditional operator. The condition is translated unwrapped
 * with its own type, while both branches are wrapped to the if expression's type so the two arms
 * share one type. The old-value need is pushed from the context into all three parts before any of
 * them is solved. Solving and code creation then follow the order condition, then, else.
 */
using Drarora.CodeContracts.Code;
using Drarora.Model.OCL.AST;
using Drarora.Model.OCL.Types;

namespace Drarora.CodeContracts.Translation.Model
{
    ///<summary>
    /// [ <code>if</code> <i>condition</i> <code>then</code> <i>thenExpression</i> <code>else</code> <i>elseExpression</i> <code>endif</code>]
    ///</summary>
    class IfExp : OclExpression<Drarora.Model.OCL.AST.IfExp>
    {
        public ExpressionContext Condition { get; private set; }

        public ExpressionContext ThenExp { get; private set; }

        public ExpressionContext ElseExp { get; private set; }
        
        public IfExp(Translation t, Drarora.Model.OCL.AST.IfExp e, IOclExpressionContext context)
            :base(t, e, context)
        {
            // Unwrapped so its code can serve directly as the test of the generated conditional.
            Condition = ExpressionContext.Unwrapped(t, e.Condition, e.Condition.Type, PropertyType.Unset, context);
            // Both branches take e.Type rather than their own types. For example, Integer in one
            // arm and null in the other are both translated to the if expression's type.
            ThenExp = ExpressionContext.Wrapped(t, e.ThenExpression, e.Type, context);
            ElseExp = ExpressionContext.Wrapped(t, e.ElseExpression, e.Type, context);
        }

        public override void SolveAttributes()
        {
            bool needOld = Context.NeedOldValue;
            IsOldValue = Condition.NeedOldValue = ThenExp.NeedOldValue = ElseExp.NeedOldValue = needOld;

            // Always wrapped, because both arms are translated wrapped.
            IsWrapped = true;
            Condition.SolveAttributes();
            ThenExp.SolveAttributes();
            ElseExp.SolveAttributes();
        }

        protected override Expression CreateExpressionCode()
        {
            Condition.CreateCode();
            ThenExp.CreateCode();
            ElseExp.CreateCode();
            // All three parts must have created their code before ExpressionCode is read here.
            return new TernaryOperator(Condition.ExpressionCode, ThenExp.ExpressionCode, ElseExp.ExpressionCode);
        }
    }
}
