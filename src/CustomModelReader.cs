/*
 * Content pipeline reader for CustomModel: it ignores any existing instance and builds a new model
 * from the stream.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Aether
{
    public class CustomModelReader : ContentTypeReader<CustomModel>
    {
        protected override CustomModel Read(ContentReader input, CustomModel existingInstance)
        {
            return new CustomModel(input);
        }
    }
}
