/*
 * Holds an empty constructor and two test methods whose bodies do nothing.
 */
namespace DorvoTec
{
    public class csTimeSeriesManipulators
    {
        public csTimeSeriesManipulators()
        {
        }

        public void TestMovingAverage()
        {
        }

        public void TestFunction()
        {
        }
    }
}
