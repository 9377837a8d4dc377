/*
 * Two states, PRIMARY and SECONDARY, with default values 0 and 1.
 */
namespace ZalleTo
{
    public enum CharacterState
    {
        PRIMARY,
        SECONDARY
    }
}
