/*
 * Represents one robot target: position, orientation, axis values, configuration bits and motion
 * parameters, filled field by field from parsed program text. SetProperty maps a property key to a
 * field and parses numbers with the invariant culture. Status and turn values, given in decimal or
 * in 'B binary form, go through GetIntFromBinary, and status values then go through
 * ConvertStatusBits. Parsing errors are caught inside SetProperty and shown in a message box, so a
 * bad value leaves its field unchanged and the caller carries on. GetJointValuesFromTurnBits and
 * GetIpoModeFromType are helpers for callers that convert these values further.
 */
using System;
using System.Globalization;
using System.Linq;
using VisualComponents.Create3D;
using VisualComponents.UX.Shared;

namespace PreProcessorAddon
{
    public class Point : IPoint
    {
        #region PropertiesIPoint

        /// <summary>
        /// SetProperty has no key for this or for PointName, PointType and PointOrigin, so they are
        /// only set by direct assignment.
        /// </summary>
        public bool Joints { get; set; }
        public string PointName { get; set; }
        public bool PostTypePulse { get; set; } //Defines whether post action type is "pulse" instead of "continue". Evaluated only in case of a FlyBy motion.
        public string PointType { get; set; }
        public string PointOrigin { get; set; }
        public double VEL { get; set; } = 0;
        public double ACC { get; set; } = 0;
        public double APO_DIST { get; set; }
        public double APO_FAC { get; set; }
        public double GEAR_JERK { get; set; }
        public double JERK_FAC { get; set; }
        public string TOOL_NO { get; set; }
        public string BASE_NO { get; set; }
        public string ORI_TYP { get; set; }
        public string CIRC_TYP { get; set; }
        public string IPO_FRAME { get; set; }
        public string IPO_MODE { get; set; }
        public string POINT2 { get; set; }
        public bool TQ_STATE { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        /// <summary>
        /// Qx to Qw start at 0 and SetProperty has no key for them, so they stay 0 unless they are
        /// assigned directly.
        /// </summary>
        public double Qx { get; set; } = 0;
        public double Qy { get; set; } = 0;
        public double Qz { get; set; } = 0;
        public double Qw { get; set; } = 0;
        public double A { get; set; } = 0;
        public double B { get; set; } = 0;
        public double C { get; set; } = 0;

        /// <summary>
        /// C0 to C3, O, Tk, Ext1 to Ext6, IsRelative and RCONF are likewise not handled by
        /// SetProperty.
        /// </summary>
        public int C0 { get; set; }   //axis config at +axis values
        public int C1 { get; set; }
        public int C2 { get; set; }
        public int C3 { get; set; }

        public double O { get; set; } = 0; //smoothing radius
        public double Tk { get; set; } = 0;

        /// <summary>
        /// When filled by SetProperty this holds the number produced by ConvertStatusBits, not the
        /// raw value read from the program.
        /// </summary>
        public int S { get; set; }     //Status signal defines the general arm configuration

        /// <summary>
        /// When filled by SetProperty this holds the read value unmapped, decimal or decoded from
        /// 'B binary, in the form GetJointValuesFromTurnBits takes.
        /// </summary>
        public int T { get; set; }    //defines the turning-bits

        public double E1 { get; set; } //first axis
        public double E2 { get; set; }	//second axis
        public double E3 { get; set; }	//third axis
        public double E4 { get; set; }	//fourth axis
        public double E5 { get; set; }	//fifth axis
        public double E6 { get; set; }	//sixth axis

        public string Ext1 { get; set; } //Defnition of the external axes
        public string Ext2 { get; set; }
        public string Ext3 { get; set; }
        public string Ext4 { get; set; }
        public string Ext5 { get; set; }
        public string Ext6 { get; set; }

        public bool IsRelative { get; set; } //Is the Pointdefined as relative?

        public string RCONF { get; set; }

        #endregion PropertiesIPoint

        #region Props

        //Defines the path to the relative config folder, if point is relative, else it is null
        public string FolderPath { get; set; }

        //Is the point defined in a config file?
        public bool IsConfig { get; set; }

        /// <summary>
        /// A1 to A6 are set by SetProperty keys A1 to A6 and are kept apart from A, B, C and from
        /// E1 to E6.
        /// </summary>
        public double A1 { get; set; }
        public double A2 { get; set; }
        public double A3 { get; set; }
        public double A4 { get; set; }
        public double A5 { get; set; }
        public double A6 { get; set; }

        //Is robotarget a tool target
        public bool IsTool { get; set; }

        #endregion Props

        #region Methods

        /// <summary>
        /// Setting the properties of the point based on the type
        /// </summary>
        /// <param name="type"></param>
        /// <param name="value"></param>
        public void SetProperty(string type, string value)
        {
            try
            {
                // TrimStart with an empty array strips leading whitespace, and TrimEnd removes
                // trailing brackets, so " X[]" selects X; trailing spaces are kept and make the
                // key miss every case.
                type = type.TrimStart(Array.Empty<char>()).TrimEnd('[', ']');
                // Keys are case-sensitive, and a key without a case is ignored without any
                // message.
                switch (type)
                {
                    case "A":
                        // Program files write a dot as decimal separator, whatever the culture.
                        this.A = Double.Parse(value, CultureInfo.InvariantCulture);
                        break;

                    case "A1":
                        this.A1 = Double.Parse(value, CultureInfo.InvariantCulture);
                        break;

                    case "A2":
                        this.A2 = Double.Parse(value, CultureInfo.InvariantCulture);
                        break;

                    case "A3":
                        this.A3 = Double.Parse(value, CultureInfo.InvariantCulture);
                        break;

                    case "A4":
                        this.A4 = Double.Parse(value, CultureInfo.InvariantCulture);
                        break;

                    case "A5":
                        this.A5 = Double.Parse(value, CultureInfo.InvariantCulture);
                        break;

                    case "A6":
                        this.A6 = Double.Parse(value, CultureInfo.InvariantCulture);
                        break;

                    case "ACC":
                        this.ACC = Double.Parse(value, CultureInfo.InvariantCulture);
                        break;

                    case "APO_DIST":
                        this.APO_DIST = Double.Parse(value, CultureInfo.InvariantCulture);
                        break;

                    case "APO_FAC":
                        this.APO_FAC = Double.Parse(value, CultureInfo.InvariantCulture);
                        break;

                    case "B":
                        this.B = Double.Parse(value, CultureInfo.InvariantCulture);
                        break;

                    case "BASE_NO":
                        // String fields take the value unchanged, with no parsing or trimming.
                        this.BASE_NO = value;
                        break;

                    case "C":
                        this.C = Double.Parse(value, CultureInfo.InvariantCulture);
                        break;

                    case "CIRC_TYP":
                        this.CIRC_TYP = value;
                        break;

                    case "E1":
                        this.E1 = Double.Parse(value, CultureInfo.InvariantCulture);
                        break;

                    case "E2":
                        this.E2 = Double.Parse(value, CultureInfo.InvariantCulture);
                        break;

                    case "E3":
                        this.E3 = Double.Parse(value, CultureInfo.InvariantCulture);
                        break;

                    case "E4":
                        this.E4 = Double.Parse(value, CultureInfo.InvariantCulture);
                        break;

                    case "E5":
                        this.E5 = Double.Parse(value, CultureInfo.InvariantCulture);
                        break;

                    case "E6":
                        this.E6 = Double.Parse(value, CultureInfo.InvariantCulture);
                        break;

                    case "GEAR_JERK":
                        this.GEAR_JERK = Double.Parse(value, CultureInfo.InvariantCulture);
                        break;

                    case "IPO_FRAME":
                        this.IPO_FRAME = value;
                        break;

                    case "IPO_MODE":
                        this.IPO_MODE = value;
                        break;

                    case "JERK_FAC":
                        this.JERK_FAC = Double.Parse(value, CultureInfo.InvariantCulture);
                        break;

                    case "ORI_TYP":
                        this.ORI_TYP = value;
                        break;

                    case "POINT2":
                        this.POINT2 = value;
                        break;

                    case "S":
                        // A value such as 'B101 is read as binary: it gives 5, which
                        // ConvertStatusBits maps to 7.
                        if (value.StartsWith("'B"))
                        {
                            var bits = GetIntFromBinary(value);
                            S = ConvertStatusBits(bits);
                        }
                        else
                        {
                            // Decimal form, for example "3" becomes 4; Int32.Parse uses the
                            // current culture, and any number outside 0 to 7 ends up as 0.
                            S = ConvertStatusBits(Int32.Parse(value));
                        }
                        break;

                    case "T":
                        if (value.StartsWith("'B"))
                        {
                            // T keeps the decoded number without mapping: 'B000011 gives 3.
                            T = GetIntFromBinary(value);
                        }
                        else
                        {
                            T = Int32.Parse(value);
                        }
                        break;

                    case "TOOL_NO":
                        this.TOOL_NO = value;
                        break;

                    case "TQ_STATE":
                        // Boolean.Parse ignores case, so TRUE and true both work; any other word
                        // raises a FormatException.
                        this.TQ_STATE = Boolean.Parse(value);
                        break;

                    case "VEL":
                        this.VEL = Double.Parse(value, CultureInfo.InvariantCulture);
                        break;

                    case "X":
                        this.X = Double.Parse(value, CultureInfo.InvariantCulture);
                        break;

                    case "Y":
                        this.Y = Double.Parse(value, CultureInfo.InvariantCulture);
                        break;

                    case "Z":
                        this.Z = Double.Parse(value, CultureInfo.InvariantCulture);
                        break;
                }
            }
            catch (ArgumentException)
            {
                // Also catches ArgumentNullException when value is null for a numeric key, and the
                // message then shows the key and an empty value.
                VcMessageBox.Show(Labels.UnknownProperty + " " + type + " " + value, true);
            }
            catch (FormatException e)
            {
                // Only the framework message is shown here, without the key, so the failing
                // property cannot be seen from this message.
                VcMessageBox.Show(e.Message, true);
            }
            catch (Exception e)
            {
                // Covers OverflowException from Int32.Parse or binary conversion, and a null value
                // for the S or T keys.
                VcMessageBox.Show(Labels.ErrorSettingPointProperty + " " + e.Message, true);
            }
        }

        /// <summary>
        /// Getting the int value of a binary string
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private int GetIntFromBinary(string value)
        {
            // Returns 0 when the text has no apostrophe or the part after the first apostrophe
            // does not start with B. Only the text between the first and second apostrophes is
            // read.
            var result = 0;
            var valueSplit = value.Split('\'');
            if (valueSplit.Count() > 1)
            {
                var bits = valueSplit[1];
                if (bits.StartsWith("B"))
                {
                    var bin = bits.Substring(1);
                    // Digits other than 0 and 1 throw FormatException. Up to 32 digits are
                    // accepted, and a 32-digit value that starts with 1 comes out negative.
                    result = Convert.ToInt32(bin, 2);
                }
            }
            return result;
        }

        /// <summary>
        /// Converting abb status bits into irc5 configuration bits
        /// </summary>
        /// <param name="statusBit"></param>
        /// <returns></returns>
        public int ConvertStatusBits(int statusBit)
        {
            // Any value outside 0 to 7 returns 0, the same result as input 2.
            var result = 0;
            // The table works like swapping the lowest and highest of three bits and inverting the
            // middle one: 1 (001) becomes 6 (110), 4 (100) becomes 3 (011). Each result appears
            // once, so the mapping can be reversed.
            switch (statusBit)
            {
                case 0:
                    result = 2;
                    break;

                case 1:
                    result = 6;
                    break;

                case 2:
                    result = 0;
                    break;

                case 3:
                    result = 4;
                    break;

                case 4:
                    result = 3;
                    break;

                case 5:
                    result = 7;
                    break;

                case 6:
                    result = 1;
                    break;

                case 7:
                    result = 5;
                    break;
            }
            return result;
        }

        /// <summary>
        /// getting the axis values from the robtstudio turning bits
        /// </summary>
        /// <param name="turningBits"></param>
        /// <returns></returns>
        public double[] GetJointValuesFromTurnBits(int turningBits)
        {
            // Entries stay 0.0 unless their bit is set, in which case they become -1.0.
            var jointValues = new Double[6];

            // The leftmost character is the highest bit and maps to jointValues[5], and the
            // rightmost maps to jointValues[0]. 5 gives "000101", so entries 0 and 2 become -1.0.
            // Values above 63 give more than six characters and only the first six are read, so 64
            // ("1000000") sets entry 5.
            var bits = Convert.ToString(turningBits, 2).PadLeft(6, '0');

            if (bits[0] == '1')
            {
                jointValues[5] = -1.0;
            }

            if (bits[1] == '1')
            {
                jointValues[4] = -1.0;
            }

            if (bits[2] == '1')
            {
                jointValues[3] = -1.0;
            }

            if (bits[3] == '1')
            {
                jointValues[2] = -1.0;
            }

            if (bits[4] == '1')
            {
                jointValues[1] = -1.0;
            }

            if (bits[5] == '1')
            {
                jointValues[0] = -1.0;
            }

            return jointValues;
        }

        /// <summary>
        /// getting the irc5 ipomode from robotstudio ipomode
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public RobotFrameIpoMode GetIpoModeFromType(string type)
        {
            // Only an exact, case-sensitive "#BASE" or "#TCP" changes the result; anything else,
            // including null, gives AxisAbsolute.
            var result = RobotFrameIpoMode.AxisAbsolute;
            if (type == "#BASE")
            {
                result = RobotFrameIpoMode.BaseAbsolute;
            }
            else if (type == "#TCP")
            {
                result = RobotFrameIpoMode.ToolAbsolute;
            }

            return result;
        }

        #endregion Methods
    }
}
