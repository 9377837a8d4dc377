namespace Solver
{
    //This class is used to return the specific coordinates of the start and end points of each
    //line used to draw the graph.
    //x1 is the x coordinate of the starting point
    //x2 is the x coordinate of the ending point
    //y1 is the y coordinate of the starting point
    //y2 is the y coordinate of the ending point
    public class GraphLine
    {
        public float x1;
        public float x2;
        public float y1;
        public float y2;        

        /// <summary>
        /// Parameter order is x1, x2, y1, y2, so both x values come before both y values rather
        /// than one point after the other.
        /// </summary>
        public GraphLine(float x1, float x2, float y1, float y2)
        {
            this.x1 = x1;
            this.x2 = x2;
            this.y1 = y1;
            this.y2 = y2;
        }
        /// <summary>
        /// Leaves all four coordinates at zero until they are set.
        /// </summary>
        public GraphLine()
        {
        }
    }
}
