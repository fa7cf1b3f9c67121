using System;
using System.Collections.Generic;
using System.Linq;
using VisualComponents.Create3D;
using System.Windows.Forms;
using System.IO;
using System.Globalization;
using Lanlarel.Localize;

namespace PreProcessorAddon
{
    /// <summary>
    /// Reads ABB RAPID .mod files into RobotProgramData. Declarations become points, tools and
    /// bases, calls are inlined as nested statements, and IF and WHILE blocks are nested as well.
    /// </summary>
    public class ABBInterpreter:IRobotLanguageInterpreter
    {
        public RobotProgramData RobotProgramData { get; set; } = new RobotProgramData();
        public IRobotLanguageSettings Settings { private get; set; }
        public List<Statement> InputStatements { get; set; } = new List<Statement>();
        public List<Statement> CombinedStatements { get; set; } = new List<Statement>();
        public List<Point> PointList { get; set; } = new List<Point>();
        public List<Variable> VariableList { get; set; } = new List<Variable>();
        public List<Point> ToolBasePoints { get; set; } = new List<Point>();
        public string MainFilePath;

        /// <summary>
        /// Returns false as soon as any pass has set RobotProgramData.ErrorMessage. If no main
        /// module is found, nothing is read, but the later passes still run.
        /// </summary>
        public bool Interpret(string folderPath, string mainFile, string folderConfigPath, string configFile)
        {
            CombinedStatements.Clear();

            DirectoryInfo dirInfo = new DirectoryInfo(folderPath);
            FileInfo[] files = dirInfo.GetFiles();
            string mainName = mainFile + ".MOD";
            string mainNameToLower = mainFile + ".mod";
            var mainRoutine = files.Where(x => x.Name==mainName||x.Name==mainNameToLower);

            if (mainRoutine.Any())
            {
                // The extension is removed to match Statement.FolderPath, which AddStatements also
                // sets without extension. Both must stay in the same form for the IsMain test to
                // work.
                MainFilePath = Path.ChangeExtension(mainRoutine.First().FullName, null);
                // The main module is read first, so its statements come first in InputStatements.
                // CreateCombinedStatements takes the first PROC it meets as the main routine.
                ExtractModule(mainRoutine.First().FullName);
                // The main module is excluded here so that it is not read twice. Other modules
                // match ".mod" in any letter case, while the main file must end in exactly ".MOD"
                // or ".mod".
                var otherFiles = files.Except(mainRoutine);

                foreach (var item in otherFiles)
                {
                    if(item.FullName.ToLower().EndsWith(".mod"))
                    ExtractModule(item.FullName);
                }
            }

            // All modules are read before points are assigned, so a statement can refer to a point
            // declared in any module.
            this.RobotProgramData.FillPoints(ToolBasePoints);
            AssignPointsToStatements();

            CombinedStatements = CreateCombinedStatements(InputStatements);

            if (!string.IsNullOrEmpty(this.RobotProgramData.ErrorMessage))
            {
                return false;
            }
          
            var statements = CombinedStatements.ToList();

            // Each grouping pass can set ErrorMessage for an unclosed block, and every pass is
            // checked before the next one runs.
            var statementsWithIfs = AssignIfStatements(statements);

            if (!string.IsNullOrEmpty(this.RobotProgramData.ErrorMessage))
            {
                return false;
            }  

            // Ifs are grouped before whiles. A while body can then hold already-built if
            // statements, and this pass descends into their Then and Else lists and into call
            // bodies.
            statements = AssignWhileStatements(statementsWithIfs);

            if (!string.IsNullOrEmpty(this.RobotProgramData.ErrorMessage))
            {
                return false;
            }

            this.RobotProgramData.MainRoutine.FillStatements(statements);
            this.RobotProgramData.MainRoutine.FillVariables(VariableList);

            return true;
        }

        public void ExtractModule(string fileName)
        {
            List<string> allLines = new List<string>();
            using (var sr = new StreamReader(fileName, System.Text.Encoding.UTF8))
            {
                while (sr.Peek() > 0)
                {
                    allLines.Add(sr.ReadLine());
                }
            }
            List<string> variables = new List<string>();
            List<string> lines = new List<string>();

            foreach (var line in allLines)
            {
                string currentLine = line.TrimStart();
                if (!string.IsNullOrEmpty(currentLine))
                {
                    // PERS declarations are parsed into points and tool or base frames, not into
                    // statements. Blank lines are dropped, so indices in InputStatements do not
                    // follow file line numbers.
                    if (currentLine.StartsWith("PERS"))
                    {
                        variables.Add(currentLine); 
                    }
                    else
                    {
                        lines.Add(currentLine);
                    }
                }
            }

            // Within a module, all declarations are parsed before its statements are added.
            foreach (var v in variables)
            {
                AddPointsToPointListAndToolBases(v);
            }

            foreach (var l in lines)
            {
                InputStatements.Add(AddStatements(l,fileName));
            }

        }

        public List<Statement> CreateCombinedStatements(List<Statement> statements, string nameOfRoutine="")
        {
            bool isMainRoutine = false;
            List<Statement> inputStatements = statements.ToList();
            List<Statement> result = new List<Statement>();

            int count = inputStatements.Count();
            int i = 0;
            while (i < count)
            {
                Statement currentStatement = new Statement(inputStatements[i].StatementType);
                currentStatement.FolderPath = inputStatements[i].FolderPath;

                if (!string.IsNullOrEmpty(nameOfRoutine))
                {
                    currentStatement.RoutineName = nameOfRoutine;
                }

                switch (currentStatement.StatementType)
                {
                    case StatementType.IJointMotionStatement:
                    case StatementType.ILinearMotionStatement:
                        currentStatement.Instruction = inputStatements[i].Instruction;
                        currentStatement.Points = inputStatements[i].Points;
                        result.Add(currentStatement);
                        break;
                    case StatementType.ISetDigitalOutputStatement:
                        // "SetDO DO1, 1;" is split at ';', then at the first space into ["SetDO",
                        // "DO1, 1"], then at ',' into ["DO1", " 1"]. Substring(2) turns "DO1" into
                        // port "1". Any value other than "0" becomes "true".
                        string[] splittedLine = inputStatements[i].Instruction.Split(';')[0].Split(new[] { ' ' }, 2);
                        if (splittedLine.Count() > 1)
                        {
                            splittedLine = splittedLine[1].Split(',');
                            var id = splittedLine[0].Substring(2);

                            if (splittedLine.Last().Trim() == "0")
                                currentStatement.Value = "false"; 
                            else
                                currentStatement.Value = "true";

                            if (int.TryParse(id, out int port))
                            {
                                currentStatement.Port = port;
                            }
                            else
                            {
                                // A signal whose name does not end in a number cannot be given a
                                // port, so it is kept as a comment that holds the original text.
                                currentStatement.StatementType = StatementType.ICommentStatement;
                                currentStatement.Instruction = inputStatements[i].Instruction;
                            }
                                
                        }
                        result.Add(currentStatement);
                        break;
                    case StatementType.ICallStatement:

                        //insert subroutine code                        
                        var subroutineName = inputStatements[i].Instruction.Split(';')[0].TrimStart();
                        string text = "PROC " + subroutineName + "()";
                        string otherText = "PROC " + subroutineName + "( )";
                        var startOfRoutine = GetStartOfSubRoutineDefinition(text, otherText);

                        // A call to a routine that no module defines is kept as a plain IStatement
                        // with its original text.
                        if (startOfRoutine < 0)
                        {                           
                            currentStatement.Instruction = inputStatements[i].Instruction;
                            currentStatement.StatementType = StatementType.IStatement;
                            result.Add(currentStatement);
                            break;
                        }

                        var endOfRoutine = GetEndOfSubRoutineDefinition(startOfRoutine);

                        if (endOfRoutine < 0)
                        {
                            // The break leaves only the switch, so the call is dropped and the
                            // loop goes on. Interpret checks ErrorMessage after this pass and
                            // returns false.
                            this.RobotProgramData.ErrorMessage=Labels.ErrorDuringInterpretation + Labels.ErrorNoEndForSubRoutine;
                            break;
                        }
                        currentStatement.Instruction = subroutineName;                               
                        List<Statement> listOfStatements = new List<Statement>();
                        // The indices come from GetStartOfSubRoutineDefinition and
                        // GetEndOfSubRoutineDefinition, which search the full InputStatements list
                        // across all modules. So the body is copied from InputStatements, not from
                        // the local inputStatements list, which may be only a routine body.
                        for (int j = startOfRoutine + 1; j < endOfRoutine; j++)
                        {
                            listOfStatements.Add(InputStatements[j]);
                        }
                        // Passing the routine name tags every inlined statement and variable with
                        // it, which keeps IsMain false for variables assigned inside routines.
                        var innerStatements = CreateCombinedStatements(listOfStatements,subroutineName);
                        foreach (var ist in innerStatements)
                        {
                            currentStatement.InnerStatements.Add(ist);
                        }
                        result.Add(currentStatement); 
                        break;
                    case StatementType.ISubRoutineStatement:
                        //get the index of the end of the routine definition and set i to this index
                        i = GetEndOfSubRoutineDefinition(i);
                        if (i < 0)
                        {
                            this.RobotProgramData.ErrorMessage=Labels.ErrorDuringInterpretation + Labels.ErrorNoEndForSubRoutine;
                            // Setting i to count stops the loop when a routine has no end
                            // statement.
                            i = count;
                        }
                        break;
                    case StatementType.IEndStatement:
                        break;
                    case StatementType.ISetBaseStatement:
                    case StatementType.ISetToolStatement:
                        //ignores the tool and wobj definitions
                        //fills the point name and position only
                        var firstIndex = 1;
                        if (currentStatement.StatementType == StatementType.ISetBaseStatement)
                        {
                            currentStatement.Instruction = inputStatements[i].Instruction;
                            firstIndex = 0;
                        }
                        // "wobj1:=[...]" split on ':' and '=' gives ["wobj1", "", "[...]"], so
                        // loc[2] holds the data. firstIndex 0 reads the wobjdata layout and 1
                        // reads the tooldata layout in FillPointData.
                        var loc = inputStatements[i].Instruction.Split(':', '=');
                        Point pos = new Point();
                        pos.PointName = loc[0];


                        if (loc.Count() > 2)
                        {
                            FillPointData(loc[2], pos, firstIndex);
                        }
                       
                        currentStatement.Points.Add(pos);
                        result.Add(currentStatement);
                        break;
                    case StatementType.IDelayStatement:
                        var del = inputStatements[i].Instruction.Split(' ');
                        if (del.Count() > 1)
                        {
                            // "WaitTime 0.5;" keeps "0.5".
                            currentStatement.Instruction = del[1].Split(';')[0];
                        }
                        result.Add(currentStatement);
                        break;
                    case StatementType.IWaitDigitalInputStatement:
                        string line = inputStatements[i].Instruction;
                        string[] waitParts = line.Split(';')[0].Split(new[] { ' ' }, 2);
                        if (waitParts.Count() > 1)
                        {
                            var s = waitParts[1];
                            waitParts = s.Split(',');
                            // Parsing follows SetDO, but the state is written as "True" or "False"
                            // with capital letters, while SetDO writes lower-case values.
                            string id = waitParts[0].Substring(2);
                            string state = waitParts.Last().Trim();
                            if (state == "0")
                                state = "False";
                            else
                                state = "True";

                            currentStatement.Value = state;

                            if (int.TryParse(id, out int port))
                            {
                                currentStatement.Port = port;
                            }
                            else
                            {
                                currentStatement.StatementType = StatementType.ICommentStatement;
                                currentStatement.Instruction = inputStatements[i].Instruction;
                            }
                        }
                        result.Add(currentStatement);

                        break;
                    case StatementType.IReturnStatement:
                        currentStatement.StatementType = StatementType.IReturnStatement;
                        result.Add(currentStatement);
                        break;
                    case StatementType.IHaltStatement:
                        currentStatement.StatementType = StatementType.IHaltStatement;
                        result.Add(currentStatement);
                        break;
                    case StatementType.IBreakStatement:
                        currentStatement.StatementType = StatementType.IBreakStatement;
                        result.Add(currentStatement);
                        break;
                    case StatementType.ICommentStatement:
                        currentStatement.Instruction = inputStatements[i].Instruction;
                        result.Add(currentStatement);
                        break;
                    case StatementType.ISetPropertyStatement:

                        string instruction = inputStatements[i].Instruction;

                        // "reg1:=5;" splits into ["reg1", "", "5;"], so the value is "5" once the
                        // ';' is removed.
                        var nameParts = instruction.Split('=', ':');
                        string setName = nameParts[0].Trim();
                        currentStatement.Target = setName;

                        if (nameParts.Count() > 2)
                        {
                            var setValue = nameParts[2].Trim();
                            if (setValue.EndsWith(";"))
                            {
                                setValue = setValue.Split(';')[0];
                            }
                            currentStatement.Value = setValue;
                            currentStatement.TypeOfValue = PropertyToInputType.GetVariableType(setValue);
                        }

                        // Only the first assignment to a name creates a Variable, so its Value is
                        // the first value met in statement order.
                        var foundInVar = VariableList.Where(x => x.Name == currentStatement.Target).Any();
                        if (!foundInVar)
                        {
                            Variable variable = new Variable();
                            variable.Name = currentStatement.Target;
                            variable.Value = currentStatement.Value;
                            variable.FolderPath = currentStatement.FolderPath;
                            // A variable counts as main only when it is assigned in the main
                            // module outside any inlined routine.
                            if (currentStatement.FolderPath == MainFilePath && string.IsNullOrEmpty(currentStatement.RoutineName))
                            {
                                variable.IsMain = true;
                            }
                            else
                            {
                                variable.IsMain = false;
                                variable.RoutineName = currentStatement.RoutineName;
                            }
                            VariableList.Add(variable);
                        }

                        result.Add(currentStatement);
                        break;
                    case StatementType.IPrintStatement:
                        string content = inputStatements[i].Instruction;
                        var cont = content.Split(new[] { ' ' }, 2);
                        if (cont.Count() > 1)
                        {
                            var c = cont[1];
                            // The printed text is the part between the first pair of double
                            // quotes. With no quote, Instruction stays unset.
                            var m = c.Split('"');
                            if (m.Count() > 1)
                            {
                                currentStatement.Instruction = m[1];
                            }
                        }
                        result.Add(currentStatement);
                        break;
                    default:
                        if (inputStatements[i].Instruction.StartsWith("PROC"))
                        {
                            if (!isMainRoutine)
                            {
                                // The first PROC line seen marks the main routine. Its name is the
                                // text between the first space and the first '(', e.g. "PROC
                                // main()" gives "main".
                                isMainRoutine = true;
                                var mainProc = inputStatements[i].Instruction.Split(' ','(');
                                this.RobotProgramData.MainRoutine.Header = mainProc[1];
                            }
                            else
                            {
                                // A second PROC line at this level ends the pass: i becomes the
                                // last index and the i++ below stops the loop. Only the first
                                // routine becomes the main body; other routines are reached only
                                // through calls that inline them.
                                i = statements.Count()-1;
                            }                            
                        }
                        else if(!inputStatements[i].Instruction.StartsWith("MODULE")&& !inputStatements[i].Instruction.StartsWith("ENDMODULE"))
                        {
                            result.Add(inputStatements[i]);
                        }
                        break;
                }

                i++;
            }

            return result;
        }


        public int GetStartOfSubRoutineDefinition(string name, string otherName)
        {
            return InputStatements.FindIndex(x => x.Instruction == name||x.Instruction==otherName);
        }

        public int GetEndOfSubRoutineDefinition(int start)
        {
            return InputStatements.FindIndex(start + 1, x => x.StatementType == StatementType.IEndStatement);
        }

        public List<Statement> AssignIfStatements(List<Statement> statementsToSort)
        {
            List<Statement> result = new List<Statement>();
            var i = 0;
            while (i < statementsToSort.Count())
            {
                if (statementsToSort[i].StatementType == StatementType.IIfStatement)
                {
                    // With Else true the search stops at the first ELSE or ENDIF at the same
                    // nesting depth. Without an ELSE, elseIndex equals endIfIndex, so the
                    // then-part runs up to ENDIF and the else-part loop is empty.
                    var elseIndex = SearchForElseOrEndIf(statementsToSort, true, i);
                    var endIfIndex = SearchForElseOrEndIf(statementsToSort, false, i);
                    if (endIfIndex == -1)
                    {
                       this.RobotProgramData.ErrorMessage=Labels.ErrorDuringInterpretation + Labels.ErrorNoEndForIf;
                        break;
                    }
                    result.Add(AddIfStatementToList(statementsToSort, i, elseIndex, endIfIndex));
                    // i moves to ENDIF, and the i++ below steps past it, so the ENDIF is not
                    // copied into the result.
                    i = endIfIndex;
                }
                else if (statementsToSort[i].StatementType == StatementType.ICallStatement)
                {
                    statementsToSort[i].InnerStatements = AssignIfStatements(statementsToSort[i].InnerStatements);
                    result.Add(statementsToSort[i]);
                }
                else
                {
                    result.Add(statementsToSort[i]);
                }
                i++;
            }

            return result;
        }

        public Statement AddIfStatementToList(List<Statement> list , int startIndex, int elseIndex, int endIfIndex)
        {

            Statement stat = new Statement(StatementType.IIfStatement);
            stat.Instruction = GetIfCondition(list[startIndex].Instruction);
            List<Statement> buffer = new List<Statement>();
            //ThenStatements
            for (int j = startIndex + 1; j < elseIndex; j++)
            {
                buffer.Add(list[j]);
            }
            stat.ThenStatements = AssignIfStatements(buffer);
            buffer.Clear();

            //else
            for (int k = elseIndex + 1; k <endIfIndex; k++)
            {
                buffer.Add(list[k]);
            }
            stat.ElseStatements = AssignIfStatements(buffer);
            
            return stat;
        }

        public List<Statement> AssignWhileStatements(List<Statement> statements)
        {
            List<Statement> result = new List<Statement>();          

            var i = 0;
            while (i < statements.Count())
            {
                if (statements[i].StatementType == StatementType.IWhileStatement)
                {
                    var endWhileIndex = SearchForEndWhile(statements, i);
                    if (endWhileIndex == -1)
                    {
                        this.RobotProgramData.ErrorMessage=Labels.ErrorDuringInterpretation + Labels.ErrorNoEndForWhile;
                        break;
                    }
                    result.Add(AddWhileStatementToList(statements, i, endWhileIndex));
                    i = endWhileIndex;

                }
                else if (statements[i].StatementType == StatementType.IIfStatement)
                {
                    statements[i].ThenStatements = AssignWhileStatements(statements[i].ThenStatements);
                    statements[i].ElseStatements = AssignWhileStatements(statements[i].ElseStatements);
                    result.Add(statements[i]);
                } 
                else if (statements[i].StatementType == StatementType.ICallStatement)
                {
                    statements[i].InnerStatements = AssignWhileStatements(statements[i].InnerStatements);
                    result.Add(statements[i]);
                } 
                else
                {
                    result.Add(statements[i]);
                }
                i++;
            }
                             
            return result;

        }

        public Statement AddWhileStatementToList(List<Statement> list, int startIndex, int endWhileIndex)
        {
            //Inner
            Statement stat = new Statement(StatementType.IWhileStatement);
            stat.Instruction = GetWhileCondition(list[startIndex].Instruction);
            List<Statement> buffer = new List<Statement>();

            for (int j = startIndex + 1; j < endWhileIndex; j++)
            {
                buffer.Add(list[j]);
            }
            stat.InnerStatements = AssignWhileStatements(buffer);
            buffer.Clear();

            return stat;
        }

        public string GetWhileCondition(string line)
        {
            // "WHILE reg1 < 5 DO ! note" gives "WHILE reg1 < 5 DO" once the comment after '!' is
            // cut. Substring(6) removes "WHILE " and Remove drops the final "DO", which leaves
            // "reg1 < 5". Operators are replaced only where spaces surround them, so a leading NOT
            // stays as it is.
            var conditionText = line.Split('!')[0].Trim().Substring(6).Trim();

            string condition = conditionText.Remove(conditionText.Count() - 2).Trim();
            condition=condition.Replace(" AND ", " && ");
            condition=condition.Replace(" and ", " && ");
            condition=condition.Replace(" OR ", " || ");
            condition=condition.Replace(" or ", " || ");
            condition=condition.Replace(" NOT ", " ! ");
            condition=condition.Replace(" not ", " ! ");
            condition=condition.Replace(" <> ", " != ");

            return condition;
        }

        public string GetIfCondition(string line)
        {
            var conditionText = line.Split('!')[0].Trim();

            // "IF a <> 1 THEN" loses "THEN" here, becomes "IF a != 1" after the replacements, and
            // Substring(2) below removes "IF", which leaves "a != 1".
            string condition = conditionText.Remove(conditionText.Count() - 4).Trim();
            condition=condition.Replace(" AND ", " && ");
            condition=condition.Replace(" and ", " && ");
            condition=condition.Replace(" OR ", " || ");
            condition=condition.Replace(" or ", " || ");
            condition=condition.Replace(" NOT ", " ! ");
            condition=condition.Replace(" not ", " ! ");
            condition=condition.Replace(" <> ", " != ");

            return condition.Substring(2).Trim();
        }

        public int SearchForEndWhile(List<Statement> listToSearch, int startIndex)
        {
            // This counts nested WHILE lines, so only an ENDWHILE at depth zero closes the block.
            // The result is -1 when none is found.
            var whileCount = 0;
            var endWhileIndex = -1;
            for (int j = startIndex + 1; j < listToSearch.Count; j++)
            {
                if (listToSearch[j].StatementType == StatementType.IEndWhileStatement)
                {
                    if (whileCount == 0)
                    {
                        endWhileIndex = j;
                        break;
                    }
                    whileCount--;
                }
                else if (listToSearch[j].StatementType == StatementType.IWhileStatement)
                {
                    whileCount++;
                }
            }

            return endWhileIndex;
        }

        public int SearchForElseOrEndIf(List<Statement> statementsToSort, bool Else, int startIndex)
        {
            var ifCounter = 0;
            var index = -1;
            for (int j = startIndex + 1; j < statementsToSort.Count; j++)
            {
                if (Else)
                {
                    // A nested IF raises the depth, and its ELSE is ignored because only a depth
                    // of zero ends the search.
                    if (statementsToSort[j].StatementType == StatementType.IIfStatement)
                    {
                        ifCounter++;
                    }
                    else if (statementsToSort[j].StatementType == StatementType.IEndIfStatement)
                    {
                        if (ifCounter == 0)
                        {
                            index = j;
                            break;
                        }
                        ifCounter--;
                    }
                    else if (statementsToSort[j].StatementType == StatementType.IElseStatement)
                    {
                        if (ifCounter == 0)
                        {
                            index = j;
                            break;
                        }
                    }
                }
                else
                {
                    if (statementsToSort[j].StatementType == StatementType.IIfStatement)
                    {
                        ifCounter++;
                    }
                    else if (statementsToSort[j].StatementType == StatementType.IEndIfStatement)
                    {
                        if (ifCounter == 0)
                        {
                            index = j;
                            break;
                        }
                        ifCounter--;
                    }
                }
            }

            return index;
        }



        public void SetMotionStatements(Statement statement, IStatement item, IRobot SelectedRobot, Dictionary<string, string> ToolAndBasesName, List<string> BasesInUse, List<string> ToolsInUse)
        {
            var statementType = statement.StatementType;

            if (statementType != StatementType.IJointMotionStatement &&
                statementType != StatementType.ILinearMotionStatement)
            {
                return;
            }

            string tool = "tool0";
            string baseName = "wobj0";
            double speed = 0.0;
            double zone = 0.0;

            string instruction = statement.Instruction;
            string[] instructionSplitted = instruction.Split(';')[0].Split(new[] { ' ' }, 2);

            string arguments = instructionSplitted[1];
            // "p10, v100, z10, tool1\WObj:=wobj1" has its spaces removed and is split on , \ : =
            // into [p10, v100, z10, tool1, WObj, "", wobj1]. Index 6 is the work object, which is
            // present only when \WObj is given.
            instructionSplitted = arguments.Replace(" ", "").Split(',', '\\', ':', '=');
            string name = instructionSplitted[0];

            if (!statement.Points.Any())
            {
                return;
            }

            Point pointObj = new Point();

            // When no attached point has exactly this name, the default Point is used, with all
            // coordinates at zero, even though Points is not empty.
            if (statement.Points.Any(x => x.PointName == name))
            {
                pointObj = statement.Points.First(x => x.PointName == name);
            }
            
            // Speed, zone and tool are read only when at least four fields follow the instruction
            // name. Otherwise speed and zone stay 0 and the tool stays tool0.
            if (instructionSplitted.Count() > 3)
            {
                speed = GetSpeed(instructionSplitted[1]);
                zone = GetZone(instructionSplitted[2]);
                tool = instructionSplitted[3];
            }
            if (instructionSplitted.Count() > 6)
            {
                baseName = instructionSplitted[6];
            }


            double[] extJoints = { pointObj.E1, pointObj.E2, pointObj.E3, pointObj.E4, pointObj.E5, pointObj.E6 };

            (item as IPositionStatement).Positions[0].TransformationInReference = GetMatrix(pointObj);

            // The wobj0 and tool0 defaults leave the item's base and tool unchanged. Other names
            // are matched against the controller in any letter case, and an unknown name is
            // ignored.
            if (baseName != "wobj0")
            {
                if (SelectedRobot.RobotController.Bases.Where(x => x.Name.ToLower() == baseName.ToLower()).Any())
                {
                    var frame = SelectedRobot.RobotController.Bases.Where(x => x.Name.ToLower() == baseName.ToLower()).First();
                    (item as IPositionStatement).Base = frame;
                }
            }

            if (tool != "tool0")
            {
                if (SelectedRobot.RobotController.Tools.Where(x => x.Name.ToLower() == tool.ToLower()).Any())
                {
                    var frame = SelectedRobot.RobotController.Tools?.Where(x => x.Name.ToLower() == tool.ToLower()).First();
                    (item as IPositionStatement).Tool = frame;
                }
            }

            (item as IPositionStatement).Positions[0].SetExternalJoints(extJoints);
            (item as IPositionStatement).Positions[0].SetJoints(GetInternalJoints(pointObj)); 

            switch (statementType)
            {
                // Only joint motions take the configuration value C3, and the speed is stored as
                // JointForce here but as MaxSpeed for linear motions.
                case StatementType.IJointMotionStatement:

                    (item as IJointMotionStatement).Configuration = pointObj.C3;
                    (item as IJointMotionStatement).JointForce = speed;
                    (item as IJointMotionStatement).AccuracyValue = zone;

                    break;

                case StatementType.ILinearMotionStatement:

                    (item as ILinearMotionStatement).MaxSpeed=speed;
                    (item as ILinearMotionStatement).AccuracyValue = zone;

                    break;


                default:
                    break;
            }


        }

        public void AssignPointsToStatements()
        {
            var statements = InputStatements.ToList();

            foreach (var statement in statements)
            {              
                foreach (var point in PointList)
                {
                    // This is a substring match, so the point "p1" also attaches to an instruction
                    // naming "p10", and one statement can collect several points.
                    // SetMotionStatements therefore picks its point again by exact name.
                    if (statement.Instruction.Contains(point.PointName))
                    {
                        statement.Points.Add(point);
                    }
                }
            }

            InputStatements = statements.ToList();
        }

        public Statement AddStatements(string line, string folderPath)
        {
            Statement st = new Statement(ABBStatementCheck.GetStatementType(line));
            st.Instruction = line;
            //remove .mod part from fileName
            st.FolderPath = Path.ChangeExtension(folderPath, null);

            return st;
        }

        public void AddPointsToPointListAndToolBases(string line)
        {
            Point point = new Point();

            var splittedLine = line.Split(':');
            if (splittedLine.Count() > 0)
            {
                var pointType = splittedLine[0].Split(' ');
                // "PERS robtarget p10" must split on single spaces into three parts. Otherwise the
                // line adds no point.
                if (pointType.Count() > 2)
                {
                    point.PointType = pointType[1].ToLower();
                    point.PointName =pointType[2];

                    if (point.PointType == "wobjdata")
                    {
                        // Tool and work object names are lower-cased. Robtarget names keep their
                        // case, because AssignPointsToStatements matches point names by
                        // case-sensitive substring.
                        point.PointName = point.PointName.ToLower();
                        FillPointData(line, point, 0);
                        ToolBasePoints.Add(point);
                        PointList.Add(point);
                    }
                    else if (point.PointType == "tooldata")
                    {
                        point.PointName = point.PointName.ToLower();
                        FillPointData(line, point, 1);
                        ToolBasePoints.Add(point);
                        PointList.Add(point);
                    }
                    else if (point.PointType == "robtarget")
                    {
                        FillPointData(line, point, 2);
                        PointList.Add(point);
                    }                 
                }
            }
        }

        public void SetBaseStatement(Statement statement, IStatement item, IRobot SelectedRobot, Dictionary<string, string> ToolAndBasesName, List<string> BasesInUse)
        {
            // CreateCombinedStatements adds one point to every set-base statement, so First has an
            // element for statements built there.
            Point point = statement.Points.First();

            if (point.PointName != null)
            {
                var number = point.PointName;
                if (number != "wobj0")
                {
                    // A controller base named "wobj" plus the point name is tried first, then a
                    // base whose name equals the point name in any letter case. With no match,
                    // Base stays unchanged.
                    if (SelectedRobot.RobotController.Bases.Where(x => x.Name == "wobj" + number).Any())
                    {
                        var frame = SelectedRobot.RobotController.Bases.Where(x => x.Name == "wobj" + number).First();
                        (item as ISetBaseStatement).Base = frame;
                    }
                    else if (SelectedRobot.RobotController.Bases.Where(x => x.Name.ToLower() == number.ToLower()).Any())
                    {
                        var frame = SelectedRobot.RobotController.Bases.Where(x => x.Name.ToLower() == number.ToLower()).First();
                        (item as ISetBaseStatement).Base = frame;
                    }
                }
            }
            
            (item as ISetBaseStatement).Position = GetMatrix(point);

        }

        public void SetToolStatement(Statement statement, IStatement item, IRobot SelectedRobot, Dictionary<string, string> ToolAndBasesName, List<string> ToolsInUse)
        {
            Point point = statement.Points.First();

            if (point.PointName != null)
            {
                var number = point.PointName;
                if (number != "tool0")
                {
                    // The lookup follows SetBaseStatement, using "tool" plus the point name first
                    // and then a case-insensitive match on the name.
                    if (SelectedRobot.RobotController.Tools.Where(x => x.Name == "tool" + number).Any())
                    {
                        var frame = SelectedRobot.RobotController.Tools?.Where(x => x.Name == "tool" + number).First();
                        (item as ISetToolStatement).Tool = frame;
                    }
                    else if (SelectedRobot.RobotController.Tools.Where(x => x.Name.ToLower() == number.ToLower()).Any())
                    {
                        var frame = SelectedRobot.RobotController.Tools?.Where(x => x.Name.ToLower() == number.ToLower()).First();
                        (item as ISetToolStatement).Tool = frame;
                    }
                }
            }

            (item as ISetToolStatement).Position = GetMatrix(point);
        }


        private double GetSpeed(string speedName)
        {
            double value = 0.0;

            // The first character is dropped: "v100" gives 100 and "vmax" gives 5000. Any other
            // text fails in double.Parse.
            string v = speedName.Substring(1);

            if (v == "max")
            {
                value = 5000;
            }
            else
            {
                value = double.Parse(v, CultureInfo.InvariantCulture);
            }

            return value;
        }

        private double GetZone(string zoneName)
        {
            double value = 0.0;

            // "fine" gives zone 0. Otherwise the first character is dropped, so "z50" gives 50.
            switch (zoneName)
            {
                case "fine":
                    ;
                    break;

                default:
                    {
                        value = double.Parse(zoneName.Substring(1), CultureInfo.InvariantCulture);
                    }
                    break;
            }

            return value;
        }
        /// <summary>
        /// Each configuration value is multiplied by 90, and 89 is added when the result is
        /// negative: cf = -1 gives -1 and cf = 2 gives 180. The list has six entries, with C0 at
        /// index 0, C1 at index 3 and C2 at index 5 and zeros elsewhere, and the order must match
        /// SetJoints.
        /// </summary>
        private List<double> GetInternalJoints(Point point)
        {
            List<double> values = new List<double>();

            var jointValue = 0.0;

            jointValue = point.C0 * 90;
            if (jointValue < 0.0)
                jointValue += 89.0;

            values.Add(jointValue);

            values.Add(0.0);
            values.Add(0.0);

            jointValue = point.C1 * 90;
            if (jointValue < 0.0)
                jointValue += 89.0;
            values.Add(jointValue);

            values.Add(0.0);

            jointValue = point.C2 * 90;
            if (jointValue < 0.0)
                jointValue += 89.0;
            values.Add(jointValue);

            return values;
        }

        private Matrix GetMatrix(Point point)
        {
            Matrix matrix = new Matrix();

            matrix.Px = point.X;
            matrix.Py = point.Y;
            matrix.Pz = point.Z;

            // The four orientation values go in the order in which FillPointData parsed them from
            // the declaration.
            matrix.SetQuaternion(new Vector3() { X = point.Qx, Y = point.Qy, Z = point.Qz, W = point.Qw });

            return matrix;
        }

        private void FillPointData(string line, Point point, int pointType)
        {
            // The line is split on '[' and ']'. For
            // "p10:=[[1,2,3],[1,0,0,0],[0,-1,0,0],[9E9,...]]" the position is piece 2, the
            // orientation piece 4, the configuration piece 6 and the external axes piece 8, which
            // is why pointType 2 needs more than eight pieces.
            var posOreintPart = line.Split('[', ']');
            if (pointType == 0)
            {
                // In a wobjdata declaration, pieces 3 and 5 are the first nested pose after the
                // leading flags and string.
                if (posOreintPart.Count() > 5)
                {
                    var pos = posOreintPart[3].Split(',');
                    if (pos.Count() > 2)
                    {
                        point.X = double.Parse(pos[0], CultureInfo.InvariantCulture);
                        point.Y = double.Parse(pos[1], CultureInfo.InvariantCulture);
                        point.Z = double.Parse(pos[2], CultureInfo.InvariantCulture);
                    }
                    var orient = posOreintPart[5].Split(',');
                    if (orient.Count() > 3)
                    {
                        point.Qx = double.Parse(orient[0], CultureInfo.InvariantCulture);
                        point.Qy = double.Parse(orient[1], CultureInfo.InvariantCulture);
                        point.Qz = double.Parse(orient[2], CultureInfo.InvariantCulture);
                        point.Qw = double.Parse(orient[3], CultureInfo.InvariantCulture);
                    }
                }
            }
            else if (pointType == 1)
            {
                // When the fourth piece is empty or starts with t or f, the pose is read from
                // pieces 5 and 7; otherwise it is read from pieces 3 and 5.
                if (posOreintPart.Count() > 3 && (string.IsNullOrEmpty(posOreintPart[3]) || posOreintPart[3].Trim().ToLower().StartsWith("t") || posOreintPart[3].Trim().ToLower().StartsWith("f")))
                {
                    if (posOreintPart.Count() > 7)
                    {
                        var pos = posOreintPart[5].Split(',');
                        if (pos.Count() > 2)
                        {
                            point.X = double.Parse(pos[0], CultureInfo.InvariantCulture);
                            point.Y = double.Parse(pos[1], CultureInfo.InvariantCulture);
                            point.Z = double.Parse(pos[2], CultureInfo.InvariantCulture);
                        }
                        var orient = posOreintPart[7].Split(',');
                        if (orient.Count() > 3)
                        {
                            point.Qx = double.Parse(orient[0], CultureInfo.InvariantCulture);
                            point.Qy = double.Parse(orient[1], CultureInfo.InvariantCulture);
                            point.Qz = double.Parse(orient[2], CultureInfo.InvariantCulture);
                            point.Qw = double.Parse(orient[3], CultureInfo.InvariantCulture);
                        }
                    }
                }
                else
                {
                    if (posOreintPart.Count() > 5)
                    {
                        var pos = posOreintPart[3].Split(',');
                        if (pos.Count() > 2)
                        {
                            point.X = double.Parse(pos[0], CultureInfo.InvariantCulture);
                            point.Y = double.Parse(pos[1], CultureInfo.InvariantCulture);
                            point.Z = double.Parse(pos[2], CultureInfo.InvariantCulture);
                        }
                        var orient = posOreintPart[5].Split(',');
                        if (orient.Count() > 3)
                        {
                            point.Qx = double.Parse(orient[0], CultureInfo.InvariantCulture);
                            point.Qy = double.Parse(orient[1], CultureInfo.InvariantCulture);
                            point.Qz = double.Parse(orient[2], CultureInfo.InvariantCulture);
                            point.Qw = double.Parse(orient[3], CultureInfo.InvariantCulture);
                        }
                    }
                }
            }
            else if (pointType == 2)
            {
                if (posOreintPart.Count() > 8)
                {
                    var pos = posOreintPart[2].Split(',');
                    if (pos.Count() > 2)
                    {
                        point.X = double.Parse(pos[0], CultureInfo.InvariantCulture);
                        point.Y = double.Parse(pos[1], CultureInfo.InvariantCulture);
                        point.Z = double.Parse(pos[2], CultureInfo.InvariantCulture);
                    }
                    var orient = posOreintPart[4].Split(',');
                    if (orient.Count() > 3)
                    {
                        point.Qx = double.Parse(orient[0], CultureInfo.InvariantCulture);
                        point.Qy = double.Parse(orient[1], CultureInfo.InvariantCulture);
                        point.Qz = double.Parse(orient[2], CultureInfo.InvariantCulture);
                        point.Qw = double.Parse(orient[3], CultureInfo.InvariantCulture);
                    }

                    //configuration
                    var config = posOreintPart[6].Split(',');
                    if (config.Count() > 3)
                    {
                        point.C0 = int.Parse(config[0], CultureInfo.InvariantCulture);
                        point.C1 = int.Parse(config[1], CultureInfo.InvariantCulture);
                        point.C2 = int.Parse(config[2], CultureInfo.InvariantCulture);
                        point.C3 = int.Parse(config[3], CultureInfo.InvariantCulture);
                    }

                    // External axes are read only when all six values are present.
                    var extAx = posOreintPart[8].Split(',');
                    if (extAx.Count() > 5)
                    {
                        point.E1 = double.Parse(extAx[0], CultureInfo.InvariantCulture);
                        point.E2 = double.Parse(extAx[1], CultureInfo.InvariantCulture);
                        point.E3 = double.Parse(extAx[2], CultureInfo.InvariantCulture);
                        point.E4 = double.Parse(extAx[3], CultureInfo.InvariantCulture);
                        point.E5 = double.Parse(extAx[4], CultureInfo.InvariantCulture);
                        point.E6 = double.Parse(extAx[5], CultureInfo.InvariantCulture);
                    }
                }
            }
        }
    }
}
