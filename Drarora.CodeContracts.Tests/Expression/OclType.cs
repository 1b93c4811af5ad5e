/*
 * Checks the C# produced for null, invalid and the OCL type operations oclType, oclAsType,
 * oclIsKindOf and oclIsTypeOf.
 */
using System;
using Drarora.CodeContracts;
using Drarora.CodeContracts.Translation;
using NUnit.Framework;

namespace Drarora.Tests.CodeContracts.Expression
{
    [TestFixture]
    public class OclType: ExpressionTest
    {
        [Test]
        public void NullTest()
        {
            // An untyped null is given OclAny as its generic type.
            Translate(settings, "null", "Ocl.Null<OclAny>()");
        }

        [Test]
        public void InvalidTest()
        {
            Translate(settings, "invalid", "Ocl.Invalid<OclAny>()");
        }
        
        [Test]
        public void OclTypeTest()
        {
            Translate(settings, "(1).oclType()", "Ocl.Type(Ocl.Integer(1))");
        }

        [Test]
        public void OclTypeInvalidTest()
        {
            TranslationSettings s = new TranslationSettings() { TypeCatch = true };
            // With TypeCatch on, the operand of oclType is passed as a lambda instead of as a
            // value.
            Translate(s, "(1).oclType()", "Ocl.Type(() => Ocl.Integer(1))");
        }

        [Test]
        public void OclAsTypeTest()
        {
            // The oclAsType operation passes the target both as a generic argument and as a type
            // object.
            Translate(settings, "(1).oclAsType(String)", "Ocl.AsType<OclString>(Ocl.Integer(1), OclString.Type)");
        }

        [Test]
        public void OclIsKindTypeOfTest()
        {
            // The oclIsKindOf and oclIsTypeOf operations stay instance calls on the operand,
            // unlike oclType, which becomes the static Ocl.Type.
            Translate(settings, "(1).oclIsKindOf(String)", "Ocl.Integer(1).OclIsKindOf(OclString.Type)");
            Translate(settings, "(1).oclIsTypeOf(String)", "Ocl.Integer(1).OclIsTypeOf(OclString.Type)");
        }
    }
}
