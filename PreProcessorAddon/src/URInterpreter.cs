/*
 * Reads UR script files from a folder, builds the nested statement tree of
 * RobotProgramData.MainRoutine from them, and later converts parsed motion points into motion
 * statements on a robot. Interpret first calls ExtractFiles on the main file and then on every
 * other .script file, and each non-empty line becomes a Statement in InputStatements.
 * CreateCombinedStatements then converts those lines, inlining the bodies of called subroutines
 * and dropping later def blocks and thread blocks. AssignIfStatements and then
 * AssignWhileStatements fold flat opener, else and end lines into nested statements by counting
 * block depth. The passes share InputStatements, VariableList and the MainProgrammEnd and
 * IfWithoutElse flags, and they report failures only through RobotProgramData.ErrorMessage, which
 * Interpret checks after each pass.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using VisualComponents.Create3D;

namespace PreProcessorAddon
{
    using System;

    /// <summary>
    /// The public lists and fields carry state between the parsing steps. ExtractFiles fills
    /// InputStatements. CreateCombinedStatements fills VariableList and reads InputStatements to
    /// find subroutine bodies. The if-search flag passes from SearchForElseOrEndIf to
    /// AssignIfStatements and AddIfStatementToList.
    /// </summary>
    public class URInterpreter : IRobotLanguageInterpreter
    {
        /// <summary>
        /// Holds the result of Interpret. MainRoutine receives the nested statements and the
        /// variables. ErrorMessage makes Interpret return false when it is non-empty after a pass.
        /// </summary>
        public RobotProgramData RobotProgramData { get; set; } = new RobotProgramData();
        /// <summary>
        /// Holds every trimmed, non-empty line of every file read, in read order, with the main
        /// file first. Call handling and GetStartOfSubRoutineDefinition index into this list, so
        /// its order decides which def is found first for a name.
        /// </summary>
        public List<Statement> InputStatements { get; set; } = new List<Statement>();
        /// <summary>
        /// Holds the flat output of CreateCombinedStatements. The nesting passes work on a copy and
        /// do not write their results back here.
        /// </summary>
        public List<Statement> CombinedStatements { get; set; } = new List<Statement>();
        /// <summary>
        /// Holds one entry per variable name, created at the first assignment seen during
        /// CreateCombinedStatements. Later assignments to the same name leave the entry and its
        /// Value unchanged.
        /// </summary>
        public List<Variable> VariableList { get; set; } = new List<Variable>();
        public List<Point> PointList { get; set; } = new List<Point>();

        /// <summary>
        /// SearchForElseOrEndIf sets this when the else search reaches the closing end before any
        /// else. AssignIfStatements reads it right after that search, and AddIfStatementToList
        /// resets it to false, so no other else search may run between them.
        /// </summary>
        public bool IfWithoutElse = false;
        /// <summary>
        /// Stays false until the first def line is converted. That def names the main routine, and
        /// every later def met in a converted list is skipped up to its end.
        /// </summary>
        private bool MainProgrammEnd = false;
        /// <summary>
        /// Full path of the main file without its extension, set by Interpret. It is compared with
        /// Statement.FolderPath to mark variables that belong to the main file.
        /// </summary>
        public string MainFilePath;

        public IRobotLanguageSettings Settings { private get; set; }

        /// <summary>
        /// Runs the whole import for one main file name given without an extension. Once a pass
        /// leaves ErrorMessage non-empty, it returns false, the remaining passes are skipped and
        /// MainRoutine is not filled. When no file matches the main name, no file is read and the
        /// passes run on the current InputStatements.
        /// </summary>
        public bool Interpret(string folderPath, string mainFile, string folderConfigPath, string configFile)
        {
            this.CombinedStatements.Clear();

            DirectoryInfo directory = new DirectoryInfo(folderPath);
            // GetFiles lists only the top level of the folder, so scripts in subfolders are not
            // read.
            FileInfo[] FilesInDirectory = directory.GetFiles();

            // Names are compared exactly, so only an all-uppercase or all-lowercase extension
            // matches. For mainFile "prog", "prog.SCRIPT" and "prog.script" qualify, but
            // "prog.Script" does not.
            string mainName = mainFile + ".SCRIPT";    //main file name
            string mainNameToLower = mainFile + ".script";    //main file name

            var mainInfos = FilesInDirectory.Where(x => x.Name == mainName || x.Name == mainNameToLower);

            if (mainInfos.Any())
            {
                // The full path loses its extension. Statements get FolderPath the same way, so
                // the comparison in CreateCombinedStatements can tell lines of the main file apart.
                MainFilePath = Path.ChangeExtension(mainInfos.First().FullName, null);
                // The main file is read first, so its lines lead InputStatements and its first def
                // becomes the main routine header in CreateCombinedStatements. If both spellings
                // exist, First takes the one GetFiles listed first.
                ExtractFiles(mainInfos.First().FullName);

                // Every other file in the folder is considered, in the order GetFiles returns
                // them. That order decides which def wins when two files define the same routine
                // name.
                var subInfos = FilesInDirectory.Except(mainInfos);

                foreach (FileInfo info in subInfos)
                {
                    // Unlike the main file match, this test ignores case, so any spelling of the
                    // .script extension is read.
                    if (info.FullName.ToLower().EndsWith(".script"))
                        ExtractFiles(info.FullName);
                }
            }

            //inputStatements holds all statements from all neccessary files
            CombinedStatements = CreateCombinedStatements(InputStatements, "");

            // This catches a missing end for a called or skipped subroutine or thread.
            if (!string.IsNullOrEmpty(RobotProgramData.ErrorMessage))
                return false;

            // The copy keeps the nesting passes from altering the CombinedStatements list itself.
            // The Statement objects are shared, though, and the passes change some of them in
            // place, such as call bodies and rewritten elif lines.
            List<Statement> combinedRoutines = CombinedStatements.ToList();

            //Create from if-endif blocks which are the parents for the if condition.
            //shift it into the if statment
            // If blocks are nested before loops. AssignWhileStatements descends into the
            // ThenStatements and ElseStatements built here, and SearchForEndWhile relies on the if
            // end lines already being gone.
            List<Statement> statementsWithIfStatements = AssignIfStatements(combinedRoutines);

            // Set when an if has no matching end at its own depth.
            if (!string.IsNullOrEmpty(RobotProgramData.ErrorMessage))
                return false;

            //Create from loopStart-loopEnd blocks which are the parents for the while condition.
            //shift it into the while statment
            combinedRoutines = AssignWhileStatements(statementsWithIfStatements);

            // Set when a while has no matching end.
            if (!string.IsNullOrEmpty(RobotProgramData.ErrorMessage))
                return false;

            //write all assigned statements into Importable.MainRoutine
            this.RobotProgramData.MainRoutine.FillStatements(combinedRoutines);

            this.RobotProgramData.MainRoutine.FillVariables(VariableList);
            return true;
        }

        /// <summary>
        /// Appends one Statement per trimmed, non-empty line of the given file to InputStatements
        /// and parses a point for each motion line. It reads the file as UTF-8. It can be called
        /// for several files in a row, and each call adds to the same list.
        /// </summary>
        public void ExtractFiles(string fileName)
        {
            //Read lines and remove tabulators
            List<string> allLines = new List<string>();

            //Read File
            using (StreamReader fs = new StreamReader(fileName, System.Text.Encoding.UTF8))
            {
                // Peek returns -1 once the stream is exhausted, which ends the loop.
                while (fs.Peek() > 0)
                {
                    allLines.Add(fs.ReadLine());
                }
            }

            //Clear File of Empty Lines and Build Statements if there are not empty
            List<string> nonEmptyLines = new List<string>();

            foreach (string line in allLines)
            {
                // Trimming removes leading indentation, so later StartsWith tests, such as the def
                // lookup and the global prefix check, see each line's first word at position zero.
                string tempLine = line.Trim();
                if (!string.IsNullOrEmpty(tempLine))
                {
                    nonEmptyLines.Add(tempLine);
                }
            }

            //for Lines which end with ()
            if (nonEmptyLines.Count() > 1)
            {
                // The last remaining line is dropped when it ends in "()", as a closing call such
                // as "prog()" does. A file with a single non-empty line keeps that line.
                if (nonEmptyLines[nonEmptyLines.Count() - 1].Trim().ToLower().EndsWith("()"))
                {
                    nonEmptyLines.RemoveAt(nonEmptyLines.Count() - 1);
                }
            }

            //!!! ADD ALL Statements into the List !!!
            foreach (string line in nonEmptyLines)
            {
                // The file path is passed as folderPath and loses its extension to give
                // FolderPath.
                this.InputStatements.Add(AddStatements(line, fileName));

                //Add Statements with complicated points e.g. MoveL, MoveJ
                Statement tempStatement = this.InputStatements.Last();
                // Only joint and linear motion lines get a point, exactly one per line, and
                // SetMotionStatements reads just the first. No other statement gets a point here.
                if (tempStatement.StatementType == StatementType.IJointMotionStatement || tempStatement.StatementType == StatementType.ILinearMotionStatement)
                {
                    tempStatement.Points.Add(AddPoint(line, tempStatement.StatementType));
                }
            }
            return;
        }

        /// <summary>
        /// Builds one raw Statement. Its type comes from URStatementCheck, and FolderPath is the
        /// given path without its extension, so "prog/main.script" gives "prog/main", the same form
        /// Interpret stores in MainFilePath.
        /// </summary>
        public Statement AddStatements(string line, string folderPath)
        {
            Statement oneStatement = new Statement();
            oneStatement.StatementType = URStatementCheck.GetStatementType(line);
            oneStatement.FolderPath = Path.ChangeExtension(folderPath, null);
            oneStatement.Instruction = line;
            return oneStatement;
        }

        /// <summary>
        /// Parses the single target of a motion line into a Point. A line containing
        /// get_forward_kin, get_inverse_kin or pose_sub (case-sensitive) is read as relative and
        /// needs two bracketed lists. Any other line is read from its first bracketed list. When
        /// brackets or six comma fields are missing, the point is returned with only the fields
        /// parsed so far. A field that is not a number makes double.Parse throw.
        /// </summary>
        public Point AddPoint(string line, StatementType type)
        {
            Point oneMotionPoint = new Point(); ;

            //Bool for relative motion
            bool isRelative = false;

            //Case for relative motion
            if (line.Contains("get_forward_kin") || line.Contains("get_inverse_kin") || line.Contains("pose_sub"))
            {
                isRelative = true;
            }

            if (isRelative) //Relative Motion e.g. MoveL(Pose_Sub(get_forward_kin(), p[0,0,-0.01,0,0,0]), a=1.2, v=0.25, r=0.1)
            {
                // Two bracketed lists split into five parts: the text before the first list, the
                // first list, the text between, the second list, and the rest holding a= and v=.
                // With fewer than five parts the point stays as constructed and is not marked
                // relative.
                string[] argumentsOfMoveCommand = line.Split(new char[] { '[', ']' });
                if (argumentsOfMoveCommand.Count() > 4)   //otherwise the relative motion is incomplete
                {
                    //Difference for the relative point
                    string relativPositionString = argumentsOfMoveCommand[1];
                    string[] differenceInPipes = relativPositionString.Split(',');
                    if (differenceInPipes.Count() > 5)
                    {
                        // Values are read with '.' as the decimal point under any culture. A
                        // field that does not parse throws.
                        oneMotionPoint.X = double.Parse(differenceInPipes[0], CultureInfo.InvariantCulture);
                        oneMotionPoint.Y = double.Parse(differenceInPipes[1], CultureInfo.InvariantCulture);
                        oneMotionPoint.Z = double.Parse(differenceInPipes[2], CultureInfo.InvariantCulture);
                        oneMotionPoint.Qx = double.Parse(differenceInPipes[3], CultureInfo.InvariantCulture);
                        oneMotionPoint.Qy = double.Parse(differenceInPipes[4], CultureInfo.InvariantCulture);
                        oneMotionPoint.Qz = double.Parse(differenceInPipes[5], CultureInfo.InvariantCulture);
                    }

                    //Absolut Point
                    string absolutPositionString = argumentsOfMoveCommand[3];
                    string[] absolutInPipes = absolutPositionString.Split(',');
                    if (absolutInPipes.Count() > 5)
                    {
                        double tempXPose = oneMotionPoint.X - double.Parse(absolutInPipes[0], CultureInfo.InvariantCulture);
                        if (tempXPose < 0)
                        {
                            tempXPose = tempXPose * (-1);
                        }
                        double tempYPose = oneMotionPoint.Y - double.Parse(absolutInPipes[1], CultureInfo.InvariantCulture);
                        if (tempYPose < 0)
                        {
                            tempYPose = tempYPose * (-1);
                        }
                        double tempZPose = oneMotionPoint.Z - double.Parse(absolutInPipes[2], CultureInfo.InvariantCulture);
                        if (tempZPose < 0)
                        {
                            tempZPose = tempZPose * (-1);
                        }
                        double tempQxPose = oneMotionPoint.Qx - double.Parse(absolutInPipes[3], CultureInfo.InvariantCulture);
                        if (tempQxPose < 0)
                        {
                            tempQxPose = tempQxPose * (-1);
                        }
                        double tempQyPose = oneMotionPoint.Qy - double.Parse(absolutInPipes[4], CultureInfo.InvariantCulture);
                        if (tempQyPose < 0)
                        {
                            tempQyPose = tempQyPose * (-1);
                        }
                        double tempQzPose = oneMotionPoint.Qz - double.Parse(absolutInPipes[5], CultureInfo.InvariantCulture);
                        if (tempQzPose < 0)
                        {
                            tempQzPose = tempQzPose * (-1);
                        }

                        oneMotionPoint.X = oneMotionPoint.X - tempXPose;
                        oneMotionPoint.Y = oneMotionPoint.Y - tempYPose;
                        oneMotionPoint.Z = oneMotionPoint.Z - tempZPose;
                        oneMotionPoint.Qx = oneMotionPoint.Qx - tempQxPose;
                        oneMotionPoint.Qy = oneMotionPoint.Qy - tempQyPose;
                        oneMotionPoint.Qz = oneMotionPoint.Qz - tempQzPose;
                    }

                    //for speed, acceleration and blending rate
                    string blendAccSpeedString = argumentsOfMoveCommand[4];
                    string[] blendAccSpeedInPipes = blendAccSpeedString.Split(',');

                    if (blendAccSpeedInPipes.Any(x => x.ToLower().Trim().StartsWith("v=")))
                    {
                        string tempVel = blendAccSpeedInPipes.Where(x => x.ToLower().Trim().StartsWith("v=")).First();
                        // Splitting on '=' and ')' isolates the number. " v=0.25" gives "0.25",
                        // and a trailing ')' as in " v=0.25)" is cut off the same way.
                        string VelValue = tempVel.Split(new char[] { '=', ')' })[1];
                        oneMotionPoint.VEL = double.Parse(VelValue, CultureInfo.InvariantCulture);
                    }
                    if (blendAccSpeedInPipes.Any(x => x.ToLower().Trim().StartsWith("a=")))
                    {
                        string tempAcc = blendAccSpeedInPipes.Where(x => x.ToLower().Trim().StartsWith("a=")).First();
                        string AccValue = tempAcc.Split(new char[] { '=', ')' })[1];
                        oneMotionPoint.ACC = double.Parse(AccValue, CultureInfo.InvariantCulture);
                    }

                    // IsRelative is set whenever both lists were present, even if either list had
                    // fewer than six fields.
                    oneMotionPoint.IsRelative = true;
                }
            }
            else   //Absolut Point e.g. MoveJ([0.485, -1.606, -2.545, -0.887, 1.643, 0.988], v=1.05)
            {
                // The absolute form "MoveJ([0.485, -1.606, -2.545, -0.887, 1.643, 0.988], v=1.05)"
                // splits into "MoveJ(", the six values and ", v=1.05)". Without a bracket pair
                // there are fewer than three parts, and the point is returned as constructed.
                string[] moveCommandContent = line.Split(new char[] { '[', ']' });

                if (moveCommandContent.Count() < 3)
                    return oneMotionPoint;

                string[] positionInPipes = moveCommandContent[1].Split(',');

                // Fewer than six comma fields leaves the point as constructed, and fields beyond
                // the sixth are ignored.
                if (positionInPipes.Count() > 5)
                {
                    //For path-modifications
                    if (moveCommandContent.Any(x => x.ToLower().Trim().Contains("v=") || x.ToLower().Trim().Contains("a=")))
                    {
                        string velocityAccelerationString = moveCommandContent.FirstOrDefault(x => x.ToLower().Trim().Contains("v=") || x.ToLower().Trim().Contains("a="));
                        string[] velocityAcceleration = velocityAccelerationString.Split(',');
                        if (velocityAcceleration.Any(x => x.ToLower().Trim().StartsWith("v=")))
                        {
                            string tempVel = velocityAcceleration.Where(x => x.ToLower().Trim().StartsWith("v=")).First();
                            if (tempVel.Split(new char[] { '=', ')' }).Count() > 1)
                            {
                                // " v=1.05)" splits into " v", "1.05" and an empty part, so index
                                // 1 is the number.
                                string velValue = tempVel.Split(new char[] { '=', ')' })[1];
                                oneMotionPoint.VEL = double.Parse(velValue, CultureInfo.InvariantCulture);
                            }
                        }
                        if (velocityAcceleration.Any(x => x.ToLower().Trim().StartsWith("a=")))
                        {
                            string tempAcc = velocityAcceleration.Where(x => x.ToLower().Trim().StartsWith("a=")).First();
                            if (tempAcc.Split(new char[] { '=', ')' }).Count() > 1)
                            {
                                string accValue = tempAcc.Split(new char[] { '=', ')' })[1];
                                oneMotionPoint.ACC = double.Parse(accValue, CultureInfo.InvariantCulture);
                            }
                        }
                    }

                    //For the motions
                    if (type == StatementType.IJointMotionStatement)
                    {
                        oneMotionPoint.E1 = double.Parse(positionInPipes[0], CultureInfo.InvariantCulture);
                        oneMotionPoint.E2 = double.Parse(positionInPipes[1], CultureInfo.InvariantCulture);
                        oneMotionPoint.E3 = double.Parse(positionInPipes[2], CultureInfo.InvariantCulture);
                        oneMotionPoint.E4 = double.Parse(positionInPipes[3], CultureInfo.InvariantCulture);
                        oneMotionPoint.E5 = double.Parse(positionInPipes[4], CultureInfo.InvariantCulture);
                        oneMotionPoint.E6 = double.Parse(positionInPipes[5], CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        // Linear moves store the position X, Y, Z and the rotation vector Qx, Qy,
                        // Qz as read. SetMotionStatements scales the position by 1000 and turns
                        // the vector into an axis and an angle.
                        oneMotionPoint.X = double.Parse(positionInPipes[0], CultureInfo.InvariantCulture);
                        oneMotionPoint.Y = double.Parse(positionInPipes[1], CultureInfo.InvariantCulture);
                        oneMotionPoint.Z = double.Parse(positionInPipes[2], CultureInfo.InvariantCulture);
                        oneMotionPoint.Qx = double.Parse(positionInPipes[3], CultureInfo.InvariantCulture);
                        oneMotionPoint.Qy = double.Parse(positionInPipes[4], CultureInfo.InvariantCulture);
                        oneMotionPoint.Qz = double.Parse(positionInPipes[5], CultureInfo.InvariantCulture);
                    }
                }
            }
            return oneMotionPoint;
        }

        /// <summary>
        /// Converts a flat list of raw statements into the form the nesting passes expect,
        /// reparsing ports, values, delays, comments and print text by type. A call to a routine
        /// defined as "def name():" in InputStatements becomes an ICallStatement. Its
        /// InnerStatements hold that routine's body, converted recursively with nameOfRoutine set
        /// to the routine name. Later def blocks and thread blocks are skipped to their end, and
        /// if, elif, else and while lines pass through for the later passes. On a missing end it
        /// sets ErrorMessage and returns what it has converted so far.
        /// </summary>
        public List<Statement> CreateCombinedStatements(List<Statement> statements, string nameOfRoutine = "")
        {
            List<Statement> statementList = statements.ToList();

            List<Statement> convertedStatements = new List<Statement>();

            int numberOfAllstatements = statementList.Count();
            for (int i = 0; i < numberOfAllstatements; i++)
            {
                // Each handled type gets a fresh Statement, so the raw statement in
                // InputStatements stays as read. Only the fall-through case at the end reuses the
                // raw object.
                Statement statement = new Statement();  //statement to add into the convertedStatement list

                // RoutineName is set only inside a called routine's body, so top-level statements
                // keep it unset.
                if (!string.IsNullOrEmpty(nameOfRoutine))
                {
                    statement.RoutineName = nameOfRoutine;
                }

                // FolderPath is carried over for every handled type, because the variable branch
                // compares it with MainFilePath.
                statement.FolderPath = statementList[i].FolderPath;

                //---------Motion Statement---------
                if (statementList[i].StatementType == StatementType.ILinearMotionStatement || statementList[i].StatementType == StatementType.IJointMotionStatement)
                {
                    statement.StatementType = statementList[i].StatementType;
                    statement.Instruction = statementList[i].Instruction;
                    statement.Points = statementList[i].Points;

                    convertedStatements.Add(statement);
                }
                //---------IO Statement---------
                else if (statementList[i].StatementType == StatementType.ISetDigitalOutputStatement)
                {
                    statement.StatementType = StatementType.ISetDigitalOutputStatement;
                    string instruction = statementList[i].Instruction;
                    // For "set_digital_out(1, True)" the split on parentheses gives
                    // "set_digital_out", "1, True" and an empty part, so Port becomes 1 and Value
                    // becomes "True". The port must be an integer followed by a comma, or parsing
                    // throws.
                    string[] splitAtBrackets = instruction.Split(new char[] { '(', ')' });
                    if (splitAtBrackets.Count() > 1)
                    {
                        string endPort = splitAtBrackets[1].Split(',')[0].Trim();   //gets the digital output port: 0 or 1
                        string setOnOff = splitAtBrackets[1].Split(',')[1].Trim();    //gets If port is going High or Low

                        statement.Value = setOnOff;
                        statement.Port = int.Parse(endPort);
                    }
                    else    //if not it is a standard IStatement
                    {
                        statement.StatementType = StatementType.IStatement;
                        statement.Instruction = instruction;
                    }
                    convertedStatements.Add(statement);
                }
                //---------Call---------
                else if (statementList[i].StatementType == StatementType.ICallStatement)
                {
                    // A call whose text equals the main header plus "()" ends the loop, such as
                    // "prog()" when the first def was "def prog():". That line and every statement
                    // after it in this list are dropped.
                    if (statementList[i].Instruction == this.RobotProgramData.MainRoutine.Header + "()")  //to avoid calling the main again
                    {
                        break;
                    }

                    // The routine name is the text before the first '(', so "pick()" and "pick(1)"
                    // both give "pick".
                    string nameOfCallRoutine = statementList[i].Instruction.Split(new char[] { '(' })[0].Trim();
                    // When InputStatements has no "def pick():" line, the call is kept as a plain
                    // IStatement, as happens for built-in functions.
                    int startOfCallRoutine = GetStartOfSubRoutineDefinition(nameOfCallRoutine);
                    if (startOfCallRoutine == -1)
                    {
                        statement.Instruction = statementList[i].Instruction;
                        statement.StatementType = StatementType.IStatement;
                        convertedStatements.Add(statement);
                        continue;
                    }

                    // The end is searched from the def line across the whole InputStatements list,
                    // counting nested blocks, not within the current statement list.
                    int endOfCallRoutine = GetEndOfSubRoutineDefinition(startOfCallRoutine, this.InputStatements);
                    if (endOfCallRoutine > 0)
                    {
                        statement.Instruction = nameOfCallRoutine; //the Name of the callRoutine
                        statement.StatementType = StatementType.ICallStatement;

                        List<Statement> callRoutine = new List<Statement>();
                        // The body is only the lines strictly between the def and its end, so both
                        // of those lines are left out.
                        for (int j = startOfCallRoutine + 1; j < endOfCallRoutine; j++)
                        {
                            callRoutine.Add(this.InputStatements[j]);
                        }

                        // Converting the body under the routine name tags the statements built
                        // from it and the variables first assigned in it. Calls inside the body
                        // are expanded the same way, each under its own name.
                        List<Statement> tempCallRoutine = CreateCombinedStatements(callRoutine, nameOfCallRoutine);
                        foreach (Statement item in tempCallRoutine)
                        {
                            statement.InnerStatements.Add(item);
                        }

                        convertedStatements.Add(statement);
                    }
                    else
                    {
                        //error
                        this.RobotProgramData.ErrorMessage = Labels.ErrorDuringInterpretation + Labels.ErrorNoEndForSubRoutine;
                        break;
                    }
                }
                //---------Def---------
                else if (statementList[i].StatementType == StatementType.IProgDef)
                {
                    // The first def converted names the main routine. The def line itself produces
                    // no statement, and the body that follows stays at this level.
                    if (!MainProgrammEnd)
                    {
                        string nameOfHeaderRoutine = "Main";
                        // Splitting "def prog():" on spaces and '(' gives "def", "prog" and "):",
                        // so the header is "prog". A bare "def" with nothing after it keeps
                        // "Main".
                        string[] headerRoutine = statementList[i].Instruction.Split(new char[] { ' ', '(' });
                        if (headerRoutine.Count() > 1) //=no Names
                        {
                            nameOfHeaderRoutine = headerRoutine[1].Trim();
                        }
                        this.RobotProgramData.MainRoutine.Header = nameOfHeaderRoutine;

                        MainProgrammEnd = true;
                    }
                    else
                    {
                        // Later defs are routine definitions. The loop jumps to their end line and
                        // the for increment moves past it, so a definition shows up in the output
                        // only where it is called.
                        int indexOfEndRoutine = GetEndOfSubRoutineDefinition(i, statements);
                        if (indexOfEndRoutine < 1)
                        {
                            //error
                            this.RobotProgramData.ErrorMessage = Labels.ErrorDuringInterpretation + Labels.ErrorNoEndForSubRoutine;
                            break;
                        }
                        i = indexOfEndRoutine;
                    }
                }
                //---------Thread---------
                else if (statementList[i].StatementType == StatementType.IThreadStatement)
                {
                    // Thread blocks are skipped whole in the same way.
                    // GetEndOfSubRoutineDefinition returns -1 when no end is found, and the test
                    // below catches that before the loop resumes.
                    int indexOfEndThread = GetEndOfSubRoutineDefinition(i, statements);
                    i = indexOfEndThread;
                    if (i < 1)
                    {
                        //error
                        this.RobotProgramData.ErrorMessage = Labels.ErrorNoEndForThread;
                        break;
                    }
                }
                //---------Synch---------
                else if (statementList[i].StatementType == StatementType.ISynchStatement)
                {
                    statement.StatementType = StatementType.ISynchStatement;
                    statement.Instruction = statementList[i].Instruction;
                    convertedStatements.Add(statement);
                }
                //---------End---------
                else if (statementList[i].StatementType == StatementType.IEndStatement)
                {
                    // End lines are kept because the if and while passes use them to close blocks.
                    // An end that no opener claims, such as the one closing the main def, stays in
                    // the result.
                    statement.StatementType = StatementType.IEndStatement;
                    statement.Instruction = statementList[i].Instruction;
                    convertedStatements.Add(statement);
                }
                //---------Tools---------
                else if (statementList[i].StatementType == StatementType.ISetToolStatement)
                {
                }
                //---------Base---------
                else if (statementList[i].StatementType == StatementType.ISetBaseStatement)
                {
                }
                //---------Return---------
                else if (statementList[i].StatementType == StatementType.IReturnStatement)
                {
                    // A return keeps only its type, and any returned value in the line is not
                    // carried over.
                    statement.StatementType = StatementType.IReturnStatement;
                    convertedStatements.Add(statement);
                }
                //---------Delay---------
                else if (statementList[i].StatementType == StatementType.IDelayStatement)
                {
                    statement.StatementType = StatementType.IDelayStatement;
                    // For "sleep(0.5)" the text between the parentheses, "0.5", becomes the
                    // Instruction. Without parentheses the Instruction is left unset.
                    string[] splitingBracket = statementList[i].Instruction.Split(new char[] { '(', ')' });
                    if (splitingBracket.Count() > 1)
                    {
                        string number = splitingBracket[1].Trim();
                        statement.Instruction = number;
                    }
                    convertedStatements.Add(statement);
                }
                //---------WaitIo e.g. waitFor(I1 == True)---------
                else if (statementList[i].StatementType == StatementType.IWaitDigitalInputStatement)
                {
                    // Wait lines still open a block. The end searches count this type as an
                    // opener, so the end that closes its loop is not taken as the end of an
                    // enclosing if, while or def.
                    statement.StatementType = StatementType.IWaitDigitalInputStatement;
                    string instruction = statementList[i].Instruction;
                    string[] instructionWithSplit = instruction.Split(new char[] { '(', ')' });
                    // The port is the integer inside the parentheses. 'while not ...(n):' loops until
                    // the input is on, so it waits for "True"; 'while ...(n):' (two words) for "False".
                    int ioPortNr = 0;
                    string value = "False";
                    if (instructionWithSplit.Count() > 1)
                    {
                        // For "while not get_standard_digital_in(1):" the parenthesised text is
                        // "1". A non-integer there makes int.Parse throw.
                        ioPortNr = int.Parse(instructionWithSplit[1].Trim());
                        string[] moreSpliting = instruction.Trim().Split(new char[] { ' ' });
                        if (moreSpliting.Count() == 2)
                            value = "False";
                        else
                            value = "True";
                    }

                    statement.Port = ioPortNr;
                    statement.Value = value;

                    convertedStatements.Add(statement);
                }
                //---------Halt---------
                else if (statementList[i].StatementType == StatementType.IHaltStatement)
                {
                    statement.StatementType = StatementType.IHaltStatement;
                    convertedStatements.Add(statement);
                }
                //---------Break---------
                else if (statementList[i].StatementType == StatementType.IBreakStatement)
                {
                    statement.StatementType = StatementType.IBreakStatement;
                    convertedStatements.Add(statement);
                }
                //---------Comment---------
                else if (statementList[i].StatementType == StatementType.ICommentStatement)
                {
                    // A leading '#' and the spaces after it are removed, so "# move home" becomes
                    // "move home". Other comment lines are only trimmed.
                    statement.StatementType = StatementType.ICommentStatement;
                    string instruction = statementList[i].Instruction;
                    string commentString = instruction.Trim();
                    if(instruction.Trim().StartsWith("#"))
                    {
                        commentString = instruction.Substring(1).Trim();
                    }
                    statement.Instruction = commentString;
                    convertedStatements.Add(statement);
                }
                //---------Variable---------
                else if (statementList[i].StatementType == StatementType.ISetPropertyStatement)
                {
                    statement.StatementType = StatementType.ISetPropertyStatement;
                    string instruction = statementList[i].Instruction;
                    // Only the text between the first and second '=' becomes the value, so "x = 5"
                    // gives Target "x" and Value "5".
                    string[] splitPropertyInTwo = instruction.Split('=');
                    statement.Instruction = instruction;

                    if (splitPropertyInTwo.Count() > 1)
                    {
                        string newName = splitPropertyInTwo[0].Trim();
                        string newValue = splitPropertyInTwo[1].Trim();

                        statement.Target = newName;
                        statement.Value = newValue;

                        // TypeOfValue follows the value text: "int", "double", "bool" or "string".
                        statement.TypeOfValue = PropertyToInputType.GetVariableType(newValue);

                        bool varNameExistAlready = false;

                        //handle variable name
                        if (newName.Trim().StartsWith("global "))
                        {
                            string tempName = statement.Target.Trim().Substring(7).Trim();
                            varNameExistAlready = VariableList.Where(x => x.Name == tempName).Any();
                        }
                        else
                        {
                            varNameExistAlready = VariableList.Where(x => x.Name == statement.Target).Any();
                        }

                        // Only the first assignment of a name adds a Variable, carrying that
                        // assignment's value. The lookup ignores the global prefix, so "speed = 3"
                        // after "global speed = 10" adds nothing.
                        if (!varNameExistAlready)
                        {
                            Variable var = new Variable();
                            if (statement.Target.Trim().StartsWith("global "))
                            {
                                string tempName = statement.Target.Trim().Substring(7).Trim();
                                var.Name = tempName;
                                var.TargetIsGlobal = true;
                            }
                            else
                            {
                                var.Name = statement.Target;
                            }
                            var.Value = statement.Value;
                            var.FolderPath = statement.FolderPath;

                            // A variable counts as main only when it is assigned in the main file
                            // outside any called routine body. Otherwise it records the routine it
                            // was first assigned in, which is unset for top-level lines of other
                            // files.
                            if (statement.FolderPath == MainFilePath && string.IsNullOrEmpty(statement.RoutineName))
                            {
                                var.IsMain = true;
                            }
                            else
                            {
                                var.IsMain = false;
                                var.RoutineName = statement.RoutineName;
                            }

                            VariableList.Add(var);
                        }
                    }
                    else
                    {
                        // An assignment-typed line without '=' is kept as a plain IStatement with
                        // its text.
                        statement.StatementType = StatementType.IStatement;
                    }
                    convertedStatements.Add(statement);
                }
                //---------PrintStatement---------
                else if (statementList[i].StatementType == StatementType.IPrintStatement)
                {
                    statement.StatementType = StatementType.IPrintStatement;
                    string headerString = statementList[i].Instruction;
                    // For 'textmsg("done")' the split on quotes gives "textmsg(", "done" and ")",
                    // so only the first quoted piece is kept. Without quotes the Instruction is
                    // left unset.
                    string[] separatedByQuotes = headerString.Split('"');
                    if (separatedByQuotes.Count() > 1)
                    {
                        string outputMessage = separatedByQuotes[1];
                        statement.Instruction = outputMessage;
                    }
                    convertedStatements.Add(statement);
                }
                //---------Statement---------
                else
                {
                    //statement is not needed in new List e.g. Start position declaration
                    if (statementList[i].StatementType == StatementType.IStartPosDef)
                        continue;

                    convertedStatements.Add(statementList[i]);
                }
            }
            return convertedStatements;
        }

        /// <summary>
        /// Finds the first InputStatements line that starts with exactly "def name():", searching
        /// all files read, in order, and returns its index or -1. The spacing must match. A routine
        /// declared with parameters never matches, because empty parentheses are always appended.
        /// </summary>
        public int GetStartOfSubRoutineDefinition(string name)
        {
            int index = -1;
            string start = "def " + name + "()" + ":";
            int defIndex = this.InputStatements.FindIndex(x => x.Instruction.StartsWith(start));
            if (defIndex > -1)
            {
                index = defIndex;
            }
            return index;
        }

        /// <summary>
        /// Returns the index of the end line that closes the block opening at start, or -1 if the
        /// list runs out first. Each while, if, def, thread or wait line after start opens a nested
        /// level and each end closes one, while else and elif lines leave the level unchanged. For
        /// def, if, end, end with start 0, the first end drops the level from 1 to 0, and the
        /// second end, at index 3, is returned.
        /// </summary>
        public int GetEndOfSubRoutineDefinition(int start, List<Statement> statements)
        {
            int index = -1;
            int layer = 0;

            for (int i = start + 1; i < statements.Count; i++)
            {
                if (statements[i].StatementType == StatementType.IEndStatement)
                {
                    if (layer == 0)
                    {
                        index = i;
                        break;
                    }
                    else
                    {
                        layer = layer - 1;
                    }
                }

                if (statements[i].StatementType == StatementType.IWhileStatement ||
                    statements[i].StatementType == StatementType.IIfStatement ||
                    statements[i].StatementType == StatementType.IProgDef ||
                    statements[i].StatementType == StatementType.IThreadStatement ||
                    statements[i].StatementType == StatementType.IWaitDigitalInputStatement
                    )
                {
                    layer = layer + 1;
                }
            }

            return index;
        }

        /// <summary>
        /// Returns a new list in which each if line and everything up to its matching end is
        /// replaced by one IIfStatement with ThenStatements and ElseStatements. The branches are
        /// built recursively, so nested ifs are folded too. Call statements get their
        /// InnerStatements folded in place. A missing end sets ErrorMessage and returns the
        /// statements gathered so far.
        /// </summary>
        public List<Statement> AssignIfStatements(List<Statement> statementsToSort)
        {
            int elseIfIndex = -1;
            List<Statement> statements = new List<Statement>();
            for (int i = 0; i < statementsToSort.Count(); i++)
            {
                if (statementsToSort[i].StatementType == StatementType.IIfStatement)
                {
                    // Both searches stay at this depth. elseOrEndIndex holds the matching end
                    // instead of an else when the search set IfWithoutElse. Both are -1 when
                    // nothing is found.
                    elseIfIndex = SearchForElseOrEndIf(statementsToSort, IfEnum.ElseIf, i); //-1 means no ElseIf Statment
                    int elseOrEndIndex = SearchForElseOrEndIf(statementsToSort, IfEnum.Else, i);   //-1 means no else
                    // With no else, the then branch runs up to the first elif or the end, an elif
                    // becomes the else branch, and jumping i to the end skips the end line itself.
                    if (IfWithoutElse)
                    {
                        if (elseOrEndIndex == -1)
                        {
                            //error
                            this.RobotProgramData.ErrorMessage = Labels.ErrorDuringInterpretation + Labels.ErrorNoEndForIf;
                            break;
                        }
                        //add without else
                        statements.Add(AddIfStatementToList(statementsToSort, i, elseIfIndex, elseOrEndIndex, elseIfIndex)); //-1 means no elseIf element
                        i = elseOrEndIndex;
                        continue;
                    }

                    int endIfItemIndex = SearchForElseOrEndIf(statementsToSort, IfEnum.End, i);     //not possible to get back -1 because of the UR-Script syntax. There must be an endOf if
                    if (endIfItemIndex == -1)
                    {
                        //error
                        this.RobotProgramData.ErrorMessage = Labels.ErrorDuringInterpretation + Labels.ErrorNoEndForIf;
                        break;
                    }
                    int elseIfPosition = elseIfIndex;
                    elseIfIndex = -1;
                    //add
                    statements.Add(AddIfStatementToList(statementsToSort, i, elseOrEndIndex, endIfItemIndex, elseIfPosition));
                    // i lands on the end line, and the loop increment moves past it, so the
                    // block's lines are not added again.
                    i = endIfItemIndex;
                    continue;
                }
                //IF IN SUB ROUTINE   
                if (statementsToSort[i].StatementType == StatementType.ICallStatement)
                {
                    // Call statements hold their routine body separately, so ifs inside it are
                    // folded here, and the updated call object is kept.
                    statementsToSort[i].InnerStatements = AssignIfStatements(statementsToSort[i].InnerStatements);
                    statements.Add(statementsToSort[i]);
                    continue;
                }
                statements.Add(statementsToSort[i]);
            }
            return statements;
        }

        /// <summary>
        /// Builds one IIfStatement covering list[startIndex] up to endIfIndex. ThenStatements holds
        /// the lines after the if up to the first elif, else or applicable end, folded again for
        /// nested ifs. An elif becomes the start of a new if inside ElseStatements, and a plain
        /// else contributes the lines between it and the end.
        /// </summary>
        public Statement AddIfStatementToList(List<Statement> list, int startIndex, int elseIndex, int endIfIndex, int elseIfPosition = -1)
        {
            Statement statement = new Statement();
            statement.StatementType = StatementType.IIfStatement;
            statement.Instruction = GetIfCondition(list[startIndex].Instruction);

            List<Statement> tempStatements = new List<Statement>();

            int nextPartIndex = elseIndex;
            // When the else search hit the end, that end bounds the then branch. Clearing the flag
            // here keeps it from reaching the recursive AssignIfStatements calls below and the
            // next if.
            if (IfWithoutElse)
            {
                nextPartIndex = endIfIndex;
                IfWithoutElse = false;
            }

            // An elif always cuts the then branch short, whichever bound was chosen above.
            if (elseIfPosition > -1)
            {
                nextPartIndex = elseIfPosition;
            }

            for (int i = startIndex + 1; i < nextPartIndex; i++)
            {
                tempStatements.Add(list[i]);
            }

            statement.ThenStatements = AssignIfStatements(tempStatements);

            tempStatements.Clear();

            // In the no-else call the elif index arrives as elseIndex, so an else branch exists
            // there only when an elif was found.
            if (elseIndex > -1)
            {
                if (elseIfPosition > -1)
                {
                    // The elif line object is rewritten in place into an if line. "elif (x > 1):"
                    // drops everything from the first ':' and its first four characters, loses its
                    // enclosing parentheses, and becomes "if x > 1".
                    Statement elseIfStatement = list[elseIfPosition];
                    elseIfStatement.StatementType = StatementType.IIfStatement;

                    string cond = elseIfStatement.Instruction;
                    string[] conditionParts = cond.Split(':');
                    elseIfStatement.Instruction = conditionParts[0].Substring(4).Trim();
                    if (elseIfStatement.Instruction.StartsWith("(") && elseIfStatement.Instruction.EndsWith(")"))
                    {
                        elseIfStatement.Instruction = elseIfStatement.Instruction.Substring(1);
                        elseIfStatement.Instruction = elseIfStatement.Instruction.Substring(0, elseIfStatement.Instruction.Length - 1);
                    }
                    elseIfStatement.Instruction = "if " + elseIfStatement.Instruction;

                    // Putting the rewritten line first and including the original end gives the
                    // recursive call a complete if block, so it folds any further elif or else
                    // into that block.
                    tempStatements.Add(elseIfStatement);

                    //elseif statements
                    for (int i = elseIfPosition + 1; i < endIfIndex + 1; i++)   //plus1 to add the endif point
                    {
                        tempStatements.Add(list[i]);
                    }

                    statement.ElseStatements = AssignIfStatements(tempStatements);
                }
                else
                {
                    // A plain else branch takes the lines strictly between the else and the end,
                    // and neither of those two lines is kept.
                    for (int i = elseIndex + 1; i < endIfIndex; i++)
                    {
                        tempStatements.Add(list[i]);
                    }

                    statement.ElseStatements = AssignIfStatements(tempStatements);
                }
            }
            return statement;
        }

        /// <summary>
        /// Returns a new list in which each while line and everything up to its matching end
        /// becomes one IWhileStatement, with the body in InnerStatements. It also descends into the
        /// then and else branches of if statements and into call bodies, updating those objects. A
        /// missing end appends to ErrorMessage and stops the loop.
        /// </summary>
        public List<Statement> AssignWhileStatements(List<Statement> statements)
        {
            List<Statement> statementList = new List<Statement>();
            for (int i = 0; i < statements.Count(); i++)
            {
                //While Statement
                if (statements[i].StatementType == StatementType.IWhileStatement)
                {
                    int endWhileIndex = SearchForEndWhile(statements, i);
                    if (endWhileIndex == -1)
                    {
                        //error
                        this.RobotProgramData.ErrorMessage = this.RobotProgramData.ErrorMessage + Labels.ErrorDuringInterpretation + Labels.ErrorNoEndForWhile;
                        break;
                    }
                    statementList.Add(AddWhileStatementToList(statements, i, endWhileIndex));
                    i = endWhileIndex;
                    continue;
                }

                //If Statement
                else if (statements[i].StatementType == StatementType.IIfStatement)
                {
                    //shift all while statements in inner if part into if-Statement-part
                    statements[i].ThenStatements = AssignWhileStatements(statements[i].ThenStatements);
                    statements[i].ElseStatements = AssignWhileStatements(statements[i].ElseStatements);
                    statementList.Add(statements[i]);
                    continue;
                }
                //WHILE IN SUB ROUTINE   
                else if (statements[i].StatementType == StatementType.ICallStatement)
                {
                    statements[i].InnerStatements = AssignWhileStatements(statements[i].InnerStatements);
                    statementList.Add(statements[i]);
                    continue;
                }
                statementList.Add(statements[i]);
            }

            return statementList;
        }

        /// <summary>
        /// Builds one IWhileStatement whose condition comes from the while line. Its body is the
        /// lines strictly between that line and its end, folded again for nested whiles.
        /// </summary>
        public Statement AddWhileStatementToList(List<Statement> list, int startIndex, int endWhileIndex)
        {
            Statement statement = new Statement();
            statement.Instruction = GetWhileCondition(list[startIndex].Instruction);
            statement.StatementType = StatementType.IWhileStatement;

            List<Statement> tempStatements = new List<Statement>();

            for (int i = startIndex + 1; i < endWhileIndex; i++)
            {
                tempStatements.Add(list[i]);
            }

            statement.InnerStatements = AssignWhileStatements(tempStatements);

            // Clearing the temporary list leaves the body intact, because AssignWhileStatements
            // returned a new list.
            tempStatements.Clear();
            return statement;
        }

        /// <summary>
        /// Turns "while x &lt; 3 and y:" into "x &lt; 3 &amp;&amp; y". The text before the first
        /// ':' loses its first five characters, and its keywords are mapped to C-style operators. A
        /// line with no ':' gives "True". Each replacement needs a space on both sides, so a
        /// keyword at the very start, as in "not done", stays as written.
        /// </summary>
        public string GetWhileCondition(string line)
        {
            string condition = "True";

            string[] split = line.Trim().Split(':');

            if (split.Count() > 1)
            {
                condition = split[0].Substring(5).Trim();

                condition = condition.Replace(" AND ", " && ");
                condition = condition.Replace(" and ", " && ");

                condition = condition.Replace(" OR ", " || ");
                condition = condition.Replace(" or ", " || ");

                condition = condition.Replace(" NOT ", " ! ");
                condition = condition.Replace(" not ", " ! ");

                condition = condition.Replace(" <> ", " != ");
            }
            return condition;
        }

        /// <summary>
        /// Extracts an if or elif condition the way GetWhileCondition does, after cutting off a
        /// trailing '#' comment, so "if a or b: # check" gives "a || b". A line starting with
        /// neither keyword keeps the default "True" before the replacements run.
        /// </summary>
        public string GetIfCondition(string line)
        {
            string condition = "True";

            string command = line.Trim().Split('#')[0].Trim();  //if it is commented, the comment has to be deleted
            string[] split = command.Split(':');

            string conditionAndCommand = split[0].Trim();

            if (conditionAndCommand.ToLower().StartsWith("if"))
            {
                condition = conditionAndCommand.Substring(2).Trim();
            }
            else if (conditionAndCommand.ToLower().StartsWith("elif"))
            {
                condition = conditionAndCommand.Substring(4).Trim();
            }

            condition = condition.Replace(" AND ", " && ");
            condition = condition.Replace(" and ", " && ");

            condition = condition.Replace(" OR ", " || ");
            condition = condition.Replace(" or ", " || ");

            condition = condition.Replace(" NOT ", " ! ");
            condition = condition.Replace(" not ", " ! ");

            condition = condition.Replace(" <> ", " != ");
            return condition;
        }

        /// <summary>
        /// Returns the index of the end that closes the while at startIndex, or -1. While, def,
        /// thread and wait lines count as openers. For while, while, end, end with startIndex 0,
        /// the first end lowers the level to 0, and index 3 is returned.
        /// </summary>
        public int SearchForEndWhile(List<Statement> listToSearch, int startIndex)
        {
            int layer = 0;
            int index = -1;
            for (int i = startIndex + 1; i < listToSearch.Count(); i++)
            {
                if (listToSearch[i].StatementType == StatementType.IEndStatement)
                {
                    if (layer == 0)
                    {
                        index = i;
                        break;
                    }
                    layer--;
                    continue;
                }

                if (listToSearch[i].StatementType == StatementType.IWhileStatement ||
                    listToSearch[i].StatementType == StatementType.IProgDef ||
                    listToSearch[i].StatementType == StatementType.IThreadStatement ||
                    listToSearch[i].StatementType == StatementType.IWaitDigitalInputStatement
                    )
                {
                    layer++;
                }
            }
            return index;
        }

        /// <summary>
        /// Searches forward from startIndex at the if's own depth, in one of three modes. ElseIf
        /// returns the first elif at depth 0, or -1 if the if's end comes first. Else returns the
        /// first else at depth 0, or, if the end comes first, returns that end and sets
        /// IfWithoutElse. Any other mode returns the end at depth 0. Every mode counts if, while,
        /// def, thread and wait lines as openers and returns -1 when the list runs out.
        /// </summary>
        public int SearchForElseOrEndIf(List<Statement> statementsToSort, IfEnum ifEnumType, int startIndex)
        {
            int layer = 0;
            int index = -1;
            for (int i = startIndex + 1; i < statementsToSort.Count(); i++)
            {
                if (ifEnumType == IfEnum.ElseIf)
                {
                    if (statementsToSort[i].StatementType == StatementType.IIfStatement ||
                        statementsToSort[i].StatementType == StatementType.IWhileStatement ||
                        statementsToSort[i].StatementType == StatementType.IProgDef ||
                        statementsToSort[i].StatementType == StatementType.IThreadStatement ||
                        statementsToSort[i].StatementType == StatementType.IWaitDigitalInputStatement
                        )
                    {
                        layer++;
                        continue;
                    }

                    if (statementsToSort[i].StatementType == StatementType.IEndStatement)
                    {
                        if (layer == 0)
                        {
                            break;
                        }

                        layer--;
                        continue;
                    }

                    if (statementsToSort[i].StatementType == StatementType.IElseIfStatement)
                    {
                        if (layer == 0)
                        {
                            index = i;  //when ElseIfStatement is found
                            break;
                        }
                        // An elif inside a nested block belongs to that block and is passed over.
                        continue;
                    }
                }
                else if (ifEnumType == IfEnum.Else)
                {
                    if (statementsToSort[i].StatementType == StatementType.IIfStatement ||
                        statementsToSort[i].StatementType == StatementType.IWhileStatement ||
                        statementsToSort[i].StatementType == StatementType.IProgDef ||
                        statementsToSort[i].StatementType == StatementType.IThreadStatement ||
                        statementsToSort[i].StatementType == StatementType.IWaitDigitalInputStatement
                        )
                    {
                        layer++;
                        continue;
                    }

                    if (statementsToSort[i].StatementType == StatementType.IEndStatement)
                    {
                        if (layer == 0)
                        {
                            IfWithoutElse = true;
                            index = i;
                            break;
                        }
                        layer--;
                        continue;
                    }

                    if (statementsToSort[i].StatementType == StatementType.IElseStatement)
                    {
                        if (layer == 0)
                        {
                            index = i;      //when ElseStatement is found
                            break;
                        }
                        continue;
                    }
                }
                else
                {
                    if (statementsToSort[i].StatementType == StatementType.IIfStatement ||
                        statementsToSort[i].StatementType == StatementType.IWhileStatement ||
                        statementsToSort[i].StatementType == StatementType.IProgDef ||
                        statementsToSort[i].StatementType == StatementType.IThreadStatement ||
                        statementsToSort[i].StatementType == StatementType.IWaitDigitalInputStatement
                        )
                    {
                        layer++;
                        continue;
                    }

                    if (statementsToSort[i].StatementType == StatementType.IEndStatement)
                    {
                        if (layer == 0)
                        {
                            index = i;      //when the end of the if is found
                            break;
                        }
                        layer--;
                    }
                }
            }
            return index;
        }

        /// <summary>
        /// Set statements for a translated route into the given IRoute.
        /// </summary>
        /// <param name="statement">Statment from the imported script file.</param>
        /// <param name="item">The IRoute that is going to be filled.</param>
        /// <param name="SelectedRobot">The robot that is going to execute the IRoute.</param>
        /// <param name="ToolAndBasesName">A directory to collect the created bases and tools</param>
        /// <param name="BasesInUse">List of all already created bases in the current layout</param>
        /// <param name="ToolsInUse">List of all already created tools in the current layout.</param>
        public void SetMotionStatements(Statement statement, IStatement item, IRobot SelectedRobot, Dictionary<string, string> ToolAndBasesName, List<string> BasesInUse, List<string> ToolsInUse)
        {
            // A statement without a parsed point leaves item unchanged.
            if (!statement.Points.Any())
                return;

            if (statement.StatementType == StatementType.IJointMotionStatement)   //MoveJ
            {
                Point currentPoint = statement.Points.First();
                var transformation = new Matrix();
                double radToDegree = 180.0 / Math.PI;
                if (currentPoint.IsRelative)
                {
                    // A relative joint move is turned into a pose, with the stored X, Y and Z
                    // multiplied by 1000, so 0.01 becomes 10.
                    int unit_fac = 1000;

                    transformation.Px = currentPoint.X * unit_fac;
                    transformation.Py = currentPoint.Y * unit_fac;
                    transformation.Pz = currentPoint.Z * unit_fac;

                    // (Qx, Qy, Qz) is used as a rotation vector. Its length is the angle in
                    // radians, and the vector divided by that length is the axis. For (0, 0,
                    // 1.5708) the axis is (0, 0, 1) and W is 90 degrees.
                    // A zero vector is no rotation, so the new matrix keeps its identity rotation.
                    var rotationAngle = Math.Sqrt((currentPoint.Qx * currentPoint.Qx) + (currentPoint.Qy * currentPoint.Qy) + (currentPoint.Qz * currentPoint.Qz));

                    if (rotationAngle != 0)
                    transformation.SetAxisAngle(new Vector3()
                    {
                        X = currentPoint.Qx / rotationAngle,
                        Y = currentPoint.Qy / rotationAngle,
                        Z = currentPoint.Qz / rotationAngle,
                        W = rotationAngle * radToDegree
                    });
                }
                else
                {
                    // Joint values are read in radians and converted to degrees: 0.485 rad is
                    // 27.79 degrees.
                    double[] jointPoints = new double[] { currentPoint.E1 * radToDegree, currentPoint.E2 * radToDegree, currentPoint.E3 * radToDegree, currentPoint.E4 * radToDegree, currentPoint.E5 * radToDegree, currentPoint.E6 * radToDegree };
                    ((IServoController)SelectedRobot.RobotController).SetJointValues(jointPoints);
                    // With the joints set on the robot's controller, its ToolCenterPoint is the
                    // pose for those joints, and every matrix element is copied from it. The cast
                    // above throws when the controller is not an IServoController.
                    var toolCenterPoint = SelectedRobot.RobotController.ToolCenterPoint;
                    transformation.Px = toolCenterPoint.Px;
                    transformation.Py = toolCenterPoint.Py;
                    transformation.Pz = toolCenterPoint.Pz;

                    transformation.Ax = toolCenterPoint.Ax;
                    transformation.Ay = toolCenterPoint.Ay;
                    transformation.Az = toolCenterPoint.Az;
                    transformation.Aw = toolCenterPoint.Aw;

                    transformation.Nx = toolCenterPoint.Nx;
                    transformation.Ny = toolCenterPoint.Ny;
                    transformation.Nz = toolCenterPoint.Nz;

                    transformation.Ox = toolCenterPoint.Ox;
                    transformation.Oy = toolCenterPoint.Oy;
                    transformation.Oz = toolCenterPoint.Oz;
                }

                (item as IJointMotionStatement).Positions[0].TransformationInReference = transformation;

                // Speed and acceleration are divided by 2π when they are non-zero. v=1.05 gives a
                // JointSpeed of about 0.167, and a=1.4 gives a JointForce of about 0.223.
                if (currentPoint.VEL != 0)
                {
                    (item as IJointMotionStatement).JointSpeed = currentPoint.VEL / (Math.PI * 2);
                }
                if (currentPoint.ACC != 0)
                {
                    (item as IJointMotionStatement).JointForce = currentPoint.ACC / (Math.PI * 2);
                }
            }
            else      //MoveL
            {
                // MoveL always treats the point as a pose, relative or not. Speed and acceleration
                // are written only when non-zero. v=0.25 becomes 250, and a=1.2 becomes an
                // acceleration of 1200.
                int unit_fac = 1000;
                double unit_fac_rad = 180.0 / Math.PI;
                var robotProgramPoint = statement.Points.First();

                var transformation = new Matrix();

                transformation.Px = robotProgramPoint.X * unit_fac;
                transformation.Py = robotProgramPoint.Y * unit_fac;
                transformation.Pz = robotProgramPoint.Z * unit_fac;

                // Same rotation-vector conversion as the relative MoveJ above: the length is the
                // angle and the normalised vector is the axis; a zero vector keeps the identity.
                var rotationAngle = Math.Sqrt((robotProgramPoint.Qx * robotProgramPoint.Qx) + (robotProgramPoint.Qy * robotProgramPoint.Qy) + (robotProgramPoint.Qz * robotProgramPoint.Qz));

                if (rotationAngle != 0)
                transformation.SetAxisAngle(new Vector3()
                {
                    X = robotProgramPoint.Qx / rotationAngle,
                    Y = robotProgramPoint.Qy / rotationAngle,
                    Z = robotProgramPoint.Qz / rotationAngle,
                    W = rotationAngle * unit_fac_rad
                });

                (item as ILinearMotionStatement).Positions[0].TransformationInReference = transformation;

                if (robotProgramPoint.VEL != 0)
                {
                    (item as ILinearMotionStatement).MaxSpeed = robotProgramPoint.VEL * unit_fac;
                }
                if (robotProgramPoint.ACC != 0)
                {
                    (item as ILinearMotionStatement).Acceleration = robotProgramPoint.ACC * unit_fac;
                }
            }
        }

        /// <summary>
        /// Does nothing. CreateCombinedStatements drops base lines, so converted statements carry
        /// none.
        /// </summary>
        public void SetBaseStatement(Statement statement, IStatement item, IRobot SelectedRobot, Dictionary<string, string> ToolAndBasesName, List<string> BasesInUse)
        {
        }

        /// <summary>
        /// Does nothing. CreateCombinedStatements drops tool lines, so converted statements carry
        /// none.
        /// </summary>
        public void SetToolStatement(Statement statement, IStatement item, IRobot SelectedRobot, Dictionary<string, string> ToolAndBasesName, List<string> ToolsInUse)
        {
        }
    }
}
