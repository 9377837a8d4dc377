/*
 * How Parse classified the editor input; NotSet until Parse assigns one.
 */
namespace ZalleTo
{
    public enum CommandType
    {
        NotSet,
        NoTopics,
        Solve,
        SingleTopic
    }

}
