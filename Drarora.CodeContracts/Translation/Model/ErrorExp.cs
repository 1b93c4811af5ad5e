/*
 * Represents an OCL expression node whose generated code is error code typed with the context's
 * expected type. The node takes its old-value flag straight from its context.
 */
using Drarora.CodeContracts.Code;

namespace Drarora.CodeContracts.Translation.Model {
    class ErrorExp : OclExpression<Drarora.Model.OCL.AST.OclExpression> {
        public ErrorExp(Translation t, Drarora.Model.OCL.AST.OclExpression node, IOclExpressionContext context) : base(t, node, context) { }

        public override void SolveAttributes() {
            // The node counts as old-valued exactly when its context asks for an old value.
            this.IsOldValue = this.Context.NeedOldValue;
        }

        protected override Expression CreateExpressionCode() {
            return this.Translation.ExpressionUtils.ErrorCode(Context.ExpectedType);
        }
    }
}
