/*
 * Checks the C# produced for OCL tuple literals and for reading a tuple part.
 */
using System;
using NUnit.Framework;
using Drarora.SupportingClasses;
using Drarora.Model.PIM;
using Drarora.CodeContracts.Translation;

namespace Drarora.Tests.CodeContracts.Expression
{
    [TestFixture]
    class Tuple: ExpressionTest
    {
        [Test]
        public void TupleTest()
        {
            TranslationSettings settings = new TranslationSettings();
            // Each part becomes OclTuple.Part with its name, the type taken from its value, and
            // the value itself.
            Translate(settings, "Tuple{i = 1, r = 1.3, s = 'str'}", "Ocl.Tuple(OclTuple.Part(\"i\", OclInteger.Type, Ocl.Integer(1)), OclTuple.Part(\"r\", OclReal.Type, Ocl.Real(1.3D)), OclTuple.Part(\"s\", OclString.Type, Ocl.String(\"str\")))");
            // Reading part i becomes Get<OclInteger>("i"), keyed by the part name.
            Translate(settings, "Tuple{i = 1}.i", "Ocl.Tuple(OclTuple.Part(\"i\", OclInteger.Type, Ocl.Integer(1))).Get<OclInteger>(\"i\")");
        }
    }
}
