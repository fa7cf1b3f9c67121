/*
 * Reads a folder of .JBI robot job files and turns them into the points, variables and nested
 * statement tree of a RobotProgramData. Interpret drives the pipeline: ExtractFiles reads the main
 * job first and then every other .jbi file, filling PointList from header lines and
 * InputStatements from the lines after NOP. Points are then matched to statements, and
 * CreateCombinedStatements walks the main job and expands each CALL into the called job's
 * statements. The flat IF/ELSE/ENDIF markers are then folded into nested statements, followed by
 * the WHILE/ENDWHILE markers. Failures are reported through RobotProgramData.ErrorMessage, which
 * Interpret checks after each stage. SetMotionStatements, SetToolStatement and SetBaseStatement
 * are separate entry points that copy speeds, poses, configuration and tool or base choice from a
 * parsed Statement onto a given controller statement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Media;
using Microsoft.Win32;
using System.Text;
using Caliburn.Micro;
using VisualComponents.Create3D;
using Matrix = VisualComponents.Create3D.Matrix;
using System.Collections.Concurrent;
using System.Globalization;

namespace PreProcessorAddon
{
    /// <summary>
    /// Interpret clears only CombinedStatements, so InputStatements, PointList, VariableList and
    /// RCONF keep whatever earlier calls on the same instance added.
    /// </summary>
    public class YaskawaInterpreter : IRobotLanguageInterpreter
    {
        /// <summary>
        /// Receives the results: the points, the main routine's header, statements and variables,
        /// and any ErrorMessage that makes Interpret return false.
        /// </summary>
        public RobotProgramData RobotProgramData { get; set; } = new RobotProgramData();
        /// <summary>
        /// Full path of the main job file, set during Interpret. CreateCombinedStatements compares
        /// each statement's FolderPath, which holds a file path, against it to decide whether a
        /// variable belongs to the main job.
        /// </summary>
        public string MainFilePath;
        /// <summary>
        /// Body lines of every extracted job, in extraction order. The main job comes first,
        /// followed by the other files in the order GetFiles returns them, and each job opens with
        /// its NAME line. Call expansion indexes into this list.
        /// </summary>
        public List<Statement> InputStatements { get; set; } = new List<Statement>();
        public List<Statement> CombinedStatements { get; set; } = new List<Statement>();
        /// <summary>
        /// Points from all job headers. Each point keeps its job name as PointOrigin, so points
        /// with the same name in different jobs stay apart.
        /// </summary>
        public List<Point> PointList { get; set; } = new List<Point>();
        /// <summary>
        /// Holds one entry per distinct assigned name, compared case-insensitively, filled while
        /// CreateCombinedStatements walks the statements.
        /// </summary>
        public List<Variable> VariableList { get; set; } = new List<Variable>();
        public IRobotLanguageSettings Settings { private get; set; }
        /// <summary>
        /// Holds the last RCONF line with six fields read by ExtractFiles. It carries over to later
        /// points and later files until another such line replaces it, and stays null if none was
        /// read.
        /// </summary>
        public string RCONF { get; set; }
        /// <summary>
        /// Returns false when a job declares pulse positions or when a later stage sets
        /// ErrorMessage, and true otherwise with RobotProgramData filled. mainFile is the job name
        /// without its extension.
        /// </summary>
        public bool Interpret(string folderPath, string mainFile, string folderConfigPath, string configFile)
        {
            CombinedStatements.Clear();
            DirectoryInfo dinfo = new DirectoryInfo(folderPath);
            FileInfo[] Files = dinfo.GetFiles();
            // Only the all-upper and all-lower extension spellings are matched for the main job,
            // while the loop below accepts any case for the other files.
            string mainName = mainFile + ".JBI";
            string mainNameToLower = mainFile + ".jbi";

            var main = Files.Where(x => x.Name == mainName || x.Name == mainNameToLower);

            // If no main file is found, nothing is extracted and the later stages run on whatever
            // the lists already hold.
            if (main.Any())
            {
                // The main file is read before the others so its statements lead InputStatements.
                // CreateCombinedStatements relies on this when it stops the top-level walk at the
                // first END.
                bool mainIsOk = ExtractFiles(main.First().FullName, true);
                MainFilePath = main.First().FullName;
                var other = Files.Except(main);
                bool otherIsOk = true;
                foreach (var file in other)
                {
                    // Files that are not jobs are skipped. Using &= keeps every remaining file
                    // being read even after one has failed.
                    if (file.FullName.ToLower().EndsWith(".jbi"))
                        otherIsOk &= ExtractFiles(file.FullName, false);
                }

                // ExtractFiles returns false only on a POSTYPE PULSE header, which is why the
                // message names pulse point definitions.
                if (!mainIsOk || !otherIsOk)
                {
                    RobotProgramData.ErrorMessage = Labels.PointDefinitionWithPulse + "\n" +
                                                    Labels.CannotBeTranslated + "\n" +
                                                    Labels.ConvertBeforeImport;
                    return false;
                }
            }

            // Combine Point Object with Point position
            RobotProgramData.FillPoints(PointList);

            // Combine Statements with Point 
            AssignPointsToStatements();

            // Joint the JOB 
            CombinedStatements = CreateCombinedStatements(InputStatements);

            // CreateCombinedStatements reports a CALL whose job has no END through ErrorMessage
            // rather than by throwing.
            if (!string.IsNullOrEmpty(RobotProgramData.ErrorMessage)) return false;


            // The copy holds the same statement objects, so call statements are still updated in
            // place by the folding below, while the lists themselves are rebuilt.
            var tempStatements = CombinedStatements.ToList();

            // Ifs are folded first, so while markers are still flat inside the then and else
            // branches. AssignWhileStatements later recurses into those branches.
            var ifList = AssignIfStatements(tempStatements);

            if (!string.IsNullOrEmpty(RobotProgramData.ErrorMessage)) return false;

            tempStatements = AssignWhileStatements(ifList);

            if (!string.IsNullOrEmpty(RobotProgramData.ErrorMessage)) return false;

            // Called jobs reach the main routine only inside their call statements'
            // InnerStatements.
            RobotProgramData.MainRoutine.FillStatements(tempStatements);
            RobotProgramData.MainRoutine.FillVariables(VariableList);

            return true;
        }

        /// <summary>
        /// Reads one job file in two phases. Header lines up to the NOP line set RCONF, the job
        /// name and the point definitions, and every non-empty line after NOP is kept as a body
        /// line. On a POSTYPE PULSE header it returns false at once without adding any statement of
        /// this file, though points read earlier in the file stay in PointList.
        /// </summary>
        public bool ExtractFiles(string fileName, bool isMain)
        {
            bool postTypPulse = false;

            List<string> lines = new List<string>();
            using (StreamReader sr = new StreamReader(fileName, Encoding.UTF8))
            {
                // Lines are collected until Peek no longer reports a positive character code.
                while (sr.Peek() > 0)
                {
                    lines.Add(sr.ReadLine());
                }

            }

            var RoutineInput = new List<string>();
            bool flagNOP = false;
            // origin stays empty until the NAME line is read, so points defined before it get an
            // empty PointOrigin.
            string origin = "";

            foreach (var line in lines)
            {
                // Only leading whitespace is removed here, and blank lines are skipped in both
                // phases.
                var trimmedline = line.TrimStart();
                if (!string.IsNullOrEmpty(trimmedline))
                {
                    if (!flagNOP)
                    {
                        // Header keywords are tested on the text after the last slash, so "//NAME
                        // X" and "NAME X" both match. The RCONF and NAME tests ignore case, and
                        // the other tests do not.
                        if (trimmedline.ToLower().Split(new char[] { '/' }).Last().StartsWith("rconf"))
                        {
                            // The values are the second space-separated word of the keyword text,
                            // so "RCONF 1,0,1,0,1,0" gives six fields. The first six fields are
                            // stored. A word with fewer fields leaves the previous RCONF in place.
                            var SplitComma = trimmedline.Split(new char[] { '/' }).Last().Split(new char[] { ' ' })[1].Split(',');

                            if (SplitComma.Count() > 5)
                            {
                                RCONF = SplitComma[0] + "," + SplitComma[1] + "," + SplitComma[2] + "," + SplitComma[3] + "," + SplitComma[4] + "," + SplitComma[5];
                            }
                        }
                        else if (trimmedline.ToLower().Split(new char[] { '/' }).Last().StartsWith("name"))
                        {
                            // The NAME line is also kept as the first body line of its job, which
                            // is the line GetStartOfSubRoutineDefinition later searches for.
                            RoutineInput.Add(trimmedline);
                            // The job name is the last space-separated word, so "//NAME SUB1"
                            // gives "SUB1". It becomes the Origin of the statements and the
                            // PointOrigin of the points read after it.
                            origin = trimmedline.Split(new char[] { '/' }).Last().Trim().Split(' ').Last();

                            if (isMain)
                            {
                                RobotProgramData.MainRoutine.Header = origin;
                            }
                        }
                        else if (trimmedline == "NOP")
                        {
                            // The NOP line itself is not kept. It only switches to the body phase,
                            // after which no header test runs.
                            flagNOP = true;
                        }
                        else if (trimmedline.Split(new char[] { '/' }).Last().StartsWith("POSTYPE ROBOT") ||
                            trimmedline.Split(new char[] { '/' }).Last().StartsWith("RECTAN"))
                        {
                            postTypPulse = false;
                        }
                        else if (trimmedline.Split(new char[] { '/' }).Last().StartsWith("POSTYPE PULSE"))
                        {
                            // Returning here also drops this file's body lines, because they are
                            // turned into statements only after the loop.
                            return false;
                        }
                        else if (trimmedline.Split(new char[] { '/' }).Last().StartsWith("C") || !trimmedline.StartsWith("/"))
                        {
                            //Define points
                            PointList.Add(AddPoint(trimmedline.Split(new char[] { '/' }).Last(), RCONF, origin, postTypPulse));
                        }
                    }
                    else
                    {
                        // Body lines are kept as written apart from the removed indentation,
                        // including the END line.
                        RoutineInput.Add(trimmedline);
                    }
                }
            }

            // Statements are built after the whole file is read, so every statement of the file
            // gets the job name from its last NAME line.
            foreach (var instr in RoutineInput)
            {
                InputStatements.Add(AddStatements(instr, origin, fileName));
            }

            return true;
        }
        /// <summary>
        /// Parses a header line such as "C00001=100.0,0.0,50.0,180.0,0.0,90.0" into a Point named
        /// "C00001" with X, Y, Z and the angles Qx, Qy, Qz. With no "=" or fewer than six values
        /// only name, RCONF and origin are set. Extra values are ignored. Values are read with a
        /// dot as decimal separator under any culture.
        /// </summary>
        public Point AddPoint(string line, string rconf, string origin, bool postTypePulse)
        {
            Point p = new Point();

            var list = line.Split(new char[] { '=' });
            p.PointName = list[0].Trim();
            p.RCONF = rconf;
            p.PointOrigin = origin;

            if (list.Count() > 1)
            {
                var values = list[1].Split(',');

                // In the pulse branch, the six values go to the joint values E1 to E6 instead of X
                // to Qz, and the point is marked. SetMotionStatements later uses that mark to pose
                // the robot by joints.
                if (postTypePulse && values.Count() > 5)
                {
                    p.PostTypePulse = true;
                    p.E1 = double.Parse(values[0], CultureInfo.InvariantCulture);
                    p.E2 = double.Parse(values[1], CultureInfo.InvariantCulture);
                    p.E3 = double.Parse(values[2], CultureInfo.InvariantCulture);
                    p.E4 = double.Parse(values[3], CultureInfo.InvariantCulture);
                    p.E5 = double.Parse(values[4], CultureInfo.InvariantCulture);
                    p.E6 = double.Parse(values[5], CultureInfo.InvariantCulture);
                }
                else if (values.Count() > 5)
                {
                    p.PostTypePulse = false;
                    p.X = double.Parse(values[0], CultureInfo.InvariantCulture);
                    p.Y = double.Parse(values[1], CultureInfo.InvariantCulture);
                    p.Z = double.Parse(values[2], CultureInfo.InvariantCulture);
                    p.Qx = double.Parse(values[3], CultureInfo.InvariantCulture);
                    p.Qy = double.Parse(values[4], CultureInfo.InvariantCulture);
                    p.Qz = double.Parse(values[5], CultureInfo.InvariantCulture);
                }
            }
            return p;
        }
        /// <summary>
        /// Wraps one raw line, taking the type from the line text alone. The folderPath argument
        /// receives the full file path from ExtractFiles.
        /// </summary>
        public Statement AddStatements(string line, string origin, string folderPath)
        {
            var statement = new Statement();
            statement.StatementType = YaskawaStatementCheck.GetStatementType(line);
            statement.Instruction = line;
            statement.Origin = origin;
            statement.FolderPath = folderPath;
            return statement;
        }
        /// <summary>
        /// Links each input statement to the points its text names, considering only points of the
        /// same job (Origin equal to PointOrigin) and matching by substring, so one statement can
        /// collect several points. The statements are changed in place, and only the list around
        /// them is copied.
        /// </summary>
        public void AssignPointsToStatements()
        {
            List<Statement> tempStatementList = InputStatements.ToList();

            foreach (Statement statement in tempStatementList)
            {
                foreach (Point p in PointList)
                {
                    if (statement.Instruction.Contains(p.PointName) && statement.Origin == p.PointOrigin)
                    {
                        statement.Points.Add(p);
                    }
                    else
                    {
                        // A P-named point that did not match has its name rewritten to P plus its
                        // last three characters and is tested again, so "P0012" becomes "P012".
                        // The rewrite stays on the shared Point, so every later statement compares
                        // against the short name.
                        if (statement.Origin == p.PointOrigin && p.PointName.StartsWith("P"))
                        {
                            p.PointName = "P" + p.PointName.Substring(p.PointName.Length - 3, 3);
                            if (statement.Instruction.Contains(p.PointName))
                            {
                                statement.Points.Add(p);
                            }
                        }
                    }
                }
            }
            InputStatements = tempStatementList.ToList();
        }
        /// <summary>
        /// Turns raw statements into their interpreted form. Most types get a new Statement whose
        /// fields are parsed from the line, and CALLs become call statements holding the called
        /// job's statements. END lines, program-definition lines and property lines without '=' are
        /// dropped. nameOfRoutine is empty for the top-level walk and holds the called job's name
        /// during expansion; it tags new items with RoutineName and decides whether END stops the
        /// walk.
        /// </summary>
        public List<Statement> CreateCombinedStatements(List<Statement> statements, string nameOfRoutine = "")
        {
            var tempStatements = statements.ToList();

            var ListOfStatements = new List<Statement>();
            int numberOfInstructions = tempStatements.Count();
            bool waitUsed = false;
            int instructionCount = 0;

            while (instructionCount < numberOfInstructions)
            {
                // Each case builds on a fresh item that inherits only FolderPath and RoutineName,
                // and a case that never adds the item drops the line.
                var item = new Statement();
                item.FolderPath = statements[instructionCount].FolderPath;
                if (!string.IsNullOrEmpty(nameOfRoutine))
                {
                    item.RoutineName = nameOfRoutine;
                }

                switch (tempStatements[instructionCount].StatementType)
                {
                    case StatementType.IJointMotionStatement:
                    case StatementType.ILinearMotionStatement:
                        {
                            // Motion items share the Points list object of the input statement
                            // instead of copying it.
                            item.StatementType = tempStatements[instructionCount].StatementType;
                            item.Instruction = tempStatements[instructionCount].Instruction;
                            item.Points = tempStatements[instructionCount].Points;
                            ListOfStatements.Add(item);
                            break;
                        }
                    case StatementType.ISetDigitalOutputStatement:
                        {
                            item.StatementType = StatementType.ISetDigitalOutputStatement;

                            var instr = tempStatements[instructionCount].Instruction.Trim();
                            // The port is the text inside the first parentheses, and the state is
                            // the third space-separated word. For example, "DOUT OT#(12) ON" gives
                            // port 12 and "True", and any word other than OFF counts as on. A
                            // non-numeric port makes int.Parse throw out of Interpret.
                            var portSplit = instr.Split(new char[] { '(', ')' });
                            if (portSplit.Count() > 1)
                            {
                                string portstring = portSplit[1].Trim();
                                item.Port = int.Parse(portstring);
                            }

                            var valueSplit = instr.Split(new char[] { ' ' });
                            // With fewer than three words, the output value stays False.
                            string setting = "False";
                            if (valueSplit.Count() > 2)
                            {
                                setting = valueSplit[2].Trim();
                                if (setting == "OFF") setting = "False"; else setting = "True";
                            }

                            item.Value = setting;

                            ListOfStatements.Add(item);
                            break;
                        }
                    case StatementType.ICallStatement:
                        {
                            string calledSubName = "subRoutine";
                            // The job name follows the first colon, as in "CALL JOB:SUB1". Without
                            // a colon, the placeholder name "subRoutine" is looked up instead.
                            var splitted = tempStatements[instructionCount].Instruction.Split(new char[] { ':'});
                            if(splitted.Count() > 1)
                            {
                                calledSubName = splitted[1].Trim();
                            }

                            // The lookup runs over InputStatements of all extracted files, not
                            // over the statements passed in, so the called job can come from any
                            // file and the indexes below refer to InputStatements.
                            int subroutineStart = GetStartOfSubRoutineDefinition(calledSubName);
                            // A call to a job that was not extracted stays in the program as a
                            // plain statement with its original text.
                            if(subroutineStart == -1)
                            {
                                item.Instruction = tempStatements[instructionCount].Instruction;
                                item.StatementType = StatementType.IStatement;
                                ListOfStatements.Add(item);
                                break;
                            }

                            int subroutineEnd = GetEndOfSubRoutineDefinition(subroutineStart);
                            // Any END found lies after a start index of at least 0, so a positive
                            // index means the job's end was found.
                            if(subroutineEnd > 0)
                            {
                                item.Instruction = calledSubName;
                                item.StatementType = StatementType.ICallStatement;
                                var tempStatementList = new List<Statement>();
                                // The NAME line at subroutineStart and the END line are both left
                                // out of the body.
                                for(int i = subroutineStart + 1; i < subroutineEnd; i++)
                                {
                                    tempStatementList.Add(InputStatements[i]);
                                }

                                // The body is expanded recursively under the called name, so
                                // nested calls are expanded too. Each call site gets its own new
                                // items, while pass-through statements are the same objects in
                                // every expansion.
                                var calledSubstatements = CreateCombinedStatements(tempStatementList, calledSubName);
                                foreach(var calledStatement in calledSubstatements)
                                {
                                    item.InnerStatements.Add(calledStatement);
                                }

                                ListOfStatements.Add(item);
                                break;
                            }
                            else
                            {
                                // The call is not added and the walk goes on. Interpret then sees
                                // ErrorMessage and returns false.
                                RobotProgramData.ErrorMessage = Labels.ErrorDuringInterpretation + Labels.ErrorNoEndForSubRoutine;
                                break;
                            }
                        }
                    // END and program definition lines carry no action and are dropped. The main
                    // job's END ends the top-level walk, so the other jobs are only read by calls.
                    case StatementType.IEndStatement:
                        {
                            // Interpret extracts the main job first, so the first top-level END is
                            // the main job's own. Called bodies never contain their END, since the
                            // expansion stops before it.
                            if (string.IsNullOrEmpty(nameOfRoutine)) instructionCount = numberOfInstructions;
                            break;
                        }
                    case StatementType.IEndWhileIf:
                        {
                            item.StatementType = StatementType.IEndWhileIf;
                            ListOfStatements.Add(item);
                            break;
                        }
                    case StatementType.ISetToolStatement:
                        {
                            item.StatementType = StatementType.ISetToolStatement;
                            // SetToolStatement works from the point, not the text. The name is
                            // taken by dropping the first four characters of the third word, so
                            // "TOOL3" gives "3", which SetToolStatement turns back into "TOOL3".
                            // The fourth word supplies the six comma-separated pose values.
                            item.Instruction = tempStatements[instructionCount].Instruction.Trim();
                            var instr = tempStatements[instructionCount].Instruction;
                            var toolSplit = instr.Split(new char[] { ' ' });
                            if (toolSplit.Count() > 3)
                            {
                                string toolName = toolSplit[2].Trim().Substring(4);

                                var toolPoint = new Point();
                                toolPoint.PointName = toolName;
                                var pointSplit = toolSplit[3].Split(new char[] { ',' });
                                // With fewer than six comma values, the tool point keeps its
                                // default pose but is still attached.
                                if (pointSplit.Count() > 5)
                                {
                                    toolPoint.X = double.Parse(pointSplit[0], CultureInfo.InvariantCulture);
                                    toolPoint.Y = double.Parse(pointSplit[1], CultureInfo.InvariantCulture);
                                    toolPoint.Z = double.Parse(pointSplit[2], CultureInfo.InvariantCulture);
                                    toolPoint.Qx = double.Parse(pointSplit[3], CultureInfo.InvariantCulture);
                                    toolPoint.Qy = double.Parse(pointSplit[4], CultureInfo.InvariantCulture);
                                    toolPoint.Qz = double.Parse(pointSplit[5], CultureInfo.InvariantCulture);
                                }

                                item.Points.Add(toolPoint);
                            }

                            ListOfStatements.Add(item);
                            break;
                        }
                    case StatementType.ISetBaseStatement:
                        {
                            item.StatementType = StatementType.ISetBaseStatement;
                            item.Instruction = tempStatements[instructionCount].Instruction;
                            var instr = tempStatements[instructionCount].Instruction;
                            var baseSplit = instr.Split(new char[] { ' ' });
                            if(baseSplit.Count() > 3)
                            {
                                // The base name drops the first six characters, so "UFRAME2" gives
                                // "2", and SetBaseStatement rebuilds "UFRAME2" from it. The fourth
                                // word holds the pose values, as for tools.
                                string baseName = baseSplit[2].Trim().Substring(6);

                                var basePoint = new Point();
                                basePoint.PointName = baseName;
                                var pointSplit = baseSplit[3].Split(new char[] { ',' });
                                if (pointSplit.Count() > 5)
                                {
                                    basePoint.X = double.Parse(pointSplit[0], CultureInfo.InvariantCulture);
                                    basePoint.Y = double.Parse(pointSplit[1], CultureInfo.InvariantCulture);
                                    basePoint.Z = double.Parse(pointSplit[2], CultureInfo.InvariantCulture);
                                    basePoint.Qx = double.Parse(pointSplit[3], CultureInfo.InvariantCulture);
                                    basePoint.Qy = double.Parse(pointSplit[4], CultureInfo.InvariantCulture);
                                    basePoint.Qz = double.Parse(pointSplit[5], CultureInfo.InvariantCulture);
                                }

                                item.Points.Add(basePoint);
                            }

                            ListOfStatements.Add(item);
                            break;
                        }
                    case StatementType.IReturnStatement:
                        {
                            item.StatementType = StatementType.IReturnStatement;
                            ListOfStatements.Add(item);
                            break;
                        }
                    case StatementType.IDelayStatement:
                        {
                            item.StatementType = StatementType.IDelayStatement;

                            // The delay becomes the text after the first '=', so "TIMER T=1.50"
                            // gives "1.50". Without '=', Instruction is left unset.
                            var delaySplit = tempStatements[instructionCount].Instruction.Split(new char[] {'='});
                            if(delaySplit.Count() > 1)
                            {
                                string delayTime = delaySplit[1].Trim();
                                item.Instruction = delayTime;
                            }
                            ListOfStatements.Add(item);
                            break;
                        }
                    case StatementType.IWaitDigitalInputStatement:
                        {
                            item.StatementType = StatementType.IWaitDigitalInputStatement;

                            var instr = tempStatements[instructionCount].Instruction;
                            // The port comes from the first parentheses and the state from the
                            // text after the first '='. For example, "WAIT IN#(5)=ON" gives port 5
                            // and "True". The state is read only when parentheses exist, so a line
                            // without them gives port 0 and False.
                            var instrSplit = instr.Split(new char[] { '(', ')' });
                            string setting = "False";
                            int port = 0;
                            if (instrSplit.Count() > 1)
                            {
                                port = int.Parse(instrSplit[1].Trim());

                                var settingSplit = instr.Split(new char[] { '=' });
                                if (settingSplit.Count() > 1)
                                {
                                    setting = settingSplit[1].Trim();
                                    if (setting == "OFF") setting = "False"; else setting = "True";
                                }
                            }

                            item.Value = setting;
                            item.Port = port;
                            ListOfStatements.Add(item);
                            break;
                        }
                    case StatementType.IHaltStatement:
                        {
                            item.StatementType = StatementType.IHaltStatement;
                            ListOfStatements.Add(item);
                            break;
                        }
                    case StatementType.IBreakStatement:
                        {
                            item.StatementType = StatementType.IBreakStatement;
                            ListOfStatements.Add(item);
                            break;
                        }
                    case StatementType.ICommentStatement:
                        {
                            item.StatementType = StatementType.ICommentStatement;

                            var instr = tempStatements[instructionCount].Instruction;
                            // The comment text is whatever lies between the first and second
                            // apostrophe, trimmed. With no apostrophe, Instruction stays unset.
                            var cmtSplit = instr.Split(new char[] { '\'' });
                            if(cmtSplit.Count() > 1)
                            {
                                string comment = cmtSplit[1].Trim();
                                item.Instruction = comment;
                            }

                            ListOfStatements.Add(item);
                            break;
                        }
                    case StatementType.ISetPropertyStatement:
                        {
                            item.StatementType = StatementType.ISetPropertyStatement;
                            
                            var instr = tempStatements[instructionCount].Instruction;
                            // The name is the text before the first '=' and the value is the text
                            // up to any second '=', so "I001=5" gives target "I001" and value "5".
                            // A line without '=' is dropped entirely, because the item is only
                            // added inside this check.
                            var setProp = instr.Split(new char[] { '=' });
                            if(setProp.Count() > 1)
                            {
                                string name = setProp[0].Trim();
                                string value = setProp[1].Trim();
                                item.Target = name;
                                item.Value = value;
                                // TypeOfValue follows the value text: "int", "double", "bool" or "string".
                                item.TypeOfValue = PropertyToInputType.GetVariableType(value);

                                if (!string.IsNullOrEmpty(item.Target) && !string.IsNullOrEmpty(item.Value))
                                {
                                    string targetName = item.Target;
                                    // Only the first assignment of a name creates a Variable, so
                                    // its value, path and owner come from that first occurrence in
                                    // walk order.
                                    var nameExists = VariableList.Where(x => x.Name.ToLower() == targetName.ToLower()).Any();
                                    if (!nameExists)
                                    {
                                        var variable = new Variable();
                                        variable.TargetIsGlobal = false;
                                        variable.ValueIsGlobal = false;
                                        variable.Name = item.Target;
                                        variable.Value = item.Value;
                                        variable.FolderPath = item.FolderPath;
                                        // FolderPath holds the file path from ExtractFiles, so
                                        // this branch is taken only for top-level lines of the
                                        // main job. A variable first set during a call expansion
                                        // is owned by the called job's name.
                                        if (item.FolderPath == MainFilePath && string.IsNullOrEmpty(item.RoutineName))
                                        {
                                            variable.IsMain = true;
                                        }
                                        else
                                        {
                                            variable.IsMain = false;
                                            variable.RoutineName = item.RoutineName;
                                        }
                                        VariableList.Add(variable);
                                    }
                                }
                                ListOfStatements.Add(item);
                            }
                            break;
                        }
                    case StatementType.IPrintStatement:
                        {
                            item.StatementType = StatementType.IPrintStatement;

                            var instr = tempStatements[instructionCount].Instruction;
                            // The message is the text between the first two double quotes, not
                            // trimmed. Without quotes, Instruction stays unset.
                            var printSplit = instr.Split(new char[] {'"'});
                            if(printSplit.Count() > 1)
                            {
                                string printMsg = printSplit[1];
                                item.Instruction = printMsg;
                            }

                            ListOfStatements.Add(item);
                            break;
                        }
                    case StatementType.IProgDef:
                        {
                            break;
                        }
                    default:
                        {
                            // Types without a case, including the IF, ELSE, ENDIF, WHILE and
                            // ENDWHILE markers that the later folding needs, pass through as the
                            // original objects, so RoutineName is not applied to them.
                            ListOfStatements.Add(tempStatements[instructionCount]);
                            break;
                        }
                }
                instructionCount++;
            }

            return ListOfStatements;
        }

        /// <summary>
        /// Returns the index of the first statement whose text after the last slash is "NAME "
        /// plus the upper-cased job name, or -1.
        /// </summary>
        public int GetStartOfSubRoutineDefinition(string name)
        {
            int index = -1;
            string start = "NAME " + name.ToUpper();

            // The comparison is exact and case-sensitive on the stored text, so a header written
            // "NAME Sub1" is not found for a call to Sub1.
            var findIndex = InputStatements.FindIndex(x => x.Instruction.Split('/').Last().Trim() == start);
            if(findIndex > -1)
            {
                index = findIndex;
            }

            return index;
        }

        /// <summary>
        /// Returns the index of the first END after start in InputStatements, or -1. Jobs are
        /// stored one after another, so for a job that has an END this is its own closing line.
        /// </summary>
        public int GetEndOfSubRoutineDefinition(int start)
        {
            int index = -1;
            for(int i = start + 1; i < InputStatements.Count; i++)
            {
                if(InputStatements[i].StatementType == StatementType.IEndStatement)
                {
                    index = i;
                    break;
                }
            }

            return index;
        }
        //Assign If Statements
        public List<Statement> AssignIfStatements(List<Statement> statementsToSort)
        {
            var newStatementList = new List<Statement>();

            for (int i = 0; i < statementsToSort.Count(); i++)
            {
                if (statementsToSort[i].StatementType == StatementType.IIfStatement)
                {
                    // With the flag true the search returns the matching ELSE index and with false
                    // the matching ENDIF index.
                    int elseIndex = SearchForElseOrEndIf(statementsToSort, true, i);
                    int endIfIndex = SearchForElseOrEndIf(statementsToSort, false, i);
                    // Both searches start after i, so any found index is positive. For [IF, A,
                    // ELSE, B, ENDIF] at i = 0, elseIndex is 2 and endIfIndex is 4, giving then
                    // [A] and else [B].
                    if (elseIndex > 0 && endIfIndex > 0)
                    {
                        newStatementList.Add(AddIfStatementToList(statementsToSort, i, elseIndex, endIfIndex));
                        i = endIfIndex; //Skip to the endif
                    }
                    else
                    {
                        RobotProgramData.ErrorMessage = Labels.ErrorDuringInterpretation + Labels.ErrorNoElseOrEndIf;
                        break;
                    }
                }
                else
                {
                    if (statementsToSort[i].StatementType == StatementType.ICallStatement)
                    {
                        statementsToSort[i].InnerStatements = AssignIfStatements(statementsToSort[i].InnerStatements);
                        newStatementList.Add(statementsToSort[i]);
                    }
                    else
                    {
                        newStatementList.Add(statementsToSort[i]);
                    }
                }
            }

            return newStatementList;
        }
        //Add if statements to list
        public Statement AddIfStatementToList(List<Statement> list, int startIndex, int elseIndex, int endIfIndex)
        {
            var ifStatement = new Statement();
            ifStatement.StatementType = StatementType.IIfStatement;
            ifStatement.Instruction = GetIfCondition(list[startIndex].Instruction);

            var branchStatements = new List<Statement>();
            for (var i = startIndex + 1; i < elseIndex; i++)
            {
                branchStatements.Add(list[i]);
            }
            ifStatement.ThenStatements = AssignIfStatements(branchStatements);

            // Reusing the buffer works because AssignIfStatements returns a new list, so clearing
            // it does not empty ThenStatements.
            branchStatements.Clear();
            for (var i = elseIndex + 1; i < endIfIndex; i++)
            {
                branchStatements.Add(list[i]);
            }
            ifStatement.ElseStatements = AssignIfStatements(branchStatements);

            return ifStatement;
        }
        //Assign While statements
        public List<Statement> AssignWhileStatements(List<Statement> statements)
        {
            var newStatmentList = new List<Statement>();

            for (int i = 0; i < statements.Count(); i++)
            {
                if (statements[i].StatementType == StatementType.IWhileStatement)
                {
                    int endWhile = SearchForEndWhile(statements, i);
                    // The search starts after i, so any found index is positive.
                    if (endWhile > 0)
                    {
                        newStatmentList.Add(AddWhileStatementToList(statements, i, endWhile));
                        i = endWhile; //Skip end while
                    }
                    else
                    {
                        RobotProgramData.ErrorMessage = Labels.ErrorDuringInterpretation + Labels.ErrorNoEndForWhile;
                        break;
                    }
                }
                else
                {
                    if (statements[i].StatementType == StatementType.IIfStatement)
                    {
                        statements[i].ThenStatements = AssignWhileStatements(statements[i].ThenStatements);
                        statements[i].ElseStatements = AssignWhileStatements(statements[i].ElseStatements);
                        newStatmentList.Add(statements[i]);
                    }
                    else
                    {
                        if (statements[i].StatementType == StatementType.ICallStatement)
                        {
                            statements[i].InnerStatements = AssignWhileStatements(statements[i].InnerStatements);
                            newStatmentList.Add(statements[i]);
                        }
                        else
                        {
                            newStatmentList.Add(statements[i]);
                        }
                    }
                }
            }

            return newStatmentList;
        }
        //Add while statements to list
        public Statement AddWhileStatementToList(List<Statement> list, int startIndex, int endWhileIndex)
        {
            var whileStatement = new Statement();
            whileStatement.Instruction = GetWhileCondition(list[startIndex].Instruction);
            whileStatement.StatementType = StatementType.IWhileStatement;

            var listStatement = new List<Statement>();
            for (var i = startIndex + 1; i < endWhileIndex; i++)
            {
                listStatement.Add(list[i]);
            }

            whileStatement.InnerStatements = AssignWhileStatements(listStatement);

            // Clearing is harmless because AssignWhileStatements built InnerStatements as a new
            // list.
            listStatement.Clear();

            return whileStatement;
        }
        /// <summary>
        /// Converts the while condition to the robotstudio format
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        public string GetWhileCondition(string line)
        {
            // Drops the first six characters, the length of "WHILE ", so "WHILE I000 <> 5 AND B001
            // = 1" ends up as "I000 != 5 && B001 = 1".
            string condition = line.Substring(6).Trim();

            // Yasakwa / Robotstudio
            condition = condition.Replace(" AND ", " && ");
            // Operators are replaced only when surrounded by single spaces and written in all
            // upper or all lower case, and "=" is left unchanged.
            condition = condition.Replace(" and ", " && ");
            condition = condition.Replace(" OR ", " || ");
            condition = condition.Replace(" or ", " || ");
            condition = condition.Replace(" NOT ", " ! ");
            condition = condition.Replace(" not ", " ! ");
            condition = condition.Replace(" <> ", " != ");

            return condition;
        }
        /// <summary>
        /// Converts the if condition to the robotstudio format
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        public string GetIfCondition(string line)
        {

            //Remove comment from ifcondition
            string withoutComment = line.Split('\'')[0].Trim();

            //Remove then from ifcondition
            string withoutThen = withoutComment.Remove(withoutComment.Count() - 4).Trim();

            //Remove if from ifcondition
            string condition = withoutThen.Substring(2).Trim();
          
            // Yasakwa / Robotstudio
            condition = condition.Replace(" AND ", " && ");
            // Worked example: "IF I000 = 1 AND B001 <> 0 THEN 'check" loses the comment, then the
            // last four characters, then the first two. That leaves "I000 = 1 AND B001 <> 0",
            // which these replacements turn into "I000 = 1 && B001 != 0".
            condition = condition.Replace(" and ", " && ");
            condition = condition.Replace(" OR ", " || ");
            condition = condition.Replace(" or ", " || ");
            condition = condition.Replace(" NOT ", " ! ");
            condition = condition.Replace(" not ", " ! ");
            condition = condition.Replace(" <> ", " != ");

            return condition;
        }
        /// <summary>
        /// Scans forward counting nested WHILEs and returns the first ENDWHILE met at depth zero,
        /// or -1. For [WHILE, WHILE, A, ENDWHILE, ENDWHILE] from 0, the inner WHILE raises depth to
        /// 1, the first ENDWHILE lowers it back to 0, and index 4 is returned.
        /// </summary>
        public int SearchForEndWhile(List<Statement> listToSearch, int startIndex)
        {
            int depth = 0;
            int endWhileIndex = -1;
            for (int i = (startIndex + 1); i < listToSearch.Count; i++)
            {
                if (listToSearch[i].StatementType == StatementType.IEndWhileStatement)
                {
                    if (depth == 0)
                    {
                        endWhileIndex = i;
                        break;
                    }
                    else
                    {
                        depth--;
                    }
                }
                else if (listToSearch[i].StatementType == StatementType.IWhileStatement)
                {
                    depth++;
                }
            }

            return endWhileIndex;
        }
        //Search for else or then
        public int SearchForElseOrEndIf(List<Statement> statementsToSort, bool Else, int startIndex)
        {
            int depth = 0;
            int index = -1;
            for (int i = (startIndex + 1); i < statementsToSort.Count; i++)
            {
                if (Else)
                {
                    if (statementsToSort[i].StatementType == StatementType.IIfStatement)
                    {
                        depth++;
                    }
                    else
                    {
                        if (statementsToSort[i].StatementType == StatementType.IEndIfStatement)
                        {
                            depth--;
                        }
                        else
                        {
                            if (statementsToSort[i].StatementType == StatementType.IElseStatement)
                            {
                                if (depth == 0)
                                {
                                    index = i;
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (statementsToSort[i].StatementType == StatementType.IIfStatement)
                    {
                        depth++;
                    }
                    else
                    {
                        if (statementsToSort[i].StatementType == StatementType.IEndIfStatement)
                        {
                            if (depth == 0)
                            {
                                index = i;
                                break;
                            }
                            else
                            {
                                depth--;
                            }
                        }
                    }
                }
            }
            return index;
        }

        /// <summary>
        /// Copies a parsed base statement onto item, which must be an ISetBaseStatement. It selects
        /// the controller base named UFRAME plus the point name when one exists, and always sets
        /// Position from the point's pose. Statements without a point leave item untouched.
        /// </summary>
        public void SetBaseStatement(Statement statement, IStatement item, IRobot SelectedRobot, Dictionary<string, string> ToolAndBasesName, List<string> BasesInUse)
        {
            if (!statement.Points.Any())
            {
                return;
            }

            var point = statement.Points.First();

            // An empty name is written back to the point as "0". UFRAME0 never selects a base, so
            // Base stays as it was.
            if (string.IsNullOrEmpty(point.PointName))
            {
                point.PointName = "0";
            }

            var frameName = "UFRAME" + point.PointName;
            if (frameName != "UFRAME0")
            {
                // A frame name with no matching controller base also leaves Base unchanged, but
                // Position is still set below.
                if (SelectedRobot.RobotController.Bases.Any(x => x.Name == frameName))
                {
                    var userFrame = SelectedRobot.RobotController.Bases.Where(x => x.Name == frameName).First();
                    (item as ISetBaseStatement).Base = userFrame;
                }
            }
            (item as ISetBaseStatement).Position = GetMatrix(point);
        }
        /// <summary>
        /// Copies speed, acceleration, deceleration, pose, configuration and turn joints from a
        /// parsed motion statement onto item, which must be the matching joint or linear motion
        /// statement. Statements without a point, or of any other type, are ignored.
        /// </summary>
        public void SetMotionStatements(Statement statement, IStatement item, IRobot SelectedRobot, Dictionary<string, string> ToolAndBasesName, List<string> BasesInUse, List<string> ToolsInUse)
        {
            if (!statement.Points.Any())
            {
                return;
            }

            var type = statement.StatementType;
            if (type != StatementType.IJointMotionStatement && type != StatementType.ILinearMotionStatement)
            {
                return;
            }

            // Parameters are read from space-separated words: the first word starting with V, ACC
            // or DEC gives the text after its last '='. For "MOVL C00002 V=100.0 ACC=50", speed is
            // "100.0", acc is "50" and dec stays "0". A word such as "VJ=50.00" also counts as
            // speed.
            var instr = statement.Instruction.Split(new char[] { ' ' });

            string speed = "0";
            if(instr.Any(x => x.Trim().StartsWith("V")))
            {
                speed = instr.Where(x => x.Trim().StartsWith("V")).First().Split(new char[] {'='}).Last().Trim();
            }

            string acc = "0";
            if (instr.Any(x => x.Trim().StartsWith("ACC")))
            {
                acc = instr.Where(x => x.Trim().StartsWith("ACC")).First().Split(new char[] { '=' }).Last().Trim();
            }

            string dec = "0";
            if (instr.Any(x => x.Trim().StartsWith("DEC")))
            {
                dec = instr.Where(x => x.Trim().StartsWith("DEC")).First().Split(new char[] { '=' }).Last().Trim();
            }

            var point = statement.Points.First();
            // RCONF from ExtractFiles is either null or has six fields. For "1,0,1,0,1,0", the
            // first three fields give configuration 4, and the last three, "0,1,0", give turn
            // joints [90, 0, 0, 270, 0, 90].
            int pointConfig = GetConfiguration(SplitRConf(true, point.RCONF));//first three Rconf characters
            var rconfsplit = SplitRConf(false, point.RCONF).Split(',');
            List<double> rconfvalues = new List<double>();
            // Without an RCONF the joint list stays empty, so no joints are set on the item later.
            if (point.RCONF != null)
            {
                rconfvalues = new List<double>()
                {
                    GetTurnValue(rconfsplit[0] ),
                    0,
                    0,
                    GetTurnValue(rconfsplit[1]),
                    0,
                    GetTurnValue(rconfsplit[2])
                };
            }

            // One zero per external joint is appended after the six robot values. An empty list
            // stays empty.
            int externalJointCount = (SelectedRobot.RobotController as IServoController).ExternalJoints.Count();
            if (externalJointCount > 0 && rconfvalues.Any())
            {
                for (int i = 0; i < externalJointCount; i++)
                {
                    rconfvalues.Add(0);
                }
            }

            // Pulse points pose the robot by joint values, each reduced with % 360, which keeps
            // the sign, so -370 becomes -10. The resulting tool center frame is copied into the
            // first position.
            if (point.PostTypePulse)
            {
                var j = new List<double>()
                {
                    point.E1 % 360,
                    point.E2 % 360,
                    point.E3 % 360,
                    point.E4 % 360,
                    point.E5 % 360,
                    point.E6 % 360
                };

                (SelectedRobot.RobotController as IServoController).SetJointValues(j);
                // The tool center point is read only after SetJointValues, so the copied frame is
                // the one taken at the joint values just set.
                var toolCenterPoint = SelectedRobot.RobotController.ToolCenterPoint;
                var ToolMatrix = new Matrix()
                {
                    Px = toolCenterPoint.Px,
                    Py = toolCenterPoint.Py,
                    Pz = toolCenterPoint.Pz,
                    Ax = toolCenterPoint.Ax,
                    Ay = toolCenterPoint.Ay,
                    Az = toolCenterPoint.Az,
                    Nx = toolCenterPoint.Nx,
                    Ny = toolCenterPoint.Ny,
                    Nz = toolCenterPoint.Nz,
                    Ox = toolCenterPoint.Ox,
                    Oy = toolCenterPoint.Oy,
                    Oz = toolCenterPoint.Oz,
                };
                (item as IPositionStatement).Positions[0].TransformationInReference = ToolMatrix;
            }
            else
            {
                (item as IPositionStatement).Positions[0].TransformationInReference = GetMatrix(point);
            }

            // Joint motion gets the speed and the configuration. Linear motion gets the speed as
            // MaxSpeed plus acceleration and deceleration, but no configuration. All values parse
            // with the invariant culture, so non-numeric text throws FormatException.
            if (type == StatementType.IJointMotionStatement)
            {
                (item as IJointMotionStatement).JointSpeed = Double.Parse(speed, CultureInfo.InvariantCulture);
                (item as IJointMotionStatement).Configuration = pointConfig;
                if (rconfvalues.Any())
                {
                    (item as IJointMotionStatement).SetJoints(j: rconfvalues);
                }
            }
            else if (type == StatementType.ILinearMotionStatement)
            {
                (item as ILinearMotionStatement).Deceleration = Double.Parse(dec, CultureInfo.InvariantCulture);
                (item as ILinearMotionStatement).Acceleration = Double.Parse(acc, CultureInfo.InvariantCulture);
                (item as ILinearMotionStatement).MaxSpeed = Double.Parse(speed, CultureInfo.InvariantCulture);

                if (rconfvalues.Any())
                {
                    (item as ILinearMotionStatement).SetJoints(j: rconfvalues);
                }
            }
        }
        /// <summary>
        /// Follows the pattern of SetBaseStatement for tools. item must be an ISetToolStatement,
        /// and the controller tool named TOOL plus the point name is selected when it exists,
        /// except for TOOL0. Position is always set from the point's pose.
        /// </summary>
        public void SetToolStatement(Statement statement, IStatement item, IRobot SelectedRobot, Dictionary<string, string> ToolAndBasesName, List<string> ToolsInUse)
        {
            if (!statement.Points.Any())
            {
                return;
            }

            var tool = statement.Points.First();
            // An empty tool name is written back to the point as "0", which never selects a tool.
            if (string.IsNullOrEmpty(tool.PointName))
            {
                tool.PointName = "0";
            }

            var frameName = "TOOL" + tool.PointName;

            if (frameName != "TOOL0")
            {
                if (SelectedRobot.RobotController.Tools.Any(x => x.Name == frameName))
                {
                    var selectedTool = SelectedRobot.RobotController.Tools.Where(x => x.Name == frameName).First();
                    (item as ISetToolStatement).Tool = selectedTool;
                }
            }
            (item as ISetToolStatement).Position = GetMatrix(tool);
        }

        /// <summary>
        /// Conversion of the data type.
        /// </summary>
        /// <param name="point">Needed to be converted Point</param>
        /// <returns>Converted frame to matrix</returns>
        private Matrix GetMatrix(Point point)
        {
            var frame = new Matrix
            {
                Px = point.X,
                Py = point.Y,
                Pz = point.Z
            };
            // Orientation is applied after the position, with Qx, Qy and Qz passed to SetWPR as
            // the vector's X, Y and Z.
            frame.SetWPR(new Vector3 { X = point.Qx, Y = point.Qy, Z = point.Qz });
            return frame;
        }

        /// <summary>
        /// Returns fields 0 to 2 (first true) or fields 3 to 5 (first false) of rconf, rejoined
        /// with commas, or an empty string when rconf is null or too short. For example,
        /// "1,0,1,0,1,0" gives "1,0,1" and "0,1,0".
        /// </summary>
        private string SplitRConf(bool first, string rconf)
        {
            string splittedValue = string.Empty;
            if (rconf != null)
            {
                var splitted = rconf.Split(',');
                if (first)
                {
                    if (splitted.Count() > 2)
                    {
                        splittedValue = splitted[0] + "," + splitted[1] + "," + splitted[2];
                    }
                }
                else
                {
                    if (splitted.Count() > 5)
                    {
                        splittedValue = splitted[3] + "," + splitted[4] + "," + splitted[5];
                    }
                }
            }
            return splittedValue;
        }

        /// <summary>
        /// Maps an RCONF turn field to a joint angle: "0" gives 90, and any other text, including
        /// an empty one, gives 270. The initial -1 is always overwritten.
        /// </summary>
        private double GetTurnValue(string input)
        {
            double turnValue = -1;
            if (input == "0")
                turnValue = 90;
            else turnValue = 270;

            return turnValue;
        }

        /// <summary>
        /// Get configuration of Point according to the RCONF.
        /// </summary>
        /// <param name="input">RCONF [0,1]</param>
        /// <returns>Configuration number</returns>
        private int GetConfiguration(string input)
        {
            // The triple "0,0,0", an empty string and any other unlisted text fall to the default
            // 1. This way each of the eight 0/1 triples gets a distinct number from 0 to 7, such
            // as "1,0,1" giving 4.
            int configuration = -1;
            switch (input)
            {
                case "1,0,0":
                    configuration = 0;
                    break;
                case "1,1,0":
                    configuration = 2;
                    break;
                case "0,1,0":
                    configuration = 3;
                    break;
                case "1,0,1":
                    configuration = 4;
                    break;
                case "0,0,1":
                    configuration = 5;
                    break;
                case "1,1,1":
                    configuration = 6;
                    break;
                case "0,1,1":
                    configuration = 7;
                    break;
                default:
                    configuration = 1;
                    break;

            }
            return configuration;
        }
    }
}
