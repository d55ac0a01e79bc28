/*
 * Maps string names to Texture2D objects in a public dictionary. AddTexture throws on a duplicate
 * name, and GetTexture throws KeyNotFoundException on an unknown one.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Aether
{
    public class Texture2DManager
    {

        public Dictionary<string, Texture2D> _textureList = new Dictionary<string, Texture2D>();

        public void AddTexture(string texName, Texture2D texture)
        {
            _textureList.Add(texName, texture);
        }

        public Texture2D GetTexture(string texName)
        {
            return _textureList[texName];
        }

    }
}
