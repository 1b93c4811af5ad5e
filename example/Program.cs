/*
 * Demonstrates the translator end to end. It builds a small PIM schema with an enumeration, a data
 * type with an attribute, two associated classes, an operation with a parameter and an abstract
 * class with an abstract operation. It then attaches OCL constraints and translates with default
 * settings. Each generated file is printed under a header line with its name, followed by every
 * error message.
 */
using System;
using System.Collections.Generic;
using Drarora.CodeContracts;
using Drarora.CodeContracts.Translation;
using Drarora.Model.PIM;

namespace Drarora.Example
{
    public static class Program
    {
        public static void Main()
        {
            var schema = new PIMSchema();

            var color = schema.AddEnumeration("Color");
            schema.AddEnumerationLiteral(color, "red");
            schema.AddEnumerationLiteral(color, "green");

            var money = schema.AddDataType("Money");
            schema.AddAttribute(money, "amount", schema.Integer);

            var person = schema.AddClass("Person");
            var company = schema.AddClass("Company");
            schema.AddAttribute(person, "name", schema.String);
            schema.AddAttribute(person, "age", schema.Integer);
            schema.AddAttribute(person, "favourite", color);
            schema.AddAttribute(person, "salary", money);
            schema.AddAssociation(company, person, "employer", "employees", 0, 1, 0, PIMSchema.Unlimited);
            var greet = schema.AddOperation(person, "greet", schema.String);
            schema.AddParameter(greet, "times", schema.Integer);

            var shape = schema.AddClass("Shape");
            shape.IsAbstract = true;
            var area = schema.AddOperation(shape, "area", schema.Real);
            area.IsAbstract = true;

            // The script covers an invariant on a class, a pre-condition, post-condition and body
            // on greet, a post-condition on the abstract area, and an invariant on the data type
            // Money.
            schema.OclScripts.Add(
                "context Person inv adult: self.age >= 18\n" +
                "context Person::greet(times : Integer) : String\n" +
                "  pre: times > 0\n" +
                "  post: result.size() > 0\n" +
                "  body: 'Hello '.concat(self.name)\n" +
                "context Shape::area() : Real\n" +
                "  post: result >= 0\n" +
                "context Money inv: self.amount >= 0\n");

            List<string> errors;
            // Errors come back through the out parameter and are printed only after all files.
            var files = CodeContractsPlugin.Translate(schema, new TranslationSettings(), out errors);
            foreach (var file in files)
            {
                Console.WriteLine("// ---- " + file.Name);
                Console.WriteLine(file.Code);
            }
            foreach (var error in errors)
                Console.WriteLine("error: " + error);
        }
    }
}
