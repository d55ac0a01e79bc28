/*
 * On each update, moves the owner to the target entity's position while a target is set and
 * active; Clone copies the reference, so the original and the copy follow the same entity.
 */
using Aether.GameEntities;

namespace Aether.Components
{
    public class Follow : Component
    {
        private Entity _target;

        public Follow()
            : base(CmpType.FOLLOW)
        {
            //Empty
        }

        public void SetFollow(Entity target)
        {
            _target = target;
        }

        public override void Update()
        {
            base.Update();
            if (_target != null && _target.IsActive)
            {
                Owner.Position = _target.Position;
            }
        }

        public override void Clone(Component comp)
        {
            _target = (comp as Follow)._target;
        }
    }
}
