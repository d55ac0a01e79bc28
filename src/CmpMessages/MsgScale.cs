/*
 * Carries a scale vector in a message whose Type is set to SCALE at construction, so a receiver
 * that switches on Type can cast the message to read Scale.
 */
using SysVec3 = Microsoft.Xna.Framework.Vector3;

namespace Aether.CmpMessages
{
    /// <summary>
    /// Message that scales an object
    /// </summary>
    public class MsgScale : CmpMessage
    {
        private SysVec3 _scale;

        public MsgScale(SysVec3 scale)
            : base(MsgType.SCALE)
        {
            _scale = scale;
        }

        public SysVec3 Scale
        {
            get { return _scale; }
            set { _scale = value; }
        }
    }
}
