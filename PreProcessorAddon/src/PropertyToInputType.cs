/*
 * Maps type names and raw value text onto simple types. GetInputType turns a type name into a .NET
 * Type. GetVariableType guesses a type name from value text, and its results are all names that
 * GetInputType knows. CheckIfValueCouldBeString reports whether the text holds any ASCII letter.
 */
using System;
using System.Text.RegularExpressions;
using VisualComponents.UX.Shared;

namespace PreProcessorAddon
{
    public class PropertyToInputType
    {
        public static Type GetInputType(string type)
        {
            // Case-insensitive; "real" and "double" both give double, and any unknown name gives
            // string, like "string" itself. A null type throws.
            switch (type.ToLower())
            {
                case "int":
                    return typeof(int);

                case "bool":
                    return typeof(bool);

                case "double":
                    return typeof(double);

                case "real":
                    return typeof(double);

                case "string":
                    return typeof(string);

                default:
                    return typeof(string);
            }
        }

        public static string GetVariableType(string value)
        {
            string returnType = "string";

            if (value.ToLower() == "false" || value.ToLower() == "true")
            {
                returnType = "bool";
            }
            else if(Regex.Match(value, @"[\+\-\:\*]").Success)
            {
                returnType = "double";
            }
            else if(Regex.Match(value, @"[a-zA-Z]").Success)
            {
                // Any other value that contains a letter stays string.
                return returnType;
            }
            else if(Regex.Match(value, @"[0-9]+\.[0-9]+").Success)
            {
                // The match is unanchored: "1.5" gives double and "15" falls through to int. Text
                // with no digit, such as an empty string, stays string.
                returnType = "double";
            }
            else if(Regex.Match(value, @"[0-9]+").Success)
            {
                returnType = "int";
            }
            return returnType;
        }

        public static bool CheckIfValueCouldBeString (string value)
        {
            bool returnBool = false;

            if (Regex.Match(value, @"[a-zA-Z]").Success)
            {
                returnBool = true;
            }

            return returnBool;
        }
    }
}
