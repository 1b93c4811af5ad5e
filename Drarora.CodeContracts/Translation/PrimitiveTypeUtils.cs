/*
 * Describes one OCL primitive type through its OCL name and C# name. It builds the expressions
 * that convert between plain C# values and their Ocl wrapper types, for single values and for
 * collections. The wrapper names are built by prefixing or appending to the OCL name.
 */
using Drarora.CodeContracts.Code;
using Drarora.Model.OCL;
using Drarora.Model.OCL.Types;

namespace Drarora.CodeContracts.Translation
{
    internal class PrimitiveTypeUtils
    {
        private readonly string name;
        private readonly string cSharpName;

        public bool IsValueType { get; private set; }

        public PrimitiveTypeUtils(string name, string cSharpName, bool isValueType)
        {
            this.name = name;
            this.cSharpName = cSharpName;
            IsValueType = isValueType;
        }

        public Expression CSharpType(bool nullable)
        {
            // Only value types become nullable; a reference type stays as it is even when nullable
            // is requested.
            return TypeUtils.Nullable(new Identifier(cSharpName), nullable && IsValueType);
        }

        public Expression WrappedType()
        {
            // Example: the OCL name Integer gives the wrapper type OclInteger.
            return new Identifier("Ocl" + name);
        }

        public Expression TypeExpression()
        {
            return new MemberAccess(WrappedType(), new Identifier("Type"));
        }

        public Expression WrapExpression(Expression inner)
        {
            // Example: the OCL name Integer gives Ocl.Integer(inner).
            return new Call(new MemberAccess(new Identifier("Ocl"), new Identifier(name)), inner);
        }

        public Expression UnwrapExpression(Expression inner, PropertyType propertyType)
        {
            // The cast targets the nullable C# type only for object attributes; every other
            // PropertyType casts to the plain type.
            return new Cast(CSharpType(propertyType == PropertyType.ObjectAttribute), inner);
        }

        public Expression WrapCollectionExpression(Expression inner, CollectionKind kind)
        {
            // The factory method name joins the primitive name and the collection kind's string.
            Expression method = new MemberAccess(new Identifier("Ocl"), new Identifier(name + TypeUtils.GetCollectionKindString(kind)));
            return new Call(method, inner);
        }

        public Expression UnwrapCollectionExpression(Expression inner, CollectionKind kind)
        {
            // The kind is ignored here; values are read through GetValues<T>() with the
            // non-nullable C# type.
            return new Call(new MemberAccess(inner, new Generic(new Identifier("GetValues"), CSharpType(false))));
        }
    }
}
