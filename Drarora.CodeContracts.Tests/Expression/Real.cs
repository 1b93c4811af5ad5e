/*
 * Checks the C# produced for OCL Real expressions, where each literal becomes Ocl.Real with a D
 * suffix so it is a double literal in C#.
 */
using System.Linq;
using NUnit.Framework;
using Drarora.SupportingClasses;
using Drarora.Model.PIM;
using Drarora.CodeContracts;

namespace Drarora.Tests.CodeContracts.Expression
{
    [TestFixture]
    public class Real: ExpressionTest
    {
        [Test]
        public void OperationTest()
        {
            Translate(settings, "1.2 + 3.2", "Ocl.Real(1.2D) + Ocl.Real(3.2D)");
            Translate(settings, "(2.1 * 3.2) + (8.3 / 9.4)", "Ocl.Real(2.1D) * Ocl.Real(3.2D) + Ocl.Real(8.3D) / Ocl.Real(9.4D)");
            // As with integers, the negated literal is parenthesised before the member call.
            Translate(settings, "(-3.1).abs()", "(-Ocl.Real(3.1D)).Abs()");
            Translate(settings, "(-3.1).floor()", "(-Ocl.Real(3.1D)).Floor()");
            Translate(settings, "(-3.1).round()", "(-Ocl.Real(3.1D)).Round()");
            // Here 1.1.max(2.2) needs no parentheses, because max is applied directly to the
            // literal 1.1.
            Translate(settings, "1.1.max(2.2)", "Ocl.Real(1.1D).Max(Ocl.Real(2.2D))");
            Translate(settings, "1.1.min(2.2)", "Ocl.Real(1.1D).Min(Ocl.Real(2.2D))");
            Translate(settings, "1.1.toString()", "Ocl.Real(1.1D).ToOclString()");
        }
    }
}
