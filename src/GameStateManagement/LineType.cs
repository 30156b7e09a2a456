/*
 * Enumerates three line kinds: LEFT, RIGHT and STRAIGHT.
 */
namespace PoniesVsDragons.GameStateManagement
{
    public enum LineType
    {
        LEFT,
        RIGHT,
        STRAIGHT,
    }
}
