/*
 * Checks the C# produced for OCL String operations, comparisons and conversions. Locale-aware
 * operations receive a locale argument, which is OclAny.OclLocale by default. Inside the body of a
 * let that binds a variable named oclLocale, that variable is used instead.
 */
using System;
using NUnit.Framework;

namespace Drarora.Tests.CodeContracts.Expression
{
  [TestFixture]
  public class StringTest: ExpressionTest
  {
    [Test]
    public void OperationsTest()
    {
      // Case conversion and equalsIgnoreCase take OclAny.OclLocale as an extra last argument,
      // while indexOf, substring, at and concatenation do not.
      Translate(settings, "'a'.toUpperCase()", "Ocl.String(\"a\").ToUpperCase(OclAny.OclLocale)");
      Translate(settings, "'a'.toLowerCase()", "Ocl.String(\"a\").ToLowerCase(OclAny.OclLocale)");
      Translate(settings, "'ABC'.equalsIgnoreCase('abc')", "Ocl.String(\"ABC\").EqualsIgnoreCase(Ocl.String(\"abc\"), OclAny.OclLocale)");
      Translate(settings, "'a'+'b'+'c'", "Ocl.String(\"a\") + Ocl.String(\"b\") + Ocl.String(\"c\")");
      Translate(settings, "'ABC'.indexOf('B')", "Ocl.String(\"ABC\").IndexOf(Ocl.String(\"B\"))");
      Translate(settings, "'ABC'.substring(1,2)", "Ocl.String(\"ABC\").Substring(Ocl.Integer(1), Ocl.Integer(2))");
      Translate(settings, "'ABC'.at(3)", "Ocl.String(\"ABC\").At(Ocl.Integer(3))");
    }

    [Test]
    public void StringCompareTest()
    {
      // The let becomes Ocl.Let, with the types of the bound value and of the body's result as
      // generic arguments. The body lambda's parameter oclLocale is passed to LessThan as the
      // locale.
      Translate(settings, "let oclLocale = 'cs_CZ' in 'a'<'b'", "Ocl.Let<OclString, OclBoolean>(Ocl.String(\"cs_CZ\"), oclLocale => Ocl.String(\"a\").LessThan(Ocl.String(\"b\"), oclLocale))");
      Translate(settings, "let oclLocale = 'cs_CZ' in 'a'>'b'", "Ocl.Let<OclString, OclBoolean>(Ocl.String(\"cs_CZ\"), oclLocale => Ocl.String(\"a\").GreaterThan(Ocl.String(\"b\"), oclLocale))");
      Translate(settings, "let oclLocale = 'cs_CZ' in 'a'<='b'", "Ocl.Let<OclString, OclBoolean>(Ocl.String(\"cs_CZ\"), oclLocale => Ocl.String(\"a\").LessThanOrEqual(Ocl.String(\"b\"), oclLocale))");
      Translate(settings, "let oclLocale = 'cs_CZ' in 'a'>='b'", "Ocl.Let<OclString, OclBoolean>(Ocl.String(\"cs_CZ\"), oclLocale => Ocl.String(\"a\").GreaterThanOrEqual(Ocl.String(\"b\"), oclLocale))");
    }

    [Test]
    public void ConversionTest()
    {
      // Conversions from text take no locale argument.
      Translate(settings, "'100'.toInteger()", "Ocl.String(\"100\").ToInteger()");
      Translate(settings, "'100'.toReal()", "Ocl.String(\"100\").ToReal()");
      Translate(settings, "'false'.toBoolean()", "Ocl.String(\"false\").ToBoolean()");
    }
  }
}
