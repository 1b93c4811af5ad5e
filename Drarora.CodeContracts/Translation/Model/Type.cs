/*
 * Base for a translated model classifier that owns its member translations and writes one C#
 * source file. The calls are staged. CreateMembers adds properties and operations from the node,
 * and AssignNames resolves their names in the shared member namespace. SolveTypeAttributes links
 * overrides and then solves attributes, and CreateCode generates each member's code.
 * CreateSourceFile emits the type, plus an abstract contract class when HasContractClass is set.
 * It then prepends using directives chosen by matching regular expressions against the generated
 * text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Drarora.CodeContracts.Code;
using Drarora.Model.OCL.AST;
using Drarora.Model.OCL.Types;

namespace Drarora.CodeContracts.Translation.Model
{
    internal interface ITranslatedType : IType
    {
        void NameContractClass(Namespace ns);
        void CreateMembers();
        Property AddProperty(Drarora.Model.OCL.Types.Property property);
        Operation AddOperation(Drarora.Model.OCL.Types.Operation operation);
        void AddInvariant(InvariantWithMessage invariant);
        void AssignNames();
        void SolveTypeAttributes();
        void CreateCode();
        SourceFile CreateSourceFile();
    }

    internal abstract class Type<T> : ModelNode<T>, ITranslatedType where T : Classifier
    {
        /// <summary>
        /// Each row pairs a namespace with a pattern; a using is written only when its pattern
        /// matches the text. Example: text containing "Contract.Requires(" matches the third row
        /// and adds System.Diagnostics.Contracts, and "x.Count()" adds System.Linq.
        /// </summary>
        private static readonly string[,] usings =
        {
            { "System", @"\b((NotImplemented)?Exception\b|Func<)" },
            { "System.Collections.Generic", @"\bIEnumerable<" },
            { "System.Diagnostics.Contracts", @"\bContract(\.|Class|InvariantMethod)" },
            { "System.Linq", @"\.Count\(\)" },
            { "Drarora.SupportingClasses", @"\bOcl\w*\b" },
        };

        private readonly List<Property> properties = new List<Property>();
        private readonly List<Operation> operations = new List<Operation>();
        private readonly List<Invariant> invariants = new List<Invariant>();
        /// <summary>
        /// Created in AssignNames, before the member namespace is assigned, so the invariant
        /// method's name is resolved together with the members' names.
        /// </summary>
        private Name invariantsName;

        protected readonly Name name;
        protected Name contractClassName;
        /// <summary>
        /// Every property and operation registers its name here, so the names compete within one
        /// scope.
        /// </summary>
        protected readonly Namespace memberNamespace = new Namespace(null);

        protected Type(Translation t, T node, Namespace ownerNamespace)
            : base(t, node)
        {
            name = new Name(ownerNamespace, CSharpHelpers.UpperCaseName(node.Name));
            // Registers the type's own name in the member scope so that member names are resolved
            // alongside it; C# forbids a member named like its enclosing type.
            new Name(memberNamespace, name.Suggested);
        }

        public Identifier UsedName
        {
            get { return name.Used; }
        }

        public virtual bool CanAccessThis
        {
            get { return true; }
        }

        public bool HasContractClass { get; protected set; }

        public IEnumerable<Operation> Operations
        {
            get { return operations; }
        }

        public IEnumerable<Property> Properties
        {
            get { return properties; }
        }

        public ICollection<Invariant> Invariants
        {
            get { return invariants; }
        }

        public void NameContractClass(Namespace ns)
        {
            // Example: a type suggested as Shape gets a contract class suggested as ShapeContract
            // in the given namespace.
            contractClassName = new Name(ns, name.Suggested + "Contract");
        }

        public void CreateMembers()
        {
            foreach (var property in Node.Properties)
                AddProperty(property);
            foreach (var operation in Node.Operations)
                AddOperation(operation);
        }

        public Property AddProperty(Drarora.Model.OCL.Types.Property property)
        {
            var p = new Property(Translation, property, memberNamespace, this);
            properties.Add(p);
            return p;
        }

        public Operation AddOperation(Drarora.Model.OCL.Types.Operation operation)
        {
            // Overloads share a name: a later operation with the same OCL name reuses the
            // MemberName of the first one already added.
            var overload = operations.FirstOrDefault(o => o.Node.Name == operation.Name);
            var op = new Operation(Translation, operation, memberNamespace, this, overload != null ? overload.MemberName : null);
            operations.Add(op);
            return op;
        }

        public void AddInvariant(InvariantWithMessage invariant)
        {
            // Each invariant gets its own fresh namespace, so names inside it clash neither with
            // members nor with other invariants.
            invariants.Add(new Invariant(Translation, invariant, new Namespace(null), this));
        }

        public void AssignNames()
        {
            // name.Used must already be set, so the owner namespace has to be assigned before this
            // call; a used name that differs from the suggestion is reported as a conflict.
            if (name.Used.Name != name.Suggested)
                Translation.AddErrorFormat(Errors.ConflictingName, name.Suggested);
            invariantsName = new Name(memberNamespace, "Invariants");
            memberNamespace.Assign(Translation);
            foreach (var property in properties)
                property.CheckNames();
            foreach (var operation in operations)
                operation.AssignNames();
        }

        public virtual void FindOverridenProperties(Property newProperty)
        {
            // Walks the superclassifier chain from nearest to farthest and stops at the library's
            // Any type; the first property with the same name wins.
            for (var c = Node.SuperClassifier; c != null && c != Translation.Library.TypesLibrary.Any; c = c.SuperClassifier)
            {
                var found = c.Properties.FirstOrDefault(p => p.Name == newProperty.Node.Name);
                if (found != null)
                {
                    newProperty.OverridenProperty = Translation.FindProperty(found);
                    return;
                }
            }
        }

        public virtual void FindOverridenOperations(Operation newOperation)
        {
            // A match needs the same name and the same parameter types in order; return types are
            // not compared.
            var parameterTypes = newOperation.Node.Parameters.Select(p => p.Type).ToList();
            for (var c = Node.SuperClassifier; c != null && c != Translation.Library.TypesLibrary.Any; c = c.SuperClassifier)
            {
                var found = c.Operations.FirstOrDefault(o => o.Name == newOperation.Node.Name && o.Parameters.Select(p => p.Type).SequenceEqual(parameterTypes));
                if (found != null)
                {
                    newOperation.OverridenOperation = Translation.FindOperation(found);
                    return;
                }
            }
        }

        public virtual void SolveTypeAttributes()
        {
            // Override links are set on every member before any member's SolveAttributes runs.
            foreach (var property in properties)
                FindOverridenProperties(property);
            foreach (var operation in operations)
                FindOverridenOperations(operation);
            foreach (var property in properties)
                property.SolveAttributes();
            foreach (var operation in operations)
                operation.SolveAttributes();
            foreach (var invariant in invariants)
                invariant.SolveAttributes();
        }

        public void CreateCode()
        {
            foreach (var property in properties)
                property.CreateCode();
            foreach (var operation in operations)
                operation.CreateCode();
            foreach (var invariant in invariants)
                invariant.CreateCode();
        }

        protected abstract ICodeGenerator CreateTypeCode();

        protected virtual void ContractClassMembers(Code.Type code)
        {
        }

        protected Expression ContractClassAttribute(Identifier typeName, bool isContractClassFor)
        {
            return new Call(new Identifier(isContractClassFor ? "ContractClassFor" : "ContractClass"), new Call(new Keyword("typeof"), typeName));
        }

        protected void InvariantsCode(Code.Type code)
        {
            var body = new List<ICodeGenerator>();
            if (Translation.Settings.MultiplicityConstraints)
            {
                // Multiplicity checks come first, each as Contract.Invariant(check), and the OCL
                // invariants follow in the order they were added.
                foreach (var property in properties.Where(p => p.MultiplicityConstraintCode != null))
                    body.Add(new ExpressionStatement(new Call(new MemberAccess(new Identifier("Contract"), new Identifier("Invariant")), property.MultiplicityConstraintCode)));
            }
            body.AddRange(invariants.Select(i => new ExpressionStatement(i.ConstraintCode)));
            // No invariant method is emitted when there is nothing to check.
            if (body.Count == 0)
                return;
            var method = new MethodDeclaration { Access = Access.Private, ReturnType = new Keyword("void"), Name = invariantsName.Used, Body = body };
            method.Attributes.Add(new Identifier("ContractInvariantMethod"));
            code.Members.Add(method);
        }

        public SourceFile CreateSourceFile()
        {
            var sb = new StringBuilder();
            CreateTypeCode().Generate(sb);
            // The contract class is internal and abstract, carries ContractClassFor(typeof(Type))
            // and derives from the translated type.
            if (HasContractClass)
            {
                var code = new Code.Type { Access = Access.Internal, MethodType = MethodType.Abstract, TypeType = TypeType.Class, Name = contractClassName.Used };
                code.Attributes.Add(ContractClassAttribute(UsedName, true));
                code.Bases.Add(UsedName);
                ContractClassMembers(code);
                // Overrides of ContractClassMembers may add null entries; they are dropped before
                // Generate runs.
                code.Members.RemoveAll(m => m == null);
                sb.AppendLine();
                code.Generate(sb);
            }
            var text = sb.ToString();
            var header = new StringBuilder();
            // Usings follow the table's order, and a blank line separates them from the code when
            // any were added.
            for (int i = 0; i < usings.GetLength(0); i++)
            {
                if (Regex.IsMatch(text, usings[i, 1]))
                    header.Append("using ").Append(usings[i, 0]).AppendLine(";");
            }
            if (header.Length > 0)
                header.AppendLine();
            // The file is named after the type's used name, for example Person.cs.
            return new SourceFile(UsedName.Name + ".cs", header.ToString() + text);
        }
    }
}
