/*
 * Shows an end-of-set results screen. SetStats turns the set's score, graze and hit counts into a
 * final score, writes it back into the SetInfo, builds the text block and shows the owner's
 * HUD_RENDERABLE. Update resubmits the text to the text manager each frame for drawTime frames,
 * then recycles the owner; Recycle drops the SetInfo reference.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Aether.GameEntities;
using Aether.Renderables;
using Aether.SceneGraph;
using SysVec3 = Microsoft.Xna.Framework.Vector3;
using SysVec4 = Microsoft.Xna.Framework.Vector4;
using SysMat = Microsoft.Xna.Framework.Matrix;
using SysQuat = Microsoft.Xna.Framework.Quaternion;

namespace Aether.Components
{
    public class StatsComponent : Component
    {
        private SetInfo _setInfo;
        private int _drawTime;
        private TextString _resultText;

        public StatsComponent() : base(CmpType.STATS) { }

        public void SetStats(SetInfo set, int drawTime)
        {
            _setInfo = set;
            _drawTime = drawTime;

            Owner.GetComponent(CmpType.HUD_RENDERABLE).IsActive = true;

            // Each hit costs 1000 points. For example, a score of 5000 with 3 hits and 20 grazes
            // gives 5000 - 3000 + 2000 = 4000 before bonuses.
            long damage = _setInfo.HitCount * -1000;
            long graze = _setInfo.GrazeCount * 100L;
            // The clamp runs before the no-damage and clear bonuses are added, so neither is
            // cancelled by a negative subtotal.
            long finalScore = Math.Max(_setInfo.Score + damage + graze, 0) + _setInfo.ClearBonus;

            // Zero damage means zero hits, and that is the only case that earns the no-damage
            // bonus.
            if (damage == 0)
            {
                finalScore += _setInfo.NoDamageBonus;
            }

            string text = "Results: \n ";
            text += string.Format("Score: {0}\n ", _setInfo.Score);
            text += string.Format("Graze: {0} x 100  =  {1}\n ", _setInfo.GrazeCount, graze);
            if (damage != 0)
                text += string.Format("Damage: {0} x -10000  =  {1}\n ", _setInfo.HitCount, damage);
            else 
                text += string.Format("No Damage Bonus: {0}\n ", _setInfo.NoDamageBonus );
            text += string.Format("Set Clear Bonus: {0}\n ", _setInfo.ClearBonus);
            text += string.Format("Final Score: {0}", finalScore);

            _setInfo.Score = finalScore;

            _resultText = new TextString(text, new Vector2(80, 60), Color.White, 1, 1);
        }

        public override void Update()
        {
            base.Update();
            if (_drawTime > 0)
            {
                _drawTime--;
                Game.TextManager.AddText(_resultText);
            }
            else
            {
                Owner.Recycle();
            }
        }

        public override void Recycle()
        {
            _setInfo = null;
            base.Recycle();
        }
    }
}
