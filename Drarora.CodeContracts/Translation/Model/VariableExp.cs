/*
 * Turns a variable use into code through a reference object. Result and self get their own
 * reference classes. Any other variable is resolved with FindVariable and asked to create its
 * reference. After solving, the reference's old-value, wrap and error flags are copied onto this
 * expression, and code creation just returns the reference's code.
 */
using Drarora.CodeContracts.Code;
using Drarora.Model.OCL.AST;
using Drarora.Model.OCL.Types;

namespace Drarora.CodeContracts.Translation.Model
{
    ///<summary>
    /// [ <i>variableName</i> ]
    ///</summary>
    class VariableExp : OclExpression<Drarora.Model.OCL.AST.VariableExp>
    {

        public IExpression VariableReference { get; private set; }
        
        public VariableExp(Translation t, Drarora.Model.OCL.AST.VariableExp e, IOclExpressionContext ctx)
            :base(t, e, ctx)
        {
            // The early returns keep result and self from ever being looked up through
            // FindVariable.
            if (Node.ReferredVariable.Kind == VariableKind.Result)
            {
                VariableReference = new ResultVariableReference(this);
                return;
            }
            if (Node.ReferredVariable.Kind == VariableKind.Self)
            {
                VariableReference = new SelfVariableReference(this);
                return;
            }
            var variable = Translation.FindVariable(Node.ReferredVariable);
            // When FindVariable returns null, VariableReference stays null and SolveAttributes
            // marks the expression with HasError.
            if (variable != null)
                VariableReference = variable.CreateVariableReference(this);
        }

        public override void SolveAttributes()
        {
            if (VariableReference != null)
            {
                // The reference must be solved before its flags are copied.
                VariableReference.SolveAttributes();
                IsOldValue = VariableReference.IsOldValue;
                IsWrapped = VariableReference.IsWrapped;
                HasError = VariableReference.HasError;
            }
            else
            {
                // With no reference, only HasError is set; the wrap and old-value flags keep their
                // defaults.
                HasError = true;
            }
        }

        protected override Expression CreateExpressionCode()
        {
            VariableReference.CreateCode();
            return VariableReference.ExpressionCode;
        }
    }
}
