/*
 * Lists message kinds; GAME_EVENT is its only member.
 */
namespace PoniesVsDragons
{
    public enum MessageType { GAME_EVENT, }

}
