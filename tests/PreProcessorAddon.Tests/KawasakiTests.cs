/*
 * Runs a full import of a sample program folder through a PreProcessor built on the interpreter
 * and settings types, then checks the statement tree, the variables and the point list it returns.
 * A second phase passes chosen statements back to the interpreter's SetMotionStatements,
 * SetToolStatement and SetBaseStatement, together with a SimRobot whose controller already holds
 * named tools and bases, and checks the poses, speeds and joint values written. The second test
 * repeats the import under a comma-decimal culture. It restores the invariant culture in a finally
 * block, because TestData.Folder sets the culture only when it starts.
 */
using System.Globalization;
using System.Linq;
using System.Threading;
using VisualComponents.Create3D;
using Xunit;

namespace PreProcessorAddon.Tests
{
    public class KawasakiTests
    {
        [Fact]
        public void ImportsProgramFolderAndFillsMotion()
        {
            var preProcessor = new PreProcessor<KawasakiInterpreter, KawasakiSettings> { Name = "Kawasaki" };
            // The import starts from the routine named "main", which comes back as
            // MainRoutine.Header. ErrorMessage is the assertion's failure text, so a failed import
            // reports the interpreter's own reason.
            Assert.True(preProcessor.ExecuteProcess(TestData.Folder("Kawasaki", "good"), "main", null, null, out var data), data.ErrorMessage);

            Assert.Equal("main", data.MainRoutine.Header);
            var main = data.MainRoutine.Statements;
            // Twenty-one top-level statements in source order, indices 0 to 20. Later lines index
            // into this list, so any change in how lines map to statements shifts every index
            // below.
            Assert.Equal(new[] { StatementType.ICommentStatement, StatementType.ICommentStatement, StatementType.ICommentStatement,
                StatementType.ISetToolStatement, StatementType.ISetBaseStatement, StatementType.IJointMotionStatement,
                StatementType.IJointMotionStatement, StatementType.ICommentStatement, StatementType.ILinearMotionStatement,
                StatementType.ISetPropertyStatement, StatementType.ISetDigitalOutputStatement, StatementType.ISetDigitalOutputStatement,
                StatementType.IWaitDigitalInputStatement, StatementType.IIfStatement, StatementType.IWhileStatement,
                StatementType.IBreakStatement, StatementType.IJointMotionStatement, StatementType.ICommentStatement, StatementType.ICommentStatement,
                StatementType.IIfStatement, StatementType.IIfStatement },
                main.Select(x => x.StatementType).ToArray());
            Assert.Equal("Palletising cell demo", main[0].Instruction);
            Assert.Equal("POINT t_grip = TRANS(0,0,150,0,0,0)", main[1].Instruction);
            // Indices 10 to 12 are two outputs and a wait. Each pairs its port with its value, for
            // example port 1 set to "true", so the value text keeps the program's lower case here.
            Assert.Equal(new[] { "1:true", "2:false", "1001:true" }, main.Skip(10).Take(3).Select(x => x.Port + ":" + x.Value).ToArray());
            // main[13] is an IF whose Instruction holds only the condition text. Its Then branch
            // holds one statement, the call to grip.
            Assert.Equal("SIG(1002)", main[13].Instruction);
            var call = main[13].ThenStatements.Single();
            // The call's InnerStatements hold the expanded body of grip, which ends in its return
            // statement.
            Assert.Equal("grip", call.Instruction);
            Assert.Equal(new[] { StatementType.ICommentStatement, StatementType.ILinearMotionStatement, StatementType.ISetDigitalOutputStatement,
                StatementType.IDelayStatement, StatementType.ISetPropertyStatement, StatementType.ILinearMotionStatement, StatementType.IReturnStatement },
                call.InnerStatements.Select(x => x.StatementType).ToArray());
            // The delay keeps its operand as text rather than a number.
            Assert.Equal("0.3", call.InnerStatements[3].Instruction);
            Assert.Equal(0.0, call.InnerStatements[5].Points[0].VEL);
            // The ELSE branch of the same IF holds a comment followed by a halt.
            Assert.Equal("No part present", main[13].ElseStatements[0].Instruction);
            Assert.Equal(StatementType.IHaltStatement, main[13].ElseStatements[1].StatementType);
            var loop = main[14];
            // The WHILE holds its condition as text, with spaces kept.
            Assert.Equal("count < 3", loop.Instruction);
            Assert.Equal(new[] { StatementType.ILinearMotionStatement, StatementType.IIfStatement, StatementType.IDelayStatement, StatementType.ISetPropertyStatement },
                loop.InnerStatements.Select(x => x.StatementType).ToArray());
            // Inside the loop, the IF has two outputs in its Then branch and one output in its
            // Else branch.
            Assert.Equal(new[] { "1001:true", "1002:false" }, loop.InnerStatements[1].ThenStatements.Select(x => x.Port + ":" + x.Value).ToArray());
            Assert.Equal("3:false", loop.InnerStatements[1].ElseStatements.Select(x => x.Port + ":" + x.Value).Single());
            // The assignment keeps its right-hand side unevaluated as text.
            Assert.Equal("count + 1", loop.InnerStatements[3].Value);
            // An IF without ELSE keeps its END; the IF after it keeps its own ELSE.
            var secondCall = main[19].ThenStatements.Single();
            Assert.Empty(main[19].ElseStatements);
            Assert.Equal("SIG(1003)", main[20].Instruction);
            Assert.Equal("4:true", main[20].ThenStatements.Select(x => x.Port + ":" + x.Value).Single());
            Assert.Equal(StatementType.IHaltStatement, main[20].ElseStatements.Single().StatementType);
            // Each entry is Name:Value:IsMain:RoutineName. count is a main variable with an empty
            // routine name, while gripped belongs to grip, so its IsMain is False.
            Assert.Equal(new[] { "count:0:True:", "gripped:TRUE:False:grip" },
                data.MainRoutine.Variables.Select(x => x.Name + ":" + x.Value + ":" + x.IsMain + ":" + x.RoutineName).ToArray());
            // Points come back in this order; the leading '#' of joint points is kept in their
            // names.
            Assert.Equal(new[] { "p_app", "p_pick", "p_drop", "#home", "#ready", "t_grip", "t_b" }, data.Points.Select(x => x.PointName).ToArray());

            // Tools[0] is t_grip and Tools[1] is Tool1, in creation order, so the Assert.Same
            // checks below depend on this order.
            var robot = new SimRobot("R1");
            robot.RobotController.CreateTool("t_grip");
            robot.RobotController.CreateTool("Tool1");
            robot.RobotController.CreateBase("Base1");
            var motion = new SimLinearMotionStatement();
            // Resolving the linear move main[8] writes the target to Px 500 and Pz 600 and sets
            // VEL 50 and ACC 10 on the parsed point. The tool is t_grip, whose Pz of 150 matches
            // the TRANS(0,0,150,0,0,0) shown in main[1].
            preProcessor.Interpreter.SetMotionStatements(main[8], motion, robot, null, data.UsedBases, data.UsedTools);
            Assert.Equal(500.0, motion.Positions[0].TransformationInReference.Px);
            Assert.Equal(600.0, motion.Positions[0].TransformationInReference.Pz);
            Assert.Equal(50.0, main[8].Points[0].VEL);
            Assert.Equal(10.0, main[8].Points[0].ACC);
            Assert.Same(robot.RobotController.Tools[0], motion.Tool);
            Assert.Equal(150.0, motion.Tool.TransformationInReference.Pz);
            // The joint move main[6] writes its six joint values straight into the controller
            // rather than onto the statement.
            preProcessor.Interpreter.SetMotionStatements(main[6], new SimJointMotionStatement(), robot, null, data.UsedBases, data.UsedTools);
            Assert.Equal(new[] { 0.0, 30.0, -60.0, 0.0, -60.0, 0.0 }, ((SimRobotController)robot.RobotController).JointValues);
            var setTool = new SimSetToolStatement();
            // The tool statement main[3] picks Tools[1], Tool1, and still carries a Pz of 150.
            preProcessor.Interpreter.SetToolStatement(main[3], setTool, robot, null, data.UsedTools);
            Assert.Same(robot.RobotController.Tools[1], setTool.Tool);
            Assert.Equal(150.0, setTool.Position.Pz);
            var setBase = new SimSetBaseStatement();
            // The base statement main[4] picks Bases[0], Base1, with Px 1000.
            preProcessor.Interpreter.SetBaseStatement(main[4], setBase, robot, null, data.UsedBases);
            Assert.Same(robot.RobotController.Bases[0], setBase.Base);
            Assert.Equal(1000.0, setBase.Position.Px);

            // O, A, T are Z-Y-Z Euler angles: 90, 90, 0 turns the approach axis onto Y.
            var drop = new SimLinearMotionStatement();
            preProcessor.Interpreter.SetMotionStatements(loop.InnerStatements[0], drop, robot, null, data.UsedBases, data.UsedTools);
            // Compared to six decimal places, because the rotation is computed from angles.
            Assert.Equal(1.0, drop.Positions[0].TransformationInReference.Ay, 6);
            // The second expansion of grip moves with the tool active at that call.
            robot.RobotController.CreateTool("t_b");
            var pick = new SimLinearMotionStatement();
            preProcessor.Interpreter.SetMotionStatements(secondCall.InnerStatements[1], pick, robot, null, data.UsedBases, data.UsedTools);
            // secondCall is the expansion of grip under main[19]. Its move resolves to t_b, and
            // t_b's Ay of 1 shows that the t_b point was applied.
            Assert.Same(robot.RobotController.Tools[2], pick.Tool);
            Assert.Equal(1.0, pick.Tool.TransformationInReference.Ay, 6);
        }

        [Fact]
        public void ReadsProgramNumbersUnderCommaCulture()
        {
            var preProcessor = new PreProcessor<KawasakiInterpreter, KawasakiSettings> { Name = "Kawasaki" };
            var folder = TestData.Folder("Kawasaki", "good");
            // Set after TestData.Folder, because Folder resets the culture to invariant.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.True(preProcessor.ExecuteProcess(folder, "main", null, null, out var data), data.ErrorMessage);
                // Points[2] is p_drop. Its 800, -300 and 450 are read with a dot decimal separator
                // although the current culture uses a comma.
                Assert.Equal(new[] { 800.0, -300.0, 450.0 }, new[] { data.Points[2].X, data.Points[2].Y, data.Points[2].Z });
            }
            finally
            {
                // Resets to invariant rather than to the previous value, which matches what
                // TestData.Folder sets.
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            }
        }
    }
}
