/*
 * Covers four cases: a full job-folder import with motion, tool and base resolution on a SimRobot;
 * rejection of a folder in which any job uses pulse positions; number reading under a comma
 * culture; and lookup of a called job by its exact name. Each import uses a fresh copy from
 * TestData.Folder, so edits to files in one case do not reach the others.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using VisualComponents.Create3D;
using Xunit;

namespace PreProcessorAddon.Tests
{
    public class YaskawaTests
    {
        [Fact]
        public void ImportsJobFolderAndFillsMotion()
        {
            var preProcessor = new PreProcessor<YaskawaInterpreter, YaskawaSettings> { Name = "Yaskawa" };
            // The routine name is upper case and must match the header exactly.
            Assert.True(preProcessor.ExecuteProcess(TestData.Folder("Yaskawa", "good"), "MAIN", null, null, out var data));

            Assert.Equal("MAIN", data.MainRoutine.Header);
            var main = data.MainRoutine.Statements;
            // Ten top-level statements; the WHILE at index 7 holds the call to PICK.
            Assert.Equal(new[] { StatementType.ICommentStatement, StatementType.ISetToolStatement, StatementType.ISetBaseStatement,
                StatementType.IPrintStatement, StatementType.ISetPropertyStatement, StatementType.IJointMotionStatement,
                StatementType.IJointMotionStatement, StatementType.IWhileStatement, StatementType.IIfStatement, StatementType.IDelayStatement },
                main.Select(x => x.StatementType).ToArray());
            Assert.Equal("CYCLE START", main[3].Instruction);
            // The WHILE keeps its condition text without spaces.
            Assert.Equal("B000<3", main[7].Instruction);
            var call = main[7].InnerStatements[1];
            Assert.Equal("PICK", call.Instruction);
            // PICK's body has two linear moves, then a wait, an output, a delay, an assignment, a
            // third move and a return.
            Assert.Equal(new[] { StatementType.ICommentStatement, StatementType.ILinearMotionStatement, StatementType.ILinearMotionStatement,
                StatementType.IWaitDigitalInputStatement, StatementType.ISetDigitalOutputStatement, StatementType.IDelayStatement,
                StatementType.ISetPropertyStatement, StatementType.ILinearMotionStatement, StatementType.IReturnStatement },
                call.InnerStatements.Select(x => x.StatementType).ToArray());
            // The wait uses input 1 with value "True".
            Assert.Equal(1, call.InnerStatements[3].Port);
            Assert.Equal("True", call.InnerStatements[3].Value);
            Assert.Equal("B000=3", main[8].Instruction);
            Assert.Equal("True", main[8].ThenStatements.Single().Value);
            // The ELSE branch sets an output and then halts.
            Assert.Equal(new[] { StatementType.ISetDigitalOutputStatement, StatementType.IHaltStatement }, main[8].ElseStatements.Select(x => x.StatementType).ToArray());
            // The delay keeps its text "0.50" with both decimals.
            Assert.Equal("0.50", main[9].Instruction);
            // B000 is a main variable; B001 belongs to PICK.
            Assert.Equal(new[] { "B000:True:", "B001:False:PICK" }, data.MainRoutine.Variables.Select(x => x.Name + ":" + x.IsMain + ":" + x.RoutineName).ToArray());

            var robot = new SimRobot("R1");
            // Created first, so TOOL1 is Tools[0] and UFRAME2 is Bases[0].
            robot.RobotController.CreateTool("TOOL1");
            robot.RobotController.CreateBase("UFRAME2");
            var motion = new SimLinearMotionStatement();
            // The loop's third statement is a linear move: MaxSpeed 200, Acceleration 50, and a
            // target at Px 450 and Py 100.
            preProcessor.Interpreter.SetMotionStatements(main[7].InnerStatements[2], motion, robot, null, data.UsedBases, data.UsedTools);
            Assert.Equal(200.0, motion.MaxSpeed);
            Assert.Equal(50.0, motion.Acceleration);
            Assert.Equal(450.0, motion.Positions[0].TransformationInReference.Px);
            Assert.Equal(100.0, motion.Positions[0].TransformationInReference.Py);
            var setTool = new SimSetToolStatement();
            preProcessor.Interpreter.SetToolStatement(main[1], setTool, robot, null, data.UsedTools);
            Assert.Same(robot.RobotController.Tools[0], setTool.Tool);
            Assert.Equal(100.0, setTool.Position.Pz);
            var setBase = new SimSetBaseStatement();
            preProcessor.Interpreter.SetBaseStatement(main[2], setBase, robot, null, data.UsedBases);
            Assert.Same(robot.RobotController.Bases[0], setBase.Base);
        }

        [Fact]
        public void RejectsJobsInPulses()
        {
            // A job in pulses rejects the import, whichever job is read after it. HOME and PICK
            // take turns being in pulses, so in one run the other, valid job is read after it.
            foreach (var pulsed in new[] { "HOME", "PICK" })
            {
                var folder = TestData.Folder("Yaskawa", "good");
                // HOME is first replaced by a minimal valid job. When pulsed is HOME, the next
                // line overwrites it again.
                File.WriteAllText(Path.Combine(folder, "HOME.JBI"), "/JOB\n//NAME HOME\nNOP\nEND\n");
                File.WriteAllText(Path.Combine(folder, pulsed + ".JBI"), "/JOB\n//NAME " + pulsed + "\n//POS\n///POSTYPE PULSE\nNOP\nEND\n");
                // A new PreProcessor on each pass keeps no state from the earlier pass.
                Assert.False(new PreProcessor<YaskawaInterpreter, YaskawaSettings>().ExecuteProcess(folder, "MAIN", null, null, out var data));
                // The error message starts with the pulse label, whichever job is in pulses.
                Assert.StartsWith(Labels.PointDefinitionWithPulse, data.ErrorMessage);
            }
        }

        [Fact]
        public void ReadsDotDecimalsUnderAnyCulture()
        {
            var folder = TestData.Folder("Yaskawa", "good");
            // Set after TestData.Folder, which resets the culture to invariant.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var preProcessor = new PreProcessor<YaskawaInterpreter, YaskawaSettings>();
                Assert.True(preProcessor.ExecuteProcess(folder, "MAIN", null, null, out var data));
                var robot = new SimRobot("R1");
                var motion = new SimLinearMotionStatement();
                preProcessor.Interpreter.SetMotionStatements(data.MainRoutine.Statements[7].InnerStatements[2], motion, robot, null, data.UsedBases, data.UsedTools);
                Assert.Equal(200.0, motion.MaxSpeed);
                Assert.Equal(450.0, motion.Positions[0].TransformationInReference.Px);
                var setTool = new SimSetToolStatement();
                preProcessor.Interpreter.SetToolStatement(data.MainRoutine.Statements[1], setTool, robot, null, data.UsedTools);
                Assert.Equal(100.0, setTool.Position.Pz);
                var setBase = new SimSetBaseStatement();
                preProcessor.Interpreter.SetBaseStatement(data.MainRoutine.Statements[2], setBase, robot, null, data.UsedBases);
                // The base at index 2 resolves with Px 100, read with a dot decimal separator
                // under the comma culture.
                Assert.Equal(100.0, setBase.Position.Px);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            }
        }

        [Fact]
        public void FindsCalledJobByItsWholeName()
        {
            // A main job PICKPLACE calling PICK must not be taken for PICK, which would expand it
            // into itself without end.
            var yaskawa = new YaskawaInterpreter();
            // PICKPLACE goes in first at index 0, so a prefix match on "PICK" would find it.
            yaskawa.InputStatements.Add(yaskawa.AddStatements("//NAME PICKPLACE", "PICKPLACE", "PICKPLACE.JBI"));
            yaskawa.InputStatements.Add(yaskawa.AddStatements("//NAME PICK", "PICK", "PICK.JBI"));
            // The lookup returns 1, PICK's own entry, because it matches the whole name.
            Assert.Equal(1, yaskawa.GetStartOfSubRoutineDefinition("PICK"));
        }
    }
}
