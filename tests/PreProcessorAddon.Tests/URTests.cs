/*
 * Imports a sample script folder under a comma culture and checks the statement tree, including an
 * if/elif chain, and the variables it returns. It then resolves three motions onto a SimRobot and
 * checks the speed, acceleration, poses and joint values written. The culture is set after
 * TestData.Folder, because Folder resets it to invariant.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using VisualComponents.Create3D;
using Xunit;

namespace PreProcessorAddon.Tests
{
    public class URTests
    {
        [Fact]
        public void ImportsScriptFolderAndFillsMotions()
        {
            var preProcessor = new PreProcessor<URInterpreter, URSettings> { Name = "UR" };
            var folder = TestData.Folder("UR", "good");
            // Program values keep their dot under a comma culture; the next TestData.Folder resets it.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            Assert.True(preProcessor.ExecuteProcess(folder, "main", null, null, out var data));

            Assert.Equal("main", data.MainRoutine.Header);
            var main = data.MainRoutine.Statements;
            // Thirteen top-level statements, ending with an explicit end statement.
            Assert.Equal(new[] { StatementType.ICommentStatement, StatementType.ICommentStatement, StatementType.ISetPropertyStatement,
                StatementType.ISetPropertyStatement, StatementType.ISetPropertyStatement, StatementType.IJointMotionStatement,
                StatementType.IJointMotionStatement, StatementType.IWhileStatement, StatementType.IIfStatement,
                StatementType.ISetDigitalOutputStatement, StatementType.IJointMotionStatement, StatementType.IDelayStatement, StatementType.IEndStatement },
                main.Select(x => x.StatementType).ToArray());
            Assert.Equal("pick and place demo for the importer", main[0].Instruction);
            // The assignment splits into Target "count" and Value "0".
            Assert.Equal("count", main[3].Target);
            Assert.Equal("0", main[3].Value);
            // The loop condition is kept as written, "True".
            Assert.Equal("True", main[7].Instruction);
            // Index 0 of the loop is a linear move, used below; index 1 is the call to pick with
            // its expanded body.
            var call = main[7].InnerStatements[1];
            Assert.Equal("pick", call.Instruction);
            Assert.Equal(new[] { StatementType.ICommentStatement, StatementType.ILinearMotionStatement, StatementType.IWaitDigitalInputStatement,
                StatementType.ISynchStatement, StatementType.IEndStatement, StatementType.IIfStatement, StatementType.ISetDigitalOutputStatement,
                StatementType.ISetPropertyStatement, StatementType.IDelayStatement, StatementType.ILinearMotionStatement, StatementType.IIfStatement },
                call.InnerStatements.Select(x => x.StatementType).ToArray());
            // The wait on input 0 and the output on port 0 both carry "True".
            Assert.Equal(0, call.InnerStatements[2].Port);
            Assert.Equal("True", call.InnerStatements[2].Value);
            Assert.Equal(0, call.InnerStatements[6].Port);
            Assert.Equal("True", call.InnerStatements[6].Value);
            // An elif without an else becomes the else branch.
            Assert.Equal("strong grip", call.InnerStatements[10].ThenStatements.Single().Instruction);
            // The elif becomes a nested IF in the Else branch, holding its own condition.
            Assert.Equal("grip_force > 30", call.InnerStatements[10].ElseStatements.Single().Instruction);
            Assert.Equal("count == 3", main[8].Instruction);
            Assert.Equal("three parts placed", main[8].ThenStatements.Single().Instruction);
            Assert.Equal("count > 3", main[8].ElseStatements.Single().Instruction);
            // The final else of the main IF chain lands one level deeper, as the Else branch of
            // the nested elif IF, and holds a halt.
            Assert.Equal(StatementType.IHaltStatement, main[8].ElseStatements.Single().ElseStatements.Single().StatementType);
            Assert.Equal(1, main[9].Port);
            Assert.Equal("True", main[9].Value);
            // The delay keeps its operand text "0.5" with a dot under the comma culture.
            Assert.Equal("0.5", main[11].Instruction);
            // grip_force is local to pick; speed, count and thrd are main variables with no
            // routine name.
            Assert.Equal(new[] { "speed:True:", "count:True:", "thrd:True:", "grip_force:False:pick" }, data.MainRoutine.Variables.Select(x => x.Name + ":" + x.IsMain + ":" + x.RoutineName).ToArray());

            var robot = new SimRobot("R1");
            var motion = new SimLinearMotionStatement();
            // The loop's first move gives MaxSpeed 250 and Acceleration 1200, with position 400,
            // -100, 300, compared to six decimals.
            preProcessor.Interpreter.SetMotionStatements(main[7].InnerStatements[0], motion, robot, null, data.UsedBases, data.UsedTools);
            Assert.Equal(250.0, motion.MaxSpeed, 6);
            Assert.Equal(1200.0, motion.Acceleration, 6);
            Assert.Equal(400.0, motion.Positions[0].TransformationInReference.Px, 6);
            Assert.Equal(-100.0, motion.Positions[0].TransformationInReference.Py, 6);
            Assert.Equal(300.0, motion.Positions[0].TransformationInReference.Pz, 6);
            // The lift in pick has no rotation, so its pose keeps the identity orientation.
            var lift = new SimLinearMotionStatement();
            preProcessor.Interpreter.SetMotionStatements(call.InnerStatements[9], lift, robot, null, data.UsedBases, data.UsedTools);
            Assert.Equal(1.0, lift.Positions[0].TransformationInReference.Az);
            // A movej without v= still carries its joints and its a=.
            var joint = new SimJointMotionStatement();
            preProcessor.Interpreter.SetMotionStatements(main[10], joint, robot, null, data.UsedBases, data.UsedTools);
            // JointForce is the a= value divided by 2π: 1.4 / 6.2832 gives about 0.2228.
            Assert.Equal(1.4 / (2 * Math.PI), joint.JointForce, 6);
            // The joint move writes its six joints into the controller even though it has no v=.
            Assert.Equal(new[] { 0.0, -90.0, 90.0, -90.0, -90.0, 0.0 }, ((SimRobotController)robot.RobotController).JointValues);
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }
    }
}
