/*
 * Translates an OCL operation definition, holding its definition expression as a wrapped root
 * typed with the defined operation's return type. CreateConstraintCode generates the expression's
 * code and then adjusts references to this against the used name of the owning operation's owner.
 */
using Drarora.CodeContracts.Code;
using Drarora.Model.OCL.AST;

namespace Drarora.CodeContracts.Translation.Model {
    class OperationDefinition : OperationConstraint<Drarora.Model.OCL.AST.OperationDefinition> {
        public OperationDefinition(Translation t, Drarora.Model.OCL.AST.OperationDefinition definition, Operation owner, Namespace ownerNamespace) : base(t, definition, owner, ownerNamespace) {
            this.Expression = ExpressionContext.WrappedRoot(t, definition.Definition, definition.Operation.GetReturnType(), this, this.Namespace);
        }

        protected override Expression CreateConstraintCode() {
            this.Expression.CreateCode();
            return AdjustThis(this.Owner.Owner.UsedName, this.Expression);
        }
    }
}
