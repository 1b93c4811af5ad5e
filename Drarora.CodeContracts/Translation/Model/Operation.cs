/*
 * Models one OCL operation and turns it into C# method declarations with Code Contracts calls. The
 * constructor registers the operation with Translation and creates its parameters in a private
 * parameter namespace. AddConstraint then receives each precondition, postcondition, body or
 * definition, and these share that same namespace. Callers must run AssignNames, SolveAttributes
 * and CreateCode in that order; CreateCode reads the tuple name made in AssignNames and the
 * constraint code produced by its own first steps. CreateCode picks an interface, abstract or
 * concrete shape and places Requires and Ensures statements ahead of the body. Parameter models a
 * single parameter: its declaration with out or ref, and its references inside constraints.
 */
using System.Collections.Generic;
using System.Linq;
using Drarora.CodeContracts.Code;
using Drarora.Model.OCL.Types;

namespace Drarora.CodeContracts.Translation.Model
{
    internal class Operation : TypeMember<Drarora.Model.OCL.Types.Operation>
    {
        /// <summary>
        /// Has no parent, so parameter names, the tuple name and constraint locals are
        /// de-duplicated only among themselves, not against members of the owning type.
        /// </summary>
        private readonly Namespace parameterNamespace = new Namespace(null);
        private Name tupleName;
        private Expression returnType;

        public Operation(Translation t, Drarora.Model.OCL.Types.Operation operation, Namespace ownerNamespace, IType owner, Name sharedName = null)
            : base(t, operation, ownerNamespace, owner)
        {
            t.MapOperation(operation, this);
            // A supplied sharedName is used as given; otherwise a new name is registered in the
            // owner's namespace.
            MemberName = sharedName ?? new Name(ownerNamespace, CSharpHelpers.UpperCaseName(operation.Name));
            Parameters = operation.Parameters.Select(p => new Parameter(t, p, parameterNamespace, this)).ToList();
            Preconditions = new List<OperationPrecondition>();
            Postconditions = new List<OperationPostcondition>();
            ImplementedOperations = new List<Operation>();
        }

        internal Name MemberName { get; private set; }

        public Identifier UsedName
        {
            get { return MemberName.Used; }
        }

        public List<Parameter> Parameters { get; private set; }

        public bool IsStatic
        {
            get { return Node.IsStatic; }
        }

        public bool IsInterface { get; set; }

        public OperationBody Body { get; private set; }

        public OperationDefinition Definition { get; private set; }

        public List<OperationPrecondition> Preconditions { get; private set; }

        public List<OperationPostcondition> Postconditions { get; private set; }

        public Operation OverridenOperation { get; set; }

        public List<Operation> ImplementedOperations { get; private set; }

        public ICodeGenerator MemberCode { get; private set; }

        public ICodeGenerator WrapperCode { get; private set; }

        public ICodeGenerator ContractClassCode { get; private set; }

        public ICodeGenerator AbstractContractClassCode { get; private set; }

        public bool HasReturnValue
        {
            // A missing declared return type and Void both mean the method returns nothing.
            get { return Node.DeclaredReturnType != null && Node.DeclaredReturnType != Translation.Library.TypesLibrary.Void; }
        }

        public bool HasOutParameters
        {
            // InOut parameters count here as well as Out parameters.
            get { return Parameters.Any(p => p.Node.Direction != ParameterDirection.In); }
        }

        public bool IsContractClassNeeded
        {
            // A contract class is built only for interface or abstract members that carry at least
            // one precondition or postcondition.
            get { return (IsInterface || IsAbstract) && (Preconditions.Count > 0 || Postconditions.Count > 0); }
        }

        private bool IsAbstract
        {
            // An abstract operation inside a struct is treated as concrete and gets a body.
            get { return Node.IsAbstract && !IsInStruct; }
        }

        /// <summary>
        /// Any number of preconditions and postconditions are accepted, but only one body or
        /// definition in total. Once either exists, any further constraint of another kind reports
        /// MultipleOperationConstraints. Constraints of unknown type are ignored when neither
        /// exists. A postcondition named onThrow becomes an EnsuresOnThrow.
        /// </summary>
        public void AddConstraint(object constraint)
        {
            if (constraint is Drarora.Model.OCL.AST.OperationPrecondition)
                Preconditions.Add(new OperationPrecondition(Translation, (Drarora.Model.OCL.AST.OperationPrecondition)constraint, this, parameterNamespace));
            else if (constraint is Drarora.Model.OCL.AST.OperationPostcondition)
            {
                var post = (Drarora.Model.OCL.AST.OperationPostcondition)constraint;
                Postconditions.Add(new OperationPostcondition(Translation, post, this, post.Name == "onThrow", parameterNamespace));
            }
            else if (Body != null || Definition != null)
                Translation.AddError(Errors.MultipleOperationConstraints);
            else if (constraint is Drarora.Model.OCL.AST.OperationBody)
                Body = new OperationBody(Translation, (Drarora.Model.OCL.AST.OperationBody)constraint, this, parameterNamespace);
            else if (constraint is Drarora.Model.OCL.AST.OperationDefinition)
                Definition = new OperationDefinition(Translation, (Drarora.Model.OCL.AST.OperationDefinition)constraint, this, parameterNamespace);
        }

        public void AssignNames()
        {
            CheckName(MemberName);
            // The tuple name is registered before Assign, so a parameter whose lower-cased name is
            // tuple keeps it and the local becomes tuple1.
            if (Body != null && HasOutParameters)
                tupleName = new Name(parameterNamespace, "tuple");
            parameterNamespace.Assign(Translation);
        }

        public void SolveAttributes()
        {
            // Operations that override or implement another may not add preconditions. They are
            // reported and cleared, so no Requires call is emitted, while postconditions are kept.
            if (Preconditions.Count > 0 && (OverridenOperation != null || ImplementedOperations.Count > 0))
            {
                Translation.AddErrorFormat(Errors.InheritedPreconditions, UsedName);
                Preconditions.Clear();
            }
            Preconditions.ForEach(c => c.SolveAttributes());
            Postconditions.ForEach(c => c.SolveAttributes());
            if (Body != null)
                Body.SolveAttributes();
            if (Definition != null)
                Definition.SolveAttributes();
        }

        public void CreateCode()
        {
            // Constraint code is generated before the declarations because Contracts and BodyCode
            // read each ConstraintCode.
            Preconditions.ForEach(c => c.CreateCode());
            Postconditions.ForEach(c => c.CreateCode());
            if (Body != null)
                Body.CreateCode();
            if (Definition != null)
                Definition.CreateCode();

            var types = Translation.TypeUtils;
            // A definition works on wrapped values, so it returns the wrapped type; everything
            // else returns the unwrapped type shaped by its property type.
            // Parameter.DeclarationCode follows the same rule.
            returnType = Definition != null ? types.GetWrappedTypeCode(Node.DeclaredReturnType)
                                            : types.GetUnwrappedTypeCode(Node.DeclaredReturnType, Node.PropertyType);
            if (IsInterface)
            {
                // An interface member has no body; its abstract contract class copy is always
                // built and throws through NotImplemented.
                MemberCode = Declaration(Access.Default, MethodType.Default, null);
                AbstractContractClassCode = Declaration(Access.Public, MethodType.Default, NotImplemented());
                if (IsContractClassNeeded)
                    ContractClassCode = Declaration(Access.Public, MethodType.Default, Contracts(NotImplemented()));
            }
            else if (IsAbstract)
            {
                MemberCode = Declaration(Access.Public, MethodType.Abstract, null);
                if (IsContractClassNeeded)
                    ContractClassCode = Declaration(Access.Public, MethodType.Override, Contracts(NotImplemented()));
            }
            else
                MemberCode = Declaration(Access.Public, ConcreteModifier(IsStatic, OverridenOperation != null), Contracts(BodyCode()));
        }

        private MethodDeclaration Declaration(Access access, MethodType methodType, List<ICodeGenerator> body)
        {
            var code = new MethodDeclaration { Access = access, MethodType = methodType, ReturnType = returnType, Name = UsedName, Body = body };
            code.Parameters.AddRange(Parameters.Select(p => p.DeclarationCode()));
            return code;
        }

        /// <summary>
        /// Requires calls come first, then Ensures calls, then the remaining statements, since Code
        /// Contracts expects contract calls at the start of a method.
        /// </summary>
        private List<ICodeGenerator> Contracts(List<ICodeGenerator> rest)
        {
            var code = new List<ICodeGenerator>();
            code.AddRange(Preconditions.Select(c => new ExpressionStatement(c.ConstraintCode)));
            code.AddRange(Postconditions.Select(c => new ExpressionStatement(c.ConstraintCode)));
            code.AddRange(rest);
            return code;
        }

        /// <summary>
        /// Picks the body in this order: a definition returns its value; a missing body gives
        /// NotImplemented; a body without out or ref parameters returns its code directly. Only
        /// bodies with such parameters reach the tuple logic below.
        /// </summary>
        private List<ICodeGenerator> BodyCode()
        {
            if (Definition != null)
                return new List<ICodeGenerator> { new ReturnStatement(Definition.ConstraintCode) };
            if (Body == null)
                return NotImplemented();
            if (!HasOutParameters)
                return new List<ICodeGenerator> { new ReturnStatement(Body.ConstraintCode) };

            var utils = Translation.ExpressionUtils;
            var types = Translation.TypeUtils;
            // Set in AssignNames under the same condition that leads here (body present and out
            // parameters present), so AssignNames must have run first.
            var tuple = tupleName.Used;
            bool isTuple = Body.Node.BodyExpression.Type is TupleType;
            var code = new List<ICodeGenerator>();
            // With a tuple-typed body, the code becomes: OclTuple tuple = body; each out or ref
            // parameter x is assigned the unwrapped part named x; then the unwrapped part named
            // result is returned.
            if (isTuple)
                code.Add(new ExpressionStatement(utils.InitializedVariableExpression(new Identifier("OclTuple"), tuple, Body.ConstraintCode)));
            foreach (var p in Parameters.Where(p => p.Node.Direction != ParameterDirection.In))
            {
                var type = types.GetUnwrappedTypeCode(p.Node.Type, p.Node.PropertyType);
                // Without a tuple, out parameters get default(T) because C# requires them to be
                // assigned before returning; ref parameters are left unchanged since they already
                // hold a value.
                var value = isTuple ? utils.UnwrapResultExpression(tuple, p.Node.Type, p.Node.PropertyType, p.Node.Name) : new Call(new Keyword("default"), type);
                if (isTuple || p.Node.Direction == ParameterDirection.Out)
                    code.Add(new ExpressionStatement(new BinaryOperator(BinaryOperator.OperatorKind.Assign, p.UsedName, value)));
            }
            if (isTuple && HasReturnValue)
                code.Add(new ReturnStatement(utils.UnwrapResultExpression(tuple, Node.DeclaredReturnType, Node.PropertyType, "result")));
            else if (HasReturnValue)
                code.Add(new ReturnStatement(types.UnwrapExpression(Body.ConstraintCode, Node.DeclaredReturnType, Node.PropertyType)));
            return code;
        }
    }

    /// <summary>
    /// Wraps one operation parameter, registers its declaration as a variable, and emits its
    /// declaration and references.
    /// </summary>
    internal class Parameter : ModelNode<Drarora.Model.OCL.Types.Parameter>, IVariable
    {
        private readonly Name name;

        public Parameter(Translation t, Drarora.Model.OCL.Types.Parameter parameter, Namespace ownerNamespace, Operation owner)
            : base(t, parameter)
        {
            Owner = owner;
            name = new Name(ownerNamespace, CSharpHelpers.LowerCaseName(parameter.Name));
            // The mapping lets a VariableExp referring to this declaration resolve to this
            // Parameter and build its reference through CreateVariableReference.
            if (parameter.Declaration != null)
                t.MapVariable(parameter.Declaration, this);
        }

        public Operation Owner { get; private set; }

        public Identifier UsedName
        {
            get { return name.Used; }
        }

        public Expression TuplePartCode
        {
            get
            {
                // In parameters contribute no tuple part; out and ref parameters are wrapped under
                // their OCL name.
                if (Node.Direction == ParameterDirection.In)
                    return null;
                return Translation.ExpressionUtils.WrapResultExpression(Node.Type, Node.Type, Node.Name, UsedName);
            }
        }

        public Expression DeclarationCode()
        {
            var types = Translation.TypeUtils;
            Expression type = Owner.Definition != null ? types.GetWrappedTypeCode(Node.Type) : types.GetUnwrappedTypeCode(Node.Type, Node.PropertyType);
            // Out maps to C# out, InOut to ref, and In keeps the plain type.
            if (Node.Direction == ParameterDirection.Out)
                type = new TypeModifier(TypeModifier.ModifierKind.Out, type);
            else if (Node.Direction == ParameterDirection.InOut)
                type = new TypeModifier(TypeModifier.ModifierKind.Ref, type);
            return new Declaration(type, UsedName);
        }

        public IExpression CreateVariableReference(VariableExp expression)
        {
            return new ParameterReference(this, expression);
        }

        private class ParameterReference : IExpression
        {
            private readonly Parameter parameter;
            private readonly IOclExpressionContext context;

            public ParameterReference(Parameter parameter, VariableExp expression)
            {
                this.parameter = parameter;
                context = expression.Context;
                var constraint = context.Constraint;
                // An out parameter has no incoming value when a precondition or the body
                // expression is evaluated, so a reference to it there is reported. Postconditions
                // may still read it.
                if (parameter.Node.Direction == ParameterDirection.Out && (constraint is OperationPrecondition || constraint is OperationBody))
                {
                    HasError = true;
                    parameter.Translation.AddErrorFormat(Errors.CannotReferenceOutParameter, parameter.Node.Name);
                }
            }

            public bool IsWrapped
            {
                // The form follows the constraint, because each constraint decides whether it sees
                // parameters wrapped.
                get { return context.Constraint.IsParametersWrapped; }
            }

            public bool IsOldValue
            {
                // This mirrors the requirement, so a parameter reference always passes
                // ExpressionContext's old-value check.
                get { return context.NeedOldValue; }
            }

            public bool HasError { get; private set; }

            public Expression ExpressionCode { get; private set; }

            /// <summary>
            /// A parameter reference has nothing to resolve; its form and error state are fixed by
            /// the constructor and the constraint.
            /// </summary>
            public void SolveAttributes()
            {
            }

            public void CreateCode()
            {
                ExpressionCode = parameter.UsedName;
            }
        }
    }
}
