/*
 * Models one OCL property and emits a C# property, with an optional backing field, a multiplicity
 * constraint and a contract class stub. The constructor registers the property with Translation
 * and reserves an upper-cased property name and a lower-cased field name in the owner's namespace.
 * AddConstraint accepts at most one initial, derived or defining value. CreateCode picks the shape
 * in this order: interface getter; abstract or value getter; override stubs; automatic property;
 * backing field. AssignTarget is set only in the two storing shapes that have no Init value.
 */
using System.Collections.Generic;
using Drarora.CodeContracts.Code;

namespace Drarora.CodeContracts.Translation.Model
{
    internal class Property : TypeMember<Drarora.Model.OCL.Types.Property>
    {
        private readonly Name name;
        private readonly Name fieldName;

        public Property(Translation t, Drarora.Model.OCL.Types.Property property, Namespace ownerNamespace, IType owner)
            : base(t, property, ownerNamespace, owner)
        {
            t.MapProperty(property, this);
            name = new Name(ownerNamespace, CSharpHelpers.UpperCaseName(property.Name));
            // The field name is reserved even when no field is emitted, and both names share the
            // owner's namespace, so they never receive the same identifier.
            fieldName = new Name(ownerNamespace, CSharpHelpers.LowerCaseName(property.Name));
            ImplementedProperties = new List<Property>();
        }

        public Identifier UsedName
        {
            get { return name.Used; }
        }

        public Identifier FieldName
        {
            get { return fieldName.Used; }
        }

        public bool IsStatic
        {
            get { return Node.IsStatic; }
        }

        public bool IsInterface { get; set; }

        public PropertyInitialValue Init { get; private set; }

        public PropertyDerivedValue Derived { get; private set; }

        public PropertyDefinition Definition { get; private set; }

        public Property OverridenProperty { get; set; }

        public List<Property> ImplementedProperties { get; private set; }

        public Expression CSharpTypeCode { get; private set; }

        public ICodeGenerator BackingFieldCode { get; private set; }

        public ICodeGenerator MemberCode { get; private set; }

        public ICodeGenerator WrapperCode { get; private set; }

        public ICodeGenerator AbstractContractClassCode { get; private set; }

        public Expression MultiplicityConstraintCode { get; private set; }

        public Expression AssignTarget { get; private set; }

        private bool IsAbstract
        {
            get { return Node.IsAbstract && !IsInStruct; }
        }

        public void AddConstraint(object constraint)
        {
            // Only the first constraint is kept; any later one is reported and dropped.
            if (Init != null || Derived != null || Definition != null)
            {
                Translation.AddError(Errors.MultiplePropertyConstraints);
                return;
            }
            // Each constraint gets its own parentless namespace, so its local names are not
            // checked against the type's members.
            var ns = new Namespace(null);
            if (constraint is Drarora.Model.OCL.AST.PropertyInitialValue)
                Init = new PropertyInitialValue(Translation, (Drarora.Model.OCL.AST.PropertyInitialValue)constraint, this, ns);
            else if (constraint is Drarora.Model.OCL.AST.PropertyDerivedValue)
                Derived = new PropertyDerivedValue(Translation, (Drarora.Model.OCL.AST.PropertyDerivedValue)constraint, this, ns);
            else if (constraint is Drarora.Model.OCL.AST.PropertyDefinition)
                Definition = new PropertyDefinition(Translation, (Drarora.Model.OCL.AST.PropertyDefinition)constraint, this, ns);
        }

        public void CheckNames()
        {
            // Only the property name is checked; the field name is not.
            CheckName(name);
        }

        public void SolveAttributes()
        {
            if (Init != null)
                Init.SolveAttributes();
            if (Derived != null)
                Derived.SolveAttributes();
            if (Definition != null)
                Definition.SolveAttributes();
        }

        public void CreateCode()
        {
            if (Init != null)
                Init.CreateCode();
            if (Derived != null)
                Derived.CreateCode();
            if (Definition != null)
                Definition.CreateCode();

            var types = Translation.TypeUtils;
            // Same rule as for operations: a definition uses the wrapped type, and all other
            // properties use the unwrapped type with their property type.
            CSharpTypeCode = Definition != null ? types.GetWrappedTypeCode(Node.Type) : types.GetUnwrappedTypeCode(Node.Type, Node.PropertyType);
            // Multiplicity is constrained only on instance properties without a definition,
            // through this.Name.
            if (!IsStatic && Definition == null)
                MultiplicityConstraintCode = types.CreateMultiplicityConstraint(Node.Type, new MemberAccess(new Keyword("this"), UsedName), Node);

            var member = new PropertyDeclaration { Type = CSharpTypeCode, Name = UsedName };
            MemberCode = member;
            // An interface property gets a getter only; its abstract contract class copy throws
            // through NotImplemented.
            if (IsInterface)
            {
                member.HasGetter = true;
                AbstractContractClassCode = new PropertyDeclaration { Access = Access.Public, Type = CSharpTypeCode, Name = UsedName, Getter = NotImplemented() };
                return;
            }

            member.Access = Access.Public;
            member.MethodType = IsAbstract ? MethodType.Abstract : ConcreteModifier(IsStatic, OverridenProperty != null);
            // Derived and Definition cannot coexist because AddConstraint keeps only one, so at
            // most one value exists; with one, the property becomes a getter that returns it.
            var value = Derived != null ? Derived.ConstraintCode : Definition != null ? Definition.ConstraintCode : null;
            // Instance properties of a struct are immutable: an automatic property gets a private
            // setter, and a backing field becomes readonly with no setter.
            bool immutable = IsInStruct && !IsStatic;
            if (value != null)
                member.Getter = new List<ICodeGenerator> { new ReturnStatement(value) };
            else if (IsAbstract)
                member.HasGetter = true;
            else if (OverridenProperty != null)
            {
                // Overrides get stub accessors; a setter is added only when the overridden
                // property is not abstract.
                member.Getter = NotImplemented();
                if (!OverridenProperty.Node.IsAbstract)
                    member.Setter = NotImplemented();
            }
            else if (Translation.Settings.AutomaticProperties && Init == null)
            {
                member.HasGetter = true;
                member.HasSetter = true;
                if (immutable)
                    member.SetterAccess = Access.Private;
                AssignTarget = new MemberAccess(new Keyword("this"), UsedName);
            }
            else
            {
                BackingFieldCode = new FieldDeclaration
                {
                    Access = Access.Private, IsStatic = IsStatic, IsReadOnly = immutable, Type = CSharpTypeCode, Name = FieldName,
                    Initializer = Init != null ? Init.ConstraintCode : null
                };
                // Static fields are reached through the owner type's name, and instance fields
                // through this.
                var field = new MemberAccess(IsStatic ? Owner.UsedName : new Keyword("this"), FieldName);
                member.Getter = new List<ICodeGenerator> { new ReturnStatement(field) };
                if (!immutable)
                    member.Setter = new List<ICodeGenerator> { new ExpressionStatement(new BinaryOperator(BinaryOperator.OperatorKind.Assign, field, new Keyword("value"))) };
                // When Init supplies the value, AssignTarget stays null.
                if (Init == null)
                    AssignTarget = field;
            }
        }
    }
}
