/*
 * Checks three helpers. The licence calls return false here. GetVariableType names a type from the
 * value text: "100" gives int, "1.5" gives double, "TRUE" gives bool and anything else gives
 * string. GetConditionLine strips the keyword and whatever follows the condition.
 */
using Xunit;

namespace PreProcessorAddon.Tests
{
    public class RuleTests
    {
        [Fact]
        public void LicenceClientRefusesTheImport()
        {
            Assert.False(LicenceHelper.CheckForModuleAndCreateExtension("PR0001", "KUKA", "20"));
            Assert.False(LicenceHelper.CheckLicence("PR0001", "KUKA"));
        }

        [Fact]
        public void VariableTypeFollowsTheValueText()
        {
            Assert.Equal("int", PropertyToInputType.GetVariableType("100"));
            Assert.Equal("double", PropertyToInputType.GetVariableType("1.5"));
            Assert.Equal("bool", PropertyToInputType.GetVariableType("TRUE"));
            Assert.Equal("string", PropertyToInputType.GetVariableType("abc"));
        }

        [Fact]
        public void ConditionLineKeepsTheCondition()
        {
            // Leading spaces and WHILE are removed, and the text from " :" onward is dropped.
            Assert.Equal("a>1", new ConditionHelper().GetConditionLine("  WHILE a>1 : x", ConditionEnum.While));
            // IF is removed and " $c" is dropped.
            Assert.Equal("b==2", new ConditionHelper().GetConditionLine("IF b==2 $c", ConditionEnum.If));
        }
    }
}
