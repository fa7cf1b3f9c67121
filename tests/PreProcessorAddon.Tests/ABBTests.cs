/*
 * Runs the ABB preprocessor over the "good" ABB test folder with main module "MainModule" and
 * checks the statement tree it builds: statement kinds, their instruction, target, port and value
 * texts, and the nested loop, call and if/else bodies. It also checks the declared variables and
 * frame points. A parsed linear motion is then passed to the interpreter's SetMotionStatements
 * with a SimRobot, and the test checks the speed, position, tool and base written into a
 * SimLinearMotionStatement. The second test repeats the import under the de-DE culture, which uses
 * a decimal comma, and resets the culture to invariant afterwards.
 */
using System.Globalization;
using System.Linq;
using System.Threading;
using VisualComponents.Create3D;
using Xunit;

namespace PreProcessorAddon.Tests
{
    public class ABBTests
    {
        [Fact]
        public void ImportsModuleFolderAndFillsMotion()
        {
            var preProcessor = new PreProcessor<ABBInterpreter, ABBSettings> { Name = "ABB" };
            // The two nulls fill the third and fourth arguments, which the KUKA tests use for a
            // config folder and a config file name. The data comes out through the out parameter.
            Assert.True(preProcessor.ExecuteProcess(TestData.Folder("ABB", "good"), "MainModule", null, null, out var data));

            Assert.Equal("main", data.MainRoutine.Header);
            var main = data.MainRoutine.Statements;
            // Nine top-level statements. Later asserts index into this order: the while loop is at
            // 5, the if at 6 and the trailing call at 8.
            Assert.Equal(new[] { StatementType.ICommentStatement, StatementType.IPrintStatement, StatementType.IJointMotionStatement,
                StatementType.ISetPropertyStatement, StatementType.IWaitDigitalInputStatement, StatementType.IWhileStatement,
                StatementType.IIfStatement, StatementType.IDelayStatement, StatementType.ICallStatement },
                main.Select(x => x.StatementType).ToArray());
            Assert.Equal("! Pick and place cycle", main[0].Instruction);
            Assert.Equal("Cycle start", main[1].Instruction);
            // A set-property statement carries its variable in Target and the assigned value as
            // text in Value.
            Assert.Equal("nCount", main[3].Target);
            Assert.Equal("0", main[3].Value);
            Assert.Equal(1, main[4].Port);
            // Wait-input values are capitalised ("True"), while the set-output value checked below
            // is "true", so each statement kind has its own value text.
            Assert.Equal("True", main[4].Value);
            Assert.Equal("nCount<3", main[5].Instruction);
            // The loop's first inner statement names the Pick routine, and its InnerStatements are
            // that routine's body.
            var pick = main[5].InnerStatements[0];
            Assert.Equal("Pick", pick.Instruction);
            Assert.Equal(new[] { StatementType.IJointMotionStatement, StatementType.ILinearMotionStatement, StatementType.ISetDigitalOutputStatement,
                StatementType.IDelayStatement, StatementType.ILinearMotionStatement },
                pick.InnerStatements.Select(x => x.StatementType).ToArray());
            Assert.Equal(1, pick.InnerStatements[2].Port);
            Assert.Equal("true", pick.InnerStatements[2].Value);
            Assert.Equal("nCount=3", main[6].Instruction);
            // The then branch holds a single statement, which drives port 2.
            Assert.Equal(2, main[6].ThenStatements.Single().Port);
            Assert.Equal(new[] { StatementType.ISetDigitalOutputStatement, StatementType.IHaltStatement }, main[6].ElseStatements.Select(x => x.StatementType).ToArray());
            // A delay keeps its time as the text of its Instruction.
            Assert.Equal("0.5", main[7].Instruction);
            Assert.Equal(new[] { StatementType.IJointMotionStatement, StatementType.IReturnStatement }, main[8].InnerStatements.Select(x => x.StatementType).ToArray());
            // Format is Name:IsMain:RoutineName. The module-level nCount is main and has no
            // routine name, while nPlaced belongs to Place.
            Assert.Equal(new[] { "nCount:True:", "nPlaced:False:Place" }, data.MainRoutine.Variables.Select(x => x.Name + ":" + x.IsMain + ":" + x.RoutineName).ToArray());
            // The points hold only the tool and work-object data, with names stored in lower case.
            // The robot below names its frames in mixed case.
            Assert.Equal(new[] { "tgripper:tooldata:0,0,150", "wobjtable:wobjdata:800,-200,400" }, data.Points.Select(x => x.PointName + ":" + x.PointType + ":" + x.X + "," + x.Y + "," + x.Z).ToArray());

            // pGrip's orientation is [0,0,0.9659258,-0.258819]: all four values are read.
            var grip = pick.InnerStatements[1];
            Assert.Equal(-0.258819, grip.Points.Single().Qw);
            var robot = new SimRobot("R1");
            robot.RobotController.CreateTool("tGripper");
            // Creating one tool and one base puts each at index 0, which the Assert.Same checks
            // below compare against.
            robot.RobotController.CreateBase("wobjTable");
            var motion = new SimLinearMotionStatement();
            // Arguments: parsed statement, motion to fill, robot, frame-name map (none here), then
            // the used bases and tools from the import.
            preProcessor.Interpreter.SetMotionStatements(grip, motion, robot, null, data.UsedBases, data.UsedTools);
            Assert.Equal(200.0, motion.MaxSpeed);
            // The position is 100, 100, 20, so the work object's 800, -200, 400 is not added to
            // it.
            Assert.Equal(100.0, motion.Positions[0].TransformationInReference.Px);
            Assert.Equal(100.0, motion.Positions[0].TransformationInReference.Py);
            Assert.Equal(20.0, motion.Positions[0].TransformationInReference.Pz);
            // Assert.Same requires the exact frame object from the controller, not a copy with the
            // same name.
            Assert.Same(robot.RobotController.Tools[0], motion.Tool);
            Assert.Same(robot.RobotController.Bases[0], motion.Base);
        }

        [Fact]
        public void ReadsSpacedArgumentsAndNamedSignalUnderCommaCulture()
        {
            var preProcessor = new PreProcessor<ABBInterpreter, ABBSettings> { Name = "ABB" };
            var folder = TestData.Folder("ABB", "good");
            // de-DE uses a comma as its decimal separator, so the quaternion check below proves
            // the dotted numbers are still read.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.True(preProcessor.ExecuteProcess(folder, "MainModule", null, null, out var data));
                var loop = data.MainRoutine.Statements[5].InnerStatements;
                // loop[0] is the Pick call, and its inner statement 1 is the pGrip linear motion
                // checked in the first test.
                Assert.Equal(-0.258819, loop[0].InnerStatements[1].Points.Single().Qw);

                // Place: "MoveL pPlace, v200, fine, tGripper;", "SetDO do1, 0;", "WaitDI diPartFree,1;", "WaitDI di3, 0;"
                var place = loop[1].InnerStatements;
                // "SetDO do1, 0" becomes the lower-case "false".
                Assert.Equal("false", place[2].Value);
                // The wait on the named signal diPartFree has no numeric port, and it becomes a
                // comment statement instead of a wait.
                Assert.Equal(StatementType.ICommentStatement, place[3].StatementType);
                // "WaitDI di3, 0" becomes the capitalised "False".
                Assert.Equal("False", place[4].Value);
                var robot = new SimRobot("R1");
                robot.RobotController.CreateTool("tGripper");
                var motion = new SimLinearMotionStatement();
                // This robot has a tool and no base, so only the speed and tool are checked.
                preProcessor.Interpreter.SetMotionStatements(place[1], motion, robot, null, data.UsedBases, data.UsedTools);
                Assert.Equal(200.0, motion.MaxSpeed);
                Assert.Same(robot.RobotController.Tools[0], motion.Tool);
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
