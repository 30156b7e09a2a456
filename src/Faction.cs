/*
 * Lists factions; TowerAttack lowercases these names as sound lookup keys.
 */
namespace PoniesVsDragons
{
    public enum Faction
    {
        NONE,
        PONY,
        DRAGON
    }
}
