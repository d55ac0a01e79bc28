namespace Aether.GameEntities
{
    public enum EntityType 
    {
        NONE,
        AURA, 
        BOMB_BAR, 
        BOSS1,
        BOUNDS_VISIBLE,
        PARTICLE, 
        PLAYER_BULLET,
        CAMERA, 
        CHARACTER_PORTRAIT, 
        ENEMY_BULLET, 
        ENEMY,
        LIFE_BAR, 
        PLAYER, 
        POWER_BAR_BE_GREAT, 
        PHYSICS_ENGINE, 
        SPRITE,
        TERRAIN, 
        WAY_POINT
    }
    /// <summary>
    /// Each type has its own 4-bit group (bits 0, 4, 8 and 12), so types can be combined into
    /// masks.
    /// </summary>
    public enum CollideType
    {
        NONE            = 0,
        ENEMY           = 1,
        ENEMY_BULLET    = 1 << 4,
        PLAYER          = 1 << 8,
        PLAYER_BULLET   = 1 << 12
    }

    public enum SpeedType
    {
        SEQUENCE,       // Speed values are relative to the previous Speed component in its action stack.
        ABSOLUTE,       // Speed values are relative to this component in its action stack action stack.
        RELATIVE        // Speed values are relative to this component in its action stack action stack.
    }
    public enum DirType
    {
        SEQUENCE,       // Direction values are relative to the previous Speed component in its action stack.
        AIM,            // Direction values are relative to the player.
        ABSOLUTE,       // Direction values are relative to this component in its action stack action stack.
        RELATIVE        // Direction values are relative to this component in its action stack action stack.
    }


}
namespace Aether.CmpMessages
{
    public enum MsgType
    {
        NONE,
        BOMB,
        COLLISION,
        DIE,
        GRAZED,
        JITTER_CAMERA,
        LOSE_LIFE,
        MOVE_DOWN,
        MOVE_FOCUS,
        MOVE_LEFT,
        MOVE_NONE,
        MOVE_RIGHT,
        MOVE_UP,
        OWNER_ACTIVE_CHANGE,
        PLAYER_INVULNERABLE,
        RECYCLED,
        SCALE,
        SHOOT,
        TAKE_DAMAGE,
        WAYPOINT_REACHED
    }
}
namespace Aether.Components
{
    public enum CmpType
    {
        NONE,
        AURA_VISIBLE,
        CAMERA,
        CAMERA_JITTER,
        CHARACTER_PORTRAIT,
        COLLIDE_DEACTIVATOR,
        BOMB_BAR_BE_GOOD,
        BOSS_DIE,
        BOSS_LIVES,
        BOSS_MOVEMENT,
        BOUNDING_SPHERE_COMPONENT,
        BULLET_ADD_BULLET,
        BULLET_MOVE,
        BULLET_MOVEMENT,
        ENEMY_HOMING,
        FADE,
        FAMILIAR_SPAWN01,
        FIREWORK_SHOT,
        FLASH,
        FOLLOW,
        GLOBAL_INPUT,    
        HEALTH_COMPONENT,
        HOMING_SHOT,
        HUD_RENDERABLE,      
        IS_TARGET,
        LIFE_BAR,
        LIFE_TIMER,
        LINEAR_SHOT,
        MAKE_VISIBLE_ON_FOCUS,
        MOVE_LEFT_RIGHT,
        MOVE_TO,
        ORBIT,
        OUTSIDE_WINDOW_DEACTIVATOR,
        PARRY_REACTION,
        PHYSICS,
        PLAYER_KEYBOARD_CONTROLLER,
        PLAYER_MOVEMENT,
        PLAYER_SHOOTING,
        PLAYER_XBOX_CONTROLLER,
        POWER_BAR_BE_GREAT,
        RANDOM_JITTER,
        RENDERABLE,
        ROTATOR,
        SCRIPTER,
        SCROLL,
        SCROLLING_TERRAIN,
        SHOOT_TO_TARGET,
        SPEED,
        SPLINE,
        STATS,
        STAY_IN_BOUNDS,
        TILT_ON_MOVE
    }
}
namespace Aether.GameEntities
{
    public enum EffectType
    {
        BASIC,
        ALPHA_MAP,
        BILLBOARDS
    }

    public enum TechniqueType
    {
        BASIC,

        BASIC_COLOR,
        ALPHA_MAP_COLOR,

        BASIC_COLOR_LIGHTING,
        BASIC_TEXTURE_LIGHTING_NORMAL_MAPPING,

        BASIC_PHONG_LIGHTING,

        ALPHA_MAP,
        BILLBOARDS
    }

    /// <summary>
    /// An action component runs against its owner at a given position in the action stack. Being
    /// cloneable and recyclable lets it be pooled and copied per entity.
    /// </summary>
    public interface IActionComponent : System.ICloneable, IRecycleable
    {
        void Run(Entity owner, int stackIndex);
    }
}
namespace Aether.Renderables
{
    public enum AnimationDirection
    {
        ANIMATE_LEFT_TO_RIGHT,
        ANIMATE_TOP_TO_BOTTOM
    }
}
namespace Aether.GameStates
{
    public enum GameStateType
    {
        NONE,
        NOCHANGE,
        SPLASHSCREEN,
        MAINMENU,
        LEVEL1
    }
    /// <summary>
    /// Comments give each effect's duration in brackets.
    /// </summary>
    public enum BackgroundPostProcess
    {
        //  Legend:  EffectName (EffectTime)
        NONE,
        BLOCKY,
        INVERT_COLORS,
        RADIAL_BLUR,
        RADIAL_BLUR_TO_NONE,
        SIN,                    //  Indefinitely
    }
}
