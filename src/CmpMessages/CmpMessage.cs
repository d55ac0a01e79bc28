/*
 * Base message that carries only a MsgType tag; components switch on Type in ProcessMessage, and
 * subclasses add payload fields.
 */
using System;
using SysVec3 = Microsoft.Xna.Framework.Vector3;

namespace Aether.CmpMessages
{
    public class CmpMessage
    {
        private MsgType _msgType;

        public CmpMessage(MsgType msg)
        {
            _msgType = msg;
        }

        public MsgType Type
        {
            get { return _msgType; }
            set { _msgType = value; }
        }
    }
}
