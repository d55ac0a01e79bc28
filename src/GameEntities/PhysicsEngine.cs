using System.Collections.Generic;
using Aether.CmpMessages;
using Aether.Components;
using Microsoft.Xna.Framework;

namespace Aether.GameEntities
{
    /// <summary>
    /// Moves every registered Physics component by the force summed for the frame, then finds the
    /// collisions and grazes between the collide types that meet.
    /// </summary>
    public class PhysicsEngine
    {
        /// <summary>
        /// Pairs that collide: the player with enemies and enemy bullets, enemies with player
        /// bullets. Each side receives a MsgCollision naming the other.
        /// </summary>
        private static readonly CollideType[,] s_collidingPairs =
        {
            { CollideType.PLAYER, CollideType.ENEMY_BULLET },
            { CollideType.PLAYER, CollideType.ENEMY },
            { CollideType.ENEMY, CollideType.PLAYER_BULLET }
        };

        private AetherGame _game;
        private Dictionary<CollideType, List<Physics>> _registered = new Dictionary<CollideType, List<Physics>>();

        public PhysicsEngine(AetherGame game)
        {
            _game = game;
        }

        public void RegisterEntity(Physics physics, CollideType type)
        {
            GetList(type).Add(physics);
        }

        public void UnregisterEntity(Physics physics, CollideType type)
        {
            GetList(type).Remove(physics);
        }

        private List<Physics> GetList(CollideType type)
        {
            List<Physics> list;
            if (!_registered.TryGetValue(type, out list))
            {
                list = new List<Physics>();
                _registered[type] = list;
            }
            return list;
        }

        /// <summary>
        /// Snapshots are used throughout, since a message may recycle an entity and so unregister
        /// its physics while the lists are walked.
        /// </summary>
        public void Update()
        {
            foreach (List<Physics> list in _registered.Values)
            {
                foreach (Physics physics in list.ToArray())
                {
                    physics.Owner.Position += physics.TotalForce;
                    physics.ClearForceList();
                }
            }

            for (int pair = 0; pair < s_collidingPairs.GetLength(0); pair++)
            {
                foreach (Physics first in GetList(s_collidingPairs[pair, 0]).ToArray())
                {
                    foreach (Physics second in GetList(s_collidingPairs[pair, 1]).ToArray())
                    {
                        if (first.IsActive && second.IsActive && first.IsCollideable && second.IsCollideable
                            && Touches(first, first.CollisionSphere, second, second.CollisionSphere))
                        {
                            first.Owner.ProcessMessage(new MsgCollision(second.Owner));
                            second.Owner.ProcessMessage(new MsgCollision(first.Owner));
                        }
                    }
                }
            }

            // The player grazes each enemy bullet once: the bullet stops being grazeable until
            // InitPhysics runs for it again.
            foreach (Physics player in GetList(CollideType.PLAYER).ToArray())
            {
                foreach (Physics bullet in GetList(CollideType.ENEMY_BULLET).ToArray())
                {
                    if (player.IsActive && bullet.IsActive && bullet.IsGrazeable
                        && Touches(player, player.GrazeSphere, bullet, bullet.GrazeSphere))
                    {
                        bullet.IsGrazeable = false;
                        player.Owner.ProcessMessage(new MsgGraze(bullet.Owner));
                    }
                }
            }
        }

        private static bool Touches(Physics first, BoundingSphere firstSphere, Physics second, BoundingSphere secondSphere)
        {
            firstSphere.Center += first.Owner.PositionWorld;
            secondSphere.Center += second.Owner.PositionWorld;
            return firstSphere.Intersects(secondSphere);
        }
    }
}
