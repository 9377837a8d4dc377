namespace ZalleTo
{
    /// <summary>
    /// Enum FolderTypes
    /// </summary>
    public enum FolderTypes
    {
        /// <summary>
        /// The not set
        /// </summary>
        NotSet,
        /// <summary>
        /// The classroom
        /// </summary>
        Classroom = 1,
        /// <summary>
        /// The problem
        /// </summary>
        Problem = 2,
        /// <summary>
        /// The worksheet
        /// </summary>
        Worksheet = 3,
        /// <summary>
        /// The graph
        /// </summary>
        Graph = 4
    }
}
