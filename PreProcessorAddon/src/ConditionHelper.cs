/*
 * Extracts the condition text from an IF, WHILE or ELIF line. GetConditionSubString drops the
 * keyword by a fixed character count, and GetConditionLine trims the line first, then cuts the
 * rest at the first '#', then '$', then ':'.
 */
using System;

namespace PreProcessorAddon
{
    public class ConditionHelper
    {

        public string GetConditionLine(string line, ConditionEnum conditionType)
        {
            string conditionSubString = line.Trim();

            conditionSubString = ConditionHelper.GetConditionSubString(conditionSubString, conditionType);

            conditionSubString = conditionSubString.Split('#')[0].Trim();
            conditionSubString = conditionSubString.Split('$')[0].Trim();
            // Example: "WHILE reg1 < 5 DO:" leaves "reg1 < 5 DO:" after the keyword is removed,
            // and this split gives "reg1 < 5 DO".
            conditionSubString = conditionSubString.Split(':')[0].Trim();


            return conditionSubString;
        }

        public static string GetConditionSubString(string input, ConditionEnum conditionType)
        {
            string conditionSubString = "";

            switch (conditionType)
            {
                case ConditionEnum.While:
                    // Removes six characters, the length of "WHILE "; a trimmed line shorter than
                    // that throws ArgumentOutOfRangeException.
                    conditionSubString = input.Substring(6).Trim();
                    break;
                case ConditionEnum.If:
                    conditionSubString = input.Substring(3).Trim();
                    break;
                case ConditionEnum.Elif:
                    conditionSubString = input.Substring(6).Trim();
                    break;
                default:
                    // Any other enum value yields the error label text, which GetConditionLine
                    // then splits like a real condition.
                    conditionSubString = Labels.ErrorDuringConditionExtraction; 
                    break;

            }

            return conditionSubString;
        }
    }

}
