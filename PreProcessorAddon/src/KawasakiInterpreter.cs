/*
 * Reads a folder of robot program files ending in .pg, splits each file into program lines and
 * point-table lines, and builds from them the Statement tree that the main routine of
 * RobotProgramData receives. Interpret sets the order of the passes: ExtractFiles fills
 * InputStatements and PointList, AssignPointsToStatements attaches points by name,
 * CreateCombinedStatements turns motions, signals and calls into a new list, and then
 * AssignIfStatements and AssignWhileStatements fold IF and WHILE blocks into nested statements.
 * Failures are reported through RobotProgramData.ErrorMessage, which Interpret checks after each
 * pass. SetMotionStatements, SetToolStatement and SetBaseStatement later copy a Statement's points
 * into Create3D statement items of a selected robot.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using VisualComponents.UX.Shared;

namespace PreProcessorAddon
{
    /// <summary>
    /// The instance carries state between passes and between calls. The lists, ToolIsActive,
    /// ActiveTool and MainFilePath are all fields, and only CombinedStatements is reset when
    /// Interpret starts. InputStatements, PointList and VariableList therefore keep whatever an
    /// earlier Interpret on the same object added.
    /// </summary>
    public class KawasakiInterpreter : IRobotLanguageInterpreter
    {
        public IRobotLanguageSettings Settings { private get; set; }

        /// <summary>
        /// Receives the points, the main routine's header, its statements and variables, and
        /// ErrorMessage. Every pass writes ErrorMessage to report a failure, and Interpret reads it
        /// to decide its result.
        /// </summary>
        public RobotProgramData RobotProgramData { get; set; } = new RobotProgramData();

        /// <summary>
        /// The list with all the lines that need to be interpreted.
        /// </summary>
        public List<Statement> InputStatements { get; set; } = new List<Statement>();

        /// <summary>
        /// Holds the flat result of CreateCombinedStatements. The IF and WHILE folding in Interpret
        /// works on copies of this list, so its top-level entries keep their END markers and
        /// unfolded IF and WHILE lines, while call bodies inside it are folded in place.
        /// </summary>
        public List<Statement> CombinedStatements { get; set; } = new List<Statement>();

        /// <summary>
        /// Gets one entry per assigned name, added by the ISetPropertyStatement case the first time
        /// it sees that name. Later assignments to the same name leave the entry and its Value
        /// unchanged. Interpret hands the list to the main routine only after both folding passes
        /// succeed.
        /// </summary>
        public List<Variable> VariableList { get; set; } = new List<Variable>();

        /// <summary>
        /// Holds every point read from the point tables of all files, in file order, plus points
        /// created during combining from TRANS or JOINTS definition lines. Lookups by name take the
        /// first match, so a name that occurs twice resolves to its earlier entry.
        /// </summary>
        public List<Point> PointList { get; set; } = new List<Point>();

        /// <summary>
        /// ToolIsActive and ActiveTool are set only by the IToolActivate case and read by the
        /// motion cases. A tool therefore applies to every motion combined after its activation
        /// line, including motions in subroutines expanded later, until a line naming NULL clears
        /// it. Nothing resets the two fields between Interpret calls.
        /// </summary>
        public bool ToolIsActive = false;

        public string ActiveTool;

        /// <summary>
        /// Set only when the main file is found. The ISetPropertyStatement case compares it with
        /// each line's FolderPath, so on a new instance without a main file it stays null and no
        /// variable gets IsMain.
        /// </summary>
        public string MainFilePath;


        /// <summary>
        /// The method that is called for the actual interpretation of the program.
        /// </summary>
        /// <param name="folderPath">The parameter <c>folderPath</c> is the path to the directory that consists all files related to the program.</param>
        /// <param name="mainFile">The parameter <c>mainFile</c> is the main program file, that should be run.</param>
        /// <param name="folderConfigPath">The parameter <c>folderConfigPath</c> is the folder where the configuration of the controller is stored.</param>
        /// <param name="configFile">The parameter <c>configFile</c> is the file for default parameters of the program.</param>
        /// <returns>The method returns <b>true</b> if the interpretation is successful, otherwise returns <b>false</b>.</returns>
        public bool Interpret(string folderPath, string mainFile, string folderConfigPath, string configFile)
        {
            CombinedStatements.Clear();
            var directory = new DirectoryInfo(folderPath);
            FileInfo[] allfiles = directory.GetFiles();
            // The main file must be named exactly mainFile plus .PG or .pg, so a mixed-case
            // extension such as .Pg is not matched, while the merge loop below accepts any case.
            // If no main file matches, nothing is read, the later passes run on whatever the lists
            // already hold, and on a new instance the method still returns true.
            string mainName = mainFile + ".PG";
            string mainNameToLower = mainFile + ".pg";
            var file = allfiles.Where(x => x.Name == mainName || x.Name == mainNameToLower); //sollte immer .pg heissen
            if (file.Any()) //und einmalig (gibts pro Ordner nur einmal) sein
            {
                // This is the full path without its extension. It must be built the
                // same way as Statement.FolderPath in AddStatements, because variables compare the
                // two to decide IsMain.
                MainFilePath = Path.ChangeExtension(file.First().FullName, null);
                // Reading the main file first puts its lines at the start of InputStatements. The
                // top-level walk of CreateCombinedStatements begins there, and its first program
                // header names the main routine. The other .pg files follow in directory-listing
                // order, which GetFiles does not sort.
                ExtractFiles(file.First().FullName); // ist die main datei -> müssen so oder so mergen können, da move to File auch absoluten path drauf haben
                var filesToMerge = allfiles.Except(file); // mehrere pg dateien möglich -> statt .joints/.trans zusammenfassen
                foreach (var f in filesToMerge)
                {
                    if (f.FullName.ToLower().EndsWith(".pg")) ExtractFiles(f.FullName);
                }
            }
            // Points go to RobotProgramData before they are matched to statements. The
            // IDefPointsToolObjects case calls FillPoints again whenever it creates a point.
            this.RobotProgramData.FillPoints(PointList);

            // wenn InputStatements vollständig:
            AssignPointsToStatements();
            // CreateCombinedStatements can record an error and still return a list, so the three
            // checks below stop at the first pass that set ErrorMessage. A message left over from
            // an earlier call also makes this method return false, because nothing here clears it.
            CombinedStatements = CreateCombinedStatements(InputStatements).ToList();
            if (string.IsNullOrEmpty(this.RobotProgramData.ErrorMessage))
            {
                List<Statement> combinedWithoutIfs = CombinedStatements.ToList();

                List<Statement> combinedWithIfs = AssignIfStatements(combinedWithoutIfs);

                if (string.IsNullOrEmpty(this.RobotProgramData.ErrorMessage))
                {
                    // The WHILE pass runs on the output of the IF pass and descends into
                    // ThenStatements and ElseStatements, so loops inside IF branches are folded as
                    // well.
                    combinedWithoutIfs = AssignWhileStatements(combinedWithIfs);
                    if (string.IsNullOrEmpty(this.RobotProgramData.ErrorMessage))
                    {
                        // The main routine receives statements and variables only when all three
                        // passes succeed. On failure it gets nothing from this call, although the
                        // points from FillPoints and any header set while combining remain.
                        this.RobotProgramData.MainRoutine.FillStatements(combinedWithoutIfs);
                        this.RobotProgramData.MainRoutine.FillVariables(VariableList);
                        return true;
                    }
                    else { return false; }
                }
                else { return false; }
            }
            else return false;
        }

        /// <summary>
        /// Splits one file in two by position. Every non-empty line before the first line that
        /// starts with .joints or .trans (in any case) is a program line, and so is that header
        /// line itself. Every later non-empty line goes to the point table, except further .joints
        /// or .trans headers, which again count as program lines. Lines lose only their leading
        /// whitespace. Results are appended to InputStatements and PointList after what earlier
        /// files added.
        /// </summary>
        public void ExtractFiles(string fileName)
        {
            //create lines
            List<string> lines = new List<string>();
            using (StreamReader sr = new StreamReader(fileName, Encoding.UTF8))
            {
                while (sr.Peek() > 0)
                {
                    lines.Add(sr.ReadLine());
                }
            }

            List<string> joints = new List<string>();
            List<string> statements = new List<string>();
            bool statementsStarted = false;
            //clean lines
            foreach (var line in lines)
            {
                string cleanedLine = line.TrimStart();
                if (!string.IsNullOrEmpty(cleanedLine))
                {
                    if (cleanedLine.ToLower().StartsWith(".joints") ||
                        cleanedLine.ToLower().StartsWith(".trans"))
                    {
                        statements.Add(cleanedLine);
                        statementsStarted = true;
                    }
                    else
                    {
                        if (!statementsStarted)
                        {
                            statements.Add(cleanedLine);
                            continue;
                        }
                        joints.Add(cleanedLine);
                    }
                }
            }

            //extract points
            for (int i = 0; i < joints.Count(); i++)
            {
                // Within the point table a line's first character decides its kind, not the
                // section header it sits under. A leading # makes a joint point with six axis
                // values, and a leading dot is skipped. Anything else becomes a pose point with X,
                // Y, Z, O, A and Tk. For example, '#h 0 0 90 0 90 0' is a joint point and 'p1 500
                // 0 300 0 90 0' is a pose point.
                if (joints[i].StartsWith("#"))
                {
                    PointList.Add(AddPoint(joints, i, true));
                    continue;
                }
                if (joints[i].StartsWith("."))
                {
                    continue;
                }
                else
                {
                    PointList.Add(AddPoint(joints, i, false));
                }
            }

            //Create initial Statements

            foreach (var line in statements)
            {
                // Each program line becomes a Statement tagged with its type and its file path
                // without extension. Program lines keep their order within and across files. The
                // subroutine lookups depend on that order, because they take a routine's body as a
                // contiguous index range of InputStatements.
                InputStatements.Add(AddStatements(line, fileName));
            }
        }

        /// <summary>
        /// A point line needs more than six space-separated tokens: a name and six numbers.
        /// Otherwise a Point with no name is returned. "#a 0 -90 90 0 0 0" gives PointName "#a", E2
        /// = -90 and E3 = 90. Extra tokens are ignored, tabs do not separate tokens, and numbers
        /// are read with a dot as decimal separator under any culture.
        /// </summary>
        public Point AddPoint(List<string> lines, int start, bool joints)
        {
            Point p = new Point();
            var splitLine = lines[start].Split(' ');
            // Runs of spaces leave empty entries, and removing them means '#a  0' with two spaces
            // still gives two tokens. A token that double.Parse cannot read throws a
            // FormatException, and nothing in this class catches it.
            splitLine = splitLine.Where(x => !string.IsNullOrEmpty(x)).ToArray();
            if (splitLine.Count() > 6)
            {
                if (joints)
                {
                    p.PointName = splitLine[0];
                    p.E1 = double.Parse(splitLine[1], CultureInfo.InvariantCulture);
                    p.E2 = double.Parse(splitLine[2], CultureInfo.InvariantCulture);
                    p.E3 = double.Parse(splitLine[3], CultureInfo.InvariantCulture);
                    p.E4 = double.Parse(splitLine[4], CultureInfo.InvariantCulture);
                    p.E5 = double.Parse(splitLine[5], CultureInfo.InvariantCulture);
                    p.E6 = double.Parse(splitLine[6], CultureInfo.InvariantCulture);
                    p.Joints = true;
                }
                else
                {
                    p.PointName = splitLine[0];
                    p.X = double.Parse(splitLine[1], CultureInfo.InvariantCulture);
                    p.Y = double.Parse(splitLine[2], CultureInfo.InvariantCulture);
                    p.Z = double.Parse(splitLine[3], CultureInfo.InvariantCulture);
                    p.O = double.Parse(splitLine[4], CultureInfo.InvariantCulture);
                    p.A = double.Parse(splitLine[5], CultureInfo.InvariantCulture);
                    p.Tk = double.Parse(splitLine[6], CultureInfo.InvariantCulture);
                }
            }
            return p;
        }

        /// <summary>
        /// folderPath receives the full file name. FolderPath keeps it without its extension,
        /// which matches MainFilePath.
        /// </summary>
        public Statement AddStatements(string line, string folderPath)
        {
            Statement st = new Statement();
            st.StatementType = KawasakiStatementCheck.GetStatementType(line);
            st.FolderPath = Path.ChangeExtension(folderPath, null);
            st.Instruction = line;
            return st;
        }

        /// <summary>
        /// Attaches to each input statement every PointList entry whose name occurs anywhere in the
        /// statement's text, as a case-sensitive substring. Points keep the PointList order, and
        /// each name is added at most once per statement. For 'JMOVE p1' with points p1 and p2,
        /// only p1 is attached. Running the method again, as the IDefPointsToolObjects case does,
        /// adds only points that are new to a statement.
        /// </summary>
        public void AssignPointsToStatements()
        {
            List<Statement> statements = InputStatements.ToList();
            foreach (var st in statements)
            {
                foreach (var point in PointList)
                {
                    if (st.Instruction.Contains(point.PointName))
                    {
                        //point already in statements.points -> no extra point
                        if (!st.Points.Any(x => x.PointName == point.PointName))
                            st.Points.Add(point);
                        //Instruction for setBase/setTool is unchanged -> coordinates from key (point.PointName) and da coordinates from value are used
                    }
                }
            }
            // The list is rebuilt with the same statements in the same order, so the
            // InputStatements indexes used by the subroutine lookups stay valid.
            InputStatements = statements.ToList();
        }

        /// <summary>
        /// creates the statements from the statements of the module
        /// only called from interpret (since there no station and parameters are known)
        /// </summary>
        public List<Statement> CreateCombinedStatements(List<Statement> statements, string nameOfRoutine = "")
        {
            // Walks the input once and turns each line into zero, one or several output
            // statements. Some cases move i forward to skip a range: a motion block, a subroutine
            // definition, or everything after the second program header. Most output statements
            // get the input's FolderPath and, when nameOfRoutine is given, that routine name; the
            // signal and wait cases build statements that get neither. IF, ELSE and WHILE lines
            // are not cases of the switch, so they pass through unchanged for the folding passes.
            List<Statement> inputList = statements.ToList();
            List<Statement> returnList = new List<Statement>();
            int endOfProgramsDefined;
            // cntValue is fixed before the loop, and the look-aheads below compare i + 1 and i + 2
            // against it before indexing.
            int cntValue = inputList.Count();
            bool programDefStarted = false;
            for (var i = 0; i < cntValue; i++)
            {
                // RoutineName stays empty for lines of the top-level walk. The IsMain decision for
                // variables relies on that empty name.
                Statement line = new Statement();
                line.FolderPath = inputList[i].FolderPath;
                if (!string.IsNullOrEmpty(nameOfRoutine))
                {
                    line.RoutineName = nameOfRoutine;
                }

                switch (inputList[i].StatementType)
                {
                    // Handles a JMOVE or LMOVE line outside a motion block. The statement copies
                    // the type, the text and the matched points, may add a point from a nearby
                    // definition line, and then adds the active tool's point. Points thus ends as
                    // matched points, then the definition point, then the tool point, and
                    // SetMotionStatements takes the first entry as the target.
                    case StatementType.IJointMotionStatement:
                    case StatementType.ILinearMotionStatement:
                        line.StatementType = inputList[i].StatementType;
                        line.Instruction = inputList[i].Instruction;
                        // A copy of the input statement's Points list, so the home and tool points
                        // added below stay on this motion when a subroutine is expanded again.
                        line.Points = inputList[i].Points.ToList();
                        var tmpLine = inputList[i].Instruction.Trim();
                        var splitLine = tmpLine.Split(' ');
                        if (splitLine.Count() == 2)
                        {
                            if (!line.Points.Any(x => x.PointName == splitLine[1]))
                            {
                                int homePosStatement = -1;
                                // Looks one line ahead, then two, for a point definition line.
                                // That line must contain #HERE and have at least three
                                // space-separated tokens, and its second token must name a
                                // PointList entry. Example: for 'JMOVE pos' with no point named
                                // pos, a following definition line whose second token is #h
                                // attaches PointList's #h.
                                if (i + 1 < cntValue && inputList[i + 1].StatementType == StatementType.IDefPointsToolObjects) homePosStatement = 1;
                                else if (i + 2 < cntValue && inputList[i + 2].StatementType == StatementType.IDefPointsToolObjects) homePosStatement = 2;

                                if (homePosStatement > 0)
                                {
                                    var tmpHome = inputList[i + homePosStatement].Instruction;
                                    if (tmpHome.Contains("#HERE"))
                                    {
                                        var splitHome = tmpHome.Split(' ');
                                        if (splitHome.Count() > 2)
                                        {
                                            string pointName = splitHome[1];
                                            if (PointList.Any(x => x.PointName == pointName))
                                            {
                                                line.Points.Add(PointList.FirstOrDefault(x => x.PointName == pointName));
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // ToolIsActive and ActiveTool change as IToolActivate lines are walked, so
                        // a motion gets the tool that is active at its position in the walk.
                        // HasTool is set even when PointList has no entry with the tool's name.
                        // SetMotionStatements then looks the tool up by ActiveTool.
                        if (ToolIsActive)
                        {
                            line.HasTool = true;
                            if (PointList.Any(x => x.PointName == ActiveTool))
                            {
                                line.Points.Add(PointList.FirstOrDefault(x => x.PointName == ActiveTool));
                            }
                            line.ActiveTool = ActiveTool;
                        }
                        returnList.Add(line);
                        break;
                    // A motion block runs from this start line to the next line that begins with
                    // JMOVE or LMOVE. Any line of the block, the start line included, that begins
                    // with lowercase speed or accuracy sets an override from its second token. The
                    // move line sets the statement type and supplies its first matched point as
                    // the target. Example: a start line, 'speed 50', 'accuracy 10' and 'LMOVE p2'
                    // give one linear statement whose target is a copy of p2 with VEL 50 and ACC
                    // 10, and i jumps to the LMOVE line.
                    case StatementType.IStartOfMotionStatement:
                        int endOfMovementStatement = GetEndOfMotionStatement(inputList, i);

                        if (endOfMovementStatement > 0)
                        {
                            //read speed and accuracy
                            double speedOverride = -1;
                            // -1 marks an override that was not given, and in that case the VEL
                            // and ACC copied from the target point are kept.
                            double accuracyOverride = -1;
                            Point speedAccuracyPoint = new Point();
                            for (int j = i; j < endOfMovementStatement + 1; j++)
                            {
                                string tmpMovementLine = inputList[j].Instruction.Trim();
                                if (tmpMovementLine.StartsWith("speed"))
                                {
                                    var tmpSpdLine = tmpMovementLine.Split(' ');
                                    if (tmpSpdLine.Count() > 1)
                                    {
                                        speedOverride = double.Parse(tmpSpdLine[1].Trim(), CultureInfo.InvariantCulture);
                                    }
                                }
                                else if (tmpMovementLine.StartsWith("accuracy"))
                                {
                                    var tmpAccLine = tmpMovementLine.Split(' ');
                                    if (tmpAccLine.Count() > 1)
                                    {
                                        accuracyOverride = double.Parse(tmpAccLine[1].Trim(), CultureInfo.InvariantCulture);
                                    }
                                }
                                else if (tmpMovementLine.StartsWith("LMOVE"))
                                {
                                    // Points.First() throws InvalidOperationException when
                                    // AssignPointsToStatements matched no point on the move line.
                                    line.StatementType = StatementType.ILinearMotionStatement;
                                    // save the point name in the new statement
                                    speedAccuracyPoint = inputList[j].Points.First();
                                    var splitMove = tmpMovementLine.Split(' ');
                                    if (splitMove.Count() == 2)
                                    {                                        
                                        if (!line.Points.Any(x => x.PointName == splitMove[1]))
                                        {
                                            int homePosStatement = -1;
                                            // This look-ahead counts from the block's start line
                                            // i, not from the move line j, so it checks the first
                                            // lines of the block.
                                            if (i + 1 < cntValue && inputList[i + 1].StatementType == StatementType.IDefPointsToolObjects) homePosStatement = 1;
                                            else if (i + 2 < cntValue && inputList[i + 2].StatementType == StatementType.IDefPointsToolObjects) homePosStatement = 2;

                                            if (homePosStatement > 0)
                                            {
                                                var tmpHome = inputList[i + homePosStatement].Instruction;
                                                if (tmpHome.Contains("#HERE"))
                                                {
                                                    var splitHome = tmpHome.Split(' ');
                                                    if (splitHome.Count() > 2)
                                                    {
                                                        string pointName = splitHome[1];
                                                        if (PointList.Any(x => x.PointName == pointName))
                                                        {
                                                            line.Points.Add(PointList.FirstOrDefault(x => x.PointName == pointName));
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (tmpMovementLine.StartsWith("JMOVE"))
                                {
                                    line.StatementType = StatementType.IJointMotionStatement;
                                    // save the point name in the new statement
                                    speedAccuracyPoint = inputList[j].Points.First();
                                    var splitMove = tmpMovementLine.Split(' ');
                                    if (splitMove.Count() == 2)
                                    {
                                        if (!line.Points.Any(x => x.PointName == splitMove[1]))
                                        {
                                            int homePosStatement = -1;
                                            if (i + 1 < cntValue && inputList[i + 1].StatementType == StatementType.IDefPointsToolObjects) homePosStatement = 1;
                                            else if (i + 2 < cntValue && inputList[i + 2].StatementType == StatementType.IDefPointsToolObjects) homePosStatement = 2;

                                            if (homePosStatement > 0)
                                            {
                                                var tmpHome = inputList[i + homePosStatement].Instruction;
                                                if (tmpHome.Contains("#HERE"))
                                                {
                                                    var splitHome = tmpHome.Split(' ');
                                                    if (splitHome.Count() > 2)
                                                    {
                                                        string pointName = splitHome[1];
                                                        if (PointList.Any(x => x.PointName == pointName))
                                                        {
                                                            line.Points.Add(PointList.FirstOrDefault(x => x.PointName == pointName));
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            //change speedOverride and accuracyOverride in a copy of speedAccuracyPoint and add to statement
                            // The copy keeps ACC and VEL off the Point object that PointList and
                            // other statements hold, so they apply to this motion only.
                            Point targetPoint = speedAccuracyPoint;
                            speedAccuracyPoint = new Point { PointName = targetPoint.PointName, Joints = targetPoint.Joints, IsTool = targetPoint.IsTool,
                                X = targetPoint.X, Y = targetPoint.Y, Z = targetPoint.Z, O = targetPoint.O, A = targetPoint.A, Tk = targetPoint.Tk,
                                E1 = targetPoint.E1, E2 = targetPoint.E2, E3 = targetPoint.E3, E4 = targetPoint.E4, E5 = targetPoint.E5, E6 = targetPoint.E6,
                                VEL = targetPoint.VEL, ACC = targetPoint.ACC };
                            if (accuracyOverride != -1)
                            {
                                speedAccuracyPoint.ACC = accuracyOverride;
                            }
                            if (speedOverride != -1)
                            {
                                speedAccuracyPoint.VEL = speedOverride;
                            }

                            // A #HERE definition point attached above stays ahead of this copy in
                            // Points, and SetMotionStatements uses the first entry as the target.
                            line.Points.Add(speedAccuracyPoint);
                            if (ToolIsActive)
                            {
                                line.HasTool = true;
                                if (PointList.Any(x => x.PointName == ActiveTool))
                                {
                                    line.Points.Add(PointList.FirstOrDefault(x => x.PointName == ActiveTool));
                                }
                                line.ActiveTool = ActiveTool;
                            }
                            returnList.Add(line);
                            // The loop increment then moves past the move line, so the lines of
                            // the block are not visited again.
                            i = endOfMovementStatement;
                        }
                        else
                        {
                            // The walk goes on after an error. Interpret reads ErrorMessage only
                            // once the walk ends, and a later error overwrites an earlier one.
                            RobotProgramData.ErrorMessage = Labels.ErrorDuringInterpretation + Labels.ErrorNoEndForMotion;
                        }
                        break;
                    // Drops the first six characters of the text before the first ';'. Each
                    // remaining comma-separated port then becomes its own output statement, and a
                    // leading '-' means off. Example: a remaining '1,-2' gives port 1 with Value
                    // 'true' and port 2 with Value 'false'. These are new objects, so they carry
                    // no FolderPath, RoutineName or Instruction. A token that is not an integer
                    // makes int.Parse throw, and Substring throws when the text before ';' is
                    // shorter than six characters.
                    case StatementType.ISetDigitalOutputStatement:
                        string instruction = inputList[i].Instruction.Trim();
                        var splitInstruction = instruction.Split(';');
                        var splitPorts = splitInstruction[0].Substring(6).Trim().Split(',');
                        splitPorts = splitPorts.Where(x => !string.IsNullOrEmpty(x)).ToArray();
                        if (splitPorts.Count() > 0)
                        {
                            foreach (var sp in splitPorts)
                            {
                                Statement tmpOutputStatement = new Statement();
                                tmpOutputStatement.StatementType = StatementType.ISetDigitalOutputStatement;
                                string stateOfPort = "true";
                                int port = 0;
                                if (sp.Trim().StartsWith("-"))
                                {
                                    stateOfPort = "false";
                                    port = int.Parse(sp.Trim().Substring(1));
                                }
                                else
                                {
                                    port = int.Parse(sp.Trim());
                                }
                                tmpOutputStatement.Value = stateOfPort;
                                tmpOutputStatement.Port = port;

                                returnList.Add(tmpOutputStatement);
                            }
                        }
                        else
                        {
                            RobotProgramData.ErrorMessage = Labels.ErrorDuringInterpretation + Labels.ErrorCreatingSetDigitalOutput;
                        }
                        break;
                    // The routine name is the second space-separated token, and with none the name
                    // 'subRoutine' is looked up. The definition is searched in InputStatements,
                    // which holds the lines of every file, not in the list being walked. A call
                    // inside a subroutine body therefore still finds routines defined in any file.
                    case StatementType.ICallStatement:
                        var splitCallLine = inputList[i].Instruction.Trim().Split(' ');
                        string nameOfSubRoutine = "subRoutine";
                        if (splitCallLine.Count() > 1)
                        {
                            nameOfSubRoutine = splitCallLine[1].Trim();
                        }

                        int startOfSubRoutineDef = GetStartOfSubRoutineDefinition(nameOfSubRoutine);
                        if (startOfSubRoutineDef == -1)
                        {
                            // if there is no subroutine definition: keep line (which is a call) as is
                            line.Instruction = inputList[i].Instruction;
                            // Without a definition the call is kept as a plain statement with its
                            // original text and no inner statements.
                            line.StatementType = StatementType.IStatement;
                            returnList.Add(line);
                        }
                        else
                        {
                            // The body is made of the lines strictly between the header and the
                            // first END statement after it, combined again with the routine's name
                            // as RoutineName. Each CALL expands the body anew, so two calls to one
                            // routine give two sets of inner statements, and calls inside the body
                            // are expanded in turn.
                            int endOfSubRoutineDef = GetEndOfSubRoutineDefinition(startOfSubRoutineDef);

                            if (endOfSubRoutineDef > 0)
                            {
                                line.Instruction = nameOfSubRoutine;
                                line.StatementType = StatementType.ICallStatement;

                                List<Statement> lines = new List<Statement>();
                                for (int j = startOfSubRoutineDef + 1; j < endOfSubRoutineDef; j++)
                                {
                                    lines.Add(InputStatements[j]);
                                }

                                List<Statement> returnStatements = CreateCombinedStatements(lines, nameOfSubRoutine).ToList();

                                foreach (var item in returnStatements)
                                {
                                    line.InnerStatements.Add(item);
                                }
                                returnList.Add(line);

                            }
                            else
                            {
                                RobotProgramData.ErrorMessage = Labels.ErrorDuringInterpretation + Labels.ErrorNoEndForSubRoutine;
                            }
                        }
                        break;
                    // A subroutine definition met during the walk is skipped up to its END,
                    // because its body reaches the output only through a CALL.
                    // GetEndOfSubRoutineDefinition indexes InputStatements while i indexes
                    // inputList. The two agree when inputList holds the same sequence as
                    // InputStatements, as in the top-level call from Interpret.
                    case StatementType.ISubRoutineStatement:
                        endOfProgramsDefined = GetEndOfSubRoutineDefinition(i);
                        if (endOfProgramsDefined > 0)
                        {
                            i = endOfProgramsDefined;
                        }
                        else
                        {
                            RobotProgramData.ErrorMessage = Labels.ErrorDuringInterpretation + Labels.ErrorNoEndForSubRoutine;
                        }
                        break;
                    // END statements close routines, and routine bounds are already resolved by
                    // index, so they are dropped here. The END markers of IF and WHILE blocks have
                    // their own type and are kept below.
                    case StatementType.IEndStatement:
                        break;
                    // Kept as a bare marker with no text, because AssignIfStatements and
                    // AssignWhileStatements find block ends by this type alone.
                    case StatementType.IEndWhileIf:
                        line.StatementType = StatementType.IEndWhileIf;
                        returnList.Add(line);
                        break;
                    // The tool name is the text before the first ':' without its first four
                    // characters. The data after the first '=', up to any ';', is split at '[' and
                    // ']' and needs at least six parts: part 3 holds x,y,z and part 5 holds the
                    // quaternion. Example: '[1,[[10,0,200],[0,0,0,1]]]' splits so that part 3 is
                    // '10,0,200' and part 5 is '0,0,0,1'. If the data does not split that way, the
                    // tool point keeps only its name.
                    case StatementType.ISetToolStatement:
                        line.StatementType = StatementType.ISetToolStatement;
                        string toolLine = inputList[i].Instruction.Trim();
                        var tmpSplit = toolLine.Split(':');
                        var toolName = tmpSplit[0].Trim().Substring(4);
                        Point toolPoint = new Point();
                        toolPoint.PointName = toolName;

                        tmpSplit = toolLine.Split('=', ';');
                        if (tmpSplit.Count() > 1)
                        {
                            var onlyStruct = tmpSplit[1].Split('[', ']');
                            // normalerweise malist keine struktur im setTool
                            if (onlyStruct.Count() > 5)
                            {
                                var tStruct = onlyStruct[3];
                                tmpSplit = tStruct.Split(',');
                                if (tmpSplit.Count() > 2)
                                {
                                    toolPoint.X = double.Parse(tmpSplit[0], CultureInfo.InvariantCulture);
                                    toolPoint.Y = double.Parse(tmpSplit[1], CultureInfo.InvariantCulture);
                                    toolPoint.Z = double.Parse(tmpSplit[2], CultureInfo.InvariantCulture);
                                }

                                var qStruct = onlyStruct[5];
                                onlyStruct = qStruct.Split(',');
                                if (onlyStruct.Count() > 3)
                                {
                                    //sind in Lage: x,y,z,w
                                    toolPoint.Qx = double.Parse(onlyStruct[0], CultureInfo.InvariantCulture);
                                    toolPoint.Qy = double.Parse(onlyStruct[1], CultureInfo.InvariantCulture);
                                    toolPoint.Qz = double.Parse(onlyStruct[2], CultureInfo.InvariantCulture);
                                    toolPoint.Qw = double.Parse(onlyStruct[3], CultureInfo.InvariantCulture);
                                }
                            }
                        }
                        line.Points.Add(toolPoint);
                        returnList.Add(line);
                        break;
                    // Parsed like the tool case, with the same part positions. Unlike the tool
                    // case, the original instruction is kept. The resulting point is what
                    // SetBaseStatement later reads.
                    case StatementType.ISetBaseStatement:
                        line.StatementType = StatementType.ISetBaseStatement;
                        line.Instruction = inputList[i].Instruction;

                        string baseLine = inputList[i].Instruction.Trim();
                        var tmpBaseSplit = baseLine.Split(':');
                        var baseName = tmpBaseSplit[0].Trim().Substring(4);
                        Point basePoint = new Point();
                        basePoint.PointName = baseName;

                        tmpBaseSplit = baseLine.Split('=', ';');
                        if (tmpBaseSplit.Count() > 1)
                        {
                            var onlyStructBase = tmpBaseSplit[1].Split('[', ']');
                            if (onlyStructBase.Count() > 5)
                            {
                                // Position
                                var tStructBase = onlyStructBase[3];
                                tmpBaseSplit = tStructBase.Split(',');
                                if (tmpBaseSplit.Count() > 2)
                                {
                                    basePoint.X = double.Parse(tmpBaseSplit[0], CultureInfo.InvariantCulture);
                                    basePoint.Y = double.Parse(tmpBaseSplit[1], CultureInfo.InvariantCulture);
                                    basePoint.Z = double.Parse(tmpBaseSplit[2], CultureInfo.InvariantCulture);
                                }
                                // Orientation
                                var qStructBase = onlyStructBase[5];
                                onlyStructBase = qStructBase.Split(',');
                                if (onlyStructBase.Count() > 3)
                                {
                                    // x, y, z, w
                                    basePoint.Qx = double.Parse(onlyStructBase[0], CultureInfo.InvariantCulture);
                                    basePoint.Qy = double.Parse(onlyStructBase[1], CultureInfo.InvariantCulture);
                                    basePoint.Qz = double.Parse(onlyStructBase[2], CultureInfo.InvariantCulture);
                                    basePoint.Qw = double.Parse(onlyStructBase[3], CultureInfo.InvariantCulture);
                                }
                            }
                        }
                        line.Points.Add(basePoint);
                        returnList.Add(line);
                        break;
                    case StatementType.IReturnStatement:
                        line.StatementType = StatementType.IReturnStatement;
                        returnList.Add(line);
                        break;
                    // The wait time is the second space-separated token, kept as text. With no
                    // second token, Instruction stays unset.
                    case StatementType.IDelayStatement:
                        line.StatementType = StatementType.IDelayStatement;
                        var tmpDelaySplit = inputList[i].Instruction.Split(' ');
                        if (tmpDelaySplit.Count() > 1)
                        {
                            string timeToWait = tmpDelaySplit[1].Trim();
                            line.Instruction = timeToWait;
                        }
                        returnList.Add(line);
                        break;
                    case StatementType.IWaitDigitalInputStatement:
                        string waitInstruction = inputList[i].Instruction.Trim();
                        var splitWait = waitInstruction.Split(';')[0];
                        // Substring(5) drops the first five characters. A token starting with '-'
                        // means "false". An empty token makes int.Parse throw.
                        var splitWaitPorts = splitWait.Substring(5).Trim();

                        var splitWaitPortsList = splitWaitPorts.Split(',');
                        foreach (var sp in splitWaitPortsList)
                        {
                            Statement tmpWaitStatement = new Statement();
                            tmpWaitStatement.StatementType = StatementType.IWaitDigitalInputStatement;
                            string stateOfPort = "true";
                            int port = 0;
                            if (sp.Trim().StartsWith("-"))
                            {
                                stateOfPort = "false";
                                port = int.Parse(sp.Trim().Substring(1));
                            }
                            else
                            {
                                port = int.Parse(sp);
                            }
                            tmpWaitStatement.Value = stateOfPort;
                            tmpWaitStatement.Port = port;

                            returnList.Add(tmpWaitStatement);
                        }
                        break;

                    case StatementType.IHaltStatement:
                        line.StatementType = StatementType.IHaltStatement;
                        returnList.Add(line);
                        break;
                    case StatementType.IBreakStatement:
                        line.StatementType = StatementType.IBreakStatement;
                        returnList.Add(line);
                        break;
                    // The comment text is what lies between the first ';' and any second one. A
                    // line without ';' leaves Instruction unset.
                    case StatementType.ICommentStatement:
                        line.StatementType = StatementType.ICommentStatement;
                        var tempComment = inputList[i].Instruction;
                        var splitComment = tempComment.Split(';');
                        if (splitComment.Count() > 1)
                        {
                            var commentObject = splitComment[1].Trim();
                            line.Instruction = commentObject;
                        }
                        returnList.Add(line);
                        break;
                    // Splitting at ':' and '=' must give at least three parts, which an assignment
                    // written with ':=' does. The target is the first part without its first
                    // character, and the value is the third part up to any ';'. Example: 'Xcount
                    // := 5' splits into 'Xcount ', '' and ' 5', which gives Target 'count' and
                    // Value '5'. A line with fewer parts produces no statement at all.
                    case StatementType.ISetPropertyStatement:
                        line.StatementType = StatementType.ISetPropertyStatement;
                        var lineToSplit = inputList[i].Instruction;
                        var split = lineToSplit.Split(':', '=');
                        if (split.Count() > 2)
                        {
                            string target = split[0].Substring(1).Trim();
                            // The trim happens before the ';' split, so '5 ;note' yields the value
                            // '5 ' with its trailing space.
                            string value = split[2].Trim().Split(';')[0];
                            line.Target = target;
                            line.Value = value;

                            // TypeOfValue follows the value text: "int", "double", "bool" or "string".
                            line.TypeOfValue = PropertyToInputType.GetVariableType(value);

                            // Only the first assignment of a name creates a Variable, and it keeps
                            // that first value. IsMain is true only for lines from the main file
                            // that lie outside any expanded subroutine. A routine defined in the
                            // main file still gives its RoutineName and IsMain false.
                            bool isAlreadyInList = VariableList.Where(x => x.Name == line.Target).Any();
                            if (!isAlreadyInList)
                            {
                                Variable variable = new Variable();
                                variable.Name = line.Target;
                                variable.Value = line.Value;
                                variable.FolderPath = line.FolderPath;
                                //if folderpath is mainfolderpath, and it is not in any subroutine -> mainRoutine
                                if (line.FolderPath == MainFilePath && string.IsNullOrEmpty(line.RoutineName))
                                {
                                    variable.IsMain = true;
                                }
                                else
                                {
                                    variable.IsMain = false;
                                    variable.RoutineName = line.RoutineName;
                                }
                                VariableList.Add(variable);
                            }

                            returnList.Add(line);
                        }
                        break;
                    // The printed text is what lies between the first and second double quotes, so
                    // 'PRINT "done"' gives 'done'. A line without a quote leaves Instruction
                    // unset.
                    case StatementType.IPrintStatement:
                        line.StatementType = StatementType.IPrintStatement;
                        var tmpInstruction = inputList[i].Instruction;
                        var tmpSplittedInstruction = tmpInstruction.Split('"');
                        if (tmpSplittedInstruction.Count() > 1)
                        {
                            string print = tmpSplittedInstruction[1];
                            line.Instruction = print;
                        }
                        returnList.Add(line);
                        break;
                    case StatementType.IProgDef:
                        // Only the first header names the main routine. Substring(9) drops
                        // ".PROGRAM " (eight characters plus the space), and the text from '(' on
                        // is cut off.
                        if (!programDefStarted)
                        {
                            //read out the main program name (.PROGRAM main( ) -> main
                            this.RobotProgramData.MainRoutine.Header = inputList[i].Instruction.Substring(9).Split('(')[0].Trim();
                            programDefStarted = true;
                        }
                        else
                        {
                            // A second header ends the walk: i becomes the last index and the loop
                            // increment exits. Lines after it are reached only through CALL
                            // lookups. programDefStarted is local, so each recursive call starts
                            // fresh.
                            i = inputList.Count() - 1;
                        }
                        break;
                    // The point name is the second space-separated token. A line containing TRANS
                    // or JOINTS defines or marks a point and is kept as a comment with its text. A
                    // line with #HERE but neither keyword is kept as a comment without text. Any
                    // other line of this type yields nothing.
                    case StatementType.IDefPointsToolObjects:
                        var tmpDefHome = inputList[i].Instruction;
                        var splitDefHome = tmpDefHome.Split(' ');
                        string defPointName = "";
                        if (splitDefHome.Count() > 1) defPointName = splitDefHome[1];

                        // wie hiess der gemeinte punkt? hiess er anders im move to statement?
                        if (tmpDefHome.Contains("TRANS") || tmpDefHome.Contains("JOINTS")) // kommt danach ein move to, dann so umschreiben, dass der movepunkt mit dem "namen" benutzt werden kann
                        {
                            if (!PointList.Any(x => x.PointName == defPointName))
                            {
                                //fals es den punkt noch nicht gibt -> anlegen
                                bool isJoint = false;
                                Point tmpPoint = new Point();
                                if (tmpDefHome.Contains("JOINTS")) isJoint = true;
                                if (isJoint)
                                {
                                    var splitDef = tmpDefHome.Split(' ');
                                    tmpPoint.PointName = defPointName;
                                    if (splitDef.Count() > 6)
                                    {
                                        tmpPoint.E1 = double.Parse(splitDef[1], CultureInfo.InvariantCulture);
                                        tmpPoint.E2 = double.Parse(splitDef[2], CultureInfo.InvariantCulture);
                                        tmpPoint.E3 = double.Parse(splitDef[3], CultureInfo.InvariantCulture);
                                        tmpPoint.E4 = double.Parse(splitDef[4], CultureInfo.InvariantCulture);
                                        tmpPoint.E5 = double.Parse(splitDef[5], CultureInfo.InvariantCulture);
                                        tmpPoint.E6 = double.Parse(splitDef[6], CultureInfo.InvariantCulture);
                                    }
                                    tmpPoint.Joints = true;
                                    tmpPoint.IsTool = true;
                                }
                                else
                                {
                                    // A pose definition takes its six comma-separated values from
                                    // the text inside the first pair of parentheses. Example:
                                    // '(100,0,50,0,90,0)' gives X 100, Y 0, Z 50, O 0, A 90 and Tk
                                    // 0. With fewer values the point keeps only its name, and
                                    // either way it is marked IsTool.
                                    var splitPosition = tmpDefHome.Split('(', ')');
                                    if (splitPosition.Count() > 1)
                                    {

                                        var valuesOfPosition = splitPosition[1].Split(',');
                                        tmpPoint.PointName = defPointName;
                                        if (valuesOfPosition.Count() > 5)
                                        {
                                            tmpPoint.X = double.Parse(valuesOfPosition[0], CultureInfo.InvariantCulture);
                                            tmpPoint.Y = double.Parse(valuesOfPosition[1], CultureInfo.InvariantCulture);
                                            tmpPoint.Z = double.Parse(valuesOfPosition[2], CultureInfo.InvariantCulture);
                                            tmpPoint.O = double.Parse(valuesOfPosition[3], CultureInfo.InvariantCulture);
                                            tmpPoint.A = double.Parse(valuesOfPosition[4], CultureInfo.InvariantCulture);
                                            tmpPoint.Tk = double.Parse(valuesOfPosition[5], CultureInfo.InvariantCulture);
                                        }
                                    }
                                    tmpPoint.IsTool = true;
                                }
                                PointList.Add(tmpPoint);

                                //there are new points and statements:
                                RobotProgramData.FillPoints(PointList);
                                // After a new point is added, the points are pushed to
                                // RobotProgramData again and matched against InputStatements once
                                // more, so motion lines emitted later receive the point too.
                                AssignPointsToStatements();
                            }
                            else
                            {
                                //falls der punkt schon im array irgendwo vorkommt isTool = true sezten
                                Point tmpPoint = PointList.FirstOrDefault(x => x.PointName == defPointName);
                                // IsTool is set on the PointList object, so every statement that
                                // holds that point sees the flag. SetMotionStatements treats the
                                // first IsTool point of a motion as its tool.
                                tmpPoint.IsTool = true;
                            }

                            line.StatementType = StatementType.ICommentStatement;
                            line.Instruction = tmpDefHome;
                            returnList.Add(line);
                        }

                        else if (tmpDefHome.Contains("#HERE"))
                        {
                            // no need to do any sort of thing -> keep as comment
                            line.StatementType = StatementType.ICommentStatement;
                            returnList.Add(line);
                        }

                        break;
                    // Only a line of exactly two space-separated tokens changes the active tool.
                    // The name is matched later against PointList and the controller's tools. Any
                    // other shape leaves the current tool as it was, and the line is kept as a
                    // comment either way.
                    case StatementType.IToolActivate:
                        //check if name is of an existing tool
                        var tmpToolLine = inputList[i].Instruction;
                        var splitToolLine = tmpToolLine.Split(' ');
                        if (splitToolLine.Count() == 2)
                        {
                            if (splitToolLine[1] == "NULL")
                            {
                                ActiveTool = string.Empty;
                                ToolIsActive = false;
                            }
                            else
                            {
                                ActiveTool = splitToolLine[1];
                                ToolIsActive = true;
                            }
                        }

                        //there is no allocation for statement in the wanted class
                        line.StatementType = StatementType.ICommentStatement;
                        line.Instruction = tmpToolLine;
                        returnList.Add(line);
                        break;
                    // Becomes a joint motion without points. SetMotionStatements gives such a
                    // statement, flagged IsHomePoint, the controller's current tool center point.
                    case StatementType.IHomeStatement:
                        //safe home position, using the name from the variables
                        line.StatementType = StatementType.IJointMotionStatement;
                        line.IsHomePoint = true;
                        returnList.Add(line);
                        break;
                    case StatementType.IStartPosDef:
                        //this is a comment in the predefined programs from Kawa and not used in this script
                        break;
                    // The input Statement object itself is passed on, not a new one, so it keeps
                    // its own FolderPath, Points and RoutineName. IF, ELSE and WHILE lines take
                    // this path.
                    default:
                        //line not recognized -> take as is = statement
                        returnList.Add(inputList[i]);
                        break;
                }
            }
            return returnList;
        }

        /// <summary>
        /// Builds '.PROGRAM name()' and returns the index of the first statement in InputStatements
        /// whose text starts with it, ignoring case, or -1. Example: 'pick' matches '.PROGRAM
        /// pick() ;grab' but not '.PROGRAM picker()' or a header with parameters. If two files
        /// define the same routine, the one earlier in InputStatements wins.
        /// </summary>
        public int GetStartOfSubRoutineDefinition(string name)
        {
            int returnValue = -1;
            //create the name of the program
            string currentName = ".PROGRAM " + name + "()";

            //get the startpoint of the subroutine
            int tmpStart = InputStatements.FindIndex(x => x.Instruction.ToLower().StartsWith(currentName.ToLower()));

            if (tmpStart > -1) returnValue = tmpStart;

            return returnValue;
        }

        /// <summary>
        /// Returns the index of the first IEndStatement after start in InputStatements, or -1. END
        /// markers of IF and WHILE have a different type and do not stop the search. The result is
        /// at least start + 1, so callers test for &gt; 0.
        /// </summary>
        public int GetEndOfSubRoutineDefinition(int start)
        {
            int returnValue = -1;

            for (int i = start + 1; i < InputStatements.Count; i++)
            {
                if (InputStatements[i].StatementType == StatementType.IEndStatement)
                {
                    returnValue = i;
                    break;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Returns the index of the first later line whose text starts with JMOVE or LMOVE,
        /// compared case-sensitively, or -1. The start line itself is not checked, so a block needs
        /// at least one line after its start.
        /// </summary>
        private int GetEndOfMotionStatement(List<Statement> lines, int start)
        {
            int returnValue = -1;
            for (int i = start + 1; i < lines.Count(); i++)
            {
                if (lines[i].Instruction.StartsWith("JMOVE") || lines[i].Instruction.StartsWith("LMOVE"))
                {
                    returnValue = i;
                    break;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Writes the first point of a base statement into a Create3D set-base item. The position
        /// comes from X, Y and Z, and the orientation from the quaternion Qx, Qy, Qz and Qw that
        /// the ISetBaseStatement case parsed. The base frame is looked up as 'Base' plus the point
        /// name, and an empty name becomes 'Base0', which skips the lookup. Example: point name 1
        /// looks for a controller base named Base1 and assigns it if present. Position is set in
        /// every case once a point exists.
        /// </summary>
        public void SetBaseStatement(Statement statement, VisualComponents.Create3D.IStatement item, VisualComponents.Create3D.IRobot SelectedRobot, Dictionary<string, string> ToolAndBasesName, List<string> BasesInUse)
        {
            // there is only one point in the list
            // name of the base is the namevalue of the statement
            if (!statement.Points.Any())
            {
                return;
            }
            Point point = statement.Points.First();
            VisualComponents.Create3D.Matrix baseMatrix = new VisualComponents.Create3D.Matrix();
            baseMatrix.Px = point.X;
            baseMatrix.Py = point.Y;
            baseMatrix.Pz = point.Z;
            baseMatrix.SetQuaternion(new VisualComponents.Create3D.Vector3
            {
                X = point.Qx,
                Y = point.Qy,
                Z = point.Qz,
                W = point.Qw
            });
            string pointname = point.PointName;
            if (string.IsNullOrEmpty(pointname))
            {
                pointname = "0";
            }
            string baseName = "Base" + pointname;
            if (!string.Equals(baseName, "Base0"))
            {
                if (SelectedRobot.RobotController.Bases.Any(x => x.Name == baseName))
                {
                    var baseFrame = SelectedRobot.RobotController.Bases?.Where(x => x.Name == baseName).First();
                    ((VisualComponents.Create3D.ISetBaseStatement)item).Base = baseFrame;
                }
            }
            ((VisualComponents.Create3D.ISetBaseStatement)item).Position = baseMatrix;
        }

        /// <summary>
        /// Fills position 0 of a joint or linear motion item from the statement's first point, then
        /// sets its tool. A joint point is applied by moving the controller to the six axis values
        /// and reading its tool center point back, which leaves the controller in that pose. A pose
        /// point is built from X, Y, Z and three rotations. Any type other than
        /// IJointMotionStatement is treated as linear. A statement with no points sets only a home
        /// position, and otherwise nothing changes.
        /// </summary>
        public void SetMotionStatements(Statement statement, VisualComponents.Create3D.IStatement item, VisualComponents.Create3D.IRobot SelectedRobot, Dictionary<string, string> ToolAndBasesName, List<string> BasesInUse, List<string> ToolsInUse)
        {
            if (!statement.Points.Any())
            {
                // A home statement has no points, so it takes the controller's current tool center
                // point. The translation and the A, N and O axis vectors are copied.
                if (statement.IsHomePoint) // set robot to 0/Home position
                {
                    VisualComponents.Create3D.Matrix tmpMatrix = SelectedRobot.RobotController.ToolCenterPoint;

                    VisualComponents.Create3D.Matrix pointMatrix = new VisualComponents.Create3D.Matrix();
                    pointMatrix.Px = tmpMatrix.Px;
                    pointMatrix.Py = tmpMatrix.Py;
                    pointMatrix.Pz = tmpMatrix.Pz;
                    pointMatrix.Ax = tmpMatrix.Ax;
                    pointMatrix.Ay = tmpMatrix.Ay;
                    pointMatrix.Az = tmpMatrix.Az;
                    pointMatrix.Nx = tmpMatrix.Nx;
                    pointMatrix.Ny = tmpMatrix.Ny;
                    pointMatrix.Nz = tmpMatrix.Nz;
                    pointMatrix.Ox = tmpMatrix.Ox;
                    pointMatrix.Oy = tmpMatrix.Oy;
                    pointMatrix.Oz = tmpMatrix.Oz;

                    if (statement.StatementType == StatementType.IJointMotionStatement)
                        ((VisualComponents.Create3D.IJointMotionStatement)item).Positions[0].TransformationInReference = pointMatrix;
                    else
                        ((VisualComponents.Create3D.ILinearMotionStatement)item).Positions[0].TransformationInReference = pointMatrix;
                }
                return;
            }
            // im Instruction befindet sich Punktname
            if (statement.StatementType == StatementType.IJointMotionStatement)
            {
                Point point = statement.Points.First();
                if (point.Joints)
                {
                    // set robot to joints
                    double[] p = { point.E1, point.E2, point.E3, point.E4, point.E5, point.E6 };
                    SelectedRobot.RobotController.SetJointValues(p);

                    VisualComponents.Create3D.Matrix tmpMatrix = SelectedRobot.RobotController.ToolCenterPoint;

                    VisualComponents.Create3D.Matrix pointMatrix = new VisualComponents.Create3D.Matrix();
                    pointMatrix.Px = tmpMatrix.Px;
                    pointMatrix.Py = tmpMatrix.Py;
                    pointMatrix.Pz = tmpMatrix.Pz;
                    pointMatrix.Ax = tmpMatrix.Ax;
                    pointMatrix.Ay = tmpMatrix.Ay;
                    pointMatrix.Az = tmpMatrix.Az;
                    pointMatrix.Nx = tmpMatrix.Nx;
                    pointMatrix.Ny = tmpMatrix.Ny;
                    pointMatrix.Nz = tmpMatrix.Nz;
                    pointMatrix.Ox = tmpMatrix.Ox;
                    pointMatrix.Oy = tmpMatrix.Oy;
                    pointMatrix.Oz = tmpMatrix.Oz;
                    ((VisualComponents.Create3D.IJointMotionStatement)item).Positions[0].TransformationInReference = pointMatrix;
                }
                else
                {
                    VisualComponents.Create3D.Matrix pointMatrix = new VisualComponents.Create3D.Matrix();
                    pointMatrix.Px = point.X;
                    pointMatrix.Py = point.Y;
                    pointMatrix.Pz = point.Z;
                    // Pose angles O, A and Tk are Z-Y-Z Euler angles: about Z, then the new Y,
                    // then the new Z.
                    pointMatrix.RotateAroundZ(point.O);
                    pointMatrix.RotateAroundY(point.A);
                    pointMatrix.RotateAroundZ(point.Tk);
                    ((VisualComponents.Create3D.IJointMotionStatement)item).Positions[0].TransformationInReference = pointMatrix;
                }
                // The tool is the first IsTool point among the statement's points, used only if
                // the controller has a tool of that name. Its transform comes from the point, and
                // a joint point again moves the controller and reads the tool center point back.
                // Without any IsTool point, only the tool named by ActiveTool is assigned, and its
                // transform is left unchanged.
                if (statement.HasTool)
                {
                    if (statement.Points.Any(x => x.IsTool))
                    {
                        Point toolPoint = statement.Points.FirstOrDefault(x => x.IsTool);
                        if (SelectedRobot.RobotController.Tools.Any(x => x.Name == toolPoint.PointName))
                        {
                            ((VisualComponents.Create3D.IJointMotionStatement)item).Tool = SelectedRobot.RobotController.Tools.FirstOrDefault(x => x.Name == toolPoint.PointName);
                            ((VisualComponents.Create3D.IJointMotionStatement)item).Tool.Name = toolPoint.PointName;
                            //check if tool definition is with pose or with joints
                            if (toolPoint.Joints)
                            {
                                // set robot to joints
                                double[] p = { toolPoint.E1, toolPoint.E2, toolPoint.E3, toolPoint.E4, toolPoint.E5, toolPoint.E6 };
                                SelectedRobot.RobotController.SetJointValues(p);

                                VisualComponents.Create3D.Matrix tmpMatrix = SelectedRobot.RobotController.ToolCenterPoint;

                                VisualComponents.Create3D.Matrix pointMatrix = new VisualComponents.Create3D.Matrix();
                                pointMatrix.Px = tmpMatrix.Px;
                                pointMatrix.Py = tmpMatrix.Py;
                                pointMatrix.Pz = tmpMatrix.Pz;
                                pointMatrix.Ax = tmpMatrix.Ax;
                                pointMatrix.Ay = tmpMatrix.Ay;
                                pointMatrix.Az = tmpMatrix.Az;
                                pointMatrix.Nx = tmpMatrix.Nx;
                                pointMatrix.Ny = tmpMatrix.Ny;
                                pointMatrix.Nz = tmpMatrix.Nz;
                                pointMatrix.Ox = tmpMatrix.Ox;
                                pointMatrix.Oy = tmpMatrix.Oy;
                                pointMatrix.Oz = tmpMatrix.Oz;
                                ((VisualComponents.Create3D.IJointMotionStatement)item).Tool.TransformationInReference = pointMatrix;
                            }
                            else
                            {
                                VisualComponents.Create3D.Matrix toolPointMatrix = new VisualComponents.Create3D.Matrix();
                                toolPointMatrix.Px = toolPoint.X;
                                toolPointMatrix.Py = toolPoint.Y;
                                toolPointMatrix.Pz = toolPoint.Z;
                                toolPointMatrix.RotateAroundZ(toolPoint.O);
                                toolPointMatrix.RotateAroundY(toolPoint.A);
                                toolPointMatrix.RotateAroundZ(toolPoint.Tk);
                                ((VisualComponents.Create3D.IJointMotionStatement)item).Tool.TransformationInReference = toolPointMatrix;
                            }
                        }
                    }
                    else
                    {
                        if (SelectedRobot.RobotController.Tools.Any(x => x.Name == statement.ActiveTool))
                        {
                            ((VisualComponents.Create3D.IJointMotionStatement)item).Tool = SelectedRobot.RobotController.Tools.FirstOrDefault(x => x.Name == statement.ActiveTool);
                        }
                    }

                }
            }
            else
            {
                // Same target handling as the joint branch, written to the linear item.
                Point point = statement.Points.First();
                if (point.Joints)
                {
                    // set robot to joints
                    double[] p = { point.E1, point.E2, point.E3, point.E4, point.E5, point.E6 };
                    SelectedRobot.RobotController.SetJointValues(p);

                    VisualComponents.Create3D.Matrix tmpMatrix = SelectedRobot.RobotController.ToolCenterPoint;

                    VisualComponents.Create3D.Matrix pointMatrix = new VisualComponents.Create3D.Matrix();
                    pointMatrix.Px = tmpMatrix.Px;
                    pointMatrix.Py = tmpMatrix.Py;
                    pointMatrix.Pz = tmpMatrix.Pz;
                    pointMatrix.Ax = tmpMatrix.Ax;
                    pointMatrix.Ay = tmpMatrix.Ay;
                    pointMatrix.Az = tmpMatrix.Az;
                    pointMatrix.Nx = tmpMatrix.Nx;
                    pointMatrix.Ny = tmpMatrix.Ny;
                    pointMatrix.Nz = tmpMatrix.Nz;
                    pointMatrix.Ox = tmpMatrix.Ox;
                    pointMatrix.Oy = tmpMatrix.Oy;
                    pointMatrix.Oz = tmpMatrix.Oz;
                    ((VisualComponents.Create3D.ILinearMotionStatement)item).Positions[0].TransformationInReference = pointMatrix;
                }
                else
                {
                    VisualComponents.Create3D.Matrix pointMatrix = new VisualComponents.Create3D.Matrix();
                    pointMatrix.Px = point.X;
                    pointMatrix.Py = point.Y;
                    pointMatrix.Pz = point.Z;
                    pointMatrix.RotateAroundZ(point.O);
                    pointMatrix.RotateAroundY(point.A);
                    pointMatrix.RotateAroundZ(point.Tk);
                    ((VisualComponents.Create3D.ILinearMotionStatement)item).Positions[0].TransformationInReference = pointMatrix;
                }
                // Same tool handling as for joint motions, applied to the linear item.
                if (statement.HasTool)
                {
                    if (statement.Points.Any(x => x.IsTool))
                    {
                        Point toolPoint = statement.Points.FirstOrDefault(x => x.IsTool);
                        if (SelectedRobot.RobotController.Tools.Any(x => x.Name == toolPoint.PointName))
                        {
                            ((VisualComponents.Create3D.ILinearMotionStatement)item).Tool = SelectedRobot.RobotController.Tools.FirstOrDefault(x => x.Name == toolPoint.PointName);
                            ((VisualComponents.Create3D.ILinearMotionStatement)item).Tool.Name = toolPoint.PointName;
                            //check if tool definition is with pose or with joints
                            if (toolPoint.Joints)
                            {
                                // set robot to joints
                                double[] p = { toolPoint.E1, toolPoint.E2, toolPoint.E3, toolPoint.E4, toolPoint.E5, toolPoint.E6 };
                                SelectedRobot.RobotController.SetJointValues(p);

                                VisualComponents.Create3D.Matrix tmpMatrix = SelectedRobot.RobotController.ToolCenterPoint;

                                VisualComponents.Create3D.Matrix pointMatrix = new VisualComponents.Create3D.Matrix();
                                pointMatrix.Px = tmpMatrix.Px;
                                pointMatrix.Py = tmpMatrix.Py;
                                pointMatrix.Pz = tmpMatrix.Pz;
                                pointMatrix.Ax = tmpMatrix.Ax;
                                pointMatrix.Ay = tmpMatrix.Ay;
                                pointMatrix.Az = tmpMatrix.Az;
                                pointMatrix.Nx = tmpMatrix.Nx;
                                pointMatrix.Ny = tmpMatrix.Ny;
                                pointMatrix.Nz = tmpMatrix.Nz;
                                pointMatrix.Ox = tmpMatrix.Ox;
                                pointMatrix.Oy = tmpMatrix.Oy;
                                pointMatrix.Oz = tmpMatrix.Oz;
                                ((VisualComponents.Create3D.ILinearMotionStatement)item).Tool.TransformationInReference = pointMatrix;
                            }
                            else
                            {
                                VisualComponents.Create3D.Matrix toolPointMatrix = new VisualComponents.Create3D.Matrix();
                                toolPointMatrix.Px = toolPoint.X;
                                toolPointMatrix.Py = toolPoint.Y;
                                toolPointMatrix.Pz = toolPoint.Z;
                                toolPointMatrix.RotateAroundZ(toolPoint.O);
                                toolPointMatrix.RotateAroundY(toolPoint.A);
                                toolPointMatrix.RotateAroundZ(toolPoint.Tk);
                                ((VisualComponents.Create3D.ILinearMotionStatement)item).Tool.TransformationInReference = toolPointMatrix;
                            }
                        }
                    }
                    else
                    {
                        if (SelectedRobot.RobotController.Tools.Any(x => x.Name == statement.ActiveTool))
                        {
                            ((VisualComponents.Create3D.ILinearMotionStatement)item).Tool = SelectedRobot.RobotController.Tools.FirstOrDefault(x => x.Name == statement.ActiveTool);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works like SetBaseStatement, but for tools. The first point's position and quaternion
        /// become Position. The controller tool named 'Tool' plus the point name is assigned when
        /// present, and an empty name becomes Tool0, which skips the lookup.
        /// </summary>
        public void SetToolStatement(Statement statement, VisualComponents.Create3D.IStatement item, VisualComponents.Create3D.IRobot SelectedRobot, Dictionary<string, string> ToolAndBasesName, List<string> ToolsInUSe)
        {
            // there is only one point in the list
            // name of the tool is the namevalue of the statement
            if (!statement.Points.Any())
            {
                return;
            }
            Point point = statement.Points.First();
            VisualComponents.Create3D.Matrix toolMatrix = new VisualComponents.Create3D.Matrix();
            toolMatrix.Px = point.X;
            toolMatrix.Py = point.Y;
            toolMatrix.Pz = point.Z;
            toolMatrix.SetQuaternion(new VisualComponents.Create3D.Vector3
            {
                X = point.Qx,
                Y = point.Qy,
                Z = point.Qz,
                W = point.Qw
            });
            string pointname = point.PointName;
            if (string.IsNullOrEmpty(pointname))
            {
                pointname = "0";
            }
            string toolName = "Tool" + pointname;
            if (!string.Equals(toolName, "Tool0"))
            {
                if (SelectedRobot.RobotController.Tools.Any(x => x.Name == toolName))
                {
                    var tool = SelectedRobot.RobotController.Tools?.Where(x => x.Name == toolName).First();
                    ((VisualComponents.Create3D.ISetToolStatement)item).Tool = tool;
                }
            }
            ((VisualComponents.Create3D.ISetToolStatement)item).Position = toolMatrix;
        }

        /// <summary>
        /// An IF needs an END at its own depth; without an ELSE before it the Else branch is empty.
        /// If the END is missing, an error is recorded and the method returns what it has built so
        /// far. k jumps to the END, and the loop increment then passes it.
        /// </summary>
        public List<Statement> AssignIfStatements(List<Statement> statementsToSort)
        {
            List<Statement> returnList = new List<Statement>();
            for (int k = 0; k < statementsToSort.Count(); k++)
            {
                // Example: [IF, a, ELSE, b, END, c] gives ELSE at 2 and END at 4, so one IF
                // statement with Then [a] and Else [b] is added, k moves to 4, and c follows.
                if (statementsToSort[k].StatementType == StatementType.IIfStatement)
                {
                    // search for end if and else
                    int elseOfIfStatement = SearchForElseOrEndIf(statementsToSort, true, k);
                    int endIfOfIfStatement = SearchForElseOrEndIf(statementsToSort, false, k);
                    if (endIfOfIfStatement > 0)
                    {
                        if (elseOfIfStatement < 0) elseOfIfStatement = endIfOfIfStatement;
                        returnList.Add(AddIfStatementToList(statementsToSort, k, elseOfIfStatement, endIfOfIfStatement));
                        k = endIfOfIfStatement;
                    }
                    else
                    {
                        RobotProgramData.ErrorMessage = Labels.ErrorDuringInterpretation + Labels.ErrorNoElseOrEndForIf;
                        break;
                    }
                }
                else if (statementsToSort[k].StatementType == StatementType.ICallStatement)
                {
                    // Call bodies are folded in place: InnerStatements is replaced on the same
                    // call object, and that object also appears in CombinedStatements.
                    statementsToSort[k].InnerStatements = AssignIfStatements(statementsToSort[k].InnerStatements);
                    returnList.Add(statementsToSort[k]);
                }
                else
                {
                    returnList.Add(statementsToSort[k]);
                }

            }
            return returnList;
        }

        /// <summary>
        /// Then holds the lines strictly between the IF and the ELSE index, and Else holds those
        /// strictly between ELSE and END. Each range is folded again, so nested IFs become
        /// statements too. Clearing innerList between the two ranges does not touch ThenStatements,
        /// because AssignIfStatements returns a new list. The condition text comes from
        /// GetIfCondition.
        /// </summary>
        public Statement AddIfStatementToList(List<Statement> list, int startIndex, int elseIndex, int endIfIndex)
        {
            Statement statement = new Statement();
            statement.StatementType = StatementType.IIfStatement;
            statement.Instruction = GetIfCondition(list[startIndex].Instruction.Trim());

            List<Statement> innerList = new List<Statement>();
            for (int j = startIndex + 1; j < elseIndex; j++)
            {
                innerList.Add(list[j]);
            }
            statement.ThenStatements = AssignIfStatements(innerList);
            innerList.Clear();
            for (int j = elseIndex + 1; j < endIfIndex; j++)
            {
                innerList.Add(list[j]);
            }
            statement.ElseStatements = AssignIfStatements(innerList);
            return statement;
        }

        /// <summary>
        /// Runs on the result of the IF pass. A WHILE with its matching END becomes one statement
        /// whose InnerStatements holds the folded body, and the pass descends into IF branches and
        /// call bodies, replacing their lists on the same objects. Example: [WHILE, a, WHILE, b,
        /// END, END] gives one loop whose body holds a and an inner loop with body [b]. A missing
        /// END records an error and returns the statements built so far.
        /// </summary>
        public List<Statement> AssignWhileStatements(List<Statement> statements)
        {
            List<Statement> returnList = new List<Statement>();
            for (int k = 0; k < statements.Count(); k++)
            {
                if (statements[k].StatementType == StatementType.IWhileStatement)
                {
                    // search for end of while
                    int endOfWhileStatement = SearchForEndWhile(statements, k);
                    if (endOfWhileStatement > 0)
                    {
                        returnList.Add(AddWhileStatementToList(statements, k, endOfWhileStatement));
                        k = endOfWhileStatement;
                    }
                    else
                    {
                        RobotProgramData.ErrorMessage = Labels.ErrorDuringInterpretation + Labels.ErrorNoEndForWhile;
                        break;
                    }
                }
                else if (statements[k].StatementType == StatementType.IIfStatement)
                {
                    statements[k].ThenStatements = AssignWhileStatements(statements[k].ThenStatements);
                    statements[k].ElseStatements = AssignWhileStatements(statements[k].ElseStatements);
                    returnList.Add(statements[k]);
                }
                else if (statements[k].StatementType == StatementType.ICallStatement)
                {
                    statements[k].InnerStatements = AssignWhileStatements(statements[k].InnerStatements);
                    returnList.Add(statements[k]);
                }
                else
                {
                    returnList.Add(statements[k]);
                }
            }
            return returnList;
        }

        /// <summary>
        /// The body is made of the lines strictly between the WHILE and its END, folded again so
        /// that nested loops nest. As with IF, clearing innerList afterwards leaves the returned
        /// list intact.
        /// </summary>
        public Statement AddWhileStatementToList(List<Statement> list, int startIndex, int endWhileIndex)
        {
            Statement statement = new Statement();
            statement.Instruction = GetWhileCondition(list[startIndex].Instruction);
            statement.StatementType = StatementType.IWhileStatement;
            List<Statement> innerList = new List<Statement>();
            for (int j = startIndex + 1; j < endWhileIndex; j++)
            {
                innerList.Add(list[j]);
            }
            statement.InnerStatements = AssignWhileStatements(innerList);
            innerList.Clear();
            return statement;
        }

        /// <summary>
        /// Takes the text before the first ';', drops its first six and its last two characters,
        /// trims it, and rewrites logical words and &lt;&gt; as C#-style operators. Example: 'WHILE
        /// x &gt; 0 DO' becomes 'x &gt; 0', and 'a AND NOT b' becomes 'a &amp;&amp; ! b'. Each
        /// replacement needs a space on both sides, so a NOT at the very start of the condition
        /// stays as it is. A text shorter than eight characters makes Substring or Remove throw.
        /// </summary>
        public string GetWhileCondition(string line)
        {
            var lineParts = line.Trim().Split(';');
            string conditionWithKeyword = lineParts[0].Trim().Substring(6); // -> delete whilekeyword 
            // avoid then at the end
            string condition = conditionWithKeyword.Remove(conditionWithKeyword.Count() - 2).Trim();
            // convert some stuff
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
        /// Uses the same steps for IF: the first two characters are dropped and the rest is
        /// trimmed, then the last four characters are removed, whatever they are. Example: 'IF a ==
        /// 1 THEN ;check' gives 'a == 1'.
        /// </summary>
        public string GetIfCondition(string line)
        {
            var lineParts = line.Trim().Split(';');
            string conditionWithKeyword = lineParts[0].Trim().Substring(2).Trim(); // -> delete if keyword
            // avoid then at the end
            string condition = conditionWithKeyword.Remove(conditionWithKeyword.Count() - 4).Trim();
            // convert some stuff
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
        /// A nested WHILE raises the depth and each END lowers it; IFs are already folded with their
        /// END by the if pass. The first END met at depth 0 closes the loop. Returns -1 if there is none.
        /// </summary>
        public int SearchForEndWhile(List<Statement> listToSearch, int startIndex)
        {
            int nestedWhiles = 0;
            int endWhileIndex = -1;
            for (int i = startIndex + 1; i < listToSearch.Count; i++)
            {
                if (listToSearch[i].StatementType == StatementType.IEndWhileIf)
                {
                    // end-statement -> if no more endif to pass -> endWhile of statement found
                    if (nestedWhiles == 0)
                    {
                        endWhileIndex = i;
                        break;
                    }
                    else
                    {
                        nestedWhiles--;
                    }
                }
                else if (listToSearch[i].StatementType == StatementType.IWhileStatement)
                {
                    // inner while has a end
                    nestedWhiles++;
                }
            }

            return endWhileIndex;
        }

        /// <summary>
        /// Nested IF and WHILE raise the depth and END lowers it. An ELSE or END counts only at
        /// depth 0. Returns -1 if nothing is found; the ELSE search also stops at the IF's own END.
        /// </summary>
        public int SearchForElseOrEndIf(List<Statement> statementsToSort, bool Else, int startIndex)
        {
            int nestedBlocks = 0;
            int foundIndex = -1;
            // Example: in [IF, IF, x, END, ELSE, y, END] searched from 0, the inner IF raises the
            // depth to 1 and its END lowers it back to 0. The ELSE at 4 and the END at 6 are
            // therefore the ones found.
            if (Else)
            {
                //Searching for Else
                for (int i = startIndex + 1; i < statementsToSort.Count; i++)
                {
                    if (statementsToSort[i].StatementType == StatementType.IIfStatement || statementsToSort[i].StatementType == StatementType.IWhileStatement)
                    {
                        // inner if or while has a end for that it doesnt count as inner else
                        nestedBlocks++;
                    }
                    else if (statementsToSort[i].StatementType == StatementType.IEndWhileIf)
                    {
                        // the if's own end comes before any else: there is none
                        if (nestedBlocks == 0) break;
                        // end-statement for inner if which doesnt need to be accounted
                        nestedBlocks--;
                    }
                    else if (statementsToSort[i].StatementType == StatementType.IElseStatement)
                    {
                        if (nestedBlocks == 0)
                        {
                            foundIndex = i;
                            break;
                        }
                    }
                }
            }
            else
            {
                //Searching for endIf
                for (int i = startIndex + 1; i < statementsToSort.Count; i++)
                {
                    if (statementsToSort[i].StatementType == StatementType.IIfStatement || statementsToSort[i].StatementType == StatementType.IWhileStatement)
                    {
                        // inner if or while has a end for that it doesnt count as inner else
                        nestedBlocks++;
                    }
                    else if (statementsToSort[i].StatementType == StatementType.IEndWhileIf)
                    {
                        // end-statement for inner if which doesnt need to be accounted
                        if (nestedBlocks == 0)
                        {
                            foundIndex = i;
                            break;
                        }
                        else
                        {
                            nestedBlocks--;
                        }
                    }
                }
            }
            return foundIndex;
        }

        /// <summary>
        /// Maps a joint value to -1, 0 or 1: below -180 gives -1, above 180 gives 1, and anything
        /// from -180 to 180 inclusive gives 0. Example: 190 gives 1 and -180 gives 0.
        /// </summary>
        public int TranslateJointToConfig(double joint)
        {
            int returnValue = 0;
            if (joint < -180)
            {
                returnValue = -1;
            }
            else if (joint > 180)
            {
                returnValue = 1;
            }
            return returnValue;
        }
    }
}
