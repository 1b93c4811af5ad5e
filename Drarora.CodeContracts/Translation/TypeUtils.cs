/*
 * Maps OCL classifiers from the types library and the model bridge onto generated C# code in three
 * forms: the plain C# type, the Ocl wrapper type, and an expression that yields a runtime type
 * descriptor. It also builds the conversions between wrapped and unwrapped values, including
 * collections. Each mapping method first looks in the primitive table filled in the constructor,
 * so the four primitives take precedence, then tests the classifier kind in a fixed order,
 * resolving model types through the translation's FindType to their used name. An unsupported type
 * records an error on the translation and yields a fallback expression so generation can continue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drarora.Model.OCL;
using Drarora.Model.OCL.Bridge;
using Drarora.Model.OCL.Types;
using Drarora.CodeContracts.Code;
using Drarora.CodeContracts.Translation.Model;
using Drarora.Model.OCL.TypesTable;

namespace Drarora.CodeContracts.Translation
{
    class TypeUtils
    {
        readonly Translation translation;
        readonly Library typesLibrary;

        /// <summary>
        /// Per-primitive helpers keyed by the library's classifier instances; filled once in the
        /// constructor and read by the mapping methods before any other case.
        /// </summary>
        readonly Dictionary<Classifier, PrimitiveTypeUtils> primitiveTypes = new Dictionary<Classifier, PrimitiveTypeUtils>();

        public TypeUtils(Library typesLibrary, Translation translation)
        {
            this.translation = translation;
            this.typesLibrary = typesLibrary;

            // Only Boolean, String, Integer and Real get entries; UnlimitedNatural has its own
            // branches in the wrapped-type and type-descriptor mappings.
            primitiveTypes[typesLibrary.Boolean] = new PrimitiveTypeUtils("Boolean", "bool", true);
            primitiveTypes[typesLibrary.String] = new PrimitiveTypeUtils("String", "string", false);
            primitiveTypes[typesLibrary.Integer] = new PrimitiveTypeUtils("Integer", "int", true);
            primitiveTypes[typesLibrary.Real] = new PrimitiveTypeUtils("Real", "double", true);
        }

        /// <summary>
        /// Wraps e in a nullable type modifier when n is true and returns e unchanged otherwise;
        /// e.g. an enumeration name E with n true becomes the nullable form of E.
        /// </summary>
        public static Expression Nullable(Expression e, bool n)
        {
            if (n)
                return new TypeModifier(TypeModifier.ModifierKind.Nullable, e);
            else
                return e;
        }

        /// <summary>
        /// Builds the static member reference type.member, e.g. ("OclAny", "Type") gives
        /// OclAny.Type.
        /// </summary>
        private static Expression createTypeExpression(string type, string member)
        {
            return new MemberAccess(new Identifier(type), 
                new Identifier(member));
        }

        /// <summary>
        /// Returns the plain C# type for a classifier. Only an object attribute is made nullable,
        /// and only for primitives (through their helper), data types and enumerations; class and
        /// interface names are returned as they are.
        /// </summary>
        public Expression GetUnwrappedTypeCode(Classifier type, PropertyType propertyType)
        {
            bool nullable = propertyType == PropertyType.ObjectAttribute;
            PrimitiveTypeUtils p;
            if (primitiveTypes.TryGetValue(type, out p))
            {
                return p.CSharpType(nullable);
            }
            else if (type == typesLibrary.Void)
            {
                return new Keyword("void");
            }
            else if (type is PIMBridgeClass || type is PIMBridgeInterface)
            {
                IType t = translation.FindType(type);
                return t.UsedName;
            }
            else if (type is PIMBridgeDataType || type is PIMBridgeEnumeration)
            {
                return Nullable(translation.FindType(type).UsedName, nullable);
            }
            else if (type is CollectionType)
            {
                // Element types are always taken as TypeAttribute, so they are never made
                // nullable: a Set of enumeration E used as an object attribute still gives
                // IEnumerable<E>.
                Expression e = GetUnwrappedTypeCode(((CollectionType)type).ElementType, PropertyType.TypeAttribute);
                return new Generic(new Identifier("IEnumerable"), e);
            }

            // Any other classifier, including UnlimitedNatural, Any, Invalid and tuples, records
            // an error and falls back to object.
            translation.AddErrorFormat(Errors.CSharpTypeNotSupported, type.Name);
            return new Keyword("object");
        }

        /// <summary>
        /// Returns the Ocl wrapper type name that generated code uses as a generic argument, e.g.
        /// in Get&lt;T&gt; and in the Ocl constants.
        /// </summary>
        public Expression GetWrappedTypeCode(Classifier type)
        {
            PrimitiveTypeUtils p;
            if (this.primitiveTypes.TryGetValue(type, out p))
            {
                return p.WrappedType();
            }
            else if (type == typesLibrary.UnlimitedNatural)
            {
                return new Identifier("OclUnlimitedNatural");
            }
            else if (type is TupleType)
            {
                return new Identifier("OclTuple");
            }
            else if (type is SequenceType)
            {
                return new Identifier("OclSequence");
            }
            else if (type is SetType)
            {
                return new Identifier("OclSet");
            }
            else if (type is BagType)
            {
                return new Identifier("OclBag");
            }
            else if (type is OrderedSetType)
            {
                return new Identifier("OclOrderedSet");
            }
            else if (type is CollectionType)
            {
                // This general branch takes collection types that none of the kind-specific tests
                // above match.
                return new Identifier("OclCollection");
            }
            else if (type is PIMBridgeClass || type is PIMBridgeInterface || type is PIMBridgeDataType)
            {
                // Classes, interfaces and data types share the single OclObject wrapper; only
                // enumerations carry their C# type as an argument, e.g. OclEnum<E>.
                return new Identifier("OclObject");
            }
            else if (type is PIMBridgeEnumeration)
            {
                IType enumT = translation.FindType(type);
                return new Generic(new Identifier("OclEnum"), enumT.UsedName);
            }
            else if (type == typesLibrary.Any || type == typesLibrary.Void || type == typesLibrary.Invalid)
            {
                // Any, Void and Invalid all map to OclAny; an unknown type also falls back to
                // OclAny once the error is recorded.
                return new Identifier("OclAny");
            }

            translation.AddErrorFormat(Errors.OCLTypeNotSupported, type.Name);
            return new Identifier("OclAny");
        }

        /// <summary>
        /// Builds genericClass.Get&lt;T&gt;() with T the model type's used name, e.g.
        /// OclObjectType.Get&lt;C&gt;() for a class C.
        /// </summary>
        private Expression GenericTypeExpressionCode(Classifier type, string genericClass)
        {
            IType t = translation.FindType(type);
            return new Call(new MemberAccess(new Identifier(genericClass), new Generic(new Identifier("Get"), t.UsedName)));
        }

        /// <summary>
        /// Returns an expression that evaluates to the runtime OCL type descriptor, recursing
        /// through tuple parts and collection element types. Unlike the wrapped mapping, Void and
        /// Invalid get distinct descriptors here, and an unsupported type falls back to the Invalid
        /// descriptor after the error is recorded.
        /// </summary>
        public Expression GetTypeExpressionCode(Classifier type)
        {
            PrimitiveTypeUtils p;
            if (primitiveTypes.TryGetValue(type, out p))
            {
                return p.TypeExpression();
            }
            else if (type == typesLibrary.UnlimitedNatural)
            {
                return createTypeExpression("OclUnlimitedNatural", "Type");
            }
            else if (type is TupleType)
            {
                return GetTupleTypeExpressionCode((TupleType)type);
            }
            else if (type is CollectionType)
            {
                return GetCollectionTypeExpressionCode((CollectionType)type);
            }
            else if (type is PIMBridgeClass || type is PIMBridgeInterface || type is PIMBridgeDataType)
            {
                return GenericTypeExpressionCode(type, "OclObjectType");
            }
            else if (type is PIMBridgeEnumeration)
            {
                return GenericTypeExpressionCode(type, "OclEnumType");
            }
            else if (type == typesLibrary.Any)
            {
                return createTypeExpression("OclAny", "Type");
            }
            else if (type == typesLibrary.Void)
            {
                return createTypeExpression("OclVoidType", "Void");
            }
            else if (type == typesLibrary.Invalid)
            {
                return createTypeExpression("OclInvalidType", "Invalid");
            }

            translation.AddErrorFormat(Errors.TypeExpressionNotSupported, type.Name);
            return createTypeExpression("OclInvalidType", "Invalid");
        }

        /// <summary>
        /// Converts a wrapped OCL value expression back to C#. As in GetUnwrappedTypeCode, only
        /// ObjectAttribute asks for a nullable result: data types then use GetNullable instead of
        /// GetValue, and enumerations cast to the nullable form of E instead of E.
        /// </summary>
        public Expression UnwrapExpression(Expression inner, Classifier expType, PropertyType propertyType)
        {
            PrimitiveTypeUtils p;
            if (primitiveTypes.TryGetValue(expType, out p))
            {
                return p.UnwrapExpression(inner, propertyType);
            }
            else if (expType is PIMBridgeClass || expType is PIMBridgeInterface)
            {
                IType c = translation.FindType(expType);
                MemberAccess ma = new MemberAccess(new Identifier("OclObject"),
                    new Generic(new Identifier("Get"), c.UsedName));
                return new Call(ma, inner);
            }
            else if (expType is PIMBridgeDataType)
            {
                IType c = translation.FindType(expType);
                Expression generic = new Identifier(propertyType == PropertyType.ObjectAttribute ? "GetNullable" : "GetValue");
                MemberAccess ma = new MemberAccess(new Identifier("OclObject"), new Generic(generic, c.UsedName));
                return new Call(ma, inner);
            }
            else if (expType is PIMBridgeEnumeration)
            {
                IType c = translation.FindType(expType);
                Expression type = Nullable(c.UsedName, propertyType == PropertyType.ObjectAttribute);
                return new Cast(type, inner);
            }
            else if (expType is CollectionType)
            {
                return UnwrapCollectionExpression(inner, (CollectionType)expType);
            }
            else if (expType == translation.Library.TypesLibrary.Void)
            {
                return new Call(new MemberAccess(new Identifier("Ocl"), new Identifier("Void")), inner);
            }

            // Unsupported types record an error and return inner unchanged, so the surrounding
            // expression is still emitted.
            translation.AddErrorFormat(Errors.CSharpTypeNotSupported, expType.Name);
            return inner;
        }

        /// <summary>
        /// Converts a wrapped collection into C# elements, chosen by element type: primitives
        /// delegate to their helper together with the collection kind, and model types call a
        /// generic extractor on the collection, e.g. a collection of class C becomes
        /// inner.GetObjects&lt;C&gt;(). Element nullability is not considered, and a collection or
        /// tuple as the element type is reported as unsupported.
        /// </summary>
        public Expression UnwrapCollectionExpression(Expression inner, CollectionType expType)
        {
            Classifier element = expType.ElementType;

            PrimitiveTypeUtils p;
            if (primitiveTypes.TryGetValue(element, out p))
            {
                return p.UnwrapCollectionExpression(inner, expType.CollectionKind);
            }
            else if (element is PIMBridgeClass || element is PIMBridgeInterface)
            {
                IType e = this.translation.FindType(element);
                return new Call(new MemberAccess(inner,
                    new Generic(new Identifier("GetObjects"), e.UsedName)));
            }
            else if (element is PIMBridgeDataType)
            {
                IType t = this.translation.FindType(element);
                return new Call(new MemberAccess(inner,
                    new Generic(new Identifier("GetValues"), t.UsedName)));
            }
            else if (element is PIMBridgeEnumeration)
            {
                IType t = this.translation.FindType(element);
                return new Call(new MemberAccess(inner,
                    new Generic(new Identifier("GetEnums"), t.UsedName)));
            }

            translation.AddErrorFormat(Errors.CSharpTypeNotSupported, expType.Name);
            return inner;
        }

        /// <summary>
        /// The collection kind is built into the factory name: a Sequence of class, interface or
        /// data type elements becomes Ocl.ObjectSequence(inner), and an OrderedSet of enumeration E
        /// becomes Ocl.EnumOrderedSet&lt;E&gt;(inner). An unknown kind makes
        /// GetCollectionKindString throw.
        /// </summary>
        public Expression WrapCollectionExpression(Expression inner, CollectionType expType)
        {
            Classifier element = expType.ElementType;

            PrimitiveTypeUtils p;
            if (primitiveTypes.TryGetValue(element, out p))
            {
                return p.WrapCollectionExpression(inner, expType.CollectionKind);
            }
            else if (element is PIMBridgeClass || element is PIMBridgeDataType || element is PIMBridgeInterface)
            {
                MemberAccess oma = new MemberAccess(new Identifier("Ocl"), 
                    new Identifier("Object" + GetCollectionKindString(expType.CollectionKind)));
                return new Call(oma, inner);
            }
            else if (element is PIMBridgeEnumeration)
            {
                IType e = translation.FindType(element);
                MemberAccess oma = new MemberAccess(new Identifier("Ocl"), 
                    new Generic(new Identifier("Enum" + GetCollectionKindString(expType.CollectionKind)), e.UsedName));
                return new Call(oma, inner);
            }

            translation.AddErrorFormat(Errors.CSharpTypeNotSupported, expType.Name);
            return inner;
        }

        /// <summary>
        /// Value types are the primitives whose helper says so, plus every enumeration and data
        /// type; classes, interfaces, collections and all other classifiers are not.
        /// CreateMultiplicityConstraint uses this to skip null checks.
        /// </summary>
        public bool IsValueType(Classifier type)
        {
            PrimitiveTypeUtils p;

            if (primitiveTypes.TryGetValue(type, out p))
            {
                return p.IsValueType;
            }
            else
                return type is PIMBridgeEnumeration || type is PIMBridgeDataType;
        }

        /// <summary>
        /// Wraps a C# value into its OCL form. contextType is used only for Void, where its wrapped
        /// type becomes the argument of Ocl.Null&lt;T&gt;; e.g. a null expected as Integer gets the
        /// Integer wrapper as T.
        /// </summary>
        public Expression WrapExpression(Expression inner, Classifier expType, Classifier contextType)
        {
            PrimitiveTypeUtils p;

            if (primitiveTypes.TryGetValue(expType, out p))
            {
                return p.WrapExpression(inner);
            }
            else if (expType is PIMBridgeClass || expType is PIMBridgeDataType || expType is PIMBridgeInterface)
            {
                MemberAccess oma = new MemberAccess(new Identifier("Ocl"), new Identifier("Object"));
                return new Call(oma, inner);
            }
            else if (expType is PIMBridgeEnumeration)
            {
                IType e = translation.FindType(expType);
                MemberAccess oma = new MemberAccess(new Identifier("Ocl"), new Generic(new Identifier("Enum"), e.UsedName));
                return new Call(oma, inner);
            }
            else if (expType is CollectionType)
            {
                return WrapCollectionExpression(inner, (CollectionType)expType);
            }
            else if (expType == typesLibrary.Void)
            {
                Expression typeCode = GetWrappedTypeCode(contextType);
                MemberAccess oma = new MemberAccess(new Identifier("Ocl"), new Generic(new Identifier("Null"), typeCode));
                return new Call(oma, inner);
            }

            translation.AddErrorFormat(Errors.CSharpTypeNotSupported, expType.Name);
            return inner;
        }

        /// <summary>
        /// Emits OclTupleType.Get with one OclTupleType.Part(name, descriptor) argument per tuple
        /// part, in the order TupleParts enumerates them; each part type goes back through
        /// GetTypeExpressionCode, so nested tuples and collections are handled by the same
        /// recursion.
        /// </summary>
        private Expression GetTupleTypeExpressionCode(TupleType type)
        {
            Call result = new Call(new MemberAccess(new Identifier("OclTupleType"), new Identifier("Get")));
            MemberAccess partMA = new MemberAccess(new Identifier("OclTupleType"), new Identifier("Part"));
            foreach (var kv in type.TupleParts)
            {
                Call partCall = new Call(partMA, new StringLiteral(kv.Key), GetTypeExpressionCode(kv.Value.Type));
                result.Arguments.Add(partCall);
            }

            return result;
        }

        /// <summary>
        /// Produces OclCollectionType.Kind(elementDescriptor), e.g. a Set of Integer becomes
        /// OclCollectionType.Set with the Integer descriptor as its argument.
        /// </summary>
        private Expression GetCollectionTypeExpressionCode(CollectionType type)
        {
            return new Call(new MemberAccess(new Identifier("OclCollectionType"), GetCollectionKindIdentifier(type.CollectionKind)),
                GetTypeExpressionCode(type.ElementType));
        }

        public static Identifier GetCollectionKindIdentifier(CollectionKind k)
        {
            return new Identifier(GetCollectionKindString(k));
        }

        /// <summary>
        /// Maps the four collection kinds to the names used in generated member names, here and in
        /// WrapCollectionExpression; any other kind value throws ArgumentException.
        /// </summary>
        public static string GetCollectionKindString(CollectionKind k)
        {
            switch (k)
            {
                case CollectionKind.Bag:
                    return "Bag";
                case CollectionKind.Set:
                    return "Set";
                case CollectionKind.Sequence:
                    return "Sequence";
                case CollectionKind.OrderedSet:
                    return "OrderedSet";
                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Chooses the constraint for an element with a multiplicity. An upper bound above 1 gets a
        /// collection multiplicity constraint, and exactly 1..1 on a type that is not a value type
        /// gets a null check. Anything else returns null, meaning no constraint: e.g. 0..1 of a
        /// class, or 1..1 of an enumeration, yields null, so callers must handle a null result.
        /// </summary>
        public Expression CreateMultiplicityConstraint(Classifier classifier, Expression expression, IHasCardinality modelElement)
        {
            if (modelElement.Upper > 1)
                return MultiplicityUtils.CreateCollectionMultiplicityConstraint(expression, modelElement);
            else if (modelElement.Lower == 1 && modelElement.Upper == 1 && !this.IsValueType(classifier))
                return MultiplicityUtils.CreateNullCheck(expression);
            else
                return null;
        }
    }
}
