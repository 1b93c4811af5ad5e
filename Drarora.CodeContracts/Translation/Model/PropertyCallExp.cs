/*
 * Translates an OCL property access, source.property, into C# expression code. The constructor
 * picks one of three shapes. A tuple source gets a wrapped source context and a tuple part
 * reference. A type-expression source is a static access and gets no Source. Any other source gets
 * an unwrapped source context. SolveAttributes must run before CreateExpressionCode: it passes the
 * old-value flag down to the source, reports static or instance mismatches and decides whether the
 * result is wrapped. CreateExpressionCode then builds the member access or tuple part and, for a
 * @pre access, adds the old-value call.
 */
using Drarora.CodeContracts.Code;
using Drarora.Model.OCL.Types;

namespace Drarora.CodeContracts.Translation.Model
{
    ///<summary>
    /// [ <i>source</i> <code>.</code> <i>property</i> ]
    ///</summary>
    class PropertyCallExp : OclExpression<Drarora.Model.OCL.AST.PropertyCallExp>
    {
        private readonly Property property;
        private readonly TuplePartReference tuplePart;

        public ExpressionContext Source { get; private set; }

        public PropertyCallExp(Translation t, Drarora.Model.OCL.AST.PropertyCallExp e, IOclExpressionContext context)
            : base(t, e, context)
        {
            // Tuple sources skip the property lookup, so property stays null and every later step
            // must go through tuplePart instead.
            if (e.Source.Type is TupleType)
            {
                Source = ExpressionContext.Wrapped(t, e.Source, e.Source.Type, context);
                tuplePart = new TuplePartReference(this);
                return;
            }
            property = t.FindProperty(e.ReferredProperty);
            // A TypeExp source means Type.property, so Source is left null; SolveAttributes reads
            // that null as a static access.
            if (!(e.Source is Drarora.Model.OCL.AST.TypeExp))
                Source = ExpressionContext.Unwrapped(t, e.Source, e.Source.Type, PropertyType.Unset, context);
        }

        public override void SolveAttributes()
        {
            // The old value is needed when the enclosing context already evaluates in the
            // pre-state or this node itself is marked @pre, and the source must be evaluated the
            // same way.
            IsOldValue = Context.NeedOldValue || Node.IsPre;
            if (Source != null)
            {
                Source.NeedOldValue = IsOldValue;
                Source.SolveAttributes();
            }
            if (tuplePart != null)
            {
                IsWrapped = true;
                return;
            }
            var name = Node.ReferredProperty.Name;
            // Example: OCL Person.age, where age is an instance attribute, has a null Source and a
            // non-static property, so it reports NonStaticPropertyAccessedStatically with " age"
            // and the suggestion "self.age".
            if (property.IsStatic && Source != null)
            {
                Translation.AddErrorFormat(Errors.StaticPropertyAccessedNonStatically, property.Owner.UsedName.Name, property.Owner.UsedName.Name + "." + name);
                HasError = true;
            }
            else if (!property.IsStatic && Source == null)
            {
                Translation.AddErrorFormat(Errors.NonStaticPropertyAccessedStatically, " " + name, "self." + name);
                HasError = true;
            }
            // The result counts as wrapped only when the property has an OCL definition.
            IsWrapped = property.Definition != null;
        }

        protected override Expression CreateExpressionCode()
        {
            Expression code;
            if (tuplePart != null)
            {
                Source.CreateCode();
                tuplePart.CreateCode();
                code = tuplePart.ExpressionCode;
            }
            else
            {
                if (Source != null)
                    Source.CreateCode();
                // With no Source, the owning type's used name is the target, giving
                // Owner.property.
                code = new MemberAccess(Source != null ? Source.ExpressionCode : property.Owner.UsedName, property.UsedName);
            }
            // Only a @pre node in a current-state context gets the OldValue call; when the context
            // already needs old values, the plain code is returned.
            if (Node.IsPre && !Context.NeedOldValue)
                return Translation.ExpressionUtils.OldValue(code);
            return code;
        }
    }
}
