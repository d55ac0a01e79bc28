/*
 * Drives a health bar whose width follows the health of the owner's parent entity. InitLifeBar
 * must be called once the owner has a parent with a HEALTH_COMPONENT, and it fixes the maximum
 * from that health. Each Update moves a displayed value toward the real health, then scales the
 * owner's HUD_RENDERABLE so the bar is ten units tall and spans the viewport width at full health.
 * A DIE message recycles the owner.
 */
using Aether.CmpMessages;
using Aether.GameEntities;
using Aether.Renderables;

namespace Aether.Components
{
    public class LifeBar : Component
    {
        private float _screenWidth;
        private int _currWidth;
        private float _totalHealth;
        private float _curHealth;
        private float _maxHealth;
        private float _frameWidth;
        private float _frameHeight;

        public float MaxHealth
        {
            get { return _maxHealth; }
            set { _maxHealth = value; }
        }

        public LifeBar() : base(CmpType.LIFE_BAR)
        {
            // The viewport width is read once here, so the bar width does not follow later changes
            // to the viewport.
            _screenWidth = Game.Graphics.GraphicsDevice.Viewport.Width;
        }

        public void InitLifeBar()
        {
            _totalHealth = _maxHealth = ((HealthComponent)Owner.Parent.GetComponent(CmpType.HEALTH_COMPONENT)).Health;
        }

        public override bool ProcessMessage(CmpMessage msg)
        {
            bool ret = base.ProcessMessage(msg);
            switch (msg.Type)
            {
                case MsgType.DIE:
                    Owner.Recycle();
                    return true;
            }

            return ret;
        }

        public void SetFrameDimensions(float frameWidth, float frameHeight)
        {
            _frameHeight = frameHeight;
            _frameWidth = frameWidth;
        }

        public override void Update()
        {
            base.Update();

            if (_curHealth > _totalHealth)
            {
                float ratio = (_totalHealth - _curHealth) / _curHealth;
                if (ratio < 0.3f)
                    ratio = 0.3f;
                     
                _curHealth -= 10 * ratio;
                if (_curHealth < _totalHealth)
                    _curHealth = _totalHealth;
            }
            if (_curHealth < _totalHealth)
            {
                float ratio = (_totalHealth - _curHealth) / _maxHealth;
                if (ratio < 0.3f)
                    ratio = 0.3f;

                // Climbs by 30 times the missing fraction of max health, at least 9 per frame, and
                // is clamped so it never overshoots. For example, with 50 of 100 missing the ratio
                // is 0.5 and the step is 15.
                _curHealth += 30 * ratio;
                if (_curHealth > _totalHealth)
                    _curHealth = _totalHealth;
            }

            // The target is refreshed after the animation step, so a health change only starts to
            // show on the next frame.
            _totalHealth = ((HealthComponent)Owner.Parent.GetComponent(CmpType.HEALTH_COMPONENT)).Health;
            _currWidth = (int)(_screenWidth * (_curHealth / _maxHealth));

            Microsoft.Xna.Framework.Vector2 newScale;
            newScale.Y = 10 / _frameHeight;
            newScale.X = _currWidth / _frameWidth;

            ((HUDRenderable)Owner.GetComponent(CmpType.HUD_RENDERABLE)).Scale = newScale;
        }
    }
}
