/*
 * Records which of the six game tests and the demo are chosen to run; all start unselected.
 */
namespace UiCore.Code
{
    public class TestSelection
    {
        public bool GameTest1;
        public bool GameTest2;
        public bool GameTest3;
        public bool GameTest4;
        public bool GameTest5;
        public bool GameTest6;
        public bool Demo;

        public TestSelection()
        {
            GameTest1 = false; GameTest2 = false; GameTest3 = false; GameTest4 = false;
            GameTest5 = false; GameTest6 = false; Demo = false;
        }

        /// <summary>
        /// Counts only the six game tests, so GameTest3 plus Demo still counts as a single test,
        /// and no game test at all returns false.
        /// </summary>
        public bool IsSingleTest()
        {
            int count = 0;
            count += GameTest1 ? 1 : 0;
            count += GameTest2 ? 1 : 0;
            count += GameTest3 ? 1 : 0;
            count += GameTest4 ? 1 : 0;
            count += GameTest5 ? 1 : 0;
            count += GameTest6 ? 1 : 0;

            return count == 1;
        }

        public bool IsSomeSelected()
        {
            // Unlike IsSingleTest, the demo alone is enough to return true.
            return GameTest1 || GameTest2 || GameTest3 || GameTest4 || GameTest5 || GameTest6 || Demo;
        }
    }
}
