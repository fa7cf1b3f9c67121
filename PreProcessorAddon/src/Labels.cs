/*
 * Holds the addon's user-facing message texts in one static class. Every property creates a new
 * LocalizedString on each read and converts it to string when it returns, so no instance is
 * cached. Callers read a property at the moment they build a message. Several texts end in a colon
 * or start in lower case, so callers join them with other text instead of showing them alone.
 */
using System.Linq;
using Lanlarel.Localize;

namespace PreProcessorAddon
{
    public static class Labels
    {
        /// <summary>
        /// Each label follows this pattern: the literal is wrapped at access time and no value is
        /// stored in the class.
        /// </summary>
        public static string CannotBeTranslated => new LocalizedString("This can not be translated!");
        public static string CheckChoice=> new LocalizedString("Please check your choice! Selecte a robot, whose program you want to import!");
        public static string Choice => new LocalizedString("Choice");
        public static string ChooseFolderAndMainFile => new LocalizedString("Please choose a folder for import and select the main file from the folder!");
        public static string ChooseMainFile => new LocalizedString("Choose main file");
        public static string ConfigFile => new LocalizedString("Config file:");
        public static string ConvertBeforeImport => new LocalizedString("Please convert the jobs to relativce jobs before you start the import!");
        public static string Delete => new LocalizedString("Delete");
        public static string Error => new LocalizedString("Error");
        /// <summary>
        /// Returned by ConditionHelper.GetConditionSubString for an unhandled condition type, so it
        /// can appear where condition text is expected.
        /// </summary>
        public static string ErrorDuringConditionExtraction => new LocalizedString("Error during the exctraction of the condition!");
        public static string ErrorCreatingSetDigitalOutput => new LocalizedString("Error creating the SetDigitalOutput statement!");
        /// <summary>
        /// Ends with an exclamation mark, so it reads as a complete sentence on its own.
        /// </summary>
        public static string ErrorCreatingSetProperty => new LocalizedString("Error creating the SetProperty statement!");
        /// <summary>
        /// Ends with a colon, so the details of the failed statements are expected to follow it in
        /// the same message.
        /// </summary>
        public static string ErrorDuringImport => new LocalizedString("Error during the import of statements:");
        public static string ErrorDuringImportAllFilesAvailable => new LocalizedString("Error during the import! Please make sure, that all necessary files for the import are available!");
        public static string ErrorDuringInterpretation => new LocalizedString("Error during the interpretation of the program.");
        public static string ErrorNoElseOrEndForIf => new LocalizedString("No else or end of an IF statement found!");
        public static string ErrorNoElseOrEndIf => new LocalizedString("No ELSE of ENDIF was found!");
        public static string ErrorNoEndForIf => new LocalizedString("No end was found for an IF.");
        public static string ErrorNoEndForMotion => new LocalizedString("No end was found for a motion statement!");
        public static string ErrorNoEndForSubRoutine => new LocalizedString("No end was found for a subroutine.");
        public static string ErrorNoEndForThread => new LocalizedString("No end was found for a thread");
        public static string ErrorNoEndForWhile => new LocalizedString("No end was found for a WHILE.");
        /// <summary>
        /// Point.SetProperty puts this text before the exception message for failures other than
        /// argument and format errors.
        /// </summary>
        public static string ErrorSettingPointProperty => new LocalizedString("Error during setting the point property");
        public static string IfNecessaryContactSupport => new LocalizedString("If necessary contact the support in case this result was not expected!");
        public static string IfPossibleActivateDisplay => new LocalizedString("If possible active the display");
        public static string ImportCancelled => new LocalizedString("The import was cancelled, because the LicProtector.EXE is not registered in the system!");
        public static string ImportCancelledNoValidLicense => new LocalizedString("Import was cancelled because no valid license was found!");
        public static string ImportCancelledNoValidModule => new LocalizedString("Import was cancelled because no valid module was found in the license or no license file was found");
        /// <summary>
        /// Starts in lower case, so it reads as the tail of a longer message rather than as a
        /// message of its own.
        /// </summary>
        public static string ImportFileAgain => new LocalizedString("and import the file again!");
        public static string ImportRobotProgram => new LocalizedString("Import robot program");
        public static string Information => new LocalizedString("Information");
        public static string KeepSequences => new LocalizedString("Keep sequences of the last import?");
        /// <summary>
        /// Ends with a colon; Point.SetProperty follows it with the property key and the value,
        /// separated by spaces.
        /// </summary>
        public static string NotAssignableStatement => new LocalizedString("Not assignable statement:");
        public static string NoStatementImported => new LocalizedString("It was not possible to import any statement from the program.");
        /// <summary>
        /// Describes point definitions whose post type is pulse, the case held by
        /// Point.PostTypePulse.
        /// </summary>
        public static string PointDefinitionWithPulse => new LocalizedString("Point definitions with POSTTYPE PULSE were found in the files.");
        public static string PreProcessorName => new LocalizedString("Preprocessor addon");
        public static string RobotLanguage => new LocalizedString("Robot language:");
        public static string SearchForPointDefinitionFailed => new LocalizedString("The search for a point definition failed!");
        public static string ShowNotInterpretableStatements => new LocalizedString("Show not interpretable statements");
        public static string UnexpectedResult => new LocalizedString("Unexpected result");
        /// <summary>
        /// Point.SetProperty follows this with the key and the value when setting a property raises
        /// an ArgumentException.
        /// </summary>
        public static string UnknownProperty => new LocalizedString("Unknown property:");
    }
}
