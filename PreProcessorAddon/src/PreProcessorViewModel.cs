/*
 * Turns robot program files into statements, routines and variables on the active robot inside a
 * dockable panel that appears only in the "Teach" context. The active robot arrives through the
 * teach context event, and the preprocessor list is filled once the main window is shown. The
 * panel state also holds the folder, main file and optional config file picked in file dialogs.
 * ImportRobotProgram checks the licence, clears the robot and undoes earlier tool and base
 * changes, runs the chosen preprocessor, then maps its tool and base points. It then adds
 * statements recursively through AddStatement and creates variables last. ToolBasesNames and
 * NewToolsBases carry tool and base changes from one import to the next so ResetToolsAndBases can
 * undo them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using VisualComponents.Create3D;
using VisualComponents.UX.Shared;

namespace PreProcessorAddon
{
    /// <summary>
    /// Exported through MEF so the host discovers the panel; the constructor resolves its services
    /// from the Caliburn.Micro IoC container, so it must run after the container is set up.
    /// </summary>
    [Export(typeof(IDockableScreen))]
    public class PreProcessorViewModel : DockableScreen, INotifyPropertyChanged
    {

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Resolved once in the constructor; used only to subscribe to MainWindowShown.
        /// </summary>
        private IApplication application;
        /// <summary>
        /// Null until Application_MainWindowShown runs, so import, filter and licence code must not
        /// run before the main window is shown.
        /// </summary>
        private IPreProcessor selectedPreProcessor = null;
        private ObservableCollection<IPreProcessor> availablePreProcessors = new ObservableCollection<IPreProcessor>(); 
        /// <summary>
        /// Folder and main file (without extension) come from FolderAndMainChoice;
        /// ImportRobotProgram refuses to run while either is null or empty.
        /// </summary>
        private string selectedFolderPath = null;
        /// <summary>
        /// Config folder and name come from ConfigChoice and are reset by ClearConfig; null means
        /// no config file, and for most preprocessors that skips tool and base mapping.
        /// </summary>
        private string selectedConfigPath = null;
        private string selectedRobotName = string.Empty;
        /// <summary>
        /// Follows the teach context's active robot and can be null when no robot is active.
        /// </summary>
        private IRobot selectedRobot = null;
        private string selectedMainFile = null;
        private string selectedConfigFile = null;
        /// <summary>
        /// Written by the NewerVersionAvailable setter; the getter computes its result anew.
        /// </summary>
        private bool newerVersionAvailable;
        private bool showUnhandeledStatements;
        private bool keepSequences;
        private IApplicationContext applicationContext;
        private bool isKukaSelected;

        /// <summary>
        /// Sets the panel defaults, then subscribes to three host events: main window shown (fills
        /// the preprocessor list), context change (panel visibility) and active robot change
        /// (target robot).
        /// </summary>
        public PreProcessorViewModel()
        {
            Localizing.InitializeLocalizing();
            PanelId = "PreProcessorView";
            DisplayName = Labels.PreProcessorName;
            ContextFilter = "All";
            IsPinned = true;
            // The panel starts hidden, and AddonVisibility starts Collapsed until a context change
            // reports the Teach context.
            IsVisible = false;
            DesiredPanePosition = PanePosition.Left;
            application = Caliburn.Micro.IoC.Get<IApplication>();
            application.MainWindowShown += Application_MainWindowShown;
            applicationContext = Caliburn.Micro.IoC.Get<IApplicationContext>();
            applicationContext.ContextChanged += AppContextChanged;

            ITeachContext teachContext = Caliburn.Micro.IoC.Get<ITeachContext>();
            teachContext.ActiveRobotChanged += TeachContext_ActiveRobotChanged;
        }
        /// <summary>
        /// Resolves the context service again and compares the current context Id with "Teach"; any
        /// other Id collapses the panel content.
        /// </summary>
        private void AppContextChanged(object sender, EventArgs e)
        {

            IApplicationContext applicationContext = Caliburn.Micro.IoC.Get<IApplicationContext>();
            string contextName = applicationContext.Current.Id;
            if (contextName == "Teach")
            {
                AddonVisibility = System.Windows.Visibility.Visible;
            }
            else
            {
                AddonVisibility = System.Windows.Visibility.Collapsed;

            }

        }
        /// <summary>
        /// Collapsed by default so nothing shows before the first context change event.
        /// </summary>
        private System.Windows.Visibility addonVisibility = System.Windows.Visibility.Collapsed;

        /// <summary>
        /// Each set raises PropertyChanged, even when the value is the same.
        /// </summary>
        public System.Windows.Visibility AddonVisibility
        {
            get { return addonVisibility; }
            set
            {
                addonVisibility = value;
                OnPropertyChanged("AddonVisibility");
            }
        }

        /// <summary>
        /// Passes the request straight to LicenceHelper; nothing else in this class depends on it.
        /// </summary>
        public void ShowLicViewer()
        {
            LicenceHelper.ShowLicViewer();
        }
        /// <summary>
        /// Holds the user message text for an update; it is written only when the remote version is
        /// newer.
        /// </summary>
        private string newVersion = "";
        public string NewVersion
        {
            get
            {
                return newVersion;
            }
            set
            {
                newVersion = value;
                OnPropertyChanged(nameof(NewVersion));
            }
        }
        /// <summary>
        /// Each read of this getter runs a synchronous download through IsNewerVersionAvailable, so
        /// a binding that reads it blocks until the request ends.
        /// </summary>
        public bool NewerVersionAvailable
        {
            get
            {
                return IsNewerVersionAvailable();
            }
            set
            {
                newerVersionAvailable = value;
                OnPropertyChanged(nameof(NewerVersionAvailable));
            }
        }
        public bool IsNewerVersionAvailable()
        {
            string remoteString = string.Empty;
            try
            {
                // URL of the remote file
                string url = "http://updates.example/downloads/VisualComponents/Install/Preprozessor%20Add-on/AssemblyInfo.txt";
                // WebClient is disposed right after the download; DownloadString blocks the
                // calling thread.
                using (var webClient = new WebClient())
                {
                    remoteString = webClient.DownloadString(url);
                }
                Version remoteVersion = new Version(remoteString);
                Version localVersion = Assembly.GetExecutingAssembly().GetName().Version;
                if (remoteVersion > localVersion)
                {
                    // The side effect is here: NewVersion is filled only on this path, so an older
                    // or equal remote version leaves any earlier message in place.
                    NewVersion = "Version " + remoteVersion.ToString() + " steht zur Verfügung. Hier gelangen Sie zum Downloadbereich.";
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        public string Version
        {
            get
            {
                var strVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                return strVersion.Substring(0, strVersion.Length - 2);
            }
            set { }
        }
        /// <summary>
        /// Registers six preprocessors. Each pairs an interpreter type with a settings type, and
        /// the module ID and tag go to the licence check. Assigning the first entry through the
        /// property also sets IsKukaSelected and with it the config-file visibility.
        /// </summary>
        private void Application_MainWindowShown(object sender, EventArgs e)
        {
            AvailablePreProcessors.Add(new PreProcessor<KUKAInterpreter, KUKASettings> { Name = "KUKA", NameExt = "KUKA (KRL)", ModulID = "PR0001", Tag = "20" });
            AvailablePreProcessors.Add(new PreProcessor<ABBInterpreter, ABBSettings> { Name = "ABB", NameExt = "ABB (Rapid)", ModulID = "PR0002", Tag = "30" });
            AvailablePreProcessors.Add(new PreProcessor<YaskawaInterpreter, YaskawaSettings> { Name = "Yaskawa", NameExt = "Yaskawa (Inform)", ModulID = "PR0003", Tag = "40" });
            AvailablePreProcessors.Add(new PreProcessor<FanucInterpreter, FanucSettings> { Name = "Fanuc", NameExt = "Fanuc (Karel)", ModulID = "PR0004", Tag = "50" });
            AvailablePreProcessors.Add(new PreProcessor<KawasakiInterpreter,KawasakiSettings> { Name = "Kawasaki", NameExt = "Kawasaki (AS Language)", ModulID = "PR0005", Tag = "60" });
            AvailablePreProcessors.Add(new PreProcessor<URInterpreter, URSettings> { Name = "UR", NameExt = "Universal Robots (UR Script)", ModulID = "PR0006", Tag = "70" });
            if(AvailablePreProcessors.Count>0)
            SelectedPreProcessor = AvailablePreProcessors[0];
        }
        /// <summary>
        /// Runs the import in stages, and any failed gate ends the method after a message box.
        /// First the module and licence checks, then a robot with an executor and program, then a
        /// chosen folder and main file. After those come clearing, resetting, preprocessing, tool
        /// and base mapping, statements and variables. Statements must come before variables,
        /// because call statements create the routines that AddVariables later looks up by name.
        /// </summary>
        public void ImportRobotProgram()
        {
            try
            {
                // The module check decides which message is shown: a missing module gives the
                // module message, while a present module with a failing licence gives the licence
                // message. Any exception here, including a null SelectedPreProcessor, shows the
                // generic cancelled message.
                if (LicenceHelper.CheckForModuleAndCreateExtension(SelectedPreProcessor.ModulID, SelectedPreProcessor.Name, SelectedPreProcessor.Tag))
                {
                    if (!LicenceHelper.CheckLicence(SelectedPreProcessor.ModulID, SelectedPreProcessor.Name))
                    {
                        VcMessageBox.Show(Labels.ImportCancelledNoValidLicense, Labels.Error, MessageBoxButton.OK, MessageBoxImage.Error, true);
                        return;
                    }
                }
                else
                {
                    VcMessageBox.Show(Labels.ImportCancelledNoValidModule, Labels.Error, MessageBoxButton.OK, MessageBoxImage.Error, true);
                    return;
                }
            }
            catch
            {
                VcMessageBox.Show(Labels.ImportCancelled, Labels.Error, MessageBoxButton.OK, MessageBoxImage.Error, true);
                return;
            }
            // All three links must exist because the clearing, reset and statement code below go
            // through Executor.Program without null checks.
            if (!(SelectedRobot != null && SelectedRobot.Executor != null && SelectedRobot.Executor.Program != null))
            {
                VcMessageBox.Show(Labels.CheckChoice, Labels.Information, MessageBoxButton.OK, MessageBoxImage.Information, true);
            }
            else if (!string.IsNullOrEmpty(selectedFolderPath) && !string.IsNullOrEmpty(selectedMainFile))
            {
                IRenderService renderService = Caliburn.Micro.IoC.Get<IRenderService>();
                // Asks for a render before the robot program is changed.
                renderService.RequestRender();
                ClearRoutinesAndVariables();
                // Must run before ExecuteProcess and ChangeToolsAndBases. It undoes the renames
                // and deletes the tools and bases recorded by the previous import, then clears
                // both dictionaries so this import records only its own changes.
                ResetToolsAndBases();
                // Empties the per-import name/value dictionary kept in the region at the end of
                // the class.
                Properties.Clear();
                RobotProgramData result;
                // The preprocessor reads the files and fills result; on failure result is still
                // read below for its error message.
                if (SelectedPreProcessor.ExecuteProcess(selectedFolderPath, selectedMainFile, selectedConfigPath, selectedConfigFile, out result))
                {
                    try
                    {
                        // Tool and base mapping runs when a config file was chosen. For the name
                        // tested here it always runs, because that branch of ChangeToolsAndBases
                        // reads tool and object data points from the program result itself.
                        if (selectedConfigFile != null || SelectedPreProcessor.Name == "ABB")
                        {
                            ChangeToolsAndBases(result, SelectedPreProcessor.Name);
                        }
                        // The main routine takes its name from the parsed header.
                        SelectedRobot.Executor.Program.MainRoutine.Name=result.MainRoutine.Header;
                        // An empty statement list only shows a hint; the import goes on, so
                        // variables are still created.
                        if (result.MainRoutine.Statements.Count() == 0)
                        {
                            VcMessageBox.Show(Labels.NoStatementImported
                                + "\n\n" + Labels.IfPossibleActivateDisplay + " '" + Labels.ShowNotInterpretableStatements + "' " + Labels.ImportFileAgain
                                + "\n\n" + Labels.IfNecessaryContactSupport, Labels.UnexpectedResult, MessageBoxButton.OK, MessageBoxImage.Information, true);
                        }
                        // Statements go in one by one; an exception from any of them jumps to the
                        // catch below, and the statements added before it stay in the program.
                        foreach (var statement in result.MainRoutine.Statements)
                        {
                            AddStatement(statement, SelectedRobot.Executor.Program.MainRoutine, result);
                        }
                        AddVariables(SelectedRobot.Executor.Program, result.MainRoutine.Variables);
                    }
                    catch (Exception ex)
                    {
                        VcMessageBox.Show(Labels.ErrorDuringImport+" "+ex.Message, Labels.Error, MessageBoxButton.OK, MessageBoxImage.Error, true);
                    }
                }
                else
                {
                    
                    // An empty error message gets a message that lists missing files as a cause;
                    // otherwise the preprocessor's own text is shown.
                    if (string.IsNullOrEmpty(result.ErrorMessage))
                    {
                        VcMessageBox.Show(Labels.ErrorDuringImportAllFilesAvailable, Labels.Error, MessageBoxButton.OK, MessageBoxImage.Error, true);
                    }
                    else
                    {
                        VcMessageBox.Show(Labels.Error + ": "+result.ErrorMessage, Labels.Error, MessageBoxButton.OK, MessageBoxImage.Error, true);
                    }
                }
            }
            else
            {
                VcMessageBox.Show(Labels.ChooseFolderAndMainFile, true);
            }
        }
        /// <summary>
        /// Prepares the robot for a new import. Routines and GLOBAL-prefixed component properties
        /// are removed only when KeepSequences is false. Main routine statements and its properties
        /// other than "Name" are always removed. Collections are copied with ToList before deleting
        /// so the loops do not enumerate a collection that is being changed.
        /// </summary>
        public void ClearRoutinesAndVariables()
        {
            if (SelectedRobot.Executor.Program.Routines.Any())
            {
                if (!KeepSequences)
                {
                    var definedRoutines = SelectedRobot.Executor.Program.Routines.ToList();
                    foreach (var definedRoutine in definedRoutines)
                    {
                        SelectedRobot.Executor.Program.RemoveRoutine(definedRoutine);
                    }
                }
            }
            if (SelectedRobot.Executor.Program.MainRoutine.Properties.Any())
            {
                // "Name" is excluded, so the routine's name property survives; all other
                // main-routine properties are deleted through the executor.
                foreach (var property in SelectedRobot.Executor.Program.MainRoutine.Properties.Where(x => x.Name != "Name").ToList())
                {
                    SelectedRobot.Executor.DeleteProperty(property);
                }
            }
            if (SelectedRobot.Executor.Program.MainRoutine.Statements.Any())
            {
                SelectedRobot.Executor.Program.MainRoutine.Clear();
            }
            // Global variables live on the robot component as properties named "GLOBAL::…" (see
            // AddGlobalVariables), so this prefix test finds them.
            if (SelectedRobot.Component.Properties.Where(x => x.Name.StartsWith("GLOBAL")).Any())
            {
                if (!KeepSequences)
                {
                    var globVars = SelectedRobot.Component.Properties.Where(x => x.Name.StartsWith("GLOBAL")).ToList();
                    foreach (var globVar in globVars)
                    {
                        SelectedRobot.Component.DeleteProperty(globVar);
                    }
                }
            }

            // Clears the host message list so messages from the earlier import do not mix with new
            // ones.
            var messageService = Caliburn.Micro.IoC.Get<IMessageService>();
            messageService.ClearMessages();
        }

        /// <summary>
        /// Maps a tool's or base's name before the import to the name a NAME point gave it.
        /// ResetToolsAndBases reads this to rename them back, and the motion, tool and base setters
        /// get it as well.
        /// </summary>
        public Dictionary<string, string> ToolBasesNames = new Dictionary<string, string>();
        /// <summary>
        /// Records tools (true) and bases (false) created during an import so ResetToolsAndBases
        /// can delete them before the next one.
        /// </summary>
        public Dictionary<string, bool> NewToolsBases = new Dictionary<string, bool>();
        /// <summary>
        /// Applies tool and base data from the parsed points to the robot controller, with one
        /// branch for each of two preprocessor names. The first branch matches existing slots by
        /// the number in their names and sets name, interpolation mode or Euler-angle transform.
        /// The second branch matches or creates tools and bases by name and sets a quaternion
        /// transform. Any other name changes nothing.
        /// </summary>
        public void ChangeToolsAndBases(RobotProgramData result, string preProcessorName)
        {
            if (preProcessorName == "KUKA")
            {
                // get all points with $Tool reference
                var pointsWithTools = result.Points.Where(x => x.TOOL_NO != "0").ToList();
                var robotTools = SelectedRobot.RobotController.Tools.ToList();
                foreach (var tool in robotTools)
                {
                    string toolName = "";
                    // Takes the text inside brackets as the slot number: "TOOL_DATA[3]" splits
                    // into "TOOL_DATA", "3" and "", so "3" is used. A name without brackets such
                    // as "Gripper" gives one part and is compared whole.
                    var components = tool.Name.Split(new char[] { '[', ']' });
                    if (components.Count() > 1)
                    {
                        toolName = components[1];
                    }
                    else
                    {
                        toolName = components[0];
                    }
                    // toolName was taken before any rename in this loop, so later points for the
                    // same slot still match after tool.Name changes.
                    var points = pointsWithTools.Where(x => x.TOOL_NO == toolName).ToList();
                    foreach (var point in points)
                    {
                        if (point.PointType == "NAME")
                        {
                            // A blank or whitespace-only point name leaves the tool name
                            // unchanged.
                            if (!string.IsNullOrEmpty(point.PointName.Trim()))
                            {
                                // The name before the rename is recorded only when no entry for it
                                // exists yet, so the first recorded mapping for that name is kept.
                                if (!ToolBasesNames.Where(x => x.Key == tool.Name).Any())
                                {
                                    ToolBasesNames.Add(tool.Name, point.PointName);
                                }
                                tool.Name = point.PointName;
                            }
                        }
                        else if (point.PointType == "TYPE")
                        {
                            // The point type determines what is set. TYPE sets the interpolation
                            // mode, and DATA sets the transform from X/Y/Z and A/B/C angles.
                            tool.IpoMode = point.GetIpoModeFromType(point.IPO_MODE);
                        }
                        else if (point.PointType == "DATA")
                        {
                            tool.TransformationInReference = GetMatrix(point, true);
                        }
                    }
                }

                // Bases follow the same rules as tools above: bracket slot number, blank-name
                // check, first recorded name kept, TYPE for interpolation and DATA for the Euler
                // transform.
                var robotBases = SelectedRobot.RobotController.Bases.ToList();
                var pointsWithBase = result.Points.Where(x => x.BASE_NO != "0").ToList();
                foreach (var robotBase in robotBases)
                {
                    var baseComponents = robotBase.Name.Split(new char[] { '[', ']' });
                    string baseName = baseComponents.Count() > 1 ? baseComponents[1] : baseComponents[0];
                    var points = pointsWithBase.Where(x => x.BASE_NO == baseName).ToList();
                    foreach (var point in points)
                    {
                        if (point.PointType == "NAME")
                        {
                            if (!string.IsNullOrEmpty(point.PointName.Trim()))
                            {
                                if (!ToolBasesNames.Where(x => x.Key == robotBase.Name).Any())
                                {
                                    ToolBasesNames.Add(robotBase.Name, point.PointName);
                                }
                                robotBase.Name = point.PointName;
                            }
                        }
                        else if (point.PointType == "TYPE")
                        {
                            robotBase.IpoMode = point.GetIpoModeFromType(point.IPO_MODE);
                        }
                        else if (point.PointType == "DATA")
                        {
                            robotBase.TransformationInReference = GetMatrix(point, true);
                        }
                    }
                }
            }
            else if (preProcessorName == "ABB")
            {
                // Tool points are found by type "tooldata". An existing tool is matched by name
                // without regard to case; otherwise a tool is created.
                var toolPoints = result.Points.Where(x => x.PointType == "tooldata").ToList();
                foreach (var tool in toolPoints)
                {
                    if (SelectedRobot.RobotController.Tools.Where(x => x.Name.ToLower() == tool.PointName.ToLower()).Any())
                    {
                        var element = SelectedRobot.RobotController.Tools.Where(x => x.Name.ToLower() == tool.PointName.ToLower()).First();
                        element.TransformationInReference = GetMatrix(tool, false);
                    }
                    else
                    {
                        // After CreateTool the new tool is looked up by exact name. Only if found
                        // does it get the quaternion transform and a record as a new tool, so
                        // ResetToolsAndBases deletes it on the next import.
                        SelectedRobot.RobotController.CreateTool(tool.PointName);
                        if (SelectedRobot.RobotController.Tools.Where(x => x.Name == tool.PointName).Any())
                        {
                            var createdTool = SelectedRobot.RobotController.Tools.Where(x => x.Name == tool.PointName).First();
                            createdTool.TransformationInReference = GetMatrix(tool, false);
                            // Dictionary.Add throws on a duplicate key; a second point with the
                            // same name does not reach here, because it already matches the tool
                            // created by the first one.
                            NewToolsBases.Add(tool.PointName, true);
                        }
                    }
                }

                // Object-data points ("wobjdata") become bases by the same match-or-create rule,
                // recorded with false.
                var basePoints = result.Points.Where(x => x.PointType == "wobjdata").ToList();
                foreach (var item in basePoints)
                {
                    if (SelectedRobot.RobotController.Bases.Where(x => x.Name.ToLower() == item.PointName.ToLower()).Any())
                    {
                        var element = SelectedRobot.RobotController.Bases.Where(x => x.Name.ToLower() == item.PointName.ToLower()).First();
                        element.TransformationInReference = GetMatrix(item, false);
                    }
                    else
                    {
                        SelectedRobot.RobotController.CreateBase(item.PointName);
                        if (SelectedRobot.RobotController.Bases.Where(x => x.Name == item.PointName).Any())
                        {
                            var createdElement = SelectedRobot.RobotController.Bases.Where(x => x.Name == item.PointName).First();
                            createdElement.TransformationInReference = GetMatrix(item, false);
                            NewToolsBases.Add(item.PointName, false);
                        }
                    }
                }
            }

        }


        /// <summary>
        /// Undoes an earlier import. It resets every tool and base transform and interpolation
        /// mode, renames back each entry in ToolBasesNames, and deletes each tool or base in
        /// NewToolsBases. Name lookups use lists taken at the start, which is valid because
        /// renaming does not change list membership. Both dictionaries are emptied at the end.
        /// </summary>
        private void ResetToolsAndBases()
        {
            Point origin = new Point();
            var robotBases = SelectedRobot.RobotController.Bases.ToList();
            var robotTools = SelectedRobot.RobotController.Tools.ToList();
            // The reset transform is built through GetMatrix from a newly constructed Point, so
            // tools and bases get whatever pose that Point holds.
            Matrix identity = GetMatrix(origin, true);
            foreach (var tool in robotTools)
            {
                tool.TransformationInReference = identity;
                // "#NONE" is passed as the type text to get the interpolation mode used for a
                // reset.
                tool.IpoMode = origin.GetIpoModeFromType("#NONE");
            }
            foreach (var robotBase in robotBases)
            {
                robotBase.TransformationInReference = identity;
                robotBase.IpoMode = origin.GetIpoModeFromType("#NONE");
            }
            // Each entry maps old name to new name. The element now carrying the new name is
            // looked up among bases first, then tools, and renamed back to its old name; when
            // neither has it, the entry is skipped.
            foreach (var item in ToolBasesNames)
            {
                var newName = item.Value;
                var name = item.Key;
                if (robotBases.Where(x => x.Name == newName).Any())
                {
                    var element = robotBases.Where(x => x.Name == newName).First();
                    element.Name = name;
                }
                else if (robotTools.Where(x => x.Name == newName).Any())
                {
                    var element = robotTools.Where(x => x.Name == newName).First();
                    element.Name = name;
                }
            }
            foreach (var newItem in NewToolsBases)
            {
                string name = newItem.Key;
                bool isTool = newItem.Value;
                if (isTool)
                {
                    if (robotTools.Where(x => x.Name == name).Any())
                    {
                        var element = robotTools.Where(x => x.Name == name).First();
                        SelectedRobot.RobotController.DeleteTool(element);
                    }
                }
                else
                {
                    if (robotBases.Where(x => x.Name == name).Any())
                    {
                        var element = robotBases.Where(x => x.Name == name).First();
                        SelectedRobot.RobotController.DeleteBase(element);
                    }
                }
            }
            ToolBasesNames.Clear();
            NewToolsBases.Clear();
        }

        /// <summary>
        /// Creates a component property "GLOBAL::name" for each variable marked global. The
        /// variable's Type is first derived from its value text. A property that already exists is
        /// left with its current value, so with KeepSequences on, earlier globals keep their
        /// values.
        /// </summary>
        private void AddGlobalVariables(List<Variable> variableList)
        {
            if (variableList.Any(x => x.TargetIsGlobal))
            {

                List<Variable> variablesTargetGlobal = variableList.Where(x => x.TargetIsGlobal).ToList();
                foreach (var element in variablesTargetGlobal)
                {
                    element.Type = PropertyToInputType.GetVariableType(element.Value);
                    Type type = PropertyToInputType.GetInputType(element.Type);
                    var propertyNameGlobal = "GLOBAL::" + element.Name;
                    if (SelectedRobot.Component.Properties.Any(x => x.Name == propertyNameGlobal))
                    {
                    }
                    else
                    {
                        // The code takes the last component property as the one just created,
                        // before giving it a value.
                        SelectedRobot.Component.CreateProperty(type, valueConstraintType, "GLOBAL::" + element.Name);
                        var property = SelectedRobot.Component.Properties.Last();
                        // A value is replaced with 0.0 when its type is neither string nor bool
                        // and the helper reports that the text could be a string.
                        if (element.Type != "string" && element.Type != "bool" && PropertyToInputType.CheckIfValueCouldBeString(element.Value))
                        {
                            property.Value = 0.0;
                        }
                        else
                        {
                            property.Value = element.Value;
                        }

                    }
                }
            }
        }
        /// <summary>
        /// Same create-and-assign rule as AddGlobalVariables but on a routine's own properties,
        /// without a prefix; an existing property of the same name is skipped.
        /// </summary>
        private void AddRoutineVariables(List<Variable> list, IRoutine routine)
        {
            foreach (var element in list)
            {
                element.Type = PropertyToInputType.GetVariableType(element.Value);
                Type type = PropertyToInputType.GetInputType(element.Type);
                if (routine.Properties.Any(x => x.Name == element.Name))
                {
                }
                else
                {
                    routine.CreateProperty(type, valueConstraintType, element.Name);
                    var property = routine.Properties.Last();
                    if (element.Type != "string" && element.Type != "bool" && PropertyToInputType.CheckIfValueCouldBeString(element.Value))
                    {
                        property.Value = 0.0;
                    }
                    else
                    {
                        property.Value = element.Value;
                    }
                }
            }
        }
        /// <summary>
        /// Every property this class creates uses Unlimited, so no value range is applied.
        /// </summary>
        private PropertyConstraintType valueConstraintType = PropertyConstraintType.Unlimited;

        /// <summary>
        /// Places variables in three steps: globals on the component, then main-routine variables
        /// (IsMain true), then routine variables by RoutineName. A routine variable whose
        /// RoutineName matches no routine in the program is not created. Routines exist only after
        /// the statements have been added.
        /// </summary>
        public void AddVariables(IProgram program, List<Variable> variableList)
        {
            AddGlobalVariables(variableList);

            var mainRoutine = program.MainRoutine;
            if (variableList.Any(x => !x.TargetIsGlobal && x.IsMain == true))
            {
                List<Variable> variablesTargetMain = variableList.Where(x => !x.TargetIsGlobal && x.IsMain == true).ToList();
                AddRoutineVariables(variablesTargetMain, mainRoutine);
            }
            foreach (var routine in program.Routines)
            {
                if (variableList.Any(x => !x.TargetIsGlobal && x.IsMain == false && x.RoutineName == routine.Name))
                {
                    List<Variable> variablesTargetRoutine = variableList.Where(x => !x.TargetIsGlobal && x.IsMain == false && x.RoutineName == routine.Name).ToList();
                    AddRoutineVariables(variablesTargetRoutine, routine);
                }
            }

        }
        /// <summary>
        /// True while statements of a while loop body are being added. Break and continue are added
        /// as real statements only then; otherwise they become comments.
        /// </summary>
        private bool whileIsActive = false;
        /// <summary>
        /// Adds one parsed statement to scope, choosing the statement type from StatementType. It
        /// recurses into while bodies, then/else branches and called routine bodies. The host
        /// statement is always taken as the last one in the scope after AddStatement. Motion, tool
        /// and base statements are filled in by the active interpreter, and statement types not
        /// handled here are dropped or become comments.
        /// </summary>
        public void AddStatement(Statement statement, IStatementScope scope, RobotProgramData robotProgramData)
        {

            StatementType statementType = statement.StatementType;
            if (statementType == StatementType.IJointMotionStatement || statementType == StatementType.ILinearMotionStatement)
            {
                Type type = StatementToInputType.GetInputType(statementType);
                scope.AddStatement(type);
                var addedStatement = scope.Statements.Last();
                SelectedPreProcessor.Interpreter.SetMotionStatements(statement, addedStatement, SelectedRobot, ToolBasesNames, robotProgramData.UsedBases, robotProgramData.UsedTools);
            }
            else if (statementType == StatementType.IWhileStatement)
            {
                // The outer flag is saved and restored, so an inner loop that ends does not clear
                // the flag while an enclosing loop is still being filled.
                var outerWhileIsActive = whileIsActive;
                whileIsActive = true;
                Type type = StatementToInputType.GetInputType(statementType);
                scope.AddStatement(type);
                var addedStatement = scope.Statements.Last();

                (addedStatement as IWhileStatement).Condition = statement.Instruction;
                // The inner statements go into the while statement itself as their scope, so
                // nesting is kept.
                foreach (Statement innerStatement in statement.InnerStatements)
                {
                    AddStatement(innerStatement, (addedStatement as IWhileStatement), robotProgramData);
                }
                whileIsActive = outerWhileIsActive;
            }
            else if (statementType == StatementType.IIfStatement)
            {
                Type type = StatementToInputType.GetInputType(statementType);
                scope.AddStatement(type);
                var ifStatement = scope.Statements.Last();
                (ifStatement as IIfStatement).Condition = statement.Instruction;
                // Then and else branches are filled into their separate scopes on the new if
                // statement; either list may be empty.
                foreach (var thenInnerStatement in statement.ThenStatements)
                {
                    AddStatement(thenInnerStatement, (ifStatement as IIfStatement).ThenScope, robotProgramData);
                }
                foreach (var elseInnerStatement in statement.ElseStatements)
                {
                    AddStatement(elseInnerStatement, (ifStatement as IIfStatement).ElseScope, robotProgramData);
                }

            }
            else if (statementType == StatementType.ICallStatement)
            {
                // A routine is created only if none with that name exists. Its body is filled only
                // when it was just created, so a routine called twice gets its statements once.
                // With KeepSequences on, a routine kept from before gets no new body.
                bool isExpanded = false;
                var name = statement.Instruction;
                if (!SelectedRobot.Executor.Program.Routines.Any(x => x.Name == name))
                {
                    isExpanded = true;
                    SelectedRobot.Executor.Program.AddRoutine(name);                    
                }
                Type type = StatementToInputType.GetInputType(statementType);
                scope.AddStatement(type);
                var callStatement = scope.Statements.Last();
                // Exactly one routine with the name exists at this point, whether found or just
                // added, so First does not throw.
                var routine = SelectedRobot.Executor.Program.Routines.Where(x => x.Name == name).First();

                (callStatement as ICallStatement).CallRoutine = routine;
                if (statement.InnerStatements.Count > 0 & isExpanded)
                {
                    var outerWhileIsActive = whileIsActive;
                    // A routine body is not inside the caller's loop, so the flag is set to false
                    // while it is filled; a break there becomes a comment.
                    whileIsActive = false;
                    foreach (Statement innerStatement in statement.InnerStatements)
                    {
                        AddStatement(innerStatement, routine, robotProgramData);
                    }
                    whileIsActive = outerWhileIsActive;
                }
            }
            else if (statementType == StatementType.IReturnStatement)
            {
                Type type = StatementToInputType.GetInputType(statementType);
                scope.AddStatement(type);
            }
            else if (statementType == StatementType.IDelayStatement)
            {
                Type type = StatementToInputType.GetInputType(statementType);
                scope.AddStatement(type);
                // Instruction must be a number with a dot as decimal separator, as program files
                // write it. Anything else throws and ends the import.
                var delayStatement = scope.Statements.Last();
                (delayStatement as IDelayStatement).Delay = double.Parse(statement.Instruction, CultureInfo.InvariantCulture);
            }
            else if (statementType == StatementType.ISetDigitalOutputStatement)
            {
                Type type = StatementToInputType.GetInputType(statementType);
                scope.AddStatement(type);
                // bool.Parse accepts "True" or "False" in any case and throws on anything else,
                // such as "1". The exception ends the import through the catch in
                // ImportRobotProgram.
                var setDigital = scope.Statements.Last();
                (setDigital as ISetDigitalOutputStatement).OutputPort = statement.Port;
                (setDigital as ISetDigitalOutputStatement).OutputValue = bool.Parse(statement.Value);
            }
            else if (statementType == StatementType.ISetToolStatement)
            {
                Type type = StatementToInputType.GetInputType(statementType);
                scope.AddStatement(type);
                var addedStatement = scope.Statements.Last();
                // Tool-change statements are filled by the interpreter using the rename map and
                // the tools the program uses.
                SelectedPreProcessor.Interpreter.SetToolStatement(statement, addedStatement, SelectedRobot, ToolBasesNames, robotProgramData.UsedTools);
            }
            else if (statementType == StatementType.ISetBaseStatement)
            {
                Type type = StatementToInputType.GetInputType(statementType);
                scope.AddStatement(type);
                var addedStatement = scope.Statements.Last();
                SelectedPreProcessor.Interpreter.SetBaseStatement(statement, addedStatement, SelectedRobot, ToolBasesNames, robotProgramData.UsedBases);
            }
            else if (statementType == StatementType.IBreakStatement)
            {
                // Outside any loop a break cannot run, so it is kept as a "BREAK" comment.
                if (whileIsActive)
                {
                    Type type = StatementToInputType.GetInputType(statementType);
                    scope.AddStatement(type);
                }
                else
                {
                    statementType = StatementType.ICommentStatement;
                    Type type = StatementToInputType.GetInputType(statementType);
                    scope.AddStatement(type);
                    var addedStatement = scope.Statements.Last();
                    (addedStatement as ICommentStatement).Comment = "BREAK";
                }
            }
            else if (statementType == StatementType.IHaltStatement)
            {
                Type type = StatementToInputType.GetInputType(statementType);
                scope.AddStatement(type);
            }
            else if (statementType == StatementType.ICommentStatement)
            {
                Type type = StatementToInputType.GetInputType(statementType);
                scope.AddStatement(type);
                var addedStatement = scope.Statements.Last();
                (addedStatement as ICommentStatement).Comment = statement.Instruction;
            }
            else if (statementType == StatementType.ISetPropertyStatement)
            {
                // A missing target or value becomes a comment with the error label, so the rest of
                // the program still imports.
                if (string.IsNullOrEmpty(statement.Target)||string.IsNullOrEmpty(statement.Value))
                {
                    statementType = StatementType.ICommentStatement;
                    Type type = StatementToInputType.GetInputType(statementType);
                    scope.AddStatement(type);
                    var addedStatement = scope.Statements.Last();
                    (addedStatement as ICommentStatement).Comment = Labels.ErrorCreatingSetProperty;
                }
                else
                {
                    // Global status is looked up only among the main routine's variables, so a
                    // routine-level name is not found here.
                    var variables = robotProgramData.MainRoutine.Variables;
                    Type type = StatementToInputType.GetInputType(statementType);
                    scope.AddStatement(type);
                    var addedStatement = scope.Statements.Last();
                    string target = statement.Target;
                    // The prefix test ignores case but keeps the original text. "Global counter"
                    // gives Substring(6) = " counter", which is trimmed to "counter" and becomes
                    // "GLOBAL::counter".
                    if (target.ToLower().StartsWith("global "))
                    {
                        target = "GLOBAL::" + target.Substring(6).Trim();
                    }
                    else if (variables.Any(x => x.Name == target))
                    {
                        var specificVariable = variables.Where(x => x.Name == target).First();
                        if (specificVariable.TargetIsGlobal)
                        {
                            target = "GLOBAL::" + target;
                        }
                    }
                    string value = statement.Value;

                    // A value that names a global variable gets the same prefix, so the expression
                    // points to the component property.
                    if (variables.Any(x => x.Name == value))
                    {
                        var specificVariable = variables.Where(x => x.Name == value).First();
                        if (specificVariable.TargetIsGlobal)
                        {
                            value = "GLOBAL::" + value;
                        }
                    }
                    // Only these two spellings are turned into "False" and "True"; other cases
                    // such as "false" pass through unchanged.
                    if (value == "FALSE" || value == "False")
                    {
                        value = "False";

                    }
                    else if (value == "TRUE" || value == "True")
                    {
                        value = "True";
                    }
                    (addedStatement as ISetPropertyStatement).TargetPropertyName = target;
                    (addedStatement as ISetPropertyStatement).TargetValueExpression = value;

                }

            }
            else if (statementType == StatementType.IWaitDigitalInputStatement)
            {
                Type type = StatementToInputType.GetInputType(statementType);
                scope.AddStatement(type);
                var waitDigital = scope.Statements.Last();
                (waitDigital as IWaitDigitalInputStatement).InputPort = statement.Port;
                (waitDigital as IWaitDigitalInputStatement).InputValue = bool.Parse(statement.Value);
            }
            else if (statementType == StatementType.IPrintStatement)
            {
                Type type = StatementToInputType.GetInputType(statementType);
                scope.AddStatement(type);
                var printStatement = scope.Statements.Last();
                (printStatement as IPrintStatement).Message = statement.Instruction;
            }
            else if (statementType == StatementType.IContinueStatement)
            {
                // Continue follows the break rule: a real statement only inside a while body,
                // otherwise a "CONTINUE" comment.
                if (whileIsActive)
                {
                    Type continueType = StatementToInputType.GetInputType(statementType);
                    scope.AddStatement(continueType);
                }
                else
                {
                    Type commentType = StatementToInputType.GetInputType(StatementType.ICommentStatement);
                    scope.AddStatement(commentType);
                    var addedStatement = scope.Statements.Last();
                    (addedStatement as ICommentStatement).Comment = "CONTINUE";
                }
            }
            else
            {
                // When the option is off, any statement type not handled above is dropped without
                // trace.
                if (showUnhandeledStatements)
                {
                    Type type = StatementToInputType.GetInputType(StatementType.ICommentStatement);
                    scope.AddStatement(type);
                    var comment = scope.Statements.Last();
                    (comment as ICommentStatement).Comment = Labels.NotAssignableStatement +" "+ statement.Instruction;
                }

            }
        }
        /// <summary>
        /// Opens a file dialog filtered for the selected preprocessor and stores the chosen file's
        /// folder and name without extension. The extension is removed by dropping the text after
        /// the last dot. "C:\prog\my.main.src" gives "my.main", "main.src" gives "main", and a name
        /// without a dot stays whole.
        /// </summary>
        public void FolderAndMainChoice()
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.InitialDirectory = selectedFolderPath;
            string filter = GetFilterForOpenFileDialog();
            // For an unknown preprocessor name the filter is empty, and the dialog keeps its
            // default with no filter.
            if (!string.IsNullOrEmpty(filter))
            {
                openFileDialog.Filter = filter;
            }
            System.Windows.Forms.DialogResult result = openFileDialog.ShowDialog();
            // Any result other than Cancel is taken as a selection.
            if (result != System.Windows.Forms.DialogResult.Cancel)
            {
                string[] file = openFileDialog.FileName.Split('\\');
                string[] components = file.Last().Split('.');
                if (components.Count() > 2)
                {
                    string newName = "";
                    newName += components[0];
                    for (int i = 1; i < components.Count() - 1; i++)
                    {
                        newName += "." + components[i];
                    }
                    selectedMainFile = newName;
                }
                else
                {
                    selectedMainFile = components.First();
                }
                selectedFolderPath = Path.GetDirectoryName(openFileDialog.FileName);
            }

        }
        /// <summary>
        /// Lets the user pick a DAT config file. Unlike the main file, the name is cut at the first
        /// dot: "cell.v2.dat" gives "cell". The name goes through the property so bindings update;
        /// the folder is stored directly.
        /// </summary>
        public void ConfigChoice()
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.InitialDirectory = selectedFolderPath;
            openFileDialog.Filter = "DAT|*.DAT|DAT|*.dat";
            System.Windows.Forms.DialogResult result = openFileDialog.ShowDialog();
            if (result != System.Windows.Forms.DialogResult.Cancel)
            {
                string[] file = openFileDialog.FileName.Split('\\');
                SelectedConfigFile = file.Last().Split('.').First();
                selectedConfigPath = Path.GetDirectoryName(openFileDialog.FileName);
            }

        }
        /// <summary>
        /// Maps the preprocessor name to an OpenFileDialog filter. Each filter lists the upper- and
        /// lower-case extension as two entries.
        /// </summary>
        private string GetFilterForOpenFileDialog()
        {
            string filter = "";
            // A null SelectedPreProcessor throws here, which can happen only before the main
            // window is shown.
            switch (SelectedPreProcessor.Name)
            {
                case "ABB":
                    {
                        filter = "Module|*.MOD|Module|*.mod";
                    }
                    break;
                case "Fanuc":
                    {
                        filter = "LScript|*.LS|LScript|*.ls";
                    }
                    break;
                case "Kawasaki":
                    {
                        filter = "PG|*.PG|PG|*.pg";
                    }
                    break;
                case "KUKA":
                    {
                        filter = "SRC|*.SRC|SRC|*.src";
                    }
                    break;
                case "UR":
                    {
                        filter = "Script|*.SCRIPT|Script|*.script";
                    }
                    break;
                case "Yaskawa":
                    {
                        filter = "JBI|*.JBI|JBI|*.jbi";
                    }
                    break;
                default:
                    {
                        filter = "";
                    }
                    break;
            }
            return filter;
        }
        /// <summary>
        /// Resetting both makes ImportRobotProgram pass no config, and for most preprocessors that
        /// skips ChangeToolsAndBases.
        /// </summary>
        public void ClearConfig()
        {
            SelectedConfigFile = null;
            selectedConfigPath = null;
        }
        /// <summary>
        /// Hidden rather than Collapsed, so the config controls keep their layout space while not
        /// shown.
        /// </summary>
        private Visibility configVisible = System.Windows.Visibility.Hidden;

        public Visibility ConfigVisible
        {
            get
            {
                return configVisible;
            }
            set
            {
                configVisible = value;
                OnPropertyChanged(nameof(ConfigVisible));
            }
        }

        /// <summary>
        /// Setting this flag also sets ConfigVisible, Visible for true and Hidden for false, so the
        /// config-file controls follow it.
        /// </summary>
        public bool IsKukaSelected
        {
            get
            {
                return isKukaSelected;
            }
            set
            {
                isKukaSelected = value;
                OnPropertyChanged(nameof(IsKukaSelected));
                if (isKukaSelected)
                {
                    ConfigVisible = System.Windows.Visibility.Visible;
                }
                else
                {
                    ConfigVisible = System.Windows.Visibility.Hidden;
                }
            }
        }
        public string SelectedConfigFile
        {
            get
            {
                return selectedConfigFile;
            }
            set
            {
                selectedConfigFile = value;
                OnPropertyChanged(nameof(SelectedConfigFile));
            }
        }
        /// <summary>
        /// SelectedRobot follows the active robot, including null when none is active; the name
        /// shown falls back to an empty string.
        /// </summary>
        private void TeachContext_ActiveRobotChanged(object sender, ActiveRobotChangeEventArgs e)
        {
            SelectedRobot = e.CurrentRobot;
            if (SelectedRobot != null)
                SelectedRobotName = e.CurrentRobot.Name;
            else
                SelectedRobotName = string.Empty;
        }
        /// <summary>
        /// The setter reads value.Name, so the value must not be null. Selecting the preprocessor
        /// tested here sets IsKukaSelected, which shows the config-file controls.
        /// </summary>
        public IPreProcessor SelectedPreProcessor
        {
            get
            {
                return selectedPreProcessor;
            }
            set
            {
                selectedPreProcessor = value;
                OnPropertyChanged(nameof(SelectedPreProcessor));
                if (selectedPreProcessor.Name == "KUKA")
                {
                    IsKukaSelected = true;
                }
                else
                {
                    IsKukaSelected = false;
                }
            }
        }
        public ObservableCollection<IPreProcessor> AvailablePreProcessors
        {
            get
            {
                return availablePreProcessors;
            }
            set
            {
                availablePreProcessors = value;
                OnPropertyChanged(nameof(AvailablePreProcessors));
            }
        }
        public string SelectedRobotName
        {
            get
            {
                return selectedRobotName;
            }
            set
            {
                selectedRobotName = value;
                OnPropertyChanged(nameof(SelectedRobotName));
            }
        }
        /// <summary>
        /// When false, unrecognised statements are skipped during import instead of being added as
        /// comments.
        /// </summary>
        public bool ShowUnhandeledStatements
        {
            get
            {
                return showUnhandeledStatements;
            }
            set
            {
                showUnhandeledStatements = value;
                OnPropertyChanged(nameof(ShowUnhandeledStatements));
            }
        }
        /// <summary>
        /// When true, the next import keeps existing routines and global properties, and only the
        /// main routine is cleared.
        /// </summary>
        public bool KeepSequences
        {
            get
            {
                return keepSequences;
            }
            set
            {
                keepSequences = value;
                OnPropertyChanged(nameof(KeepSequences));
            }
        }
        public IRobot SelectedRobot
        {
            get
            {
                return selectedRobot;
            }
            set
            {
                selectedRobot = value;
                OnPropertyChanged(nameof(SelectedRobot));
            }
        }
        /// <summary>
        /// CallerMemberName fills the name when none is given. The explicit calls in this class
        /// pass names, either as text or through nameof.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Builds a transform from a point's X/Y/Z position and one of two orientations. With
        /// withABC it uses Euler angles, and A, B and C go in reverse order into the vector's Z, Y
        /// and X for SetWPR. Otherwise it uses the Qx/Qy/Qz/Qw quaternion.
        /// </summary>
        private Matrix GetMatrix(Point point, bool withABC)
        {
            Matrix resultMatrix = new Matrix();
            if (withABC)
            {
                resultMatrix.Px = point.X;
                resultMatrix.Py = point.Y;
                resultMatrix.Pz = point.Z;
                resultMatrix.SetWPR(new Vector3 { X = point.C, Y = point.B, Z = point.A });
            }
            else
            {

                resultMatrix.Px = point.X;
                resultMatrix.Py = point.Y;
                resultMatrix.Pz = point.Z;
                resultMatrix.SetQuaternion(new Vector3 { X = point.Qx, Y = point.Qy, Z = point.Qz, W = point.Qw });
            }
            return resultMatrix;
        }
        
        #region inactive functions for setting properties with specific variables not of type string
        /// <summary>
        /// Name/value pairs for one import; ImportRobotProgram clears it before each run.
        /// </summary>
        private Dictionary<string, string> Properties = new Dictionary<string, string>();
        private Dictionary<string, int> IntVariables = new Dictionary<string, int>();
        private Dictionary<string, double> DoubleVariables = new Dictionary<string, double>();
        private Dictionary<string, string> StringVariables = new Dictionary<string, string>();
        private Dictionary<string, bool> BoolVariables = new Dictionary<string, bool>();
        /// <summary>
        /// Stores a parsed value in the dictionary for its type; the default case keeps unknown
        /// types as text. The first value stored for a name is kept, and later calls with the same
        /// name are ignored. bool.Parse and int.Parse throw on bad text, and doubles are parsed
        /// with the invariant culture.
        /// </summary>
        public void AddVariableToDictionary(string name, string value, DataTypeEnum dataTypeEnum)
        {
            switch (dataTypeEnum)
            {
                case DataTypeEnum.Bool:
                    {
                        if (!BoolVariables.Keys.Any(x => x == name))
                        {
                            BoolVariables.Add(name, bool.Parse(value));
                        }
                    }
                    break;
                case DataTypeEnum.Int:
                    {
                        if (!IntVariables.Keys.Any(x => x == name))
                        {
                            IntVariables.Add(name, int.Parse(value));
                        }
                    }
                    break;
                case DataTypeEnum.Double:
                    {
                        if (!DoubleVariables.Keys.Any(x => x == name))
                        {
                            DoubleVariables.Add(name, double.Parse(value, CultureInfo.InvariantCulture));
                        }
                    }
                    break;
                default:
                    {
                        if (!StringVariables.Keys.Any(x => x == name))
                        {
                            StringVariables.Add(name, value);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns the stored value as text, or an empty string when the name is not in the
        /// dictionary for that type. Numbers are formatted with ToString() without a culture
        /// argument, so the current culture is used.
        /// </summary>
        public string GetCurrentValueOfVariable(string name, DataTypeEnum dataTypeEnum)
        {
            string value = "";
            switch (dataTypeEnum)
            {
                case DataTypeEnum.Bool:
                    {
                        if (BoolVariables.Keys.Any(x => x == name))
                        {
                            var keyValue = BoolVariables.Where(x => x.Key == name).First();
                            value = keyValue.Value.ToString();
                        }

                    }
                    break;
                case DataTypeEnum.Int:
                    {
                        if (IntVariables.Keys.Any(x => x == name))
                        {
                            var keyValue = IntVariables.Where(x => x.Key == name).First();
                            value = keyValue.Value.ToString();
                        }
                    }
                    break;
                case DataTypeEnum.Double:
                    {
                        if (DoubleVariables.Keys.Any(x => x == name))
                        {
                            var keyValue = DoubleVariables.Where(x => x.Key == name).First();
                            value = keyValue.Value.ToString();
                        }
                    }
                    break;
                default:
                    {
                        if (StringVariables.Keys.Any(x => x == name))
                        {
                            value = StringVariables.Where(x => x.Key == name).First().Value.ToString();
                        }

                    }
                    break;
            }
            return value;
        }
         #endregion
    }

    
}
