/*
 * Base for members of translated types. It holds the owning type and gives helpers to choose a
 * method modifier, report naming conflicts and build a body that throws NotImplementedException.
 */
using System.Collections.Generic;
using Drarora.CodeContracts.Code;

namespace Drarora.CodeContracts.Translation.Model
{
    internal abstract class TypeMember<T> : ModelNode<T>
    {
        public IType Owner { get; private set; }

        protected TypeMember(Translation t, T node, Namespace ownerNamespace, IType owner)
            : base(t, node)
        {
            Owner = owner;
        }

        protected bool IsInStruct
        {
            get { return Owner is DataType; }
        }

        /// <summary>
        /// Static wins over override, which wins over everything else. Members of data types
        /// (emitted as structs) or of final classes get no modifier, because structs cannot have
        /// virtual members. Example: an instance, non-override member of an ordinary class gets
        /// Virtual.
        /// </summary>
        protected MethodType ConcreteModifier(bool isStatic, bool isOverride)
        {
            if (isStatic)
                return MethodType.Static;
            if (isOverride)
                return MethodType.Override;
            if (IsInStruct || (Owner is Class && ((Class)Owner).Node.IsFinalSpecialization))
                return MethodType.Default;
            return MethodType.Virtual;
        }

        protected void CheckName(Name name)
        {
            // A used name that differs from the suggested one means the namespace renamed it.
            if (name.Used.Name != name.Suggested)
                Translation.AddErrorFormat(Errors.ConflictingName, name.Suggested);
        }

        internal static List<ICodeGenerator> NotImplemented()
        {
            return new List<ICodeGenerator> { new ThrowStatement(new NewCall(new Identifier("NotImplementedException"))) };
        }
    }
}
