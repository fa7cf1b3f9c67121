/*
 * Runs the Fanuc preprocessor over the "good" Fanuc folder with main program "MAIN". It checks the
 * statement kinds, texts, nested if/while bodies, variables, and the tool and frame names the
 * program uses. It then fills motion, set-tool and set-base statements through the interpreter
 * against a SimRobot. That robot's frames are created in an order that makes only a lookup by name
 * pick the right one. The second test re-imports under the de-DE culture to show the positions and
 * orientation still come out right.
 */
using System.Globalization;
using System.Linq;
using System.Threading;
using VisualComponents.Create3D;
using Xunit;

namespace PreProcessorAddon.Tests
{
    public class FanucTests
    {
        [Fact]
        public void ImportsProgramFolderAndFillsMotion()
        {
            var preProcessor = new PreProcessor<FanucInterpreter, FanucSettings> { Name = "Fanuc" };
            Assert.True(preProcessor.ExecuteProcess(TestData.Folder("Fanuc", "good"), "MAIN", null, null, out var data));

            // The lines carry their line numbers ("   4:J P[1] ...") and the headers read "/PROG  NAME".
            Assert.Equal("MAIN", data.MainRoutine.Header);
            var main = data.MainRoutine.Statements;
            // Twelve top-level statements. Later asserts index into this order: the linear motion
            // is at 4, the if at 8 and the while at 9.
            Assert.Equal(new[] { StatementType.ICommentStatement, StatementType.ISetToolStatement, StatementType.ISetBaseStatement,
                StatementType.IJointMotionStatement, StatementType.ILinearMotionStatement, StatementType.ISetPropertyStatement,
                StatementType.ISetDigitalOutputStatement, StatementType.IWaitDigitalInputStatement, StatementType.IIfStatement,
                StatementType.IWhileStatement, StatementType.IJointMotionStatement, StatementType.IHaltStatement },
                main.Select(x => x.StatementType).ToArray());
            Assert.Equal("Pick cell demo", main[0].Instruction);
            Assert.Equal("PARTCOUNT", main[5].Target);
            Assert.Equal("0", main[5].Value);
            Assert.Equal(1, main[6].Port);
            // The set-output value is lower-case "false", while the wait-input value checked next
            // is "True".
            Assert.Equal("false", main[6].Value);
            Assert.Equal(2, main[7].Port);
            Assert.Equal("True", main[7].Value);
            // The if keeps its condition text with the register index, "R[1]=1".
            Assert.Equal("R[1]=1", main[8].Instruction);
            // The then branch is a single call to PICK, whose InnerStatements hold PICK's body.
            var call = main[8].ThenStatements.Single();
            Assert.Equal("PICK", call.Instruction);
            Assert.Equal(new[] { StatementType.ICommentStatement, StatementType.IJointMotionStatement, StatementType.ILinearMotionStatement,
                StatementType.ISetDigitalOutputStatement, StatementType.IDelayStatement, StatementType.ISetPropertyStatement,
                StatementType.ILinearMotionStatement },
                call.InnerStatements.Select(x => x.StatementType).ToArray());
            // The delay time is kept as written, trailing zeros included ("1.00").
            Assert.Equal("1.00", call.InnerStatements[4].Instruction);
            // The else branch prints "NO PART", then breaks.
            Assert.Equal(new[] { StatementType.IPrintStatement, StatementType.IBreakStatement }, main[8].ElseStatements.Select(x => x.StatementType).ToArray());
            Assert.Equal("NO PART", main[8].ElseStatements[0].Instruction);
            Assert.Equal("R[2]<3", main[9].Instruction);
            Assert.Equal(new[] { StatementType.ILinearMotionStatement, StatementType.IDelayStatement }, main[9].InnerStatements.Select(x => x.StatementType).ToArray());
            // PARTCOUNT belongs to the main program. GRIPPED is recorded as belonging to PICK, not
            // main.
            Assert.Equal(new[] { "PARTCOUNT:True:", "GRIPPED:False:PICK" }, data.MainRoutine.Variables.Select(x => x.Name + ":" + x.IsMain + ":" + x.RoutineName).ToArray());
            // UsedTools and UsedBases list the frame names the program refers to, one each here.
            Assert.Equal(new[] { "Utool1" }, data.UsedTools);
            Assert.Equal(new[] { "Uframe1" }, data.UsedBases);

            var robot = new SimRobot("R1");
            // Utool2 is created first, so Utool1 sits at index 1. A match by position would pick
            // the wrong frame.
            robot.RobotController.CreateTool("Utool2");
            robot.RobotController.CreateTool("Utool1");
            robot.RobotController.CreateBase("Uframe2");
            robot.RobotController.CreateBase("Uframe1");
            var motion = new SimLinearMotionStatement();
            preProcessor.Interpreter.SetMotionStatements(main[4], motion, robot, null, data.UsedBases, data.UsedTools);
            // Position 1200, 300, 600 is main's P[1] for the linear motion at main[4].
            Assert.Equal(1200.0, motion.Positions[0].TransformationInReference.Px);
            Assert.Equal(300.0, motion.Positions[0].TransformationInReference.Py);
            Assert.Equal(600.0, motion.Positions[0].TransformationInReference.Pz);
            // Index 1 is Utool1, so the tool was found by name.
            Assert.Same(robot.RobotController.Tools[1], motion.Tool);
            Assert.Same(robot.RobotController.Bases[1], motion.Base);
            // PICK defines its own P[1], which its motion takes instead of the main program's.
            var pickMotion = new SimJointMotionStatement();
            preProcessor.Interpreter.SetMotionStatements(call.InnerStatements[1], pickMotion, robot, null, data.UsedBases, data.UsedTools);
            // 1000 differs from main's 1200, so PICK's own P[1] was used.
            Assert.Equal(1000.0, pickMotion.Positions[0].TransformationInReference.Px);
            var setTool = new SimSetToolStatement();
            // SetToolStatement takes the parsed statement, the statement to fill, the robot, the
            // name map and the used tools. SetBaseStatement below takes the used bases instead.
            preProcessor.Interpreter.SetToolStatement(main[1], setTool, robot, null, data.UsedTools);
            Assert.Same(robot.RobotController.Tools[1], setTool.Tool);
            var setBase = new SimSetBaseStatement();
            preProcessor.Interpreter.SetBaseStatement(main[2], setBase, robot, null, data.UsedBases);
            Assert.Same(robot.RobotController.Bases[1], setBase.Base);
        }

        [Fact]
        public void ReadsDotDecimalsUnderAnyCulture()
        {
            var folder = TestData.Folder("Fanuc", "good");
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // The preprocessor is built after the culture is switched, and it is given no
                // Name.
                var preProcessor = new PreProcessor<FanucInterpreter, FanucSettings>();
                Assert.True(preProcessor.ExecuteProcess(folder, "MAIN", null, null, out var data));
                var motion = new SimLinearMotionStatement();
                // The robot here has no tools or bases, and the position is still filled.
                preProcessor.Interpreter.SetMotionStatements(data.MainRoutine.Statements[4], motion, new SimRobot("R1"), null, data.UsedBases, data.UsedTools);
                Assert.Equal(1200.0, motion.Positions[0].TransformationInReference.Px);
                // W = 180 and R = 90 turn the tool's Z axis down.
                Assert.Equal(-1.0, motion.Positions[0].TransformationInReference.Az, 6);
            }
            finally
            {
                // This sets the invariant culture, not the culture that was current before the
                // test.
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            }
        }
    }
}
