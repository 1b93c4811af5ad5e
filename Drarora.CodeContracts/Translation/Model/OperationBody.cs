/*
 * Translates an operation's body constraint, holding the body expression as an unwrapped root
 * typed with the operation's declared return type. When the owning operation has out parameters,
 * SolveAttributes forces the expression to be wrapped. Code generation then adjusts references to
 * this against the used name of the operation's owner.
 */
using Drarora.CodeContracts.Code;

namespace Drarora.CodeContracts.Translation.Model {
    class OperationBody : OperationConstraint<Drarora.Model.OCL.AST.OperationBody> {
        public OperationBody(Translation t, Drarora.Model.OCL.AST.OperationBody body, Operation owner, Namespace ownerNamespace) : base(t, body, owner, ownerNamespace) {
            this.Expression = ExpressionContext.UnwrappedRoot(t, body.BodyExpression, owner.Node.DeclaredReturnType, owner.Node.PropertyType, this, this.Namespace);
        }

        public override void SolveAttributes() {
            base.SolveAttributes();
            // Set after base.SolveAttributes, so the expression ends up wrapped whatever the base
            // step did.
            if (Owner.HasOutParameters) {
                this.Expression.IsWrapped = true;
            }
        }

        protected override Expression CreateConstraintCode() {
            this.Expression.CreateCode();
            return AdjustThis(this.Owner.Owner.UsedName, this.Expression);
        }
    }
}
