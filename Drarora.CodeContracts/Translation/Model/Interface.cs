/*
 * Translates one interface from the model into a C# interface declaration and, when it has
 * invariants or any operation needs one, an accompanying contract class. SolveTypeAttributes must
 * run before code generation: it resolves the base interface, marks members as interface members,
 * decides HasContractClass and reports constraints that interfaces cannot carry. CreateTypeCode
 * then emits the interface, and ContractClassMembers fills the contract class with stub members
 * for inherited and own members plus invariants. The base interface chain is walked recursively to
 * find inherited members that still need implementing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Drarora.CodeContracts.Code;
using Drarora.Model.OCL.Bridge;
using Drarora.Model.OCL.Types;

namespace Drarora.CodeContracts.Translation.Model
{
    internal class Interface : Type<PIMBridgeInterface>
    {
        #region Initialization

        /// <summary>
        /// Set in SolveTypeAttributes only when the super classifier is itself an interface; stays
        /// null for no base, for Any, or for a non-interface base, which is reported as an error
        /// instead.
        /// </summary>
        private Interface baseInterface;

        public Interface(Translation t, PIMBridgeInterface o, Namespace ownerNamespace) : base(t, o, ownerNamespace)
        {
        }

        #region Common type

        /// <summary>
        /// Interfaces carry declarations only, so each operation with a body or definition and each
        /// property with an init, derived or definition expression adds one error; translation
        /// continues after each.
        /// </summary>
        private void CheckTypeAttributes()
        {
            foreach (Operation operation in Operations)
            {
                if (operation.Body != null || operation.Definition != null)
                {
                    Translation.AddErrorFormat(Errors.InterfaceOperationConstraint, operation.UsedName, name.Used);
                }
            }

            foreach (Property property in Properties)
            {
                if (property.Init != null || property.Derived != null || property.Definition != null)
                {
                    Translation.AddErrorFormat(Errors.InterfacePropertyConstraint, property.UsedName, name.Used);
                }
            }
        }

        public override void SolveTypeAttributes()
        {
            // Any counts as no base, so an interface whose super classifier is Any gets no base
            // list entry.
            if (Node.SuperClassifier != null && Node.SuperClassifier != Translation.Library.TypesLibrary.Any)
            {
                if (Node.SuperClassifier is PIMBridgeInterface)
                    baseInterface = (Interface) Translation.FindType(Node.SuperClassifier);
                else
                    Translation.AddErrorFormat(Errors.InheritsFromNotInterface, Node.Name, Node.SuperClassifier.Name);
            }

            foreach (Property property in Properties)
            {
                property.IsInterface = true;
            }
            foreach (Operation operation in Operations)
            {
                operation.IsInterface = true;
            }

            // Members are flagged as interface members before base.SolveTypeAttributes runs;
            // HasContractClass is decided only after it, since it reads each operation's
            // IsContractClassNeeded.
            base.SolveTypeAttributes();
            if (Invariants.Count > 0)
                HasContractClass = true;

            foreach (Operation operation in Operations)
            {
                if (operation.IsContractClassNeeded)
                    HasContractClass = true;
            }
            CheckTypeAttributes();
        }

        #endregion

        #endregion

        #region Writing

        /// <summary>
        /// Recurses to the root first, so each level removes what it overrides from the ancestors'
        /// members added so far. With add true a level also adds its own members. Example: A has f,
        /// B : A has g overriding f, C : B; on C, A adds f, B removes f and adds g, C adds nothing,
        /// giving {g}.
        /// </summary>
        private void AddOperationsToImplement(HashSet<Operation> set, bool add)
        {
            if (baseInterface != null)
                baseInterface.AddOperationsToImplement(set, true);
            foreach (Operation operation in Operations)
            {
                if (operation.OverridenOperation != null)
                    set.Remove(operation.OverridenOperation);
                if (add)
                    set.Add(operation);
            }
        }

        private IEnumerable<Operation> GetOperationsToImplement()
        {
            HashSet<Operation> set = new HashSet<Operation>();
            // False keeps this interface's own members out; they are handled separately by
            // ContractClassMembers.
            AddOperationsToImplement(set, false);
            return set;
        }

        private void AddPropertiesToImplement(HashSet<Property> set, bool add)
        {
            if (baseInterface != null)
                baseInterface.AddPropertiesToImplement(set, true);
            foreach (Property property in Properties)
            {
                if (property.OverridenProperty != null)
                    set.Remove(property.OverridenProperty);
                if (add)
                    set.Add(property);
            }
        }

        private IEnumerable<Property> GetPropertiesToImplement()
        {
            HashSet<Property> set = new HashSet<Property>();
            AddPropertiesToImplement(set, false);
            return set;
        }

        
        #region Code generation

        #region Common type code

        protected override ICodeGenerator CreateTypeCode()
        {
            var code = new Code.Type();
            if (HasContractClass)
                code.Attributes.Add(ContractClassAttribute(contractClassName.Used, false));
            InterfaceDeclaration(code);
            InterfaceMembers(code);
            return code;
        }

        #endregion

        #region Interface
        private void InterfaceDeclaration(Code.Type code)
        {
            code.Access = Access.Public;
            code.TypeType = TypeType.Interface;
            code.Name = UsedName;
            if (baseInterface != null)
                code.Bases.Add(baseInterface.UsedName);
        }
        private void InterfaceMembers(Code.Type code)
        {
            foreach (Property property in Properties)
            {
                code.Members.Add(property.MemberCode);
            }
            
            foreach (Operation operation in Operations)
            {
                code.Members.Add(operation.MemberCode);
            }
        }        
        #endregion

        #region Contract class

        protected override void ContractClassMembers(Code.Type code)
        {
            // Implementations of properties from base interfaces
            foreach (Property property in GetPropertiesToImplement())
            {
                if (property.AbstractContractClassCode != null)
                    code.Members.Add(property.AbstractContractClassCode);
            }
            // Own properties
            foreach (Property property in Properties)
            {
                if (property.AbstractContractClassCode != null)
                    code.Members.Add(property.AbstractContractClassCode);
            }
            
            // Implementations of operations from base interfaces
            foreach (Operation operation in GetOperationsToImplement())
            {
                if (operation.AbstractContractClassCode != null)
                    code.Members.Add(operation.AbstractContractClassCode);
            }
            // Own operations
            foreach (Operation operation in Operations)
            {
                // Own operations prefer the full contract code and fall back to the abstract stub;
                // wrapper code is added alongside either.
                if (operation.ContractClassCode != null)
                    code.Members.Add(operation.ContractClassCode);
                else if (operation.AbstractContractClassCode != null)
                    code.Members.Add(operation.AbstractContractClassCode);

                if (operation.WrapperCode != null)
                    code.Members.Add(operation.WrapperCode);
            }

            // Invariants go last, after all members.
            InvariantsCode(code);
        }
        #endregion
        #endregion

        #endregion
    }
}
