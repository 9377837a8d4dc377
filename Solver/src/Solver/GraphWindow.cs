namespace Solver
{
    //Class used to retrieve the window ranges selected by the user.
    //minRange is the bottom and left range of the window
    //maxRange is the top and right range of the window
    public class GraphWindow
    {
        /// <summary>
        /// The default window spans -50 to 50 on both axes.
        /// </summary>
        public int minRange = -50;
        public int maxRange = 50;
        public GraphWindow(){}
    }
}
