using Aether.GameEntities;
using Microsoft.Xna.Framework;

namespace Aether.Components
{
    /// <summary>
    /// Keeps a physics-driven entity inside the camera frustum by cancelling the force components
    /// that would push it out.
    /// </summary>
    public class StayInBounds : Component
    {
        public StayInBounds() : base(CmpType.STAY_IN_BOUNDS)
        {
            //Empty
        }

        public override void Update()
        {
            base.Update();

            // Must run after forces are added for the frame and before they are applied, since it
            // reads and adjusts TotalForce.
            Physics physicsComponent = (Physics)Owner.GetComponent(CmpType.PHYSICS);

            //If not physics, nothing more to do
            if (physicsComponent == null)
            {
                return;
            }

            //Else, apply physics, negate if will be out of bounds
            Vector3 forces = physicsComponent.TotalForce;
            Vector3 worldTranslation = Owner.SceneObject.World.Translation;
            ContainmentType containmentType = Owner.Game.GameState.Camera.Frustum.Contains(worldTranslation + forces);

            // Y and X are tested separately so an entity at one edge can still slide along it. Z
            // is never cancelled.
            if (containmentType != ContainmentType.Contains)
            {
                //Test if y force is contained
                Vector3 testForce = Vector3.Zero;
                testForce.Y = forces.Y;
                containmentType = Owner.Game.GameState.Camera.Frustum.Contains(worldTranslation + testForce);

                //If we don't stay contained after a Y force, negate the Y force
                if (containmentType != ContainmentType.Contains)
                {
                    physicsComponent.AddForce(new Vector3(0, -forces.Y, 0));
                }

                //Test if x force is contained
                testForce.Y = 0;
                testForce.X = forces.X;
                containmentType = Owner.Game.GameState.Camera.Frustum.Contains(worldTranslation + testForce);

                //If we aren't contained, negate the x force
                if (containmentType != ContainmentType.Contains)
                {
                    physicsComponent.AddForce(new Vector3(-forces.X, 0, 0));
                }
            }
        }
    }
}
