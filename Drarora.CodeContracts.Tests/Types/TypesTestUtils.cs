using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NUnit.Framework;
using Drarora.CodeContracts;
using Drarora.CodeContracts.Translation;
using Drarora.Model.PIM;

namespace Drarora.Tests.CodeContracts.Types
{
    static class TypesTestUtils
    {
        public static List<SourceFile> Translate(PIMSchema schema, string ocl, out List<string> errors, TranslationSettings settings = null)
        {
            schema.OclScripts.AddRange(ocl == null ? new string[0] : new[] { ocl });
            return CodeContractsPlugin.Translate(schema, settings ?? new TranslationSettings(), out errors);
        }

        public static void AssertFile(List<SourceFile> files, string name, string expected)
        {
            Assert.AreEqual(Fold(expected), Fold(files.Single(f => f.Name == name).Code), name);
        }

        public static string Fold(string code)
        {
            return Regex.Replace(code, @"\s+", " ").Trim();
        }
    }
}
