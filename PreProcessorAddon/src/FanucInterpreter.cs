/*
 * Reads FANUC .LS program text from a folder and turns it into a nested statement tree stored in
 * RobotProgramData, then helps copy points, bases and tools onto controller statements. Interpret
 * drives the work: ExtractFiles reads the main file and then each other .ls file, appending
 * Statement objects to InputStatements and parsed points to PointList. AssignPointsToStatements
 * links points to statements by name and file, and CreateCombinedStatements starts from the main
 * program and inlines each called routine found by its /PROG header. AssignIfStatements and then
 * AssignWhileStatements fold flat IF/ELSE/ENDIF and WHILE/ENDWHILE markers into nested lists,
 * while stages report problems through RobotProgramData.ErrorMessage, which Interpret checks
 * between steps. The Set methods resolve controller frames by the names "Uframe" or "Utool" plus a
 * number.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Media.Media3D;
using VisualComponents.Create3D;

namespace PreProcessorAddon
{
    /// <summary>
    /// Interpret is the entry point; the lists below keep their content between calls on the same
    /// instance.
    /// </summary>
    public class FanucInterpreter : IRobotLanguageInterpreter
    {
        #region Interface
        public IRobotLanguageSettings Settings { private get; set; }
        /// <summary>
        /// Receives the points, folded statements, variables and used tool and frame names, and
        /// carries the ErrorMessage that the stages set on failure and Interpret tests.
        /// </summary>
        public RobotProgramData RobotProgramData { get; set; } = new RobotProgramData();
		#endregion
		#region Properties
		/// <summary>
		/// Statement lines of all extracted files in read order, main file first;
		/// CreateCombinedStatements and the routine header and end searches use indexes into this
		/// list, so its order must not change between extraction and combining.
		/// </summary>
		public List<Statement> InputStatements { get; set; } = new List<Statement>();
        public List<Statement> CombinedStatements { get; set; } = new List<Statement>();
        /// <summary>
        /// Points of all files, each carrying its file path without extension, which
        /// AssignPointsToStatements compares with Statement.FolderPath.
        /// </summary>
        public List<Point> PointList { get; set; } = new List<Point>();
        /// <summary>
        /// UsedTools and UsedBases are filled by CreateCombinedStatements with "Utool" and "Uframe"
        /// names, each added once, and handed to RobotProgramData at the end of Interpret.
        /// </summary>
        public List<string> UsedTools { get; set; } = new List<string>();
        public List<string> UsedBases { get; set; } = new List<string>();
        /// <summary>
        /// Holds one Variable per distinct assignment target name found during combining, compared
        /// case-insensitively.
        /// </summary>
        public List<Variable> VariableList { get; set; } = new List<Variable>();
        /// <summary>
        /// Path of the main file without extension, set by Interpret after the main file is
        /// extracted; a variable whose FolderPath equals it and that has no routine name is marked
        /// as main.
        /// </summary>
        public string MainFilePath;
        #endregion
        #region Interpreter

        /// <summary>
        /// Returns the index of the first line at or after start whose text, ignoring leading
        /// blanks, begins with "};", or -1 if none follows; ExtractFiles uses it to find where a
        /// point block ends.
        /// </summary>
        private int SearchForEndPos(List<string> lines, int start)
        {
            int returnValue = -1;

            for (int i = start; i < lines.Count(); i++)
            {
                if (lines[i].TrimStart().StartsWith("};"))
                {
                    returnValue = i;
                    break;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Builds a new list in which each IF ... ENDIF span becomes one IIfStatement with
        /// ThenStatements and ElseStatements, recursing into those lists and into the bodies of
        /// call statements. Example: [A, IF, B, ELSE, C, ENDIF, D] gives [A, IF{then [B], else
        /// [C]}, D]. Both searches start after i and skip nested IF blocks, so inner IFs are folded
        /// by the recursive calls.
        /// </summary>
        public List<Statement> AssignIfStatements(List<Statement> statementsToSort)
        {
            List<Statement> listToReturn = new List<Statement>();

            for (int i = 0; i < statementsToSort.Count(); i++)
            {
                if (statementsToSort[i].StatementType == StatementType.IIfStatement) //Search for if
                {
                    int elseIndex = SearchForElseOrEndIf(statementsToSort, true, i);
                    int endIfIndex = SearchForElseOrEndIf(statementsToSort, false, i);
                    if (endIfIndex == -1)
                    {
                        // Without a matching ENDIF the error is recorded and the loop stops, so
                        // the returned list holds just the statements before this IF.
                        RobotProgramData.ErrorMessage = Labels.ErrorDuringInterpretation + Labels.ErrorNoEndForIf;
                        break;
                    }
                    if (elseIndex == -1)
                    {
                        // With no ELSE, the then-range runs up to ENDIF and the else-range, from
                        // endIfIndex + 1 to endIfIndex, is empty.
                        elseIndex = endIfIndex;
                    }

                    listToReturn.Add(AddIfStatementToList(statementsToSort, i, elseIndex, endIfIndex));
                    // Jumping to ENDIF lets the loop increment step past it, so the ELSE and ENDIF
                    // marker statements are not copied to the result.
                    i = endIfIndex;
                }
                else if (statementsToSort[i].StatementType == StatementType.ICallStatement)
                {
                    // Call statements hold the inlined routine body, which has its own IF markers
                    // to fold.
                    statementsToSort[i].InnerStatements = AssignIfStatements(statementsToSort[i].InnerStatements);
                    listToReturn.Add(statementsToSort[i]);
                }
                else
                {
                    listToReturn.Add(statementsToSort[i]);
                }
            }
            return listToReturn;
        }

        /// <summary>
        /// Creates the folded IF: its Instruction is the condition from GetIfCondition, the
        /// statements strictly between the IF and the ELSE (or ENDIF) become ThenStatements, and
        /// those strictly between the ELSE and ENDIF become ElseStatements, each passed through
        /// AssignIfStatements so nested IFs are folded too.
        /// </summary>
        public Statement AddIfStatementToList(List<Statement> list, int startIndex, int elseIndex, int endIfIndex)
        {
            Statement statement = new Statement();
            statement.StatementType = StatementType.IIfStatement;
            statement.Instruction = GetIfCondition(list[startIndex].Instruction);
            List<Statement> innerStatements = new List<Statement>();
            for (int i = startIndex + 1; i < elseIndex; i++)
            {
                innerStatements.Add(list[i]);
            }
            statement.ThenStatements = AssignIfStatements(innerStatements);
            // The buffer can be reused because AssignIfStatements returned a new list for
            // ThenStatements rather than this one.
            innerStatements.Clear();
            for (int i = elseIndex + 1; i < endIfIndex; i++)
            {
                innerStatements.Add(list[i]);
            }
            statement.ElseStatements = AssignIfStatements(innerStatements);
            return statement;
        }

        /// <summary>
        /// Same folding for WHILE ... ENDWHILE, run after the IF pass, so it also descends into
        /// ThenStatements and ElseStatements of folded IFs and into call bodies. A missing ENDWHILE
        /// records an error and ends the loop, dropping the statements from that WHILE on.
        /// </summary>
        public List<Statement> AssignWhileStatements(List<Statement> statements)
        {
            List<Statement> listToReturn = new List<Statement>();
            for (int i = 0; i < statements.Count(); i++)
            {
                if (statements[i].StatementType == StatementType.IWhileStatement) //Search for while
                {
                    // SearchForEndWhile skips nested WHILE blocks, so the matching ENDWHILE is
                    // found and inner loops are folded by the recursive call.
                    int endWhileIndex = SearchForEndWhile(statements, i);
                    if (endWhileIndex == -1)
                    {
                        RobotProgramData.ErrorMessage = Labels.ErrorDuringInterpretation + Labels.ErrorNoEndForWhile;
                        break;
                    }

                    listToReturn.Add(AddWhileStatementToList(statements, i, endWhileIndex));
                    i = endWhileIndex;
                }
                else if (statements[i].StatementType == StatementType.IIfStatement)
                {
                    statements[i].ThenStatements = AssignWhileStatements(statements[i].ThenStatements);
                    statements[i].ElseStatements = AssignWhileStatements(statements[i].ElseStatements);
                    listToReturn.Add(statements[i]);
                }
                else if(statements[i].StatementType == StatementType.ICallStatement)
                {
                    statements[i].InnerStatements = AssignWhileStatements(statements[i].InnerStatements);
                    listToReturn.Add(statements[i]);
                }
                else
                {
                    listToReturn.Add(statements[i]);
                }
            }
            return listToReturn;
        }

        /// <summary>
        /// Builds the folded WHILE with the condition from GetWhileCondition and, as
        /// InnerStatements, the statements strictly between the WHILE and its ENDWHILE, folded
        /// again for nested loops.
        /// </summary>
        public Statement AddWhileStatementToList(List<Statement> list, int startIndex, int endWhileIndex)
        {
            Statement statement = new Statement();
            statement.Instruction = GetWhileCondition(list[startIndex].Instruction);
            statement.StatementType = StatementType.IWhileStatement;
            List<Statement> innerStatements = new List<Statement>();
            for (int i = startIndex + 1; i < endWhileIndex; i++)
            {
                innerStatements.Add(list[i]);
            }
            statement.InnerStatements = AssignWhileStatements(innerStatements);
            // Clearing leaves InnerStatements intact because AssignWhileStatements returned a new
            // list.
            innerStatements.Clear();
            return statement;
        }

        /// <summary>
        /// Turns the text after the first ':' into a condition expression, or returns "True" when
        /// there is no such part. Example: "4:  WHILE (R[1]&lt;5) DO ;" splits into "4", "  WHILE
        /// (R[1]&lt;5) DO " and ""; trimming and dropping 6 leading characters leaves "(R[1]&lt;5)
        /// DO", dropping the last 2 and trimming leaves "(R[1]&lt;5)", and removing the outer
        /// parentheses gives "R[1]&lt;5".
        /// </summary>
        public string GetWhileCondition(string line)
        {
            string conditionToReturn = "True";
            string[] conditionLineSplitted = line.Trim().Split(':', ';');

            if (conditionLineSplitted.Count() > 1) //Second linepart with conditions
            {
                // Substring throws if the trimmed part is shorter than six characters.
                string removedStart = conditionLineSplitted[1].Trim().Substring(6);
                string removedEnd = removedStart.Remove(removedStart.Count() - 2).Trim();

                // Keyword operators are rewritten just when surrounded by single blanks, so "A AND
                // B" becomes "A && B" while "(A)AND(B)" stays as written.
                removedEnd = removedEnd.Replace(" AND ", " && ");
                removedEnd = removedEnd.Replace(" and ", " && ");
                removedEnd = removedEnd.Replace(" OR ", " || ");
                removedEnd = removedEnd.Replace(" or ", " || ");
                removedEnd = removedEnd.Replace(" NOT ", " ! ");
                removedEnd = removedEnd.Replace(" not ", " ! ");
                removedEnd = removedEnd.Replace(" <> ", " != ");

                conditionToReturn = removedEnd;

                if (conditionToReturn.StartsWith("(") && conditionToReturn.EndsWith(")"))
                {
                    conditionToReturn = conditionToReturn.Substring(1);
                    conditionToReturn = conditionToReturn.Substring(0, conditionToReturn.Length - 1);
                }

                // A leading "$" is removed once, after the parentheses, so "$X" gives "X".
                if (conditionToReturn.StartsWith("$"))
                {
                    conditionToReturn = conditionToReturn.Substring(1);
                }
            }
            return conditionToReturn;
        }

        /// <summary>
        /// Works like GetWhileCondition but for IF lines: the last 4 characters of the second part
        /// are dropped and, after the operator rewrite, the first 2. Example: "7:  IF (R[1]=1) THEN
        /// ;" gives the second part "IF (R[1]=1) THEN", then "IF (R[1]=1)", then "(R[1]=1)", and
        /// finally "R[1]=1".
        /// </summary>
        public string GetIfCondition(string line)
        {
            string conditionToReturn = "True";
            string[] conditionLineSplitted = line.Trim().Split(':', ';');

            if (conditionLineSplitted.Length > 1) //Second linepart with conditions
            {
                string removedEnd = conditionLineSplitted[1].Trim();
                removedEnd = removedEnd.Remove(removedEnd.Count() - 4).Trim();
                removedEnd = removedEnd.Replace(" AND ", " && ");
                removedEnd = removedEnd.Replace(" and ", " && ");
                removedEnd = removedEnd.Replace(" OR ", " || ");
                removedEnd = removedEnd.Replace(" or ", " || ");
                removedEnd = removedEnd.Replace(" NOT ", " ! ");
                removedEnd = removedEnd.Replace(" not ", " ! ");
                removedEnd = removedEnd.Replace(" <> ", " != ");

                conditionToReturn = removedEnd.Trim().Substring(2).Trim();

                if (conditionToReturn.StartsWith("(") && conditionToReturn.EndsWith(")"))
                {
                    conditionToReturn = conditionToReturn.Substring(1);
                    conditionToReturn = conditionToReturn.Substring(0, conditionToReturn.Length - 1);
                }

                if (conditionToReturn.StartsWith("$"))
                {
                    conditionToReturn = conditionToReturn.Substring(1);
                }
            }
            return conditionToReturn;
        }

        /// <summary>
        /// Returns the index of the ENDWHILE that closes the WHILE at startIndex, or -1; each
        /// nested WHILE raises the count and each ENDWHILE seen above zero lowers it. Example:
        /// [WHILE, WHILE, ENDWHILE, ENDWHILE] from 0 gives 3.
        /// </summary>
        public int SearchForEndWhile(List<Statement> listToSearch, int startIndex)
        {
            int openWhileCount = 0;
            int index = -1;
            for (int i = startIndex + 1; i < listToSearch.Count; i++)
            {
                if (listToSearch[i].StatementType == StatementType.IEndWhileStatement)
                {
                    if (openWhileCount == 0)
                    {
                        index = i;
                        break;
                    }
                    openWhileCount--;
                }
                else if (listToSearch[i].StatementType == StatementType.IWhileStatement)
                {
                    openWhileCount++;
                }
            }
            return index;
        }

        /// <summary>
        /// With Else true it returns the ELSE at the IF's own depth, or -1 once the IF's own ENDIF
        /// is reached first; with Else false it returns the matching ENDIF. Example: [IF, IF, ELSE,
        /// ENDIF, ELSE, ENDIF] from 0 gives 4 for ELSE and 5 for ENDIF, since the inner ELSE at 2
        /// is seen while the count is 1.
        /// </summary>
        public int SearchForElseOrEndIf(List<Statement> statementsToSort, bool Else, int startIndex)
        {
            int openIfCount = 0;
            int index = -1;
            for (int i = startIndex + 1; i < statementsToSort.Count(); i++)
            {
                if (Else)
                {
                    if (statementsToSort[i].StatementType == StatementType.IIfStatement)
                    {
                        openIfCount++;
                    }
                    else if (statementsToSort[i].StatementType == StatementType.IEndIfStatement)
                    {
                        if (openIfCount == 0)
                        {
                            break;
                        }
                        openIfCount--;
                    }
                    else if (statementsToSort[i].StatementType == StatementType.IElseStatement)
                    {
                        if (openIfCount == 0)
                        {
                            index = i;
                            break;
                        }
                    }
                }
                else
                {
                    if (statementsToSort[i].StatementType == StatementType.IIfStatement)
                    {
                        openIfCount++;
                    }
                    else if (statementsToSort[i].StatementType == StatementType.IEndIfStatement)
                    {
                        if (openIfCount == 0)
                        {
                            index = i;
                            break;
                        }
                        openIfCount--;
                    }
                }
            }
            return index;
        }
        #endregion

        /// <summary>
        /// Runs the whole pipeline and returns true just when the main file is found and no stage
        /// has set RobotProgramData.ErrorMessage. The main file must be named mainFile plus ".LS"
        /// or ".ls" exactly, case-sensitively. InputStatements, PointList, UsedTools, UsedBases and
        /// VariableList are not cleared here, so on a reused instance they keep content from an
        /// earlier call.
        /// </summary>
        public bool Interpret(string folderPath, string mainFile, string folderConfigPath, string configFile)
        {
            bool interpretSuccess = false;
            CombinedStatements.Clear();
            DirectoryInfo dir = new DirectoryInfo(folderPath);
            // GetFiles lists the top level of folderPath alone, so programs in subfolders are not
            // read.
            FileInfo[] Files = dir.GetFiles();
            string mainFileName = mainFile + ".LS";
            string mainFileNameToLower = mainFile + ".ls";
            var mainProg = Files?.Where(x => x.Name == mainFileName || x.Name == mainFileNameToLower);

            // When no main file exists the method returns false without setting an error message.
            if (mainProg != null && mainProg.Any())
            {
                //First: Extract points and commands from main file
                ExtractFiles(mainProg.First().FullName);
                // Set after extraction and before CreateCombinedStatements, which compares it with
                // statement paths when registering variables.
                MainFilePath = Path.ChangeExtension(mainProg.First().FullName, null);
                //Second: Extract points and commands from subroutines
                var subRoutines = Files.Except(mainProg);
                foreach (var subRoutine in subRoutines)
                {
                    // Other files are taken when their name ends in ".ls" in any letter case.
                    if (subRoutine.FullName.ToLower().EndsWith(".ls"))
                        ExtractFiles(subRoutine.FullName);
                }

                // ExtractFiles sets an error when a point block has no closing "};".
                if (!string.IsNullOrEmpty(RobotProgramData.ErrorMessage))
                {
                    return interpretSuccess;
                }

                RobotProgramData.FillPoints(PointList);

                //Third: Set points to right statements
                AssignPointsToStatements();

                //Fourth: Combine statements with subroutine-statements
                CombinedStatements = CreateCombinedStatements(InputStatements);

                // Missing routine ends are reported by CreateCombinedStatements through the same
                // error message.
                if (!string.IsNullOrEmpty(RobotProgramData.ErrorMessage))
                {
                    return interpretSuccess;
                }
                //Fifth: Assign if statements
                // ToList copies the list, not the statements. AssignIfStatements writes nested
                // lists into the existing call statements, so CombinedStatements sees those
                // changes too.
                List<Statement> helperStatements = CombinedStatements.ToList();
                List<Statement> assignedStatements = AssignIfStatements(helperStatements);
                if (!string.IsNullOrEmpty(RobotProgramData.ErrorMessage))
                {
                    return interpretSuccess;
                }
                //Sixth: Assign while statements
                helperStatements = AssignWhileStatements(assignedStatements);
                if (!string.IsNullOrEmpty(RobotProgramData.ErrorMessage))
                {
                    return interpretSuccess;
                }
                // The main routine receives the fully folded tree, with IFs folded before WHILEs.
                RobotProgramData.MainRoutine.FillStatements(helperStatements);

                //Last: Set usedTools and used Bases
                RobotProgramData.UsedBases = UsedBases;
                RobotProgramData.UsedTools = UsedTools;
                // Variables registered during combining are handed to the main routine.
                RobotProgramData.MainRoutine.FillVariables(VariableList);

                interpretSuccess = true;
            }

            return interpretSuccess;
        }

        /// <summary>
        /// Reads one .LS file and sorts its lines: the /PROG header and the lines after /MN become
        /// statement lines, and the lines after /POS become point lines, with the /POS line itself
        /// added after the program lines. Point blocks are parsed into PointList and each statement
        /// line is appended to InputStatements, both tagged with the file path without extension.
        /// </summary>
        public void ExtractFiles(string fileName)
        {
            List<string> lines = new List<string>();
            using (StreamReader reader = new StreamReader(fileName, System.Text.Encoding.UTF8))
            {
                // Reading stops when Peek returns -1 at the end of the stream.
                while (reader.Peek() > 0)
                {
                    lines.Add(reader.ReadLine());
                }
            }
            List<string> pointLines = new List<string>();
            List<string> statementLines = new List<string>();
            bool openPoints = false;
            bool openStatements = false;

            foreach (string line in lines)
            {
                string lineWithoutStartBlanks = line.TrimStart();
                // Blank lines are skipped in both sections.
                if (!string.IsNullOrEmpty(lineWithoutStartBlanks))
                {
                    // The header is kept even though it comes before /MN; it is tested on the
                    // untrimmed line, so it must start at the first column to be taken here.
                    if (line.StartsWith("/PROG"))
                    {
                        statementLines.Add(lineWithoutStartBlanks);
                        continue;
                    }
                    if (lineWithoutStartBlanks.StartsWith(("/MN")))
                    {
                        openStatements = true; 
                        continue;
                    }
                    if (lineWithoutStartBlanks.StartsWith("/POS"))
                    {
                        openPoints = true;
                        statementLines.Add(lineWithoutStartBlanks);
                        continue;
                    }
                    // Once /POS is seen, each remaining non-blank line goes to the point lines.
                    if (openStatements && !openPoints)
                    {
                        statementLines.Add(lineWithoutStartBlanks);
                    }
                    else if (openPoints)
                    {
                        pointLines.Add(lineWithoutStartBlanks);
                    }
                }
            }

            //LoadPoints
            for (var i = 0; i < pointLines.Count(); i++)
            {
                // A point starts at a line beginning "P[" and runs to the next line starting "};";
                // after parsing, i jumps to that line so the loop resumes after the block, and
                // lines between blocks are skipped.
                if (pointLines[i].StartsWith("P["))
                {
                    int index = SearchForEndPos(pointLines, i);
                    // index cannot be 0 here because line i itself starts with "P[", so a positive
                    // index means the end was found.
                    if (index > 0)
                    {
                        Point point = AddPoint(pointLines, i);
                        // Same extension-free path that AddStatements sets on statements, which is
                        // what AssignPointsToStatements compares.
                        point.FolderPath = Path.ChangeExtension(fileName, null);
                        PointList.Add(point);
                        i = index;
                    }
                    else
                    {
                        // The error stops point parsing for this file, but its statement lines are
                        // still added below.
                        RobotProgramData.ErrorMessage = Labels.SearchForPointDefinitionFailed;
                        break;
                    }
                }
            }

            foreach (string line in statementLines)
            {
                InputStatements.Add(AddStatements(line, fileName));
            }
        }

        /// <summary>
        /// Matching is by substring, among the points of the statement's own file, so a statement
        /// containing "P[1]" receives that file's "P[1]" even when another file defines the same
        /// name. "P[1]" does not match inside "P[10]" because of the closing bracket.
        /// </summary>
        public void AssignPointsToStatements()
        {
            // The list is copied but the Statement objects are shared, so the Points lists are
            // filled in place; a statement naming several points of its own file, such as "P[1]"
            // and "P[2]", receives all of them in PointList order.
            List<Statement> newStatements = InputStatements.ToList();
            foreach (Statement stat in newStatements)
            {
                foreach (Point p in PointList)
                {
                    if (stat.Instruction.Contains(p.PointName) && stat.FolderPath == p.FolderPath)
                    {
                        stat.Points.Add(p);
                    }
                }
            }
            InputStatements = newStatements.ToList();
        }

        /// <summary>
        /// Creates a statement of the type FANUCStatementCheck assigns to the line, keeping the raw
        /// line as Instruction; the folderPath argument is a file path, stored without extension as
        /// FolderPath.
        /// </summary>
        public Statement AddStatements(string line, string folderPath)
        {
            Statement statement = new Statement();
            statement.StatementType = FANUCStatementCheck.GetStatementType(line);
            statement.Instruction = line;
            statement.FolderPath = Path.ChangeExtension(folderPath, null);
            return statement;
        }

        /// <summary>
        /// Parses the point whose header is lines[start], expecting a fixed layout: the frame line
        /// two lines below, the position line three below and the orientation line four below.
        /// PointName is the header text before the first '{'. If fewer than five lines remain the
        /// Point is returned unfilled, and if the frame line has fewer than three ':' parts just
        /// its name is set.
        /// </summary>
        public Point AddPoint(List<string> lines, int start)
        {
            Point point = new Point();

            string[] beforeBracket = lines[start].Split('{');

            if (beforeBracket.Count() > 0)
            {
                if (start + 4 < lines.Count())
                {
                    point.PointName = beforeBracket[0];
                    string frameLine = lines[start + 2];

                    string positionLine = lines[start + 3];
                    string cartesianLine = lines[start + 4];

                    // Example: a frame line "UF : 1, UT : 2," splits on ':' into "UF ", " 1, UT "
                    // and " 2,"; the text before the first comma of the second and third parts
                    // gives BASE_NO "1" and TOOL_NO "2".
                    string[] frameInitialSplit = frameLine.TrimStart().Split(':');

                    if (frameInitialSplit.Count() > 2)
                    {
                        string baseNo = frameInitialSplit[1].TrimStart().Split(',')[0].Trim();
                        point.BASE_NO = baseNo;
                        string toolNo = frameInitialSplit[2].TrimStart().Split(',')[0].Trim();
                        point.TOOL_NO = toolNo;

                        // Each line needs at least three comma-separated fields, or the indexing
                        // below throws. Example: "X = 1500.000 mm" yields "1500.000 mm" after '=',
                        // and the part before the space is parsed with a dot as decimal separator
                        // under any culture.
                        string[] cartesian = positionLine.TrimStart().Split(',');
                        string[] fieldParts = cartesian[0].TrimStart().Split('=');
                        string value = "";
                        double valueInX = 0;
                        double valueInY = 0;
                        double valueInZ = 0;
                        if (fieldParts.Count() > 1)
                        {
                            value = fieldParts[1].Trim();
                            valueInX = double.Parse(value.Split(' ')[0], CultureInfo.InvariantCulture);
                        }
                        fieldParts = cartesian[1].TrimStart().Split('=');
                        if (fieldParts.Count() > 1)
                        {
                            value = fieldParts[1].Trim();
                            valueInY = double.Parse(value.Split(' ')[0], CultureInfo.InvariantCulture);
                        }
                        fieldParts = cartesian[2].TrimStart().Split('=');
                        if (fieldParts.Count() > 1)
                        {
                            value = fieldParts[1].Trim();
                            valueInZ = double.Parse(value.Split(' ')[0], CultureInfo.InvariantCulture);
                        }

                        point.X = valueInX;
                        point.Y = valueInY;
                        point.Z = valueInZ;

                        // The orientation line is read the same way into Qx, Qy and Qz.
                        cartesian = cartesianLine.TrimStart().Split(',');
                        fieldParts = cartesian[0].TrimStart().Split('=');
                        if (fieldParts.Count() > 1)
                        {
                            value = fieldParts[1].Trim();
                            valueInX = double.Parse(value.Split(' ')[0], CultureInfo.InvariantCulture);
                        }
                        fieldParts = cartesian[1].TrimStart().Split('=');
                        if (fieldParts.Count() > 1)
                        {
                            value = fieldParts[1].Trim();
                            valueInY = double.Parse(value.Split(' ')[0], CultureInfo.InvariantCulture);
                        }
                        fieldParts = cartesian[2].TrimStart().Split('=');
                        if (fieldParts.Count() > 1)
                        {
                            value = fieldParts[1].Trim();
                            valueInZ = double.Parse(value.Split(' ')[0], CultureInfo.InvariantCulture);
                        }

                        point.Qx = valueInX;
                        point.Qy = valueInY;
                        point.Qz = valueInZ;
                    }
                }
            }
            return point;
        }

        /// <summary>
        /// Rebuilds statements into the form used later: motion statements keep their instruction
        /// and points, I/O, delay, comment, print and assignment statements get parsed fields, tool
        /// and frame changes record names, and calls become a call statement holding the routine's
        /// statements. IProgDef, IEndStatement, IStartPosDef, ISetToolStatement and
        /// ISetBaseStatement items produce nothing. nameOfRoutine, when given, is written to
        /// RoutineName of each freshly built statement of an inlined body.
        /// </summary>
        public List<Statement> CreateCombinedStatements(List<Statement> statements, string nameOfRoutine = "")
        {
            List<Statement> inputStatements = statements.ToList();
            List<Statement> returnStatements = new List<Statement>();
            int count = inputStatements.Count();
            // Local to each call, so within a call the first IProgDef seen sets MainRoutine.Header
            // and a second one ends the walk.
            bool progInitialized = false;
            for (int i = 0; i < count; i++)
            {
                Statement newStatement = new Statement();
                newStatement.FolderPath = statements[i].FolderPath;

                if (!string.IsNullOrEmpty(nameOfRoutine))
                {
                    newStatement.RoutineName = nameOfRoutine;
                }

                switch (inputStatements[i].StatementType)
                {
                    case StatementType.IJointMotionStatement:
                    case StatementType.ILinearMotionStatement:
                    {
                        newStatement.StatementType = inputStatements[i].StatementType;
                        newStatement.Instruction = inputStatements[i].Instruction;
                        // The new statement shares the same Points list object as the input
                        // statement.
                        newStatement.Points = inputStatements[i].Points;
                        returnStatements.Add(newStatement);
                        break;
                    }
                    case StatementType.ISetDigitalOutputStatement:
                    {
                        newStatement.StatementType = StatementType.ISetDigitalOutputStatement;
                        string instruction = inputStatements[i].Instruction;
                        // Example: "3:  DO[5]=ON ;" splits on the brackets into "3:  DO", "5" and
                        // "=ON ;"; the port is 5 and the last part splits on '=' and ';' to "ON",
                        // stored as "true". Any value other than "OFF" becomes "true"; with no
                        // brackets the port stays 0 and the value "false". int.Parse throws when
                        // the text inside the first brackets is not an integer.
                        string[] instructionSplitted = instruction.Split('[', ']');
                        int portNumber = 0;
                        string value = "false";
                        if(instructionSplitted.Count() > 1)
                        {
                            portNumber = int.Parse(instructionSplitted[1]);
                            string lastPart = instructionSplitted.Last();
                            instructionSplitted = lastPart.Split('=', ';');
                            
                            if(instructionSplitted.Count() > 1)
                            {
                                value = instructionSplitted[1].Trim();
                            }

                            if(value == "OFF")
                            {
                                value = "false";
                            }
                            else
                            {
                                value = "true";
                            }
                        }
                        newStatement.Value = value;
                        newStatement.Port = portNumber;
                        returnStatements.Add(newStatement);
                        break;
                    }
                    case StatementType.ICallStatement:
                    {
                        // Example: "2:  CALL SUB1 ;" gives the colon part "CALL SUB1 ;", whose
                        // second blank-separated word "SUB1" is the routine name; "subRoutine" is
                        // used when no such word exists.
                        string[] colonParts = inputStatements[i].Instruction.Split(':');
                        string subroutineName = "subRoutine";
                        if (colonParts.Count() > 1)
                        {
                            string callText = colonParts[1].Trim();
                            if (callText.Split(' ').Count() > 1)
                            {
                                subroutineName = callText.Split(' ')[1].Trim();
                            }
                        }

                        // Looks for a program header whose name, after "/PROG" and its blanks,
                        // equals the called name.
                        int startIndex = GetStartOfSubRoutineDefinition(subroutineName);
                        if (startIndex == -1)
                        {
                            // A call to a routine with no matching header is kept as a plain
                            // IStatement with its original text.
                            newStatement.Instruction = inputStatements[i].Instruction;
                            newStatement.StatementType = StatementType.IStatement;
                            returnStatements.Add(newStatement);
                        }
                        else
                        {
                            int endIndex = GetEndOfSubRoutineDefinition(startIndex);
                            if (endIndex > 0)
                            {
                                newStatement.Instruction = subroutineName;
                                newStatement.StatementType = StatementType.ICallStatement;
                                List<Statement> statementsOfSubRoutine = new List<Statement>();
                                // startIndex and endIndex index InputStatements, not this method's
                                // argument, so the body is taken from the extracted files
                                // directly, excluding the header and the end line.
                                for (int j = startIndex + 1; j < endIndex; j++)
                                {
                                    statementsOfSubRoutine.Add(InputStatements[j]);
                                }
                                // The body is combined recursively, so calls inside it are inlined
                                // as well and its freshly built statements get this routine's
                                // name.
                                List<Statement> combinedStatements =
                                    CreateCombinedStatements(statementsOfSubRoutine, subroutineName);

                                foreach (Statement s in combinedStatements)
                                {
                                    newStatement.InnerStatements.Add(s);
                                }
                                returnStatements.Add(newStatement);
                            }
                            else
                            {
                                // Nothing is added for this call, and the walk continues with the
                                // next statement.
                                RobotProgramData.ErrorMessage = Labels.ErrorDuringInterpretation + Labels.ErrorNoEndForSubRoutine;
                            }
                        }
                        break;
                    }
                    case StatementType.ISubRoutineStatement:
                    {
                        // Skips over the definition to its end, searched in InputStatements from
                        // i, so its body is not emitted at this point; the loop increment then
                        // moves past the end line.
                        int endIndex = GetEndOfSubRoutineDefinition(i); 
                        if (endIndex > 0)
                        {
                            i = endIndex;
                        }
                        else
                        {
                            RobotProgramData.ErrorMessage = Labels.ErrorDuringInterpretation + Labels.ErrorNoEndForSubRoutine;
                        }
                        break;
                    }
                    case StatementType.IEndStatement:
                    {
                        break;
                    }
                    case StatementType.ISetToolStatement:
                    {
                        break;
                    }
                    // Adds a set-tool statement, its point named by the number, and records the
                    // tool name. Example:
                    // "UTOOL_NUM=2 ;" gives "Utool2", and an empty number gives "Utool0". These
                    // names must match the controller tool names that SetMotionStatements and
                    // SetToolStatement look up.
                    case StatementType.IMNToolStatement:
                    {
                        // Unlike the frame case, the instruction text is not copied.
                        newStatement.StatementType = StatementType.ISetToolStatement;

                        string[] parts = inputStatements[i].Instruction.Split('=');

                        if (parts.Count() > 1)
                        {
                            string number = parts[1].Split(';')[0].Trim();

                            if (string.IsNullOrEmpty(number))
                            {
                                number = "0";
                            }

                            Point toolPoint = new Point();
                            toolPoint.PointName = number;
                            newStatement.Points.Add(toolPoint);

                            string toolName = "Utool" + number;

                            if (!UsedTools.Any(x => x == toolName))
                            {
                                UsedTools.Add(toolName);
                            }
                        }
                        returnStatements.Add(newStatement);
                        break;
                    }
                    case StatementType.ISetBaseStatement:
                    {
                        break;
                    }
                    // As in the tool case, a set-base statement is added, and "Uframe" plus the
                    // number is recorded, once, in UsedBases.
                    case StatementType.IMNBaseStatement:
                    {
                        newStatement.StatementType = StatementType.ISetBaseStatement;
                        newStatement.Instruction = inputStatements[i].Instruction;

                        string[] parts = inputStatements[i].Instruction.Split('=');

                        if (parts.Count() > 1)
                        {
                            string number = parts[1].Split(';')[0].Trim();

                            if (string.IsNullOrEmpty(number))
                            {
                                number = "0";
                            }

                            Point basePoint = new Point();
                            basePoint.PointName = number;
                            newStatement.Points.Add(basePoint);

                            string baseName = "Uframe" + number;

                            if (!UsedBases.Any(x => x == baseName))
                            {
                                UsedBases.Add(baseName);
                            }
                        }
                        returnStatements.Add(newStatement);
                        break;
                    }
                    case StatementType.IReturnStatement:
                    {
                        // The instruction text is not copied; halt and break below are built the
                        // same way.
                        newStatement.StatementType = StatementType.IReturnStatement;
                        returnStatements.Add(newStatement);
                        break;
                    }
                    case StatementType.IDelayStatement:
                    {
                        newStatement.StatementType = StatementType.IDelayStatement;
                        string instruction = inputStatements[i].Instruction;
                        // Example: "8:  WAIT 1.50(sec) ;" splits on 'T' and '(' into "8:  WAI", "
                        // 1.50" and "sec) ;", so Instruction becomes "1.50"; without a 'T' or '('
                        // Instruction is not assigned.
                        string[] splitted = instruction.Split('T', '(');

                        if(splitted.Count() > 1)
                        {
                            newStatement.Instruction = splitted[1].Trim();
                        }

                        returnStatements.Add(newStatement);
                        break;
                    }
                    case StatementType.IWaitDigitalInputStatement:
                    {
                        newStatement.StatementType = StatementType.IWaitDigitalInputStatement;
                        string instruction = inputStatements[i].Instruction;
                        // Example: "5:  WAIT DI[3]=ON ;" splits into "5:  WAIT DI", "3" and "=ON
                        // ;", giving port 3 and value "True"; any value other than "OFF" gives
                        // "True". Unlike the output case these values are capitalised, and three
                        // bracket parts are required.
                        string[] instructionSplitted = instruction.Split('[', ']');
                        int portNumber = 0;
                        string value = "false";

                        if(instructionSplitted.Count() > 2)
                        {
                            portNumber = int.Parse(instructionSplitted[1]);

                            string[] valueSplitted = instructionSplitted[2].Split('=', ';');

                            if(valueSplitted.Count() > 1)
                            {
                                value = valueSplitted[1].Trim();

                                if(value == "OFF")
                                {
                                    value = "False";
                                }
                                else
                                {
                                    value = "True";
                                }
                            }
                        }
                        newStatement.Value = value;
                        newStatement.Port = portNumber;

                        returnStatements.Add(newStatement);
                        break;
                    }
                    case StatementType.IHaltStatement:
                    {
                        newStatement.StatementType = StatementType.IHaltStatement;
                        returnStatements.Add(newStatement);
                        break;
                    }
                    case StatementType.IBreakStatement:
                    {
                        newStatement.StatementType = StatementType.IBreakStatement;
                        returnStatements.Add(newStatement);
                        break;
                    }
                    case StatementType.ICommentStatement:
                    {
                        newStatement.StatementType = StatementType.ICommentStatement;

                        string instruction = inputStatements[i].Instruction;

                        newStatement.Instruction = instruction;

                        // Example: "1:  !Approach ;" splits on '!' into "1:  " and "Approach ;",
                        // and dropping the last 2 characters gives "Approach"; without a '!' the
                        // full line is kept.
                        string[] splitted = instruction.Split('!');

                        if (splitted.Count() > 1)
                        {
                            string reducedComment = splitted[1];

                            reducedComment = reducedComment.Substring(0, reducedComment.Count() - 2);
                            newStatement.Instruction = reducedComment;
                        }
                        returnStatements.Add(newStatement);
                        break;
                    }
                    case StatementType.ISetPropertyStatement:
                    {
                        newStatement.StatementType = StatementType.ISetPropertyStatement;

                        string instruction = inputStatements[i].Instruction;

                        // Example: "  9:  R[1]=5 ;" gives target "R[1]" and value "5"; a "$"
                        // prefix is dropped from the target. TypeOfValue follows the value text, such
                        // as "int". Only the first assignment to a name is registered,
                        // compared case-insensitively, and its value, file and routine are kept.
                        string[] splittedInstruction = instruction.Split(':',';');

                        // A line with neither ':' nor ';' is turned into a comment statement.
                        if(splittedInstruction.Length > 1)
                        {
                            string[] valueInstruction = splittedInstruction[1].Split('=');
                            if(valueInstruction.Length > 1)
                            {
                                string value = valueInstruction[1].Trim();

                                newStatement.Value = value;
                                newStatement.TypeOfValue = PropertyToInputType.GetVariableType(value);
                                
                                string[] targetName = valueInstruction[0].Split('$');

                                newStatement.Target = targetName.Last().Trim();

                                if(!string.IsNullOrEmpty(newStatement.Target) && !string.IsNullOrEmpty(newStatement.Value))
                                {
                                    string name = newStatement.Target;
                                    
                                    var exists = VariableList.Where(x => x.Name.ToLower() == name.ToLower()).Any();
                                    if(!exists)
                                    {
                                        Variable variable = new Variable();
                                        variable.TargetIsGlobal = false;
                                        variable.ValueIsGlobal = false;
                                        variable.Name = newStatement.Target;
                                        variable.Value = newStatement.Value;
                                        variable.FolderPath = newStatement.FolderPath;
                                        if (newStatement.FolderPath == MainFilePath && string.IsNullOrEmpty(newStatement.RoutineName))
                                        {
                                            variable.IsMain = true;
                                        }
                                        else
                                        {
                                            variable.IsMain = false;
                                            variable.RoutineName = newStatement.RoutineName;
                                        }
                                        VariableList.Add(variable);
                                    }
                                }
                            }
                        }
                        else
                        {
                            newStatement.StatementType = StatementType.ICommentStatement;
                        }
                        // The full original line replaces Instruction both for assignments and for
                        // lines turned into comments.
                        newStatement.Instruction = inputStatements[i].Instruction;
                        returnStatements.Add(newStatement);
                        break;
                    }
                    case StatementType.IPrintStatement:
                    {
                        newStatement.StatementType = StatementType.IPrintStatement;
                        
                        string instruction = inputStatements[i].Instruction;

                        // Example: "MESSAGE[Hello] ;" gives the Instruction "Hello"; without
                        // brackets Instruction is not assigned.
                        string[] brackets = instruction.Split('[', ']');
                        
                        if(brackets.Length > 1)
                        {
                            newStatement.Instruction = brackets[1];
                        }

                        returnStatements.Add(newStatement);
                        break;
                    }
                    case StatementType.IProgDef:
                    {
                        if (!progInitialized)
                        {
                            // Substring(6) drops "/PROG" and the character after it, so "/PROG
                            // MAIN" gives "MAIN".
                            RobotProgramData.MainRoutine.Header = inputStatements[i].Instruction.Substring(6).Trim();
                            progInitialized = true;
                        }
                        else
                        {
                            // Setting i to the last index ends the loop, so at the top level the
                            // walk stops at the first subroutine file's header and those files'
                            // statements appear just through inlined calls.
                            i = inputStatements.Count() - 1;
                        }
                        
                        break;
                    }
                    case StatementType.IStartPosDef:
                    {
                        break;
                    }
                    default:
                    {
                        // The input Statement object itself is added, keeping all its fields;
                        // nameOfRoutine is not applied to it.
                        returnStatements.Add(inputStatements[i]);
                        break;
                    }
                }
            }
            return returnStatements;
        }

        public int GetStartOfSubRoutineDefinition(string name)
        {
            int returnValue = -1;
            // Picks the first IProgDef in InputStatements whose text after the first five
            // characters, trimmed, equals name exactly and case-sensitively; since the main file
            // comes first, its header wins if names clash. Example: "/PROG  SUB1" matches "SUB1".
            int index = InputStatements.FindIndex(x => x.StatementType == StatementType.IProgDef && x.Instruction.Substring(5).Trim() == name);
            if (index > -1)
            {
                returnValue = index;
            }

            return returnValue;
        }

        /// <summary>
        /// Returns the index of the first IEndStatement or IStartPosDef after start in
        /// InputStatements, or -1 if neither follows; the routine body lies strictly between start
        /// and this index.
        /// </summary>
        public int GetEndOfSubRoutineDefinition(int start)
        {
            int returnValue = -1;
            for (int i = start + 1; i < InputStatements.Count(); i++)
            {
                if (InputStatements[i].StatementType == StatementType.IEndStatement || InputStatements[i].StatementType == StatementType.IStartPosDef)
                {
                    returnValue = i;
                    break;
                }
            }
            return returnValue;
        }

        #region SetItemStatements

        /// <summary>
        /// Sets the base of a set-base item from the number stored as the statement's first point
        /// name, e.g. "3" gives the controller base "Uframe3". Number 0 or an empty name means no
        /// frame is assigned, and a name with no matching controller base leaves the item
        /// unchanged.
        /// </summary>
        public void SetBaseStatement(Statement statement, IStatement item, IRobot SelectedRobot, Dictionary<string, string> ToolAndBasesName, List<string> BasesInUse)
        {
            if (!statement.Points.Any())
                return;

            Point basePoint = statement.Points.First();
            string number = basePoint.PointName;
            if (string.IsNullOrEmpty(number))
            {
                number = "0";
            }

            string baseName = "Uframe" + number;

            if (baseName == "Uframe0") //No need to set Frame
                return;

            if (SelectedRobot.RobotController.Bases.Any(x => x.Name == baseName)) //Base exists
            {
                IRobotFrame baseToSet = SelectedRobot.RobotController.Bases?.Where(x => x.Name == baseName).First();
                (item as ISetBaseStatement).Base = baseToSet;
            }
        }

        /// <summary>
        /// Copies a statement's first point onto the first position of a joint item, or of a linear
        /// item for any other type, as a matrix from X, Y, Z with Qx, Qy, Qz given to SetWPR. The
        /// point's BASE_NO and TOOL_NO select the controller frames "Uframe" and "Utool" plus that
        /// number; an empty number counts as 0, and 0 or a name the controller lacks leaves that
        /// frame as it is. Example: BASE_NO "2" and TOOL_NO "" set base "Uframe2" and no tool.
        /// </summary>
        public void SetMotionStatements(Statement statement, IStatement item, IRobot SelectedRobot, Dictionary<string, string> ToolAndBasesName, List<string> BasesInUse, List<string> ToolsInUse)
        {
            if (!statement.Points.Any())
                return;

            if (statement.StatementType == StatementType.IJointMotionStatement)
            {
                Point point = statement.Points.First();
                Matrix mat = new Matrix();
                mat.Px = point.X;
                mat.Py = point.Y;
                mat.Pz = point.Z;
                mat.SetWPR(new Vector3() { X = point.Qx, Y = point.Qy, Z = point.Qz });

                (item as IJointMotionStatement).Positions[0].TransformationInReference = mat;
                string number = point.BASE_NO;

                if (string.IsNullOrEmpty(number))
                {
                    number = "0";
                }

                string name = "Uframe" + number;

                if (name != "Uframe0") //No need to set Frame
                {
                    if (SelectedRobot.RobotController.Bases.Any(x => x.Name == name)) //Base exists
                    {
                        IRobotFrame frame = SelectedRobot.RobotController.Bases.Where(x => x.Name == name).First();
                        (item as IJointMotionStatement).Base = frame;
                    }
                }

                number = point.TOOL_NO;

                if (string.IsNullOrEmpty(number))
                {
                    number = "0";
                }

                name = "Utool" + number;
                if (name != "Utool0") //No need to set Tool
                {
                    if (SelectedRobot.RobotController.Tools.Any(x => x.Name == name)) //Tool exists
                    {
                        IRobotFrame frame = SelectedRobot.RobotController.Tools.Where(x => x.Name == name).First();
                        (item as IJointMotionStatement).Tool = frame;
                    }
                }
            }
            else
            {
                //Add Point
                Point point = statement.Points.First();
                Matrix mat = new Matrix();
                mat.Px = point.X;
                mat.Py = point.Y;
                mat.Pz = point.Z;
                mat.SetWPR(new Vector3() { X = point.Qx, Y = point.Qy, Z = point.Qz });

                (item as ILinearMotionStatement).Positions[0].TransformationInReference = mat;
                string number = point.BASE_NO;

                if (string.IsNullOrEmpty(number))
                {
                    number = "0";
                }

                string name = "Uframe" + number;

                if (name != "Uframe0")
                {
                    if (SelectedRobot.RobotController.Bases.Any(x => x.Name == name)) //Base exists
                    {
                        IRobotFrame frame = SelectedRobot.RobotController.Bases.Where(x => x.Name == name).First();
                        (item as ILinearMotionStatement).Base = frame;
                    }
                }

                number = point.TOOL_NO;

                if (string.IsNullOrEmpty(number))
                {
                    number = "0";
                }

                name = "Utool" + number;
                if (name != "Utool0") //No need to set Tool
                {
                    if (SelectedRobot.RobotController.Tools.Any(x => x.Name == name)) //Tool exists
                    {
                        IRobotFrame frame = SelectedRobot.RobotController.Tools.Where(x => x.Name == name).First();
                        (item as ILinearMotionStatement).Tool = frame;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the tool of a set-tool item from the number in the first point name, e.g. "2" gives
        /// "Utool2"; 0, an empty name, or a tool missing on the controller leaves the item
        /// unchanged.
        /// </summary>
        public void SetToolStatement(Statement statement, IStatement item, IRobot SelectedRobot, Dictionary<string, string> ToolAndBasesName, List<string> ToolsInUse)
        {
            if (!statement.Points.Any())
                return;

            Point toolPoint = statement.Points.First();
            string number = toolPoint.PointName;
            if (string.IsNullOrEmpty(number))
            {
                number = "0";
            }

            string toolName = "Utool" + number;

            if (toolName == "Utool0") //No need to set Tool
                return;

            if (SelectedRobot.RobotController.Tools.Any(x => x.Name == toolName)) //Tool exists
            {
                IRobotFrame toolToSet = SelectedRobot.RobotController.Tools.First(x => x.Name == toolName);
                (item as ISetToolStatement).Tool = toolToSet;
            }
        }
        #endregion
    }
}
