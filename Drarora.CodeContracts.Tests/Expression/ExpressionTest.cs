using System.Collections.Generic;
using System.Text;
using NUnit.Framework;
using Drarora.CodeContracts.Translation;
using Drarora.CodeContracts.Translation.Model;
using Drarora.Model.OCL;
using Drarora.Model.OCL.AST;
using Drarora.Model.OCL.TypesTable;
using Drarora.Tests.CodeContracts.Types;

namespace Drarora.Tests.CodeContracts.Expression
{
    public abstract class ExpressionTest
    {
        protected TranslationSettings settings = new TranslationSettings();

        protected List<string> Translate(TranslationSettings settings, string ocl, string expected)
        {
            var table = new TypesTable();
            var compiled = new OclCompiler(table, null).CompileExpression(ocl);
            Assert.IsEmpty(compiled.Errors, ocl);
            return Translate(settings, table, compiled.Expression, expected);
        }

        protected List<string> Translate(TranslationSettings settings, TypesTable table, OclExpression expression, string expected)
        {
            var translation = new Translation(table, settings);
            var names = new Namespace(null);
            var context = ExpressionContext.WrappedRoot(translation, expression, expression.Type, null, names);
            names.Assign(translation);
            context.SolveAttributes();
            context.CreateCode();
            var code = new StringBuilder();
            context.ExpressionCode.Generate(code);
            Assert.AreEqual(TypesTestUtils.Fold(expected), TypesTestUtils.Fold(code.ToString()));
            return translation.Errors;
        }
    }
}
