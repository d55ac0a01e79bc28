using System;
using Aether.CmpMessages;

namespace Aether.Components
{
    /// <summary>
    /// Makes sure that the Entity this component belongs to is only visible
    /// when the player is focusing. When the player stops focusing, it
    /// disables any renderables it has.
    /// </summary>
    public class MakeVisibleOnFocus : Component
    {
        /// <summary>
        /// Defaults to false, so the renderable stays hidden on the first update.
        /// </summary>
        private bool _activeState;

        public MakeVisibleOnFocus() : base(CmpType.MAKE_VISIBLE_ON_FOCUS) {}

        public override void Update()
        {
            base.Update();

            //only make visible during the frame if the player is focusing
            Owner.GetComponent(CmpType.RENDERABLE).IsActive = _activeState;

            //assume that we will not focus the next frame
            _activeState = false;
        }

        public override bool ProcessMessage(CmpMessage msg)
        {
            // Any MOVE_FOCUS message received since the last Update shows the renderable on the
            // next Update. The owner must have a RENDERABLE component.
            base.ProcessMessage(msg);

            switch (msg.Type)
            {
                case MsgType.MOVE_FOCUS:
                    _activeState = true;
                    return true;
                default:
                    return false;
            }
        }
    }
}
