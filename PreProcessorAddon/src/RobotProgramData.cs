using System.Collections.Generic;

namespace PreProcessorAddon
{
    /// <summary>
    /// What an interpreter read from a program folder. The lists start empty, so a vendor that
    /// never fills one still hands on an empty list.
    /// </summary>
    public class RobotProgramData
    {
        public string ErrorMessage { get; set; }

        public List<Point> Points { get; private set; } = new List<Point>();

        public List<string> UsedTools { get; set; } = new List<string>();

        public List<string> UsedBases { get; set; } = new List<string>();

        public RoutineData MainRoutine { get; } = new RoutineData();

        public void FillPoints(List<Point> points)
        {
            Points = points;
        }
    }
}
