/*
 * Tests the KUKA preprocessor on the "good" KUKA folder, reading the main program's files together
 * with a "$config" file from the same folder. The first test checks the statement tree, the
 * variables with their values, and the tool and base data points. It then fills motion and
 * set-tool statements against a SimRobot whose frames carry the names from a name map, including
 * an axis point that drives the controller's joints. The second test reuses one interpreter for a
 * failing folder, then an edited good one, to show nothing carries over between runs. The third
 * test appends an unclosed routine and expects the matching error.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using VisualComponents.Create3D;
using Xunit;

namespace PreProcessorAddon.Tests
{
    public class KUKATests
    {
        [Fact]
        public void ImportsSrcDatAndConfigAndFillsMotion()
        {
            var preProcessor = new PreProcessor<KUKAInterpreter, KUKASettings> { Name = "KUKA" };
            var folder = TestData.Folder("KUKA", "good");
            // Point values keep their dot under a comma culture; the next TestData.Folder resets it.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            // The third and fourth arguments give the folder and file name of the config data,
            // here the same folder and "$config".
            Assert.True(preProcessor.ExecuteProcess(folder, "main", folder, "$config", out var data));

            Assert.Equal("main", data.MainRoutine.Header);
            var main = data.MainRoutine.Statements;
            // Eleven top-level statements. Later asserts index into this order: the while loop is
            // at 7, the if at 8 and the final joint motion at 10.
            Assert.Equal(new[] { StatementType.ICommentStatement, StatementType.IJointMotionStatement, StatementType.ISetToolStatement,
                StatementType.ISetBaseStatement, StatementType.ISetPropertyStatement, StatementType.ISetPropertyStatement,
                StatementType.IWaitDigitalInputStatement, StatementType.IWhileStatement, StatementType.IIfStatement,
                StatementType.IDelayStatement, StatementType.IJointMotionStatement },
                main.Select(x => x.StatementType).ToArray());
            // The comment statement keeps its leading semicolon.
            Assert.Equal(";Pick and place demo cell", main[0].Instruction);
            // The home motion uses PDEFAULT, the last declaration of $config, and the axis point XHOME.
            Assert.Equal(new[] { "PDEFAULT", "FHOME", "XHOME" }, main[1].Points.Select(x => x.PointName).ToArray());
            Assert.Equal("bPartOk", main[5].Target);
            // Values keep their source spelling in capitals ("FALSE", "TRUE").
            Assert.Equal("FALSE", main[5].Value);
            Assert.Equal(3, main[6].Port);
            Assert.Equal("TRUE", main[6].Value);
            // The while condition keeps its spaces ("nCount < 2"), while the if below reads
            // "bPartOk==TRUE".
            Assert.Equal("nCount < 2", main[7].Instruction);
            // The loop body holds two calls, an assignment and an if whose then branch is a single
            // break.
            Assert.Equal(new[] { StatementType.ICallStatement, StatementType.ICallStatement, StatementType.ISetPropertyStatement, StatementType.IIfStatement },
                main[7].InnerStatements.Select(x => x.StatementType).ToArray());
            var pick = main[7].InnerStatements[0];
            Assert.Equal("pick", pick.Instruction);
            Assert.Equal(new[] { StatementType.ICommentStatement, StatementType.IJointMotionStatement, StatementType.ILinearMotionStatement,
                StatementType.ISetDigitalOutputStatement, StatementType.IDelayStatement, StatementType.ISetPropertyStatement,
                StatementType.ISetPropertyStatement, StatementType.ILinearMotionStatement, StatementType.IJointMotionStatement },
                pick.InnerStatements.Select(x => x.StatementType).ToArray());
            Assert.Equal(1, pick.InnerStatements[3].Port);
            Assert.Equal("TRUE", pick.InnerStatements[3].Value);
            // The delay's Instruction is its time text, "0.3".
            Assert.Equal("0.3", pick.InnerStatements[4].Instruction);
            // An assignment from an input keeps the input reference as its value text.
            Assert.Equal("IN[4]", pick.InnerStatements[5].Value);
            Assert.Equal("place", main[7].InnerStatements[1].Instruction);
            Assert.Equal(StatementType.IBreakStatement, main[7].InnerStatements[3].ThenStatements.Single().StatementType);
            Assert.Equal("bPartOk==TRUE", main[8].Instruction);
            Assert.Equal("TRUE", main[8].ThenStatements.Single().Value);
            Assert.Equal(new[] { StatementType.ISetDigitalOutputStatement, StatementType.IHaltStatement }, main[8].ElseStatements.Select(x => x.StatementType).ToArray());
            Assert.Equal("0.5", main[9].Instruction);
            // Format is Name=Value:IsMain. Only nPicks is declared outside main.
            Assert.Equal(new[] { "nCount=0:True", "bPartOk=FALSE:True", "nPlaced=0:True", "nCycles=5:True", "nPicks=0:False" },
                data.MainRoutine.Variables.Select(x => x.Name + "=" + x.Value + ":" + x.IsMain).ToArray());
            // Format is PointType:TOOL_NO:BASE_NO. A DATA, NAME and TYPE point come for tool 1,
            // then the same three for base 1.
            Assert.Equal(new[] { "DATA:1:", "NAME:1:", "TYPE:1:", "DATA::1", "NAME::1", "TYPE::1" },
                data.Points.Select(x => x.PointType + ":" + x.TOOL_NO + ":" + x.BASE_NO).ToArray());
            Assert.Equal(150.0, data.Points[0].Z);
            // The NAME point's PointName holds the frame's name.
            Assert.Equal("Gripper", data.Points[1].PointName);
            Assert.Equal("#BASE", data.Points[5].IPO_MODE);

            // As the panel leaves them after renaming the controller's frames from the NAME points.
            var robot = new SimRobot("R1");
            // Keys are the controller frame names before renaming; values are the names given to
            // those frames.
            var names = new Dictionary<string, string> { { "TOOL_DATA[1]", "Gripper" }, { "BASE_DATA[1]", "Table" } };
            robot.RobotController.CreateTool("Gripper");
            robot.RobotController.CreateBase("Table");
            var motion = new SimJointMotionStatement();
            // main[10] is the last joint motion. It is resolved with the name map, so the frames
            // named Gripper and Table are found.
            preProcessor.Interpreter.SetMotionStatements(main[10], motion, robot, names, data.UsedBases, data.UsedTools);
            Assert.Equal(650.0, motion.Positions[0].TransformationInReference.Px);
            Assert.Equal(900.0, motion.Positions[0].TransformationInReference.Pz);
            Assert.Equal(1.0, motion.JointSpeed);
            Assert.Same(robot.RobotController.Tools[0], motion.Tool);
            Assert.Same(robot.RobotController.Bases[0], motion.Base);

            // An axis point moves the robot to its joints and takes the tool centre point.
            ((SimRobotController)robot.RobotController).ToolCenterPoint = new Matrix { Px = 1200.0 };
            var home = new SimJointMotionStatement();
            preProcessor.Interpreter.SetMotionStatements(main[1], home, robot, names, data.UsedBases, data.UsedTools);
            // JointValues records exactly what SetJointValues received: the six axis values of
            // XHOME.
            Assert.Equal(new[] { 0.0, -90.0, 90.0, 0.0, 35.0, 0.0 }, ((SimRobotController)robot.RobotController).JointValues);
            // The position's Px is the 1200 set on the controller's tool centre point, not a value
            // from the point data.
            Assert.Equal(1200.0, home.Positions[0].TransformationInReference.Px);
            Assert.Equal(1.0, home.JointSpeed);

            // This tool is named by its raw key, and that key is not in the name map.
            robot.RobotController.CreateTool("TOOL_DATA[2]");
            var setTool = new SimSetToolStatement();
            preProcessor.Interpreter.SetToolStatement(main[2], setTool, robot, names, data.UsedTools);
            // Index 1 is the frame just created as "TOOL_DATA[2]".
            Assert.Same(robot.RobotController.Tools[1], setTool.Tool);
            Assert.Equal(200.0, setTool.Position.Pz);
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        [Fact]
        public void ReadsLinesByTheirOwnKindOnAReusedInterpreter()
        {
            // One interpreter is used for both runs. The counts below match the first test, so the
            // failed run leaves nothing behind.
            var interpreter = new KUKAInterpreter();
            var bad = TestData.Folder("KUKA", "bad");
            // Interpret returns false for the bad folder.
            Assert.False(interpreter.Interpret(bad, "main", bad, "$config"));

            var folder = TestData.Folder("KUKA", "good");
            var src = Path.Combine(folder, "main.src");
            // The edits change only what is written in the main file. The "\r\n" patterns match
            // only if the file uses CRLF line ends. A routine "pickup" is inserted between pick's
            // END and DEF place.
            File.WriteAllText(src, File.ReadAllText(src).Replace(";Pick and place demo cell", ";Wait when the part is there")
                .Replace("TOOL_TYPE[2]=#NONE\r\n", "").Replace("WAIT FOR $IN[3]==TRUE", "WAIT FOR $IN[3]")
                .Replace("END\r\n\r\nDEF place", "END\r\nDEF pickup( )\r\nHALT\r\nEND\r\nDEF place"));
            Assert.True(interpreter.Interpret(folder, "main", folder, "$config"));
            // These counts match the first test: five variables and six points.
            Assert.Equal(5, interpreter.RobotProgramData.MainRoutine.Variables.Count);
            Assert.Equal(6, interpreter.RobotProgramData.Points.Count);

            var main = interpreter.RobotProgramData.MainRoutine.Statements;
            // A comment line starting with ";Wait" still reads as a comment, not as a wait.
            Assert.Equal(StatementType.ICommentStatement, main[0].StatementType);
            // After the TOOL_TYPE[2] line is removed, main[3] is still the set-base statement.
            Assert.Equal(StatementType.ISetBaseStatement, main[3].StatementType);
            // "WAIT FOR $IN[3]" without "==TRUE" still gives the value "TRUE".
            Assert.Equal("TRUE", main[6].Value);
            // The first statement of the pick call's body is still a comment.
            Assert.Equal(StatementType.ICommentStatement, main[7].InnerStatements[0].InnerStatements[0].StatementType);
        }

        [Fact]
        public void RejectsRoutineWithoutEnd()
        {
            // pick.src is read last, so no later END closes the routine.
            var folder = TestData.Folder("KUKA", "good");
            // The text is appended to pick.src in the folder TestData.Folder returned.
            File.AppendAllText(Path.Combine(folder, "pick.src"), "DEF unused( )\r\nHALT\r\n");
            // No config folder or file is passed here.
            Assert.False(new PreProcessor<KUKAInterpreter, KUKASettings>().ExecuteProcess(folder, "main", null, null, out var data));
            // The same prefix-plus-reason message as in the error tests.
            Assert.Equal(Labels.ErrorDuringInterpretation + Labels.ErrorNoEndForSubRoutine, data.ErrorMessage);
        }
    }
}
