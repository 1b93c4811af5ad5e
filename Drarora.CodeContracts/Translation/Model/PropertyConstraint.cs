/*
 * Base for constraints attached to a single property. Static-ness and parameter wrapping are taken
 * from the owning property, and this-access from the property's owning type. Subclasses only
 * choose how their root expression context is built. Initial values use an unwrapped root typed by
 * the property's type and PropertyType, while definitions use a wrapped root.
 */
using Drarora.CodeContracts.Code;

namespace Drarora.CodeContracts.Translation.Model
{
    internal abstract class PropertyConstraint<T> : Constraint<T>
    {
        public Property Owner { get; private set; }

        protected PropertyConstraint(Translation t, T node, Property owner, Namespace ownerNamespace)
            : base(t, node, ownerNamespace)
        {
            Owner = owner;
        }

        /// <summary>
        /// Parameters count as wrapped exactly when the property carries an OCL definition.
        /// </summary>
        public override bool IsParametersWrapped
        {
            get { return Owner.Definition != null; }
        }

        public override bool IsStatic
        {
            get { return Owner.IsStatic; }
        }

        public override bool CanAccessThis
        {
            get { return Owner.Owner.CanAccessThis; }
        }

        protected override Expression CreateConstraintCode()
        {
            // The expression's code must exist before AdjustThis reads it; AdjustThis is given the
            // owning type's used name.
            Expression.CreateCode();
            return AdjustThis(Owner.Owner.UsedName, Expression);
        }
    }

    internal class PropertyInitialValue : PropertyConstraint<Drarora.Model.OCL.AST.PropertyInitialValue>
    {
        public PropertyInitialValue(Translation t, Drarora.Model.OCL.AST.PropertyInitialValue init, Property property, Namespace ownerNamespace)
            : base(t, init, property, ownerNamespace)
        {
            // The unwrapped root yields the initial value as a plain C# value, with nullability
            // following the property's PropertyType.
            Expression = ExpressionContext.UnwrappedRoot(t, init.InitialValueExpression, init.Property.Type,
                                                         init.Property.PropertyType, this, Namespace);
        }
    }

    internal class PropertyDefinition : PropertyConstraint<Drarora.Model.OCL.AST.PropertyDefinition>
    {
        public PropertyDefinition(Translation t, Drarora.Model.OCL.AST.PropertyDefinition definition, Property property, Namespace ownerNamespace)
            : base(t, definition, property, ownerNamespace)
        {
            // Definitions use a wrapped root and receive no PropertyType.
            Expression = ExpressionContext.WrappedRoot(t, definition.Definition, definition.Property.Type, this, Namespace);
        }
    }
}
