/*
 * Turns a model class into a generated C# class declaration and links its members to the interface
 * members they implement. The two Find hooks run the base type's search first. They then look
 * through every implemented interface, matching properties by name and operations by name plus
 * parameter types. SolveTypeAttributes sets HasContractClass when any operation needs a contract
 * class, and CreateTypeCode reads that flag to decide whether to attach the contract-class
 * attribute. Member code is taken from code already built on each property and operation, and
 * members whose code is still null are skipped.
 */
using System.Linq;
using Drarora.CodeContracts.Code;
using Drarora.Model.OCL.Bridge;
using Drarora.Model.OCL.Types;

namespace Drarora.CodeContracts.Translation.Model
{
    class Class : Type<PIMBridgeClass>
    {
        public Class(Translation t, PIMBridgeClass cls, Namespace ownerNamespace)
            :base(t, cls, ownerNamespace)
        {
        }

        /// <summary>
        /// Interface properties are matched by name only; each match is mapped to its translated
        /// Property and added through AddUnique.
        /// </summary>
        public override void FindOverridenProperties(Property newProperty)
        {
            base.FindOverridenProperties(newProperty);
            foreach (var implementedInterface in Node.ImplementedInterfaces)
            {
                var interfaceProperty = implementedInterface.LookupProperty(newProperty.Node.Name);
                if (interfaceProperty != null)
                    newProperty.ImplementedProperties.AddUnique(Translation.FindProperty(interfaceProperty));
            }
        }

        public override void FindOverridenOperations(Operation newOperation)
        {
            base.FindOverridenOperations(newOperation);
            // This is a deferred LINQ query, so it is enumerated again by each interface lookup
            // rather than computed once.
            var paramTypes = newOperation.Node.Parameters.Select(p => p.Type);
            foreach (var implementedInterface in Node.ImplementedInterfaces)
            {
                
                // The lookup needs both the name and the parameter types, so an interface overload
                // with different parameter types is not linked to this operation.
                var interfaceOperation = implementedInterface.LookupOperation(newOperation.Node.Name, paramTypes);
                if (interfaceOperation != null)
                    newOperation.ImplementedOperations.AddUnique(Translation.FindOperation(interfaceOperation));
            }
        }

        public override void SolveTypeAttributes()
        {
            // HasContractClass is only ever set to true here and never reset, so a true value
            // already present after the base call is kept.
            base.SolveTypeAttributes();
            foreach (var op in Operations)
            {
                // One operation is enough, e.g. three operations where only the second needs a
                // contract class still give the whole class a contract class.
                if (op.IsContractClassNeeded)
                    HasContractClass = true;
            }
        }

        protected override ICodeGenerator CreateTypeCode()
        {
            var code = new Drarora.CodeContracts.Code.Type();
            ClassDeclaration(code);
            ClassMembers(code);
            return code;
        }

        private void ClassDeclaration(Drarora.CodeContracts.Code.Type code)
        {
            code.TypeType = TypeType.Class;
            if (HasContractClass)
            {
                // The attribute names the contract class through contractClassName, which
                // ContractClassMembers fills with one member per operation.
                code.Attributes.Add(ContractClassAttribute(contractClassName.Used, false));
            }
            code.Access = Access.Public;
            // Abstract is checked first, so a node that is both abstract and a final
            // specialization is emitted as abstract only.
            if (Node.IsAbstract)
                code.MethodType = MethodType.Abstract;
            else if (Node.IsFinalSpecialization)
                code.MethodType = MethodType.Sealed;
            code.Name = name.Used;

            // Only a superclassifier that is a PIMBridgeClass becomes a base; a null or other-kind
            // superclassifier fails the type test and adds nothing. The base class is added before
            // the interfaces.
            if (Node.SuperClassifier is PIMBridgeClass)
            {
                code.Bases.Add(Translation.FindType(Node.SuperClassifier).UsedName);
            }

            foreach (var implementedInterface in Node.ImplementedInterfaces)
            {
                code.Bases.Add(Translation.FindType(implementedInterface).UsedName);
            }
        }

        private void ClassMembers(Drarora.CodeContracts.Code.Type code)
        {
            // Members are emitted in a fixed order: for each property its backing field, member
            // and wrapper, then each operation's member and wrapper, and finally the invariants.
            foreach (var property in Properties)
            {
                if (property.BackingFieldCode != null)
                    code.Members.Add(property.BackingFieldCode);
                if (property.MemberCode != null)
                    code.Members.Add(property.MemberCode);
                if (property.WrapperCode != null)
                    code.Members.Add(property.WrapperCode);
            }

            foreach (var operation in Operations)
            {
                if (operation.MemberCode != null)
                    code.Members.Add(operation.MemberCode);
                if (operation.WrapperCode != null)
                    code.Members.Add(operation.WrapperCode);
            }

            InvariantsCode(code);
        }

        protected override void ContractClassMembers(Drarora.CodeContracts.Code.Type code)
        {
            foreach (var op in Operations)
            {
                // One entry is added per operation, in Operations order, with no null check here.
                code.Members.Add(op.ContractClassCode);
            }
        }
    }
}
