/*
 * Contract for objects that reset their own state when recycled.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace Aether
{
    public interface IRecycleable
    {
        void Recycle();
    }

}
