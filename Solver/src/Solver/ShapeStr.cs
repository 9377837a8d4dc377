namespace Solver
{
    /// <summary>
    /// A shape in the solver format that ShapeLiteral writes, "&lt;G&gt;type,value,...&lt;g&gt;": the type,
    /// then its measures in order, for example "&lt;G&gt;rectangle,4,6&lt;g&gt;" (l, w) or
    /// "&lt;G&gt;box,3,3,3&lt;g&gt;" (l, w, h). A rectangle with equal sides is a square and a box
    /// with equal edges is a cube.
    /// </summary>
    internal static class ShapeStr
    {
        private static string[] Parts(string shape)
        {
            return shape.Replace("<G>", "").Replace("<g>", "").TrimStart('+').Split(',');
        }

        public static string IdentifyShape(string shape)
        {
            return Parts(shape)[0];
        }

        public static bool IsSquare(string shape)
        {
            string[] parts = Parts(shape);
            return parts[0] == "rectangle" && parts.Length > 2 && parts[1] != "" && parts[1] == parts[2];
        }

        public static bool IsRectangle(string shape)
        {
            return IdentifyShape(shape) == "rectangle" && !IsSquare(shape);
        }

        public static bool IsCube(string shape)
        {
            string[] parts = Parts(shape);
            return parts[0] == "box" && parts.Length > 3 && parts[1] != "" && parts[1] == parts[2] && parts[2] == parts[3];
        }
    }
}
