/*
 * Parses a folder of robot program text files (.SRC files with statements, .DAT files with point
 * and variable declarations, plus an optional config data file) into RobotProgramData, and later
 * copies the parsed statements onto simulation statement objects. Interpret runs in a fixed order:
 * every DAT file is read before any SRC file, so PointList and VariableList are filled by the time
 * motion folds are combined. The config file then adds tool and base data. Three passes reshape
 * the flat SRC statement list: CreateCombinedStatements folds motions and inlines called routines,
 * AssignIfStatements nests IF blocks, and AssignWhileStatements nests WHILE blocks. The public
 * lists and RobotProgramData.ErrorMessage are state shared by these passes, and Interpret stops
 * after any pass that sets ErrorMessage. SetMotionStatements, SetToolStatement and
 * SetBaseStatement are called separately, each with a finished Statement and its matching
 * IStatement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Lanlarel.Localize;
using VisualComponents.Create3D;
using IStatement = VisualComponents.Create3D.IStatement;

namespace PreProcessorAddon
{
    /// <summary>
    /// Holds all parsing state for one Interpret call in public lists. Interpret clears the SRC,
    /// point, variable, tool/base and combined lists at its start, so an instance can be reused for
    /// another folder.
    /// </summary>
    public class KUKAInterpreter : IRobotLanguageInterpreter
    {
        /// <summary>
        /// File name of the main SRC, without folder or extension: "C:\prog\Main.src" becomes
        /// "Main". The ISetPropertyStatement case compares it with each statement's FolderPath to
        /// decide whether a variable belongs to the main routine.
        /// </summary>
        public string MainFilePath;
        public IRobotLanguageSettings Settings { private get; set; }
        /// <summary>
        /// Receives the finished routine, the points and the variables. Its ErrorMessage is the
        /// only error channel between the passes, and Interpret reads it after each pass.
        /// </summary>
        public RobotProgramData RobotProgramData { get; set; } = new RobotProgramData();
        /// <summary>
        /// Flat list of statements from every SRC file, in read order, with the main file first.
        /// Call and subroutine handling index straight into this list, so it must not change while
        /// CreateCombinedStatements runs.
        /// </summary>
        public List<Statement> StatementListSRC { get; set; } = new List<Statement>();
        public List<Statement> StatementListDAT { get; set; } = new List<Statement>();
        /// <summary>
        /// Output of the first pass; AssignIfStatements reads it.
        /// </summary>
        public List<Statement> CombinedStatements { get; set; } = new List<Statement>();
        /// <summary>
        /// Points from DAT and config declarations. Each point is tagged with the file it came from
        /// (FolderPath) or with IsConfig. AssignPointsToStatements finds points by name among those
        /// tags.
        /// </summary>
        public List<Point> PointList { get; set; } = new List<Point>();
        /// <summary>
        /// Variables from DAT declarations, plus the ones CreateCombinedStatements adds for
        /// assignments it meets in SRC code.
        /// </summary>
        public List<Variable> VariableList { get; set; } = new List<Variable>();
        /// <summary>
        /// One entry per TOOL_ or BASE_ line of the config file, handed to
        /// RobotProgramData.FillPoints.
        /// </summary>
        public List<Point> ToolBasePoints { get; set; } = new List<Point>();
        
        /// <summary>
        /// Returns false when the main SRC/DAT pair is missing or when any pass sets ErrorMessage;
        /// otherwise it returns true with MainRoutine filled. The main name must match exactly,
        /// with an all-uppercase or all-lowercase extension: mainFile "Main" matches "Main.SRC" or
        /// "Main.src", but not "Main.Src" or "main.src".
        /// </summary>
        public bool Interpret(string folderPath, string mainFile, string folderConfigPath, string configFile)
        {
            // Resetting the lists lets a second call start fresh. RobotProgramData keeps the same
            // object, and only its ErrorMessage is reset here.
            CombinedStatements.Clear();
            PointList.Clear();
            StatementListSRC.Clear();
            VariableList.Clear();
            ToolBasePoints.Clear();
            this.RobotProgramData.ErrorMessage = null;

            DirectoryInfo dir = new DirectoryInfo(folderPath);
            FileInfo[] fileInfo = dir.GetFiles();

            string mainFileNameSrc = mainFile + ".SRC";
            string mainFileNameSrcLow = mainFile + ".src";
            string mainFileNameDat = mainFile + ".DAT";
            string mainFileNameDatLow = mainFile + ".dat";

            // The extension test is case-sensitive on exactly ".DAT"/".dat" and ".SRC"/".src";
            // files with mixed-case extensions are ignored.
            List<FileInfo> datList = fileInfo.Where(x => x.FullName.EndsWith(".DAT") || x.FullName.EndsWith(".dat")).ToList();
            List<FileInfo> srcList = fileInfo.Where(x => x.FullName.EndsWith(".SRC") || x.FullName.EndsWith(".src")).ToList();

            var mainSrc = srcList.Where(x => x.Name == mainFileNameSrc || x.Name == mainFileNameSrcLow);
            var mainDat = datList.Where(x => x.Name == mainFileNameDat || x.Name == mainFileNameDatLow);

            // The main program needs both its SRC and its DAT. Without either one, nothing is
            // parsed and the method returns false.
            if (mainSrc != null && mainSrc.Any() && mainDat != null && mainDat.Any())
            {
                // Keeps the text after the last backslash and before the first dot. A name with
                // more dots keeps only its first part, so "a.b.src" gives "a".
                MainFilePath = mainSrc.First().FullName.Split('\\').Last().Split('.')[0];
                // The main DAT goes first so its variables carry IsMain. All DAT files are read
                // before any SRC file, so points exist by the time motion statements look them up.
                this.ExtractDATFile(mainDat.First().FullName, true);
                var listWithoutMainAndFold = datList.Except(mainDat);

                // A "$config.dat" in the program folder (in any letter case) is kept out of the
                // ordinary DAT pass, as is the file named by configFile.
                string confName = "$config.dat";
                if (!string.IsNullOrEmpty(configFile) ||
                    fileInfo.Where(x => x.Name.ToLower() == confName).Any())
                {
                    // When configFile is null or empty these names are just ".DAT" and ".dat", so
                    // in that case only the "$config.dat" test below matches in practice.
                    string configFilePathDat = configFile + ".DAT";
                    string configFilePathDatLow = configFile + ".dat";
                    if (datList.Where(x => x.Name == configFilePathDat || x.Name == configFilePathDatLow || x.Name.ToLower() == confName).Any())
                    {
                        var configDatFiles = datList.Where(x => x.Name == configFilePathDat || x.Name == configFilePathDatLow || x.Name.ToLower() == confName);
                        // Removing these files keeps their declarations from being tagged as
                        // points of an ordinary program file.
                        listWithoutMainAndFold = listWithoutMainAndFold.Except(configDatFiles);
                    }
                }

                // Every other DAT file is parsed as non-main, and its points are tagged with that
                // file's own name.
                foreach (FileInfo f in listWithoutMainAndFold)
                {
                    this.ExtractDATFile(f.FullName, false);
                }
                // The main SRC is read first so its statements lead StatementListSRC. The other
                // SRC files follow, which puts their DEF blocks into the same list where
                // GetStartOfSubRoutineDefinition can find them.
                this.ExtractSRCFile(mainSrc.First().FullName, true);

                var listWithoutMainAndFoldSrc = srcList.Except(mainSrc);
                foreach (FileInfo f in listWithoutMainAndFoldSrc)
                {
                    this.ExtractSRCFile(f.FullName, false);
                }

                // The config data file is read from folderConfigPath, not from the program folder,
                // and only when a name is given. A "$config.dat" found in the program folder is
                // only excluded above and is not read here.
                if (!string.IsNullOrEmpty(configFile))
                {
                    DirectoryInfo configDir = new DirectoryInfo(folderConfigPath);
                    FileInfo[] configFileInfo = configDir.GetFiles();
                    
                    string configFilePathDat = configFile + ".DAT";
                    string configFilePathDatLow = configFile + ".dat";
                    var configFiles = configFileInfo.Where(x => x.Name == configFilePathDat || x.Name == configFilePathDatLow);
                    
                    if (configFiles.Any())
                    {
                        // Only the first matching file is read.
                        this.ExtractConfigFile(configFiles.First().FullName);
                    }
                }

                // ToolBasePoints is empty when no config file was read.
                this.RobotProgramData.FillPoints(ToolBasePoints);
                // An empty routine name marks these statements as top level. Later, only a
                // top-level assignment in the main file makes a variable IsMain.
                this.CombinedStatements = this.CreateCombinedStatements(this.StatementListSRC, "");
                if (!string.IsNullOrEmpty(this.RobotProgramData.ErrorMessage))
                {
                    return false;
                }
                // IF nesting must come before WHILE nesting, because AssignWhileStatements
                // descends into the Then and Else lists that only this pass creates.
                List<Statement> ifStatements = this.AssignIfStatements(this.CombinedStatements);
                if (!string.IsNullOrEmpty(this.RobotProgramData.ErrorMessage))
                {
                    return false;
                }
                this.RobotProgramData.MainRoutine.FillStatements(this.AssignWhileStatements(ifStatements));
                if (!string.IsNullOrEmpty(this.RobotProgramData.ErrorMessage))
                {
                    return false;
                }
                // Runs after the passes because CreateCombinedStatements adds variables for SRC
                // assignments to VariableList.
                this.RobotProgramData.MainRoutine.FillVariables(this.VariableList);
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the config data file as UTF-8, while program files use ISO-8859-1. Lines starting
        /// with DECL or E6AXIS become points or variables with IsConfig set; TOOL and BASE lines
        /// become tool/base entries; all other lines are ignored.
        /// </summary>
        private void ExtractConfigFile(string configPath)
        {
            List<string> lines = new List<string>();
            using (StreamReader reader = new StreamReader(configPath, Encoding.UTF8))
            {
                // Collects lines until Peek reports no further character.
                while (reader.Peek() > 0)
                {
                    lines.Add(reader.ReadLine());
                }
            }

            List<string> pointDataStrings = new List<string>();
            List<string> toolBaseDatasStrings = new List<string>();
            foreach (string line in lines)
            {
                // Config lines are trimmed at both ends, which the StartsWith tests and AddPoints'
                // word splits depend on.
                string trimmed = line.Trim();
                if (trimmed.StartsWith("DECL") || trimmed.StartsWith("E6AXIS"))
                {
                    pointDataStrings.Add(trimmed);
                }
                else if( trimmed.StartsWith("TOOL") ||
                     trimmed.StartsWith("BASE"))
                {
                    toolBaseDatasStrings.Add(trimmed);
                }
            }
            
            // The full config path is passed as folderPath. IsConfig=true makes these points match
            // a statement from any program file in AssignPointsToStatements.
            this.AddPoints(pointDataStrings, configPath, false, true);
            this.AddToolBasePoints(toolBaseDatasStrings);
        }
        
        /// <summary>
        /// Drops the DAT header and passes every later non-empty line to AddPoints. Collection
        /// starts after ";ENDFOLD (EXTERNAL DECLARATIONS)", or at the first point-data declaration
        /// when that marker is missing.
        /// </summary>
        private void ExtractDATFile(string filePath, bool isMain)
        {
            // Once set, this flag stays true for the rest of the file, so the fold markers below
            // are tested only in the header.
            bool reachedAssigments = false;
            bool isInExternalDeclerations = false;
            bool isInUserExt = false;
            List<string> lines = new List<string>();
            using (StreamReader reader = new StreamReader(filePath, Encoding.GetEncoding("iso-8859-1")))
            {
                while (reader.Peek() > 0)
                {
                    lines.Add(reader.ReadLine());
                }
            }

            List<string> pointDataStrings = new List<string>();
            foreach (string line in lines)
            {
                // Only leading whitespace is removed; trailing text stays as it is for AddPoints.
                string currentLine = line.TrimStart();
                if (string.IsNullOrEmpty(currentLine))
                {
                    continue;
                }

                if (!reachedAssigments && currentLine.StartsWith(";FOLD EXTERNAL DECLARATIONS"))
                {
                    isInExternalDeclerations = true;
                }
                else if (!reachedAssigments && currentLine.StartsWith(";FOLD USER EXT"))
                {
                    isInUserExt = true;
                }
                else if (!reachedAssigments && currentLine.StartsWith(";ENDFOLD (USER EXT)"))
                {
                    isInUserExt = false;
                }
                else if (!reachedAssigments && currentLine.StartsWith(";ENDFOLD (EXTERNAL DECLARATIONS)"))
                {
                    reachedAssigments = true;
                }
                else
                {
                    // Fallback for files without the fold markers. Collection starts at the first
                    // DECL PDAT, LDAT, BASIS, FDAT or E6POS line, and any declarations above it
                    // are dropped.
                    if (!reachedAssigments && (currentLine.StartsWith("DECL PDAT") || currentLine.StartsWith("DECL LDAT") || 
                            currentLine.StartsWith("DECL BASIS") || currentLine.StartsWith("DECL FDAT") ||
                            currentLine.StartsWith("DECL E6POS")))
                    {
                        reachedAssigments = true;
                    }

                    // Lines after the header are collected without filtering. AddPoints ignores
                    // any that do not start with DECL or E6AXIS.
                    if(reachedAssigments)
                    {
                        pointDataStrings.Add(currentLine);
                    }
                }
            }
            // The tag is the file name without folder or extension, trimmed: "C:\p\Pick.dat" gives
            // "Pick". ExtractSRCFile derives FolderPath the same way, which is what lets a motion
            // in Pick.src find its points from Pick.dat.
            this.AddPoints(pointDataStrings, filePath.Split('\\').Last().Split('.')[0].Trim(), isMain, false);
        }

        /// <summary>
        /// Turns each line after ";ENDFOLD (INI)" into a Statement typed by
        /// KUKAStatementCheck.GetStatementType. DEF lines before that marker name the main routine
        /// (main file) or become statements that calls can be resolved against (other files).
        /// </summary>
        private void ExtractSRCFile(string filePath, bool isMain)
        {
            bool reachedMovements = false;
            List<string> lines = new List<string>();
            using (StreamReader reader = new StreamReader(filePath, Encoding.GetEncoding("iso-8859-1")))
            {
                while (reader.Peek() > 0)
                {
                    lines.Add(reader.ReadLine());
                }
            }

            foreach (string line in lines)
            {
                string currentLine = line.TrimStart();
                if (string.IsNullOrEmpty(currentLine))
                {
                    continue;
                }

                // Only DEF lines seen before the INI fold end get this treatment. A DEF later in
                // the file is stored as an ordinary statement by the branch below.
                if (!reachedMovements && currentLine.StartsWith("DEF"))
                {
                    if (isMain)
                    {
                        // Example: "DEF Main( )" split on space and '(' gives "DEF", "Main", ...,
                        // so Header becomes "Main". A lone "DEF" keeps the default "Main".
                        this.RobotProgramData.MainRoutine.Header = "Main";
                        var lineSplit = currentLine.Split(' ', '(');
                        if (lineSplit.Count() > 1)
                        {
                            this.RobotProgramData.MainRoutine.Header = lineSplit[1];
                        }

                        // Skips the INI test below, since a DEF line can't be that marker.
                        continue;
                    }
                    else
                    {
                        StatementType stType = KUKAStatementCheck.GetStatementType(currentLine);
                        Statement newStatement = new Statement();
                        newStatement.StatementType = stType;
                        newStatement.Instruction = currentLine;
                        // Kept without a FolderPath, so that GetStartOfSubRoutineDefinition can
                        // match "DEF name" for calls made from any file.
                        StatementListSRC.Add(newStatement);
                    }
                }
                // The marker line itself is not stored. Every later non-empty line, including
                // folds, END and comments, becomes a statement, because the combining passes rely
                // on fold and block markers.
                if (!reachedMovements && currentLine.StartsWith(";ENDFOLD (INI)"))
                {
                    reachedMovements = true;
                }
                else if (reachedMovements)
                {
                    StatementType stType = KUKAStatementCheck.GetStatementType(currentLine);
                    Statement newStatement = new Statement(stType);
                    newStatement.StatementType = stType;
                    newStatement.Instruction = currentLine;
                    // Same name derivation as the DAT tag, without the trim, so points and
                    // statements of one file share a FolderPath.
                    newStatement.FolderPath = filePath.Split('\\').Last().Split('.')[0];
                    StatementListSRC.Add(newStatement);
                }
            }

            // A file with no ";ENDFOLD (INI)" is stored whole: every non-empty line, trimmed at
            // both ends, becomes a statement tagged with the file name.
            if (!reachedMovements)
            {
                foreach (string line in lines)
                {
                    string currentLine = line.Trim();
                    if (string.IsNullOrEmpty(currentLine))
                    {
                        continue;
                    }
                    StatementType stType = KUKAStatementCheck.GetStatementType(currentLine);
                    Statement newStatement = new Statement();
                    newStatement.StatementType = stType;
                    newStatement.Instruction = currentLine;
                    newStatement.FolderPath = filePath.Split('\\').Last().Split('.')[0];
                    StatementListSRC.Add(newStatement);
                }
            }
        }

        /// <summary>
        /// Parses config lines such as TOOL_DATA[1]={X 10,Y 0,Z 50,A 0,B 0,C 0}. Splitting on '_',
        /// '[', ']' and ',' gives "TOOL", "DATA", "1", ..., so PointType becomes "DATA" and TOOL_NO
        /// becomes "1". The text after '=' is then read according to PointType.
        /// </summary>
        public void AddToolBasePoints(List<string> lines)
        {
            foreach (var line in lines)
            {
                Point newPoint = new Point();

                string[] valsTypeName = line.Split('_', '[', ']', ',');
                // Lines with fewer than three pieces, such as a bare "TOOL", produce no entry.
                if (valsTypeName.Count() > 2)
                {
                    newPoint.PointType = valsTypeName[1];

                    // Any prefix other than "tool" (in any case) is treated as a base, so a BASE
                    // line sets BASE_NO instead of TOOL_NO.
                    if (valsTypeName[0].ToLower() == "tool")
                    {
                        newPoint.TOOL_NO = valsTypeName[2];
                    }
                    else
                    {
                        newPoint.BASE_NO = valsTypeName[2];
                    }
                    // Only the piece after the first '=' is used below. A further '=' in the value
                    // cuts it short.
                    string[] dataOrName = line.Split('=');

                    if (dataOrName.Count() > 1)
                    {
                        // Only NAME, TYPE and DATA lines are kept; any other kind is dropped. Each
                        // line makes its own entry, so one tool number can show up as up to three
                        // entries.
                        if (newPoint.PointType == "NAME")
                        {
                            newPoint.PointName = "point";

                            // Example: TOOL_NAME[1,]="Gripper" splits on quotes to "", "Gripper",
                            // "", so the name is "Gripper". A value without quotes keeps the name
                            // "point".
                            string[] theName = dataOrName[1].Split('"');
                            if (theName.Count() > 1)
                            {
                                newPoint.PointName = theName[1];
                            }
                            this.ToolBasePoints.Add(newPoint);
                        }
                        else if (newPoint.PointType == "TYPE")
                        {
                            // The raw text after '=' becomes the IPO mode; it is not trimmed.
                            newPoint.IPO_MODE = dataOrName[1];
                            this.ToolBasePoints.Add(newPoint);
                        }
                        else if (newPoint.PointType == "DATA")
                        {
                            // Example: "{X 10,Y 0}" splits to "", "X 10,Y 0", "". A DATA line
                            // without braces produces no entry.
                            string[] pointDate = dataOrName[1].Split('{', '}');
                            if (pointDate.Count() > 1)
                            {
                                string[] pointCords = pointDate[1].Split(',');
                                foreach (string cord in pointCords)
                                {
                                    // Name and value are the first two words after leading spaces
                                    // are trimmed, so they must be separated by exactly one space.
                                    string[] cordName = cord.TrimStart().Split(' ');
                                    if (cordName.Count() > 1)
                                    {
                                        newPoint.SetProperty(cordName[0], cordName[1]);
                                    }
                                }
                                this.ToolBasePoints.Add(newPoint);
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Turns DECL and E6AXIS lines into points or variables. Example: "DECL E6POS XP1={X
        /// 100.0,Y 0.0,Z 500.0,...}" split on spaces gives the type "E6POS" and the word "XP1={X",
        /// which is cut at '=' to give the name "XP1". The braces are then parsed into coordinates.
        /// folderPath tags each result with its source file.
        /// </summary>
        public void AddPoints(List<string> lines, string folderPath, bool isMain, bool isConfig)
        {
            for (int i = 0; i < lines.Count(); i++)
            {
                // Only point declarations and E6AXIS lines use this object; for a variable it is
                // created and then dropped.
                Point newPoint = new Point();
                string[] wordsInLine;
                if (lines[i].StartsWith("DECL"))
                {
                    wordsInLine = lines[i].Split(' ');
                    // A declaration needs at least a keyword, a type and a name word.
                    if (wordsInLine.Count() > 2)
                    {
                        //Check if Global Variable declaration
                        bool isGlobal = false;
                        string typeOrGlobal = wordsInLine[1];
                        // Example: "DECL GLOBAL INT count=5" reads its type and name one word
                        // further on, from words 2 and 3.
                        if (typeOrGlobal.StartsWith("GLOBAL"))
                        {
                            typeOrGlobal = wordsInLine[2];
                            isGlobal = true;
                        }

                        //Check if line is variable and not e.g DECL INT ORD, ODAT = (5, -1), TQM[24], LOAD = -1
                        if (typeOrGlobal.StartsWith("BASIS_SUGG_T") || typeOrGlobal.StartsWith("ODAT") ||
                            typeOrGlobal.StartsWith("TQM") || typeOrGlobal.StartsWith("LOAD"))
                        {
                            continue;
                        }

                        // Type and name default to words 1 and 2 and move one word along for
                        // GLOBAL. The name is cut at the first '=': "XP1={X" gives "XP1".
                        string type = wordsInLine[1];
                        string name = wordsInLine[2].Split('=')[0];
                        if (isGlobal)
                        {
                            type = wordsInLine[2];
                            name = wordsInLine[3].Split('=')[0];
                        }

                        // The four point-data types are matched in any case. Every other type goes
                        // to the variable branch.
                        if (type.ToLower() == "e6pos" || type.ToLower() == "fdat" || type.ToLower() == "pdat" || type.ToLower() == "ldat")
                        {
                            newPoint.PointType = type;
                            newPoint.PointName = name;
                            newPoint.FolderPath = folderPath;
                            newPoint.IsConfig = isConfig;

                            // Coordinates sit between the first '{' and '}'. Each comma-separated
                            // "NAME value" pair is passed to SetProperty, for example "S 2" or "E1
                            // 0.0". A declaration without braces adds no point.
                            wordsInLine = lines[i].Split('{', '}');
                            if (wordsInLine.Count() > 1)
                            {
                                var points = wordsInLine[1];
                                wordsInLine = points.Split(',');

                                foreach (string point in wordsInLine)
                                {
                                    string[] pointName = point.TrimStart().Split(' ');
                                    if (pointName.Count() > 1)
                                    {
                                        newPoint.SetProperty(pointName[0], pointName[1]);
                                    }
                                }
                                this.PointList.Add(newPoint);
                                newPoint = new Point();
                            }
                        }
                        else
                        {
                            // Example: "DECL INT $x=$y" gives Name "x" with TargetIsGlobal, and
                            // Value "y" with ValueIsGlobal. "DECL INT count=5" gives "count",
                            // "INT", "5", with both flags false.
                            Variable newVariable = new Variable();
                            newVariable.TargetIsGlobal = false;
                            newVariable.ValueIsGlobal = false;
                            if (name.StartsWith("$"))
                            {
                                name = name.Substring(1);
                                newVariable.TargetIsGlobal = true;
                            }

                            newVariable.Name = name;
                            newVariable.Type = type;
                            newVariable.FolderPath = folderPath;
                            // A declaration is recorded only when its name word carries the value,
                            // as in "count=5". With spaces around '=', no variable is added.
                            if (wordsInLine[isGlobal ? 3 : 2].Split('=').Count() > 1)
                            {
                                // The value is the rest of the name word up to the next '=', so
                                // only a value without spaces is captured whole.
                                string value = wordsInLine[isGlobal ? 3 : 2].Split('=')[1];
                                if (value.StartsWith("$"))
                                {
                                    value = value.Substring(1);
                                    newVariable.ValueIsGlobal = true;
                                }

                                newVariable.Value = value;
                                // True only for the main DAT; config and other DAT variables get
                                // false.
                                newVariable.IsMain = isMain;
                                this.VariableList.Add(newVariable);
                            }
                        }
                    }
                }

                // Reached only for lines that start with E6AXIS rather than DECL, which in
                // practice means config lines. Example: "E6AXIS XHOME={A1 0.0,A2 -90.0}" takes the
                // last word before '=' as its name, "XHOME", and no FolderPath is set.
                if (lines[i].StartsWith("E6AXIS"))
                {
                    string pointName = lines[i].Split('=').First().Split(' ').Last().Trim();
                    if (lines[i].Split('{', '}').Count() > 1)
                    {
                        var points = lines[i].Split('{', '}')[1];
                        var pointsName = points.Split(',');
                        foreach (string point in pointsName)
                        {
                            // Each pair takes its first space-separated word as the axis name and
                            // its last word as the value.
                            string name = point.Split(' ').First();
                            string value = point.Split(' ').Last();
                            newPoint.SetProperty(name, value);
                            newPoint.PointType = "E6Axis";
                            // IsConfig makes this joint position visible to statements from every
                            // file, which matters since it has no FolderPath.
                            newPoint.IsConfig = true;
                        }
                        newPoint.PointName = pointName;
                        this.PointList.Add(newPoint);
                    }
                }
            }
        }

        /// <summary>
        /// First pass over a flat statement list. A motion or output fold becomes one statement, a
        /// call gets the called routine's body as InnerStatements, subroutine definitions and END
        /// lines drop out, and other statements pass through. On a missing end marker it sets
        /// ErrorMessage and mostly goes on with the next line; a missing END for a subroutine stops
        /// the pass and returns what has been built so far.
        /// </summary>
        public List<Statement> CreateCombinedStatements(List<Statement> statements, string nameOfRoutine = "")
        {
            List<Statement> combinedStatementList = new List<Statement>();
            int totalStatements = statements.Count;
            for (int index = 0; index < totalStatements; index++)
            {
                // Only the type and FolderPath are copied into this fresh object. Each case fills
                // the rest, and the default case passes the original object through instead.
                Statement statement = new Statement(statements[index].StatementType);
                statement.FolderPath = statements[index].FolderPath;
                // Set only on the recursive call for a called routine's body. The assignment case
                // relies on this to tell routine variables from main ones.
                if (!string.IsNullOrEmpty(nameOfRoutine))
                {
                    statement.RoutineName = nameOfRoutine;
                }

                switch (statement.StatementType)
                {
                    case StatementType.IJointMotionStatement:
                    case StatementType.ILinearMotionStatement:
                        {
                            // The motion line opens a fold. Every line up to the matching ENDFOLD
                            // becomes its InnerStatements, and the index jumps to that ENDFOLD so
                            // those lines are not processed again. If no ENDFOLD is found, the
                            // error is recorded and the motion line is dropped.
                            int endIndex = this.SearchForEndFold(statements, index);
                            if (endIndex < 0)
                            {
                                this.RobotProgramData.ErrorMessage = Labels.ErrorDuringInterpretation + Labels.ErrorNoEndForMotion;
                            }
                            else
                            {
                                combinedStatementList.Add(this.AddMovementStatementsToList(statements, index, endIndex));
                                index = endIndex;
                            }
                            break;
                        }
                    // The output assignment is the line after the fold opening, or the one after
                    // that when that line starts with CONTINUE. Example: "$OUT[5]=TRUE" gives Port
                    // 5 and Value "TRUE".
                    case StatementType.ISetDigitalOutputStatement:
                        {
                            int endIndex = this.SearchForEndFold(statements, index);
                            if (endIndex < 0)
                            {
                                this.RobotProgramData.ErrorMessage = Labels.ErrorDuringInterpretation + Labels.ErrorCreatingSetDigitalOutput;
                            }
                            else
                            {
                                string setStatement = "";
                                if (index + 1 < totalStatements)
                                {
                                    setStatement = statements[index + 1].Instruction;
                                }
                                if (index + 2 < totalStatements)
                                {
                                    if (setStatement.Trim().StartsWith("CONTINUE"))
                                    {
                                        setStatement = statements[index + 2].Instruction;
                                    }
                                }
                                string[] splittedStatements = setStatement.Split('[', ']');
                                if (splittedStatements.Count() > 1)
                                {
                                    // The bracket text must be a plain integer, since int.Parse
                                    // throws on anything else and nothing here catches the
                                    // exception.
                                    statement.Port = int.Parse(splittedStatements[1]);
                                }

                                splittedStatements = setStatement.Split('=');
                                if (splittedStatements.Count() > 1)
                                {
                                    statement.Value = splittedStatements[1];
                                }

                                combinedStatementList.Add(statement);
                                // Jumps past the fold so its inner lines are not handled twice.
                                index = endIndex;
                            }

                            break;
                        }
                    // A call is resolved against "DEF name" in the whole StatementListSRC, not in
                    // the list passed in. An unknown name is kept as a plain IStatement with its
                    // original text. A known one takes the lines between DEF and the next END,
                    // combines them recursively under the routine name, and adds them as
                    // InnerStatements.
                    case StatementType.ICallStatement:
                        {
                            var instruction = statements[index].Instruction;
                            int startSubRoutine = GetStartOfSubRoutineDefinition(instruction);
                            if (startSubRoutine < 0)
                            {
                                statement = new Statement(StatementType.IStatement);
                                statement.Instruction = statements[index].Instruction;
                                combinedStatementList.Add(statement);
                                break;
                            }
                            // The first END after the DEF ends the body, at any nesting.
                            int endSubRoutine = GetEndOfSubRoutineDefinition(startSubRoutine);
                            if (endSubRoutine < 0)
                            {
                                this.RobotProgramData.ErrorMessage = Labels.ErrorDuringInterpretation + Labels.ErrorNoEndForSubRoutine;
                                break;
                            }

                            // The name is the text before the first bracket: "PICK()" becomes "PICK".
                            string nameOfSubRoutine = instruction.Split('(')[0].Trim();
                            statement.Instruction = nameOfSubRoutine;

                            List<Statement> subRoutineBody = new List<Statement>();
                            // These are indices into StatementListSRC, so the body comes from the
                            // full list no matter which list is being combined.
                            for (int i = startSubRoutine + 1; i < endSubRoutine; i++)
                            {
                                subRoutineBody.Add(StatementListSRC[i]);
                            }

                            List<Statement> combinedSubRoutine = CreateCombinedStatements(subRoutineBody, nameOfSubRoutine);
                            foreach (Statement subStatement in combinedSubRoutine)
                            {
                                statement.InnerStatements.Add(subStatement);
                            }
                            combinedStatementList.Add(statement);
                            break;
                        }
                    // A DEF line after index 0 is skipped together with its whole definition, up
                    // to the END found in StatementListSRC. At top level the list passed in is
                    // StatementListSRC, so the index means the same in both. A DEF at index 0 adds
                    // nothing, and the lines after it are processed normally.
                    case StatementType.ISubRoutineStatement:
                        {
                            if (index > 0)
                            {
                                index = this.GetEndOfSubRoutineDefinition(index);
                                if (index < 0)
                                {
                                    this.RobotProgramData.ErrorMessage = Labels.ErrorDuringInterpretation + Labels.ErrorNoEndForSubRoutine;
                                    return combinedStatementList;
                                }
                            }
                            break;
                        }
                    // END lines add nothing to the combined list.
                    case StatementType.IEndStatement:
                        {
                            break;
                        }
                    // Builds one Point from the set statement's own text. A ':' anywhere marks it
                    // relative, the text in the first brackets becomes PointName (for example "2"
                    // from "...[2]"), and "NAME value" pairs in braces become coordinates.
                    case StatementType.ISetBaseStatement:
                    case StatementType.ISetToolStatement:
                        {
                            string nameOfSetStatement = statements[index].Instruction;
                            string ipoMode = "";
                            // A following TOOL_TYPE or BASE_TYPE line is read as "name=mode" and
                            // consumed. Only the text after the first '=' becomes IPO_MODE.
                            if (index + 1 < totalStatements && statements[index + 1].Instruction.StartsWith(nameOfSetStatement.Split('_')[0] + "_TYPE"))
                            {
                                ipoMode = statements[index + 1].Instruction;
                                index++;
                            }

                            // This statement always gets exactly one point, which SetToolStatement
                            // and SetBaseStatement read with First().
                            Point point = new Point();
                            string[] splitted = nameOfSetStatement.Split(':');
                            if (splitted.Count() > 1)
                            {
                                point.IsRelative = true;
                            }
                            splitted = nameOfSetStatement.Split('[', ']');
                            if (splitted.Count() > 1)
                            {
                                point.PointName = splitted[1];
                            }
                            splitted = nameOfSetStatement.Split('{', '}');
                            if (splitted.Count() > 1)
                            {
                                string valuesString = splitted[1];
                                splitted = valuesString.Split(',');
                                foreach (string value in splitted)
                                {
                                    string[] axisValue = value.TrimStart().Split(' ');
                                    if (axisValue.Count() > 1)
                                    {
                                        point.SetProperty(axisValue[0], axisValue[1]);
                                    }
                                }
                            }
                            // Example: a consumed line "..._TYPE=MODE" gives IPO_MODE "MODE".
                            // Without a TYPE line, ipoMode is empty and no mode is set.
                            splitted = ipoMode.Split('=');
                            if (splitted.Count() > 1)
                            {
                                point.SetProperty("IPO_MODE", splitted[1]);
                            }
                            statement.Points.Add(point);
                            combinedStatementList.Add(statement);
                            break;
                        }
                    case StatementType.IDelayStatement:
                        {
                            // The delay value is the third space-separated word: "WAIT SEC 0.5"
                            // gives "0.5".
                            string[] splitted = statements[index].Instruction.Split(' ');
                            if (splitted.Count() > 2)
                            {
                                statement.Instruction = splitted[2];
                            }
                            combinedStatementList.Add(statement);
                            break;
                        }

                    case StatementType.IWaitDigitalInputStatement:
                        {
                            string setStatement = statements[index].Instruction;
                            // The input number comes from the first brackets, and int.Parse has
                            // the same rule as for outputs.
                            string[] splittedStatements = setStatement.Split('[', ']');
                            if (splittedStatements.Count() > 1)
                            {
                                statement.Port = int.Parse(splittedStatements[1]);
                            }

                            // "WAIT FOR $IN[3]" without a comparison waits for TRUE.
                            splittedStatements = setStatement.Split('=');
                            statement.Value = "TRUE";
                            if (splittedStatements.Count() > 1)
                            {
                                // Example: "WAIT FOR $IN[3]==FALSE" splits on '=' into three
                                // parts, and the last one, "FALSE", is taken.
                                statement.Value = splittedStatements.Last<string>().Trim();
                            }

                            combinedStatementList.Add(statement);
                            break;
                        }
                    // Continue, return, halt and break keep only their type and FolderPath, with
                    // no instruction text.
                    case StatementType.IContinueStatement:
                        {
                            statement.StatementType = StatementType.IContinueStatement;
                            combinedStatementList.Add(statement);
                            break;
                        }
                    case StatementType.IReturnStatement:
                        {
                            statement.StatementType = StatementType.IReturnStatement;
                            combinedStatementList.Add(statement);
                            break;
                        }
                    case StatementType.IHaltStatement:
                        {
                            statement.StatementType = StatementType.IHaltStatement;
                            combinedStatementList.Add(statement);
                            break;
                        }
                    case StatementType.IBreakStatement:
                        {
                            statement.StatementType = StatementType.IBreakStatement;
                            combinedStatementList.Add(statement);
                            break;
                        }
                    case StatementType.ICommentStatement:
                        {
                            // Comments keep their full text.
                            statement.Instruction = statements[index].Instruction;
                            combinedStatementList.Add(statement);
                            break;

                        }
                    case StatementType.ISetPropertyStatement:
                        {
                            // Example: "$OV_PRO = 50" gives Target "OV_PRO" and Value "50". A line
                            // with more than one '=' keeps only the text between the first two as
                            // Value.
                            string[] splittedStatements = statements[index].Instruction.Split('=');
                            if (splittedStatements.Count() > 1)
                            {
                                var target = splittedStatements[0].Trim();
                                var value = splittedStatements[1].Trim();
                                statement.Target = ChangeIfGlobal(target);
                                statement.Value = ChangeIfGlobal(value);
                                // TypeOfValue follows the value text: "int", "double", "bool" or "string".
                                statement.TypeOfValue = PropertyToInputType.GetVariableType(statement.Value);
                                // The comparison ignores case and uses the name with '$' removed,
                                // so "$X" matches an earlier variable "x". Only the first
                                // assignment to a name creates a variable.
                                bool varAlreadyExists = VariableList.Where(x => x.Name.ToLower() == statement.Target.ToLower()).Any();
                                if (!varAlreadyExists)
                                {
                                    Variable newVariable = new Variable();
                                    newVariable.TargetIsGlobal = false;
                                    newVariable.ValueIsGlobal = false;
                                    if (target.StartsWith("$"))
                                    {
                                        newVariable.TargetIsGlobal = true;
                                    }

                                    newVariable.Name = ChangeIfGlobal(target);
                                    if (value.StartsWith("$"))
                                    {
                                        newVariable.ValueIsGlobal = true;
                                    }

                                    newVariable.Value = ChangeIfGlobal(value);
                                    // Reduced to the file name before the first dot, matching the
                                    // tags used for DAT variables.
                                    newVariable.FolderPath = statement.FolderPath.Split('\\').Last().Split('.')[0];
                                    // Marked main only when the assignment sits at top level in
                                    // the main file. Assignments inside an inlined routine record
                                    // that routine's name instead.
                                    if (statement.FolderPath == MainFilePath && string.IsNullOrEmpty(statement.RoutineName))
                                    {
                                        newVariable.IsMain = true;
                                    }
                                    else
                                    {
                                        newVariable.IsMain = false;
                                        newVariable.RoutineName = statement.RoutineName;
                                    }
                                    this.VariableList.Add(newVariable);
                                }
                            }

                            combinedStatementList.Add(statement);
                            break;
                        }
                    default:
                        {
                            // Passes FOLD/ENDFOLD, IF/ELSE/ENDIF and WHILE/ENDWHILE markers
                            // through unchanged, since the later passes need them to find block
                            // bounds.
                            combinedStatementList.Add(statements[index]);
                            break;
                        }
                }
            }

            return combinedStatementList;
        }

        /// <summary>
        /// Removes one leading '$', so "$OV_PRO" becomes "OV_PRO"; other text is returned as it is.
        /// </summary>
        public string ChangeIfGlobal(string input)
        {
            if (input.StartsWith("$"))
            {
                return input.Substring(1);
            }

            return input;
        }

        /// <summary>
        /// Looks at each inner line of a motion fold for a point name and, for SPTP/SLIN lines, for
        /// tool and base names. Each name found is looked up in PointList among points from the
        /// statement's own file or from config, and the first match is added to statement.Points.
        /// </summary>
        public Statement AssignPointsToStatements(Statement statement)
        {
            foreach (var posSt in statement.InnerStatements)
            {
                string nameOfPoint = "";
                string nameOfBasePoint = "";
                string nameOfToolPoint = "";
                var instruction = posSt.Instruction.TrimStart();
                // "SPTP" and "SLIN" do not start with "PTP" or "LIN", so each prefix test reaches
                // only its own kind of line.
                if (instruction.StartsWith("PTP"))
                {
                    // The name is the second space-separated word: "PTP XP1 Vel=100 % PDAT1" gives
                    // "XP1". When a double space leaves that word empty, the third word is used
                    // instead.
                    var words = instruction.Split(' ');
                    if (words.Count() > 1)
                    {
                        nameOfPoint = words[1];
                    }

                    if (string.IsNullOrEmpty(nameOfPoint))
                    {
                        if (words.Count() > 2)
                        {
                            nameOfPoint = words[2].Trim();
                        }
                    }
                }
                else if (instruction.StartsWith("SPTP") || instruction.StartsWith("SLIN"))
                {
                    var words = instruction.Split(' ');
                    if (words.Count() > 1)
                    {
                        nameOfPoint = words[1];
                    }

                    if (string.IsNullOrEmpty(nameOfPoint))
                    {
                        if (words.Count() > 2)
                        {
                            nameOfPoint = words[2].Trim();
                        }
                    }
                    
                    // Check for Base & Tool
                    var wordsWithParams = instruction.Split(',');
                    foreach (var param in wordsWithParams)
                    {
                        if (param.ToLower().Contains("tool="))
                        {
                            var checkBracket = param.Split('(', ')');
                            if(checkBracket.Any() && checkBracket.Count() > 1)
                            {
                                var tool = param.Split('(', ')');
                                if (tool.Count() > 1)
                                {
                                    nameOfToolPoint = tool[1].Trim();
                                }
                            }
                        }

                        if (param.ToLower().Contains("base="))
                        {
                            var checkBracket = param.Split('(', ')');
                            if (checkBracket.Any() && checkBracket.Count() > 1)
                            {
                                var baseCheck = param.Split('(', ')');
                                if (baseCheck.Count() > 1)
                                {
                                    nameOfBasePoint = baseCheck[1].Trim();
                                }

                                // A reference like "FDAT1.BASE_NO" is cut to "FDAT1", so the base
                                // data resolves to that motion data point. Tool names are not cut
                                // this way.
                                if (nameOfBasePoint.ToLower().Contains(".base_no"))
                                {
                                    nameOfBasePoint = nameOfBasePoint.Split('.')[0].Trim();
                                }
                            }
                        }
                    }
                }
                else if (instruction.StartsWith("LIN"))
                {
                    var words = instruction.Split(' ');
                    if (words.Count() > 1)
                    {
                        nameOfPoint = words[1];
                    }

                    if (string.IsNullOrEmpty(nameOfPoint))
                    {
                        if (words.Count() > 2)
                        {
                            nameOfPoint = words[2].Trim();
                        }
                    }
                }
                else if (instruction.StartsWith("PDAT_ACT") || instruction.StartsWith("FDAT_ACT") ||
                         instruction.StartsWith("LDAT_ACT"))
                {
                    // Lines like "PDAT_ACT=PPDAT1" name their data point after '=', giving
                    // "PPDAT1".
                    var words = instruction.Split('=');
                    if (words.Count() > 1)
                    {
                        nameOfPoint = words[1].Trim();
                    }
                }

                // If several files declare the same name, the FolderPath test picks the one from
                // the statement's own file; config points match from any file. The main point is
                // added without a duplicate check, so a point named on two inner lines is added
                // twice.
                var nameOfPointExists =
                    PointList.Where(x => x.PointName == nameOfPoint && (x.FolderPath == statement.FolderPath || x.IsConfig)).Any();
                if (nameOfPointExists)
                {
                    var foundPoint = PointList.Where(x => x.PointName == nameOfPoint && (x.FolderPath == statement.FolderPath || x.IsConfig)).First();
                    statement.Points.Add(foundPoint);
                }

                if (!string.IsNullOrEmpty(nameOfToolPoint))
                {
                    var nameOfToolPointExists =
                        PointList.Where(x => x.PointName == nameOfToolPoint && (x.FolderPath == statement.FolderPath || x.IsConfig)).Any();
                    if (nameOfToolPointExists)
                    {
                        var foundTool = PointList.Where(x => x.PointName == nameOfToolPoint && (x.FolderPath == statement.FolderPath || x.IsConfig)).First();
                        // Tool and base points are added only if not already present, so sharing
                        // one data point with the main lookup does not duplicate it.
                        if(!statement.Points.Contains(foundTool))
                            statement.Points.Add(foundTool);
                    }
                }

                if (!string.IsNullOrEmpty(nameOfBasePoint))
                {
                    var nameOfBasePointExists =
                        PointList.Where(x => x.PointName == nameOfBasePoint && (x.FolderPath == statement.FolderPath || x.IsConfig)).Any();
                    if (nameOfBasePointExists)
                    {
                        var foundBase = PointList.Where(x => x.PointName == nameOfBasePoint && (x.FolderPath == statement.FolderPath || x.IsConfig)).First();
                        if (!statement.Points.Contains(foundBase))
                            statement.Points.Add(foundBase);
                    }
                }
            }
            return statement;
        }

        /// <summary>
        /// Replaces each IF ... [ELSE ...] ENDIF run in a flat list with one IF statement whose
        /// Then and Else lists are nested the same way, then continues after the ENDIF. Call
        /// statements are handled recursively through their InnerStatements. All other statements,
        /// including motions, pass through unchanged.
        /// </summary>
        public List<Statement> AssignIfStatements(List<Statement> statementsToSort)
        {
            List<Statement> newList = new List<Statement>();

            for (int i = 0; i < statementsToSort.Count; i++)
            {
                if (statementsToSort[i].StatementType == StatementType.IIfStatement)
                {
                    // The ELSE search returns a negative index when the IF's own ENDIF comes
                    // first, which AddIfStatementToList reads as "no ELSE".
                    int elseIndex = this.SearchForElseOrEndIf(statementsToSort, true, i);
                    int endIfIndex = this.SearchForElseOrEndIf(statementsToSort, false, i);

                    newList.Add(this.AddIfStatementToList(statementsToSort, i, elseIndex, endIfIndex));
                    // With no ENDIF found the index is -1, so AddIfStatementToList gets an empty
                    // range and the scan goes on with the next line, leaving the body's lines at
                    // this level.
                    if (endIfIndex > 0)
                    {
                        i = endIfIndex;
                    }
                }
                else if (statementsToSort[i].StatementType == StatementType.ICallStatement)
                {
                    statementsToSort[i].InnerStatements = this.AssignIfStatements(statementsToSort[i].InnerStatements);
                    newList.Add(statementsToSort[i]);
                }
                else
                {
                    newList.Add(statementsToSort[i]);
                }
            }

            return newList;
        }

        /// <summary>
        /// Replaces each WHILE ... ENDWHILE run with one WHILE statement holding its body. It also
        /// descends into IF branches and call bodies, which exist only after the earlier passes. A
        /// missing ENDWHILE sets ErrorMessage and stops the scan, so the statements after it are
        /// left out of the returned list.
        /// </summary>
        public List<Statement> AssignWhileStatements(List<Statement> statements)
        {
            List<Statement> newList = new List<Statement>();

            for (int i = 0; i < statements.Count; i++)
            {
                if (statements[i].StatementType == StatementType.IWhileStatement)
                {
                    var endIndex = this.SearchForEndWhile(statements, i);
                    if (endIndex < 0)
                    {
                        this.RobotProgramData.ErrorMessage = Labels.ErrorDuringInterpretation + Labels.ErrorNoEndForWhile;
                        break;
                    }

                    newList.Add(this.AddWhileStatementToList(statements, i, endIndex));
                    // Jumps to the ENDWHILE so the body is not added a second time at this level.
                    i = endIndex;
                }
                else if (statements[i].StatementType == StatementType.IIfStatement)
                {
                    statements[i].ThenStatements = this.AssignWhileStatements(statements[i].ThenStatements);
                    statements[i].ElseStatements = this.AssignWhileStatements(statements[i].ElseStatements);
                    newList.Add(statements[i]);
                }
                else if (statements[i].StatementType == StatementType.ICallStatement)
                {
                    statements[i].InnerStatements = this.AssignWhileStatements(statements[i].InnerStatements);
                    newList.Add(statements[i]);
                }
                else
                {
                    newList.Add(statements[i]);
                }
            }
            return newList;
        }

        /// <summary>
        /// Returns the index of the ENDFOLD that closes the fold opened at startIndex, or -1.
        /// Example: a motion at 0, FOLD at 1, ENDFOLD at 2 and ENDFOLD at 3 gives depth 1 at index
        /// 1, back to 0 at index 2, and the result 3. The start line has a motion or output type,
        /// not IFoldStatement, so it does not count toward the depth.
        /// </summary>
        public int SearchForEndFold(List<Statement> statements, int startIndex)
        {
            int nestedFolds = 0;
            int endFoldIndex = -1;
            for (int i = startIndex + 1; i < statements.Count; i++)
            {
                if (statements[i].StatementType == StatementType.IFoldStatement)
                {
                    nestedFolds++;
                }
                else if (statements[i].StatementType == StatementType.IEndFoldStatement)
                {
                    if (nestedFolds == 0)
                    {
                        endFoldIndex = i;
                        break;
                    }

                    nestedFolds--;
                }
            }

            return endFoldIndex;
        }
        
        /// <summary>
        /// Returns the matching ENDWHILE for the WHILE at startIndex, counting inner WHILEs so an
        /// ENDWHILE closes the innermost open loop first. Returns -1 when the list ends without
        /// one.
        /// </summary>
        public int SearchForEndWhile(List<Statement> listToSearch, int startIndex)
        {
            int nestedWhiles = 0;
            int endWhileIndex = -1;
            for (int i = startIndex + 1; i < listToSearch.Count; i++)
            {
                if (listToSearch[i].StatementType == StatementType.IEndWhileStatement)
                {
                    if (nestedWhiles == 0)
                    {
                        endWhileIndex = i;
                        break;
                    }

                    nestedWhiles--;
                }
                else if (listToSearch[i].StatementType == StatementType.IWhileStatement)
                {
                    nestedWhiles++;
                }
            }

            return endWhileIndex;
        }

        /// <summary>
        /// With searchForElse it returns the ELSE of the IF at startIndex: ELSEs inside nested IFs
        /// are skipped, -666 is returned when the IF's own ENDIF comes first, and -1 when the list
        /// ends. Otherwise it returns the matching ENDIF or -1. Example: IF at 0, IF at 1, ELSE at
        /// 2, ENDIF at 3, ELSE at 4 gives 4 as the ELSE.
        /// </summary>
        public int SearchForElseOrEndIf(List<Statement> statementsToSort, bool searchForElse, int startIndex)
        {
            int nestedIfs = 0;
            int foundIndex = -1;
            for (int i = startIndex + 1; i < statementsToSort.Count; i++)
            {
                if (searchForElse)
                {
                    if (statementsToSort[i].StatementType == StatementType.IIfStatement)
                    {
                        nestedIfs++;
                    }
                    else if (statementsToSort[i].StatementType == StatementType.IEndIfStatement)
                    {
                        if (nestedIfs > 0)
                        {
                            nestedIfs--;
                        }
                        else
                        {
                            foundIndex = -666;
                            break;
                        }
                    }
                    else if (statementsToSort[i].StatementType == StatementType.IElseStatement)
                    {
                        if (nestedIfs == 0)
                        {
                            foundIndex = i;
                            break;
                        }
                    }
                }
                else
                {
                    if (statementsToSort[i].StatementType == StatementType.IIfStatement)
                    {
                        nestedIfs++;
                    }
                    else if (statementsToSort[i].StatementType == StatementType.IEndIfStatement)
                    {
                        if (nestedIfs == 0)
                        {
                            foundIndex = i;
                            break;
                        }

                        nestedIfs--;
                    }
                }
            }

            return foundIndex;
        }

        /// <summary>
        /// Builds the combined motion from the fold opening line, with every line strictly between
        /// start and end as InnerStatements, and then attaches its points. ToList gives the new
        /// statement its own Points list holding the same point objects.
        /// </summary>
        public Statement AddMovementStatementsToList(List<Statement> statements, int startIndex, int endIndex)
        {
            Statement stat = new Statement(statements[startIndex].StatementType);
            stat.Instruction = statements[startIndex].Instruction.TrimStart();
            stat.Points = statements[startIndex].Points.ToList();
            stat.FolderPath = statements[startIndex].FolderPath;
            for (int i = startIndex + 1; i < endIndex; i++)
            {
                stat.InnerStatements.Add(statements[i]);
            }

            return this.AssignPointsToStatements(stat);
        }

        public Statement AddIfStatementToList(List<Statement> list, int startIndex, int elseIndex, int endIfIndex)
        {
            Statement stat = new Statement(StatementType.IIfStatement);
            stat.Instruction = this.GetIfCondition(list[startIndex].Instruction.Trim());

            if (elseIndex > 0)
            {
                stat.ThenStatements = this.AssignIfStatements(list.Take(elseIndex).Skip(startIndex + 1).ToList());
                stat.ElseStatements = this.AssignIfStatements(list.Take(endIfIndex).Skip(elseIndex + 1).ToList());
            }
            else
            {
                stat.ThenStatements = this.AssignIfStatements(list.Take(endIfIndex).Skip(startIndex + 1).ToList());
            }

            return stat;
        }

        public Statement AddWhileStatementToList(List<Statement> list, int startIndex, int endWhileIndex)
        {
            Statement stat = new Statement(StatementType.IWhileStatement);
            stat.Instruction = this.GetWhileCondition(list[startIndex].Instruction);
            // The body is lines startIndex+1 to endWhileIndex-1, with nested loops folded
            // recursively.
            stat.InnerStatements = this.AssignWhileStatements(list.Take(endWhileIndex).Skip(startIndex + 1).ToList());
            return stat;
        }

        /// <summary>
        /// Turns a WHILE line into an expression string. Operators are replaced only when a single
        /// space stands on each side of them, and every '$' is removed. Example: "WHILE $IN[1] AND
        /// NOT done" gives "IN[1] &amp;&amp; ! done". The trimmed line must be at least five
        /// characters long, because Substring(5) removes "WHILE" and throws on shorter text.
        /// </summary>
        public string GetWhileCondition(string line)
        {
            string condition = line.Trim();
            condition = condition.Replace(" AND ", " && ");
            condition = condition.Replace(" and ", " && ");
            condition = condition.Replace(" OR ", " || ");
            condition = condition.Replace(" or ", " || ");
            condition = condition.Replace(" NOT ", " ! ");
            condition = condition.Replace(" not ", " ! ");
            condition = condition.Replace(" <> ", " != ");
            condition = condition.Substring(5).Trim();
            condition = condition.Replace("$", "");
            return condition;   
        }

        /// <summary>
        /// Drops everything from the first ';', then removes the first two characters ("IF") and
        /// the last four ("THEN"). Example: "IF $IN[2]==TRUE THEN ;check" gives "$IN[2]==TRUE", and
        /// after the operator and '$' replacements "IN[2]==TRUE". The text before ';' must be at
        /// least six characters long once trimmed, or Substring or Remove throws.
        /// </summary>
        public string GetIfCondition(string line)
        {
            string[] splittedLine = line.Trim().Split(';');
            string trimmedString = splittedLine[0].Trim().Substring(2).Trim();
            string ifCondition = trimmedString.Remove(trimmedString.Count() - 4).Trim();
            ifCondition = ifCondition.Replace(" AND ", " && ");
            ifCondition = ifCondition.Replace(" and ", " && ");
            ifCondition = ifCondition.Replace(" OR ", " || ");
            ifCondition = ifCondition.Replace(" or ", " || ");
            ifCondition = ifCondition.Replace(" NOT ", " ! ");
            ifCondition = ifCondition.Replace(" not ", " ! ");
            ifCondition = ifCondition.Replace(" <> ", " != ");
            ifCondition = ifCondition.Replace("$", "");
            return ifCondition;
        }

        /// <summary>
        /// Matches the whole name: "PICK(1)" looks for the first statement "DEF PICK", up to its
        /// bracket. Returns -1 if there is none.
        /// </summary>
        public int GetStartOfSubRoutineDefinition(string name)
        {
            string nameCheck = name.Split('(')[0].Trim();
            nameCheck = "DEF " + nameCheck;
            // Each instruction is cut at its first '(' and trimmed, so "DEF PICK( )" equals "DEF
            // PICK". A single space must separate DEF and the name, and case matters.
            return StatementListSRC.FindIndex(x => x.Instruction.Split('(')[0].Trim() == nameCheck);
        }

        public int GetEndOfSubRoutineDefinition(int start)
        {
            // Returns the first END after start in StatementListSRC, at any nesting, or -1 if
            // there is none.
            return StatementListSRC.FindIndex(start + 1, x => x.StatementType == StatementType.IEndStatement);

        }

        /// <summary>
        /// Copies a combined motion onto item: the target pose from the first E6POS or E6Axis
        /// point, tool and base from the first FDAT, speed from PDAT for joint motions and from
        /// LDAT for linear ones. item must be a position statement of the matching motion type,
        /// because the "as" casts are used without a null check. A motion with no points leaves
        /// item unchanged.
        /// </summary>
        public void SetMotionStatements(Statement statement, IStatement item, IRobot SelectedRobot, Dictionary<string, string> ToolAndBasesName, List<string> BasesInUse, List<string> ToolsInUse)
        {
            switch (statement.StatementType)
            {
                case StatementType.IJointMotionStatement:
                case StatementType.ILinearMotionStatement:
                    if(!statement.Points.Any())
                    {
                        break;
                    }
                    
                    Point originalPoint = new Point();
                    bool existsOriginalPoint = false;
                    // Matching on lowercase catches "E6POS" declared in any case. Joint positions
                    // from config always carry the exact type "E6Axis".
                    if (statement.Points.Where(x => x.PointType.ToLower() == "e6pos" || x.PointType == "E6Axis").Any())
                    {
                        originalPoint = statement.Points.Where(x => x.PointType.ToLower() == "e6pos" || x.PointType == "E6Axis").First();
                        existsOriginalPoint = true;
                    }

                    Point motionDatas = new Point();
                    bool existsMotionDatas = false;
                    if(statement.Points.Where(x => x.PointType.ToLower() == "fdat").Any())
                    {
                        motionDatas = statement.Points.Where(x => x.PointType.ToLower() == "fdat").First();
                        existsMotionDatas = true;
                    }

                    Point pDat = new Point();
                    bool existsPDat = false;
                    if (statement.Points.Where(x => x.PointType.ToLower() == "pdat").Any())
                    {
                        pDat = statement.Points.Where(x => x.PointType.ToLower() == "pdat").First();
                        existsPDat = true;
                    }

                    Point lDat = new Point();
                    bool existsLDat = false;
                    if (statement.Points.Where(x => x.PointType.ToLower() == "ldat").Any())
                    {
                        lDat = statement.Points.Where(x => x.PointType.ToLower() == "ldat").First();
                        existsLDat = true;
                    }

                    if (existsOriginalPoint)
                    {
                        // E1 to E6 go in as external joints, and the robot joints come from the
                        // point's turn bits T. GetMatrix is called first, and for an E6Axis point
                        // it moves the controller's joints to read the pose.
                        double[] robotExtAxis = { originalPoint.E1, originalPoint.E2, originalPoint.E3, originalPoint.E4, originalPoint.E5, originalPoint.E6 };
                        (item as IPositionStatement).Positions[0].TransformationInReference = GetMatrix(originalPoint, SelectedRobot);
                        (item as VisualComponents.Create3D.IPositionStatement).Positions[0].SetExternalJoints(robotExtAxis);
                        (item as VisualComponents.Create3D.IPositionStatement).Positions[0].SetJoints(originalPoint.GetJointValuesFromTurnBits(originalPoint.T));
                    }

                    switch (statement.StatementType)
                    {
                        case StatementType.IJointMotionStatement:
                            {
                                // PDAT values are scaled by 1/100: a VEL of 50 becomes JointSpeed
                                // 0.5.
                                if (existsPDat)
                                {
                                    (item as IJointMotionStatement).JointSpeed = pDat.VEL / 100.0;
                                    (item as IJointMotionStatement).JointForce = pDat.ACC / 100.0;
                                    (item as IJointMotionStatement).AccuracyValue = pDat.APO_DIST;
                                }

                                if (existsOriginalPoint)
                                {
                                    (item as IJointMotionStatement).Configuration = originalPoint.S;
                                }

                                if (existsMotionDatas)
                                {
                                    // Example: BASE_NO "3" gives "BASE_DATA[3]". ToolAndBasesName
                                    // may map that key to a controller name, and the base is set
                                    // only when a controller base has exactly that name.
                                    // BASE_DATA[0] is skipped and leaves the item's base
                                    // unchanged.
                                    if(motionDatas.BASE_NO != null)
                                    {
                                        var nameOfBase = "BASE_DATA["+ motionDatas.BASE_NO + "]";
                                        if (nameOfBase != "BASE_DATA[0]")
                                        {
                                            if (ToolAndBasesName.TryGetValue(nameOfBase, out string name))
                                            {
                                                nameOfBase = name;
                                            }
                                            if (SelectedRobot.RobotController.Bases.Where(x => x.Name == nameOfBase).Any())
                                            {
                                                IRobotFrame bse = SelectedRobot.RobotController.Bases.Where(x => x.Name == nameOfBase).First();
                                                (item as IJointMotionStatement).Base = bse;
                                            }
                                        }
                                    }
                                    
                                    // Tools follow the same lookup as bases, built from TOOL_NO,
                                    // with TOOL_DATA[0] skipped.
                                    if(motionDatas.TOOL_NO != null)
                                    {
                                        var nameOfTool = "TOOL_DATA["+ motionDatas.TOOL_NO + "]";
                                        if (nameOfTool != "TOOL_DATA[0]")
                                        {
                                            if (ToolAndBasesName.TryGetValue(nameOfTool, out string name))
                                            {
                                                nameOfTool = name;
                                            }
                                            if (SelectedRobot.RobotController.Tools.Where(x => x.Name == nameOfTool).Any())
                                            {
                                                IRobotFrame tol = SelectedRobot.RobotController.Tools.Where(x => x.Name == nameOfTool).First();
                                                (item as IJointMotionStatement).Tool = tol;
                                            }
                                        }
                                    }
                                }
                                break;
                            }
                        case StatementType.ILinearMotionStatement:
                            {
                                // Linear motions take tool and base from FDAT by the same lookup
                                // as joint motions. Their speed comes from LDAT, and PDAT is not
                                // read.
                                if(existsMotionDatas)
                                {
                                    if (motionDatas.BASE_NO != null)
                                    {
                                        var nameOfBase = "BASE_DATA[" + motionDatas.BASE_NO + "]";
                                        if (nameOfBase != "BASE_DATA[0]")
                                        {
                                            if (ToolAndBasesName.TryGetValue(nameOfBase, out string name))
                                            {
                                                nameOfBase = name;
                                            }

                                            if (SelectedRobot.RobotController.Bases.Where(x => x.Name == nameOfBase).Any())
                                            {
                                                IRobotFrame bse = SelectedRobot.RobotController.Bases.Where(x => x.Name == nameOfBase).First();
                                                (item as ILinearMotionStatement).Base = bse;
                                            }
                                        }
                                    }
                                    if (motionDatas.TOOL_NO != null)
                                    {
                                        var nameOfTool = "TOOL_DATA[" + motionDatas.TOOL_NO + "]";
                                        if (nameOfTool != "TOOL_DATA[0]")
                                        {
                                            if (ToolAndBasesName.TryGetValue(nameOfTool, out string name))
                                            {
                                                nameOfTool = name;
                                            }

                                            if (SelectedRobot.RobotController.Tools.Where(x => x.Name == nameOfTool).Any())
                                            {
                                                IRobotFrame tol = SelectedRobot.RobotController.Tools.Where(x => x.Name == nameOfTool).First();
                                                (item as ILinearMotionStatement).Tool = tol;
                                            }
                                        }
                                    }
                                }
                                
                                // LDAT VEL and ACC are multiplied by 1000 through division by
                                // 0.001, so a VEL of 2 becomes MaxSpeed 2000. APO_DIST is copied
                                // unchanged.
                                if (existsLDat)
                                {
                                    (item as ILinearMotionStatement).MaxSpeed = lDat.VEL / 0.001;
                                    (item as ILinearMotionStatement).Acceleration = lDat.ACC / 0.001;
                                    (item as ILinearMotionStatement).AccuracyValue = lDat.APO_DIST;
                                }
                                break;
                            }
                    }
                    break;
            }
        }

        /// <summary>
        /// The statement must hold at least one point, as CreateCombinedStatements guarantees for
        /// set-tool statements. The tool is looked up as "TOOL_DATA[name]", mapped through
        /// ToolAndBasesName, matched by exact controller name, and given the parsed IPO mode. item
        /// must be an ISetToolStatement.
        /// </summary>
        public void SetToolStatement(Statement statement, IStatement item, IRobot SelectedRobot, Dictionary<string, string> ToolAndBasesName, List<string> ToolsInUse)
        {
            Point point = statement.Points.First();
            RobotFrameIpoMode ipoMode = point.GetIpoModeFromType(point.IPO_MODE);
            if (point.PointName != null)
            {
                var nameOfTool = "TOOL_DATA[" + point.PointName + "]";
                // Tool 0 is not assigned. IsRelative and the position below are still set.
                if (nameOfTool != "TOOL_DATA[0]")
                {
                    if (ToolAndBasesName.TryGetValue(nameOfTool, out string name))
                    {
                        nameOfTool = name;
                    }

                    // The IPO mode is written to the frame object that the controller's Tools list
                    // returns.
                    if (SelectedRobot.RobotController.Tools.Where(x => x.Name == nameOfTool).Any())
                    {
                        IRobotFrame tol =
                            SelectedRobot.RobotController.Tools.Where(x => x.Name == nameOfTool).First();
                        (item as ISetToolStatement).Tool = tol;
                        (item as ISetToolStatement).Tool.IpoMode = ipoMode;
                    }
                }
            }

            (item as ISetToolStatement).IsRelative = point.IsRelative;
            (item as VisualComponents.Create3D.ISetToolStatement).Position = GetMatrix(point, SelectedRobot);
            
        }

        /// <summary>
        /// Same steps as SetToolStatement, with "BASE_DATA[name]" looked up among the controller's
        /// bases and written to an ISetBaseStatement.
        /// </summary>
        public void SetBaseStatement(Statement statement, IStatement item, IRobot SelectedRobot, Dictionary<string, string> ToolAndBasesName, List<string> BasesInUse)
        {
            Point point = statement.Points.First();
            RobotFrameIpoMode ipoMode = point.GetIpoModeFromType(point.IPO_MODE);
            if (point.PointName != null)
            {
                var nameOfBase = "BASE_DATA[" + point.PointName + "]";
                if (nameOfBase != "BASE_DATA[0]")
                {
                    if (ToolAndBasesName.TryGetValue(nameOfBase, out string name))
                    {
                        nameOfBase = name;
                    }
                    if (SelectedRobot.RobotController.Bases.Where(x => x.Name == nameOfBase).Any())
                    {
                        IRobotFrame bse = SelectedRobot.RobotController.Bases.Where(x => x.Name == nameOfBase).First();
                        (item as ISetBaseStatement).Base = bse;
                        (item as ISetBaseStatement).Base.IpoMode = ipoMode;
                    }
                }
            }
            (item as ISetBaseStatement).IsRelative = point.IsRelative;
            (item as VisualComponents.Create3D.ISetBaseStatement).Position = GetMatrix(point, SelectedRobot);
        }

        /// <summary>
        /// Builds the pose matrix for a point. For an E6Axis point, the controller's joints are set
        /// to A1–A6 and the resulting tool center point is copied, which leaves the robot in that
        /// joint state. For every other point, X, Y and Z give the position and A, B, C give the
        /// rotation.
        /// </summary>
        private Matrix GetMatrix(Point point, IRobot SelectedRobot)
        {
            Matrix matrix = new Matrix();
            if (point.PointType == "E6Axis")
            {
                double[] robotJointPostion = { point.A1, point.A2, point.A3, point.A4, point.A5, point.A6 };
                (SelectedRobot.RobotController as VisualComponents.Create3D.IServoController).SetJointValues(robotJointPostion);
                var ptpCoordinates = SelectedRobot.RobotController.ToolCenterPoint;
                matrix.Px = ptpCoordinates.Px;
                matrix.Py = ptpCoordinates.Py;
                matrix.Pz = ptpCoordinates.Pz;

                matrix.Ax = ptpCoordinates.Ax;
                matrix.Ay = ptpCoordinates.Ay;
                matrix.Az = ptpCoordinates.Az;

                matrix.Nx = ptpCoordinates.Nx;
                matrix.Ny = ptpCoordinates.Ny;
                matrix.Nz = ptpCoordinates.Nz;

                matrix.Ox = ptpCoordinates.Ox;
                matrix.Oy = ptpCoordinates.Oy;
                matrix.Oz = ptpCoordinates.Oz;
            }
            else
            {

                matrix.Px = point.X;
                matrix.Py = point.Y;
                matrix.Pz = point.Z;
                // The angles map in reverse order: A goes to Z, B to Y and C to X. So A 90, B 0, C
                // 0 gives a WPR vector of (0, 0, 90).
                matrix.SetWPR(new Vector3
                {
                    Z = point.A,
                    Y = point.B,
                    X = point.C
                });
            }

            return matrix;
        }
    }
}
