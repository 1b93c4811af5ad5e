/*
 * Builds the constraint for a property's derived value, using an unwrapped root context of the
 * property's type and PropertyType, just as an initial value does. Its code is produced the same
 * way as in the base: generate the expression's code, then adjust this against the owning type's
 * used name.
 */
using Drarora.CodeContracts.Code;

namespace Drarora.CodeContracts.Translation.Model
{
    internal class PropertyDerivedValue : PropertyConstraint<Drarora.Model.OCL.AST.PropertyDerivedValue>
    {
        public PropertyDerivedValue(Translation t, Drarora.Model.OCL.AST.PropertyDerivedValue derived, Property property, Namespace ownerNamespace)
            : base(t, derived, property, ownerNamespace)
        {
            Expression = ExpressionContext.UnwrappedRoot(t, derived.DerivedValueExpression, derived.Property.Type,
                                                         derived.Property.PropertyType, this, Namespace);
        }

        protected override Expression CreateConstraintCode()
        {
            Expression.CreateCode();
            return AdjustThis(Owner.Owner.UsedName, Expression);
        }
    }
}
