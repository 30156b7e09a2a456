/*
 * Lists pickup kinds Health, Gold and Attack, plus None.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PoniesVsDragons.Entities
{
    public enum PickupType { Health, Gold, Attack, None }
}
