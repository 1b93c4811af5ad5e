/*
 * Translates PIM data types into C# structs. Data types report that they cannot access this and
 * skip the search for overridden members. SolveTypeAttributes adds translation errors for abstract
 * members left unimplemented, non-query operations without a definition and data-type supertypes.
 * CreateTypeCode copies inherited data-type members into the struct and builds a constructor that
 * assigns every instance property with an assign target.
 */
using System.Collections.Generic;
using System.Linq;
using Drarora.CodeContracts.Code;
using Drarora.Model.OCL.Bridge;

namespace Drarora.CodeContracts.Translation.Model
{
    internal class DataType : Type<PIMBridgeDataType>
    {
        public DataType(Translation t, PIMBridgeDataType dataType, Namespace ownerNamespace)
            : base(t, dataType, ownerNamespace)
        {
        }

        public override bool CanAccessThis
        {
            get { return false; }
        }

        public override void FindOverridenProperties(Property newProperty)
        {
        }

        public override void FindOverridenOperations(Operation newOperation)
        {
        }

        public override void SolveTypeAttributes()
        {
            base.SolveTypeAttributes();
            // An abstract data type needs at least one operation with a body or definition. Each
            // abstract operation or property also needs an implementation, and every operation
            // must be a query unless it has a definition.
            if (Node.IsAbstract && !Operations.Any(o => o.Body != null || o.Definition != null))
                Translation.AddError(Errors.DataTypeAbstract);
            foreach (var operation in Operations)
            {
                if (operation.Node.IsAbstract && operation.Body == null && operation.Definition == null)
                    Translation.AddErrorFormat(Errors.DataTypeAbstractOperation, name.Used, operation.UsedName);
                if (!operation.Node.IsQuery && operation.Definition == null)
                    Translation.AddError(Errors.DataTypeOperationNotQuery);
            }
            foreach (var property in Properties)
            {
                if (property.Node.IsAbstract && property.Init == null && property.Derived == null && property.Definition == null)
                    Translation.AddErrorFormat(Errors.DataTypeAbstractProperty, name.Used, property.UsedName);
            }
            if (Node.SuperClassifier is PIMBridgeDataType)
                Translation.AddErrorFormat(Errors.DataTypeSuper, Node.SuperClassifier.Name);
        }

        protected override ICodeGenerator CreateTypeCode()
        {
            var code = new Code.Type { Access = Access.Public, TypeType = TypeType.Struct, Name = UsedName };
            var properties = Properties.ToList();
            var operations = Operations.ToList();
            // Walks up the data-type supertype chain. An inherited member is added only when no
            // member with the same model name is already collected, so the nearest declaration
            // wins: if D and its super both declare x, only D's x is emitted.
            for (var super = Node.SuperClassifier as PIMBridgeDataType; super != null; super = super.SuperClassifier as PIMBridgeDataType)
            {
                var superType = (DataType)Translation.FindType(super);
                properties.AddRange(superType.Properties.Where(p => !properties.Any(q => q.Node.Name == p.Node.Name)));
                operations.AddRange(superType.Operations.Where(o => !operations.Any(q => q.Node.Name == o.Node.Name)));
            }

            // Chaining to this() zero-initializes the struct before the body assigns fields.
            var constructor = new MethodDeclaration { Access = Access.Public, Name = UsedName, Initializer = new Call(new Keyword("this")), Body = new List<ICodeGenerator>() };
            foreach (var property in properties)
            {
                if (property.BackingFieldCode != null)
                    code.Members.Add(property.BackingFieldCode);
                code.Members.Add(property.MemberCode);
                // Only instance properties with an assign target get a parameter, named by
                // FieldName, and a "target = parameter" statement.
                if (property.AssignTarget != null && !property.IsStatic)
                {
                    constructor.Parameters.Add(new Declaration(property.CSharpTypeCode, property.FieldName));
                    constructor.Body.Add(new ExpressionStatement(new BinaryOperator(BinaryOperator.OperatorKind.Assign, property.AssignTarget, property.FieldName)));
                }
            }
            // With no parameters, no constructor is emitted.
            if (constructor.Parameters.Count > 0)
                code.Members.Add(constructor);
            foreach (var operation in operations)
                code.Members.Add(operation.MemberCode);
            // Invariant code is added after all members.
            InvariantsCode(code);
            return code;
        }
    }
}
