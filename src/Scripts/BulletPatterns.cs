/*
 * Builds the game's scripted boss fights as trees of Action and Bullet objects, each public
 * pattern method returning one root Action. A pattern is assembled bottom-up: small Actions of
 * fire, wait, move, sound and speed or direction changes are attached to Bullet templates so that
 * fired bullets run scripts of their own, and these are nested with Repeat and AddAction into the
 * root. The helpers Num, Firework, BossInit and LineShot supply Number values, stepped radial
 * bursts, the boss setup preamble and an invisible sweeping emitter that the patterns reuse.
 * Several patterns read GameHandle.Game at build time (the boss entity, the difficulty, the game
 * state), so that state must already exist when they are called. EntityTest also registers cloned
 * entities with the game state while it builds.
 */
using Aether.GameEntities;
using Aether.GameStates;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Aether.Scripts
{
    /// <summary>
    /// Holds only static factory methods and no fields, so every call builds a fresh tree and no
    /// state carries over from one pattern to the next.
    /// </summary>
    class BulletPatterns
    {

        /// <summary>
        /// Wraps a single float in a Number, so pattern code can write Num(100) where a Number
        /// argument is expected.
        /// </summary>
        public static Number Num(float value)
        {
            return new Number(value);
        }
        /// <summary>
        /// Narrows the double to float, which lets callers pass unsuffixed literals such as .4
        /// without writing casts.
        /// </summary>
        public static Number Num(double value)
        {
            return new Number((float)value);
        }
        /// <summary>
        /// Two-value form, used in this file for ranges such as Num(0, 359) for a firing direction
        /// or Num(1.0, 1.3) for a coordinate.
        /// </summary>
        public static Number Num(float value1, float value2)
        {
            return new Number(value1, value2);
        }
        public static Number Num(double value1, double value2)
        {
            // Narrows both values to float and delegates to the float overload, so both overloads
            // end up building the same Number.
            return Num((float)value1, (float)value2);
        }

        /// <summary>
        /// Builds a stepped burst. The parent fires once at an absolute startAngle, then repeats a
        /// child fire `times` times with a SEQUENCE step of angleInc, which gives times + 1 shots
        /// in all. For example, StupidEasy2 passes 0, 15, 24, which gives 25 shots, and EasyTouhou1
        /// passes 220, 20, 5, which gives 6. The caller receives the parent and may append further
        /// steps to it, as EasyTouhou1 does with Sound and Wait.
        /// </summary>
        public static Action Firework(float startAngle, float angleInc, float times, float speed, 
            string modelName, Color color)
        {
            Action parent = Action.Default(),
                child = Action.Default();
            // The child's direction is a SEQUENCE step, so the parent's first shot must come
            // before the Repeat; that shot sets the angle the steps start from.
            child.Fire(DirType.SEQUENCE, Num(angleInc), SpeedType.ABSOLUTE, Num(speed), modelName,
                color);
            parent.Fire(DirType.ABSOLUTE, Num(startAngle), SpeedType.ABSOLUTE, Num(speed), modelName,
                color);
            // The repeat count comes from the float `times`, so a fractional value is passed on
            // unchanged inside Num.
            parent.Repeat(child, Num(times));
            return parent;
        }
        /// <summary>
        /// Double overload that narrows every argument and delegates, so patterns can call
        /// BossInit(400, 60, .5, .3, 60) without f suffixes.
        /// </summary>
        public static Action BossInit(double health, double invulTime, double startX, double startY,
            double frames)
        {
            return BossInit((float) health, (float) invulTime, (float) startX, (float) startY, (float) frames);
        }
        /// <summary>
        /// Returns the preamble that most patterns run first: invulnerability for invulTime, the
        /// health pool, a move to (startX, startY) over `frames`, then a fixed 40-frame wait. The
        /// 40-frame wait does not depend on `frames`, so a caller that passes frames above 40 adds
        /// its own Wait if it needs the move finished before firing, as StupidEasy1 does with
        /// Wait(60) after a 60-frame move.
        /// </summary>
        public static Action BossInit(float health, float invulTime, float startX, float startY, 
            float frames)
        {
            Action boss = Action.Default();
            // Invulnerability is set before health in this sequence. Tutorial passes 9999 here to
            // keep the first boss unhittable while the messages play.
            boss.BossInvul(invulTime);
            boss.BossHealth(Num(health));
            // The 0.4 third argument is fixed for every boss entry; only the position and the
            // frame count come from the caller.
            boss.MoveTo(startX, startY, 0.4, frames);
            boss.Wait (40);
            return boss;
        }
        /// <summary>
        /// Builds a hidden emitter bullet that sweeps back and forth between (startX, startY) and
        /// (destX, destY), taking endToEndFrames for each leg, while it fires child bullets with
        /// the given direction, speed and colour every waitBetweenChildren frames.
        /// WindingRoadWithPotholes fires sixteen of these with endToEndFrames = 2000, so one leg
        /// there takes 2000 frames.
        /// </summary>
        public static Bullet LineShot(float startX, float startY, float destX, float destY, 
            float endToEndFrames, Number childDir, Number childSpeed,
            Number waitBetweenChildren, string childModel, Color color)
        {
            Bullet shotLine = Bullet.Default();
            // Turning off deletion and collision keeps the emitter alive while it sweeps and stops
            // it from hitting the player; only its children do that.
            shotLine.Deleteable = false;
            shotLine.Collideable = false;
            // Setting an absolute direction type on the emitter keeps its own heading from
            // depending on the boss.
            shotLine.DirType = DirType.ABSOLUTE;
            // Template for the children; only the model and colour are set here, and direction and
            // speed come from the Fire call below.
            Bullet fireAndMove = Bullet.Default();
            fireAndMove.ModelName = childModel;
            fireAndMove.Color = color;
            // Built with Default(1) and later repeated with third argument 1; this pairing with
            // the firing loop, which uses the no-argument forms, matches the pattern every boss
            // movement loop in this file uses.
            Action moveShotLine = Action.Default(1);
            moveShotLine.MoveTo(destX, destY, 0, endToEndFrames);
            // Each leg's Wait equals its MoveTo duration, so the next leg does not begin until the
            // previous move's frames have elapsed.
            moveShotLine.Wait(endToEndFrames);
            moveShotLine.MoveTo(startX, startY, 0, endToEndFrames);
            moveShotLine.Wait(endToEndFrames);
            Action fire = Action.Default();
            // childDir and childSpeed are Numbers, so a range such as Number(10, 20) can be passed
            // through unchanged.
            fire.Fire(fireAndMove, DirType.ABSOLUTE, childDir, SpeedType.ABSOLUTE, childSpeed);
            fire.Wait (waitBetweenChildren);
            Action shotLineChange = Action.Default();
            // Hides the emitter; the only visible bullets this helper produces are the fireAndMove
            // children.
            shotLineChange.Visible(false);
            // Snaps the emitter to the start point over a single frame and waits that frame, so
            // the sweep starts from (startX, startY) whatever position the emitter was fired from.
            shotLineChange.MoveTo(startX, startY, 0, 1);
            shotLineChange.Wait(1);
            // Third argument 1 matches the Default(1) that moveShotLine was built with.
            shotLineChange.Repeat(moveShotLine, new Number(9999), 1);
            shotLineChange.Repeat(fire, new Number(9999));
            // The finished script goes on the emitter bullet, so the caller fires the returned
            // Bullet and does not run an Action.
            shotLine.AddAction(shotLineChange);
            return shotLine;
        }
        /// <summary>
        /// An empty root Action, giving a pattern slot that does nothing.
        /// </summary>
        public static Action None()
        {
            Action pattern = Action.Default();
            return pattern;
        }
        /// <summary>
        /// Scripted tutorial: an invulnerable boss shows timed instruction text, then a second
        /// BossInit with no invulnerability ends it with a boss the player can damage.
        /// </summary>
        public static Action Tutorial()
        {
            // messageFrames goes in as the last Text argument, and each Wait is messageFrames +
            // space. With 400 and 100, text groups start 500 frames apart.
            float messageFrames = 400, space = 100;
            Action pattern = Action.Default();
            // Health 1000 with 9999 invulnerability frames keeps the boss from being hurt while
            // the text runs.
            pattern.AddAction(BossInit(1000, 9999, .5f, .2f, 100));
            pattern.Text("Use the Arrow Keys to move", new Vector2(150, 500), Color.White, 1, 
                messageFrames);
            pattern.Wait(messageFrames + space);
            pattern.Text("Hold Shift to move slower", new Vector2(150, 500), Color.White, 1,
                messageFrames);
            pattern.Wait(messageFrames + space);
            pattern.Text("Press Z to fire", new Vector2(150, 500), Color.White, 1,
                messageFrames);
            pattern.Wait(messageFrames + space);
            // Multi-line messages share one Wait, are shifted left to x = 80 and are stacked 20
            // pixels apart (y 500, 520, 540, 560).
            pattern.Text("The red bar on the right is your attack meter", new Vector2(80, 500), 
                Color.White, 1, messageFrames);
            pattern.Text("It depletes when you are hit", new Vector2(80, 520), Color.White,
                1, messageFrames);
            pattern.Text("It regenerates on its own and",
                new Vector2(80, 540), Color.White, 1, messageFrames);
            pattern.Text("when you fly near bullets",
                new Vector2(80, 560), Color.White, 1, messageFrames);
            pattern.Wait(messageFrames + space);
            pattern.Text("Press X to bomb", new Vector2(150, 500), Color.White, 1, 
                messageFrames);
            pattern.Wait(messageFrames + space);
            pattern.Text("The blue bar on the right is your bomb meter",
                new Vector2(80, 500), Color.White, 1, messageFrames);
            pattern.Text("It depletes when you bomb",
                new Vector2(80, 520), Color.White, 1, messageFrames);
            pattern.Text("It regenerates on its own",
                new Vector2(80, 540), Color.White, 1, messageFrames);
            pattern.Wait(messageFrames + space);
            pattern.Text("Shoot your enemy to begin", new Vector2(150, 500), Color.White, 1,
                messageFrames);
            // Added after the last text has no trailing wait, so it begins as the final message is
            // shown. Health 500 and zero invulnerability make this the boss the player actually
            // fights.
            pattern.AddAction(BossInit(500, 0, .5f, .1f, 100));
            return pattern;
        }
        /// Pattern #0: Stupid Easy
        public static Action StupidEasy1(Color bulletColor)
        {
            Bullet aimedBullet = Bullet.Default();
            aimedBullet.ModelName = "greenBullet";
            aimedBullet.Color = bulletColor;
            // DirType.AIM with a Direction of 0 adds no offset to the aim.
            aimedBullet.DirType = DirType.AIM;
            aimedBullet.Direction = Num(0);
            aimedBullet.Speed = Num(100);

            Action cluster = Action.Default();
            cluster.Fire(aimedBullet);
            cluster.Sound("shot1");
            cluster.Wait(60);

            // Built with Default(1) so it pairs with the third Repeat argument 1 below and runs
            // alongside the firing loop. Each 100-frame move is followed by a 120-frame wait,
            // which leaves 20 still frames at each stop.
            Action moveBoss = Action.Default(1);
            moveBoss.MoveTo(.2, .3, .2, 100);
            moveBoss.Wait(120);
            moveBoss.MoveTo(.5, .2, .2, 100);
            moveBoss.Wait(120);
            moveBoss.MoveTo(.8, .3, .2, 100);
            moveBoss.Wait(120);
            moveBoss.MoveTo(.5, .2, .2, 100);
            moveBoss.Wait(120);

            Action pattern = Action.Default();
            // BossInit moves the boss in over 60 frames; the Wait(60) that follows adds time
            // before the loops start.
            pattern.AddAction(BossInit(400, 60, .5, .3, 60));
            pattern.Wait(60);
            pattern.Repeat(moveBoss, 9999, 1);
            // 9999 repetitions of a 60-frame cycle come to about 600,000 frames, long enough that
            // the loop in effect never ends.
            pattern.Repeat(cluster, 9999);

            return pattern;
        }
        /// Pattern #1 Firework Rainbow: Radial Burst
        public static Action StupidEasy2(Color fireworkColor)
        {
            Action firework = Action.Default();
            firework.AddAction(Firework(0, 15, 24, 50, "yellowBullet", fireworkColor));
            firework.Sound("shot1");
            firework.Wait(100);

            Action moveBoss = Action.Default(1);
            moveBoss.MoveTo(.2, .3, .2, 100);
            moveBoss.Wait(120);
            moveBoss.MoveTo(.5, .3, .2, 100);
            moveBoss.Wait(120);
            moveBoss.MoveTo(.8, .3, .2, 100);
            moveBoss.Wait(120);
            moveBoss.MoveTo(.5, .3, .2, 100);
            moveBoss.Wait(120);

            Action pattern = Action.Default();
            // The 30-frame wait comes before the radial blur effect and before BossInit, so the
            // effect and the boss entry both start after it.
            pattern.Wait(30);
            pattern.BackgroundEffect(BackgroundPostProcess.RADIAL_BLUR);
            pattern.AddAction(BossInit(400, 60, .5, .3, 60));
            pattern.Wait(60);
            pattern.Repeat(moveBoss, 9999, 1);
            pattern.Repeat(firework, 9999);
            return pattern;
        }
        /// <summary>
        /// Returns an empty pattern, like None.
        /// </summary>
        public static Action Test()
        {
            return Action.Default();
        }
        /// <summary>
        /// Builds the rocket-firework pattern from live entities rather than Bullet templates. Each
        /// entity is created through Util.CreateBullet, made inactive and registered with
        /// AddClonedEntity before it is used as a Fire source. A rocket waits 60 frames, fires 7
        /// rocket2 entities, plays a sound and vanishes; each rocket2 waits 20 frames, fires 13
        /// small rockets and vanishes. That gives 7 × 13 = 91 small rockets per rocket.
        /// </summary>
        public static Action EntityTest()
        {
            Entity rocket = Util.CreateBullet(Vector3.Zero, "greenBullet");
            // The entity is inactive when registered; it then serves as a template that the Fire
            // calls below reference.
            rocket.IsActive = false;
            GameHandle.Game.GameState.AddClonedEntity(rocket);
            Entity rocket2 = Util.CreateBullet(Vector3.Zero, "greenBullet");
            rocket2.IsActive = false;
            GameHandle.Game.GameState.AddClonedEntity(rocket2);
            Entity smallRocket = Util.CreateBullet(Vector3.Zero, "yellowBullet");
            smallRocket.IsActive = false;
            GameHandle.Game.GameState.AddClonedEntity(smallRocket);

            Action fireSmallRockets = Action.Default();
            // Fired 12 times with a SEQUENCE step of 30 after a first shot at relative -90, so 12
            // × 30 = 360 degrees of steps.
            fireSmallRockets.Fire(smallRocket, DirType.SEQUENCE, new Number(30));

            Action loopRockets = Action.Default();
            loopRockets.Wait(new Number(20));
            loopRockets.Fire(smallRocket, DirType.RELATIVE, new Number(-90));
            loopRockets.Repeat(fireSmallRockets, new Number(12));
            loopRockets.Vanish();
            rocket2.AddAction(loopRockets);

            Action moveRocket = Action.Default();
            moveRocket.Fire(rocket2, DirType.SEQUENCE, new Number(-30));
            Action explodeRocket = Action.Default();
            explodeRocket.Wait(new Number(60));
            explodeRocket.Fire(rocket2, DirType.RELATIVE, new Number(-90));
            // One relative shot at -90 followed by 6 SEQUENCE steps of -30 gives 7 rocket2
            // entities per rocket.
            explodeRocket.Repeat(moveRocket, new Number(6));
            explodeRocket.Sound("shot1");
            explodeRocket.Vanish();
            rocket.AddAction(explodeRocket);

            Action moveBoss = Action.Default();
            // A single Number instance is shared as both the move duration and the wait, so each
            // stop takes 200 frames of travel and the Wait lasts the same 200.
            Number frame = new Number(200);
            // The two-value Numbers give the x and y of each stop as ranges, such as x .1 to .15,
            // and the boss then fires rockets at fixed absolute angles from there.
            moveBoss.MoveTo(new Number(.1f, .15f), new Number(.15f, .2f), new Number(.4f), frame);
            moveBoss.Wait(frame);
            moveBoss.Fire(rocket, DirType.ABSOLUTE, new Number(-30));
            moveBoss.Fire(rocket, DirType.ABSOLUTE, new Number(-60));
            moveBoss.Sound("shot1");
            moveBoss.MoveTo(new Number(.45f, .55f), new Number(.15f, .2f), new Number(.4f), frame);
            moveBoss.Wait(frame);
            moveBoss.Fire(rocket, DirType.ABSOLUTE, new Number(-30));
            moveBoss.Fire(rocket, DirType.ABSOLUTE, new Number(-90));
            moveBoss.Fire(rocket, DirType.ABSOLUTE, new Number(-150));
            moveBoss.Sound("shot1");
            moveBoss.MoveTo(new Number(.85f, .9f), new Number(.15f, .2f), new Number(.4f), frame);
            moveBoss.Wait(frame);
            moveBoss.Fire(rocket, DirType.ABSOLUTE, new Number(210));
            moveBoss.Fire(rocket, DirType.ABSOLUTE, new Number(240));
            moveBoss.Sound("shot1");
            moveBoss.MoveTo(new Number(.45f, .55f), new Number(.15f, .2f), new Number(.4f), frame);
            moveBoss.Wait(frame);
            moveBoss.Fire(rocket, DirType.ABSOLUTE, new Number(-30));
            moveBoss.Fire(rocket, DirType.ABSOLUTE, new Number(-90));
            moveBoss.Fire(rocket, DirType.ABSOLUTE, new Number(-150));
            moveBoss.Sound("shot1");

            Action final = Action.Default();
            // Over one cycle the boss fires 2 + 3 + 2 + 3 = 10 rockets, and the cycle is repeated
            // 9999 times.
            final.Repeat(moveBoss, new Number(9999));
            return final;
        }
        /// <summary>
        /// Fires bursts of red spokes: each burst repeats a wheel 6 times, and each wheel is 8
        /// spokes of one red bullet plus two 10-degree side shots, followed by a 120-frame pause.
        /// </summary>
        public static Action Honkey()
        {
            Number sideAngle = new Number(10);
            // sideShots, spokes and spokeAngle are floats that go straight into Number counts and
            // angles in the Actions below.
            float sideShots = 2, spokes = 8, spokeAngle = 60;
            // 360 / 60 = 6, the number of times burst repeats the wheel.
            float rotations = 360 / spokeAngle;

            Action vanish = Action.Default();
            vanish.Vanish();
            // This template's only action is Vanish, and it is fired to move the SEQUENCE
            // direction and speed without adding any other behaviour.
            Bullet vanishBullet = Bullet.Default();
            vanishBullet.AddAction(vanish);
            vanishBullet.ModelName = "greenBullet";
            vanishBullet.Color = Color.Green;

            Bullet redBullet = Bullet.Default();
            redBullet.Color = Color.Red;

            Action sideFire = Action.Default();
            // Each side shot steps the SEQUENCE direction by sideAngle (10) and uses a SEQUENCE
            // speed step of 0.
            sideFire.Fire(DirType.SEQUENCE, sideAngle, SpeedType.SEQUENCE, new Number(0));

            Action spoke = Action.Default();
            // The red bullet uses SEQUENCE direction 0 and a SEQUENCE speed of -10 relative to the
            // previous shot.
            spoke.Fire(redBullet, DirType.SEQUENCE, new Number(0), SpeedType.SEQUENCE, new Number(-10));
            spoke.Repeat(sideFire, sideShots);
            // -10 * sideShots = -20, the negative of the two 10-degree side steps before it, fired
            // through the vanishing template.
            spoke.Fire(vanishBullet, DirType.SEQUENCE, new Number(-10 * sideShots), SpeedType.SEQUENCE,
                new Number(0));

            Action wheel = Action.Default();
            // Steps the sequence by spokeAngle and sets an absolute speed of 100 through the
            // vanishing template before the spokes are repeated.
            wheel.Fire(vanishBullet, DirType.SEQUENCE, new Number(spokeAngle), SpeedType.ABSOLUTE,
                new Number(100));
            wheel.Repeat(spoke, spokes);

            Action burst = Action.Default();
            // Within one burst, a wheel fires 1 + 8 × (1 + 2 + 1) = 33 times and the burst runs 6
            // wheels, so 198 fires.
            burst.Repeat(wheel, rotations);
            burst.Sound("shot1");
            burst.Wait(120);

            Action pattern = Action.Default();
            pattern.AddAction(BossInit(1000, 0, .5, .2, 60));
            pattern.Repeat(burst, 9999);
            return pattern;
        }
        /// <summary>
        /// Scales a walker pattern by difficulty. Values of 1 and up fire two walkers, 2 and up two
        /// more, 3 and up four more, and 4 and up also add the cinematic, the radial blur and a
        /// repeating seed ring. Any value below 1 fires no walkers but still plays the sounds. The
        /// walkers are hidden from collisions and deletion; they turn in squares while firing trail
        /// bullets and bursts of sprouts.
        /// </summary>
        public static Action GlassCase(int difficulty123or4, Color seedColor, Color sproutColor)
        {
            Action seedPause = Action.Default();
            seedPause.Wait(60);
            Bullet seed = Bullet.Default();
            // Seeds carry only a 60-frame wait, so they take no further actions.
            seed.Action = seedPause;
            seed.Color = seedColor;

            float seedAngle = 90;
            Action fireSeed = Action.Default();
            // Each ring fires one seed at SEQUENCE 1 and then repeats this 90-degree step.
            fireSeed.Fire(seed, DirType.SEQUENCE, new Number(seedAngle), "greenBullet");
            Action seedRing = Action.Default();
            seedRing.Fire(seed, DirType.SEQUENCE, new Number(1), "greenBullet");
            // 360 / 90 - 1 = 3 repeats, plus the first seed, gives four seeds per ring.
            seedRing.Repeat(fireSeed, new Number(360 / seedAngle - 1));
            seedRing.Wait(10);

            Action sproutLife = Action.Default();
            // ChangeDirAt is given 0 and the Numbers 0 and 1, then the sprout waits 600 frames and
            // vanishes.
            sproutLife.ChangeDirAt(0, new Number(0), new Number(1));
            sproutLife.Wait(new Number(600));
            sproutLife.Vanish();
            Bullet sprout = Bullet.Default();
            sprout.Action = sproutLife;
            sprout.Color = sproutColor;

            // Built with Default(2) and repeated below with third argument 2. Each trail shot uses
            // RELATIVE direction 0 and RELATIVE speed 100, in the seed colour, every 10 frames.
            Action trail = Action.Default(2);
            trail.Fire(DirType.RELATIVE, new Number(0), SpeedType.RELATIVE, new Number(100),
                "greenBullet", seedColor);
            trail.Wait(10);

            Action fireSprout = Action.Default();
            // Sprouts are fired at absolute speed 75, three frames apart; sproutBurst repeats this
            // 6 times and then waits 35 frames.
            fireSprout.Fire(sprout, SpeedType.ABSOLUTE, new Number(75));
            fireSprout.Wait(3);
            Action sproutBurst = Action.Default();
            sproutBurst.Repeat(fireSprout, 6, 0);
            sproutBurst.Wait(new Number(35));

            // turnFrames is both the turn's duration and the Wait that follows it, so one
            // 90-degree turn takes 93 frames.
            float turnFrames = 93;
            Action turnRight = Action.Default(1);
            turnRight.ChangeDirection(DirType.RELATIVE, new Number(90), new Number(turnFrames), true);
            turnRight.Wait(turnFrames);
            Action rightWalk = Action.Default();
            // Wait 57, snap a relative 90-degree turn in one frame, wait 2, and then start the
            // three loops: turning on 1, trail on 2 and sprout bursts on 0.
            rightWalk.Wait(57);
            rightWalk.ChangeDirection(DirType.RELATIVE, new Number(90), new Number(1), true);
            rightWalk.Wait(2);
            // Repeat counts of 99999 and 9999 are large enough that these loops in effect run for
            // the walker's whole life.
            rightWalk.Repeat(turnRight, 99999, 1);
            rightWalk.Repeat(trail, 9999, 2);
            rightWalk.Repeat(sproutBurst, 99999, 0);
            // Walkers are fired from the pattern below and carry this script, so all the bullets
            // here come from walkers rather than from the boss.
            Bullet rightWalker1 = Bullet.Default();
            rightWalker1.Deleteable = false;
            rightWalker1.Collideable = false;
            rightWalker1.AddAction(rightWalk);
            rightWalker1.Speed = new Number(180);
            rightWalker1.Color = seedColor;

            Action turnLeft = Action.Default(1);
            turnLeft.ChangeDirection(DirType.RELATIVE, new Number(-90), new Number(turnFrames), true);
            turnLeft.Wait(turnFrames);
            // Mirror of rightWalk with -90 turns, so left walkers circle the other way.
            Action leftWalk = Action.Default();
            leftWalk.Wait(57);
            leftWalk.ChangeDirection(DirType.RELATIVE, new Number(-90), new Number(1), true);
            leftWalk.Wait(2);
            leftWalk.Repeat(turnLeft, 99999, 1);
            leftWalk.Repeat(trail, 9999, 2);
            leftWalk.Repeat(sproutBurst, 99999, 0);
            Bullet leftWalker1 = Bullet.Default();
            leftWalker1.Deleteable = false;
            leftWalker1.Collideable = false;
            leftWalker1.AddAction(leftWalk);
            leftWalker1.Speed = new Number(180);
            leftWalker1.Color = seedColor;

            // rightWalk2 and leftWalk2 repeat the same steps in new Action instances for the
            // second pair, while walkers 1, 3 and 4 on each side share the first instances.
            Action rightWalk2 = Action.Default();
            rightWalk2.Wait(57);
            rightWalk2.ChangeDirection(DirType.RELATIVE, new Number(90), new Number(1), true);
            rightWalk2.Wait(2);
            rightWalk2.Repeat(turnRight, 99999, 1);
            rightWalk2.Repeat(trail, 9999, 2);
            rightWalk2.Repeat(sproutBurst, 99999, 0);

            Action leftWalk2 = Action.Default();
            leftWalk2.Wait(57);
            leftWalk2.ChangeDirection(DirType.RELATIVE, new Number(-90), new Number(1), true);
            leftWalk2.Wait(2);
            leftWalk2.Repeat(turnLeft, 99999, 1);
            leftWalk2.Repeat(trail, 9999, 2);
            leftWalk2.Repeat(sproutBurst, 99999, 0);

            Bullet rightWalker2 = Bullet.Default();
            rightWalker2.Deleteable = false;
            rightWalker2.Collideable = false;
            rightWalker2.AddAction(rightWalk2);
            rightWalker2.Speed = new Number(180);
            rightWalker2.Color = seedColor;

            Bullet leftWalker2 = Bullet.Default();
            leftWalker2.Deleteable = false;
            leftWalker2.Collideable = false;
            leftWalker2.AddAction(leftWalk2);
            leftWalker2.Speed = new Number(180);
            leftWalker2.Color = seedColor;

            Bullet leftWalker3 = Bullet.Default();
            leftWalker3.Deleteable = false;
            leftWalker3.Collideable = false;
            // leftWalker3 and leftWalker4 are given the same leftWalk instance that leftWalker1
            // uses.
            leftWalker3.AddAction(leftWalk);
            leftWalker3.Speed = new Number(180);
            leftWalker3.Color = seedColor;

            Bullet leftWalker4 = Bullet.Default();
            leftWalker4.Deleteable = false;
            leftWalker4.Collideable = false;
            leftWalker4.AddAction(leftWalk);
            leftWalker4.Speed = new Number(180);
            leftWalker4.Color = seedColor;

            Bullet rightWalker3 = Bullet.Default();
            rightWalker3.Deleteable = false;
            rightWalker3.Collideable = false;
            // rightWalker3 and rightWalker4 are given the same rightWalk instance that
            // rightWalker1 uses.
            rightWalker3.AddAction(rightWalk);
            rightWalker3.Speed = new Number(180);
            rightWalker3.Color = seedColor;

            Bullet rightWalker4 = Bullet.Default();
            rightWalker4.Deleteable = false;
            rightWalker4.Collideable = false;
            rightWalker4.AddAction(rightWalk);
            rightWalker4.Speed = new Number(180);
            rightWalker4.Color = seedColor;

            // Five shot sounds, 5 frames apart, followed by a 30-frame gap give a rhythm of about
            // 55 frames, run on 2.
            Action soundPulse = Action.Default(2);
            soundPulse.Sound("shot1");
            soundPulse.Wait(5);
            Action soundBurst = Action.Default(2);
            soundBurst.Repeat(soundPulse, 5, 2);
            soundBurst.Wait(30);

            Action vanish = Action.Default();
            vanish.Vanish();
            // Its only action is Vanish; it is fired once at 315 degrees just before the seed
            // rings start.
            Bullet vanishingSprout = Bullet.Default();
            vanishingSprout.Action = vanish;
            vanishingSprout.Color = sproutColor;

            Action pattern = Action.Default();
            // The boss enters over 40 frames at the centre (.5, .5), with 60 frames of
            // invulnerability.
            pattern.AddAction(BossInit(1000, 60, .5, .5, 40));
            if (difficulty123or4 >= 4)
            {
                // Reads GameHandle.Game.GameState.Boss while the pattern is built, so the boss
                // must already exist at that point.
                pattern.Cinematic(GameHandle.Game.GameState.Boss);
                pattern.Wait(30);
                pattern.BackgroundEffect(BackgroundPostProcess.RADIAL_BLUR);
            }
            if (difficulty123or4 >= 1)
            {
                // Level-1 walkers both start heading at absolute 90 and split because one turns
                // right and the other left.
                pattern.Fire(rightWalker1, DirType.ABSOLUTE, new Number(90), "greenBullet");
                pattern.Fire(leftWalker1, DirType.ABSOLUTE, new Number(90), "greenBullet");
            }
            if (difficulty123or4 >= 2)
            {
                // Level-2 walkers start at 270, opposite the first pair.
                pattern.Fire(rightWalker2, DirType.ABSOLUTE, new Number(270), "greenBullet");
                pattern.Fire(leftWalker2, DirType.ABSOLUTE, new Number(270), "greenBullet");
            }
            if (difficulty123or4 >= 3)
            {
                // Level-3 walkers start at 180 and 0, which covers the remaining two headings.
                pattern.Fire(leftWalker3, DirType.ABSOLUTE, new Number(180), "greenBullet");
                pattern.Fire(leftWalker4, DirType.ABSOLUTE, new Number(0), "greenBullet");
                pattern.Fire(rightWalker3, DirType.ABSOLUTE, new Number(180), "greenBullet");
                pattern.Fire(rightWalker4, DirType.ABSOLUTE, new Number(0), "greenBullet");
            }
            pattern.Sound("explosion1");
            pattern.Wait(60);
            // Runs the sound rhythm on 2 so it plays alongside the walkers.
            pattern.Repeat(soundBurst, 99999, 2);
            if (difficulty123or4 >= 4)
            {
                pattern.Fire(vanishingSprout, DirType.ABSOLUTE, new Number(315));
                // Only at difficulty 4 and above: endless rings of four seeds, ten frames apart.
                pattern.Repeat(seedRing, 99999);
            }
            return pattern;
        }

        /// Pattern #4 Clone pattern 1
        public static Action TouhouClone1(Color color1, Color color2)
        {
            // The 5-frame move is followed by a 6-frame wait, one frame longer, before the pattern
            // continues.
            Action moveMiddle = Action.Default(0);
            moveMiddle.MoveTo(new Number(.5f), new Number(.2f), new Number(.000001f), new Number(5));
            moveMiddle.Wait(new Number(6));

            // Every move in the patrol is followed by 300 still frames, and each stop's x and y
            // are given as ranges.
            Action moveAltTop = Action.Default(1);
            moveAltTop.Wait(300);
            moveAltTop.MoveTo(new Number(.2f, .3f), new Number(.1f, .3f), new Number(.4f), new Number(100));
            moveAltTop.Wait(300);
            moveAltTop.MoveTo(new Number(.45f, .55f), new Number(.1f, .3f), new Number(.4f), new Number(100));
            moveAltTop.Wait(300);
            moveAltTop.MoveTo(new Number(.7f, .9f), new Number(.1f, .3f), new Number(.4f), new Number(100));
            moveAltTop.Wait(300);
            moveAltTop.MoveTo(new Number(.55f, .55f), new Number(.2f, .3f), new Number(.4f), new Number(100));

            Action pauseForRound1 = Action.Default();
            // Bullets stop over 5 frames, hold for 300, then speed up to 100 over 30. One Action
            // is shared by both templates below.
            pauseForRound1.ChangeSpeed(SpeedType.ABSOLUTE, new Number(0), new Number(5));
            pauseForRound1.Wait(300);
            pauseForRound1.ChangeSpeed(SpeedType.ABSOLUTE, new Number(100), new Number(30));

            Bullet round1Bullet1 = Bullet.Default();
            round1Bullet1.Action = pauseForRound1;
            round1Bullet1.Color = color1;

            Bullet round1Bullet2 = Bullet.Default();
            round1Bullet2.Action = pauseForRound1;
            round1Bullet2.Color = color2;

            Action round1Action1 = Action.Default();
            // Two shots per cycle, each with a direction range of 0 to 359, every 2 frames.
            round1Action1.Fire(round1Bullet1, DirType.ABSOLUTE, Num(0, 359));
            round1Action1.Fire(round1Bullet1, DirType.ABSOLUTE, Num(0, 359));
            round1Action1.Wait(2);
            Action round1Action2 = Action.Default(2);
            round1Action2.Sound("shot1");
            round1Action2.Wait(10);

            Action round1Pattern1 = Action.Default();
            // The sound loop runs on 2 and the firing loop on 0, so the emitter plays a shot sound
            // every 10 frames while it fires.
            round1Pattern1.Repeat(round1Action2, Num(9999), 2);
            round1Pattern1.Repeat(round1Action1, Num(9999), 0);
            Bullet round1 = Bullet.Default();
            round1.Action = round1Pattern1;
            round1.Color = color1;

            Action ron1Action3B = Action.Default();
            // The second emitter steps SEQUENCE 10 every 2 frames while its own heading swings.
            ron1Action3B.Fire(round1Bullet2, DirType.SEQUENCE, Num(10), "greenBullet");
            ron1Action3B.Wait(2);
            // Swings -180 and then +180 over 45 frames each; Repeat with 10 gives 10 × 90 = 900
            // frames of swinging.
            Action round1Action3C = Action.Default(1);
            round1Action3C.ChangeDirection(DirType.RELATIVE, Num(-180), Num(45), true);
            round1Action3C.Wait(45);
            round1Action3C.ChangeDirection(DirType.RELATIVE, Num(180), Num(45), true);
            round1Action3C.Wait(45);
            Action round1Pattern2 = Action.Default();
            round1Pattern2.Repeat(round1Action3C, Num(10), 1);
            round1Pattern2.Repeat(ron1Action3B, Num(9999), 0);
            Bullet round1Bullet3 = Bullet.Default();
            round1Bullet3.Action = round1Pattern2;
            // This emitter moves at speed 160 while it fires, so its trail spreads along its path.
            round1Bullet3.Speed = Num(160);
            round1Bullet3.Color = color2;

            Action bossFire = Action.Default();
            // round1 goes out at 270 and round1Bullet3 at 360, and both are fired again every 300
            // frames.
            bossFire.Fire(round1, DirType.ABSOLUTE, Num(270));
            bossFire.Fire(round1Bullet3, DirType.ABSOLUTE, Num(360));
            bossFire.Wait(300);

            Action pattern = Action.Default();
            pattern.BossHealth(Num(1000));
            pattern.AddAction(moveMiddle);
            pattern.Repeat(moveAltTop, Num(999999), 1);
            // bossFire runs once through AddAction, and the 100-frame wait comes after that first
            // round and before the repeating loop.
            pattern.AddAction(bossFire);
            pattern.Wait(100);
            pattern.Repeat(bossFire, Num(99999));
            return pattern;
        }
        /// Pattern #8 Pigeon pattern
        public static Action Pigeon(Color homing, Color other)
        {
            // frameMod sets how long the sweeps last (75 or 75 / 2 = 37.5 frames) and, at the
            // bottom, the repeat counts.
            float frameMod = 75.0f;

            Action moveBoss = Action.Default(1);
            // Each one-frame MoveTo with a one-frame Wait moves the boss to the start of the next
            // sweep; some Num ranges, such as (1.0, 1.3) and (0, -.3), lie outside 0 to 1.
            moveBoss.MoveTo(new Number(.5f, .3f), Num(1.0, 1.3), new Number(0),
                new Number(1));
            moveBoss.Wait(new Number(1));
            moveBoss.MoveTo(Num(0, -.3), Num(.5, .3), new Number(0),
                new Number(frameMod / 2));
            moveBoss.Wait(new Number(frameMod / 2));
            moveBoss.MoveTo(Num(1.0, 1.3), Num(1.0, 1.3), new Number(0),
                new Number(1));
            moveBoss.Wait(new Number(1));
            moveBoss.MoveTo(Num(0, -.3), Num(0, -.3), new Number(0),
                new Number(frameMod));
            moveBoss.Wait(new Number(frameMod));
            moveBoss.MoveTo(Num(1.0, 1.3), Num(.5, .3), new Number(0), new Number(1));
            moveBoss.Wait(new Number(1));
            moveBoss.MoveTo(Num(.5, .3), Num(0, -.3), new Number(0),
                new Number(frameMod / 2));
            moveBoss.Wait(new Number(frameMod / 2));
            moveBoss.MoveTo(Num(.5, .3), Num(1.0, 1.3), new Number(0),
                new Number(1));
            moveBoss.Wait(1);
            moveBoss.MoveTo(Num(1.0, 1.3), Num(.5, .3), new Number(0),
                new Number(frameMod / 2));
            moveBoss.Wait(frameMod / 2);
            moveBoss.MoveTo(Num(0, -.3), Num(1.0f, 1.3), new Number(0), new Number(1));
            moveBoss.Wait(1);
            moveBoss.MoveTo(Num(1.0, 1.3), Num(0, -.3), new Number(0),
                new Number(frameMod));
            moveBoss.Wait(frameMod);
            moveBoss.MoveTo(Num(0, -.3), Num(.5, .3), new Number(0), new Number(1));
            moveBoss.Wait(1);
            moveBoss.MoveTo(Num(.5, .3), Num(0, -.3), new Number(0),
                new Number(frameMod / 2));
            moveBoss.Wait(frameMod / 2);

            // Homing bullets slow to 0 over 30 frames, wait 200, jump back to speed 100 in one
            // frame, then turn toward the aim over 30 frames.
            Action pauseAndChangeDir = Action.Default();
            pauseAndChangeDir.ChangeSpeed(SpeedType.ABSOLUTE, new Number(0), new Number(30));
            pauseAndChangeDir.Wait(new Number(200));
            pauseAndChangeDir.ChangeSpeed(SpeedType.ABSOLUTE, new Number(100), new Number(1));
            pauseAndChangeDir.ChangeDirection(DirType.AIM, new Number(0), new Number(30));
            Bullet homingBullet = Bullet.Default();
            homingBullet.Action = pauseAndChangeDir;
            homingBullet.ModelName = "greenBullet";
            // Speed 300 is the launch speed that the 30-frame slowdown works down from.
            homingBullet.Speed = new Number(300);
            // SafeCreate 5 here and 10 on wobbleBullet are set on the templates and used
            // elsewhere.
            homingBullet.SafeCreate = 5;
            homingBullet.Color = homing;

            Action scatter = Action.Default();
            // Alternates a SEQUENCE 20 shot at the template speed with a SEQUENCE 0 shot at speed
            // 80, which gives two speeds in one direction.
            scatter.Fire(homingBullet, DirType.SEQUENCE, new Number(20));
            scatter.Fire(homingBullet, DirType.SEQUENCE, new Number(0), SpeedType.ABSOLUTE, new Number(80));
            Action scatterRepeated = Action.Default();
            scatterRepeated.Fire(homingBullet, DirType.SEQUENCE, new Number(20));
            scatterRepeated.Fire(homingBullet, DirType.SEQUENCE, new Number(0), 
                SpeedType.ABSOLUTE, new Number(80));
            // 2 shots before the repeat plus 7 × 2 inside it gives 16 homing bullets per scatter.
            scatterRepeated.Repeat(scatter, new Number(7), 0);
            scatterRepeated.Sound("shot1");
            scatterRepeated.Wait(new Number(30));

            Action wobble = Action.Default();
            // Starts at speed 1 and reaches 50 over 20 frames.
            wobble.ChangeSpeed(SpeedType.ABSOLUTE, new Number(50), new Number(20));
            Bullet wobbleBullet = Bullet.Default();
            wobbleBullet.Speed = new Number(1);
            wobbleBullet.Action = wobble;
            wobbleBullet.SafeCreate = 10;
            wobbleBullet.Color = other;

            Action group = Action.Default();
            group.Sound("shot1");
            group.Fire(wobbleBullet);
            // A plain shot, then two more aimed at 60 degrees either side, every 4 frames.
            group.Fire(wobbleBullet, DirType.AIM, new Number(60));
            group.Fire(wobbleBullet, DirType.AIM, new Number(-60));
            group.Wait(4);

            Action pattern = Action.Default();
            // frameMod * 2 / 30 = 150 / 30 = 5 scatters, which is 150 frames at 30 frames each.
            pattern.Repeat(scatterRepeated, new Number(frameMod * 2 / 30));
            // frameMod * 2 / 4 = 37.5, which is passed as the repeat count for the 4-frame groups.
            pattern.Repeat(group, new Number(frameMod * 2 / 4));

            Action boss = Action.Default();

            // Health 200, 100 invulnerability frames, an entry to the centre over 50 frames.
            boss.AddAction(BossInit(200, 100, .5f, .5f, 50));

            // Reads the boss entity from GameHandle.Game.GameState while building.
            boss.Cinematic(GameHandle.Game.GameState.Boss);
            boss.Wait(30);
            boss.BackgroundEffect(BackgroundPostProcess.INVERT_COLORS);

            boss.Wait(new Number(50));
            boss.Sound("phase_expire");
            // Movement on 1 and firing on 0, so the dashes and the fire run side by side.
            boss.Repeat(moveBoss, new Number(999999), 1);
            boss.Repeat(pattern, new Number(99999), 0);
            return boss;
        }
        /// Pattern #9 Circle bullets that spawn more circle bullets
        public static Action CircleBullets(Color bulletColor)
        {
            Action changeDir = Action.Default();
            // One cycle has four 60-frame waits, each followed by a -90 relative turn over 90
            // frames, so each turn is still running when the next wait ends.
            changeDir.Wait (new Number(60));
            changeDir.ChangeDirection(DirType.RELATIVE, new Number(-90), new Number(90), true);
            changeDir.Wait(new Number(60));
            changeDir.ChangeDirection(DirType.RELATIVE, new Number(-90), new Number(90), true);
            changeDir.Wait(new Number(60));
            changeDir.ChangeDirection(DirType.RELATIVE, new Number(-90), new Number(90), true);
            changeDir.Wait(new Number(60));
            changeDir.ChangeDirection(DirType.RELATIVE, new Number(-90), new Number(90), true);

            Action action = Action.Default();
            // 8 cycles of 4 turns each, then the bullet is removed.
            action.Repeat(changeDir, new Number(8));
            action.Vanish();
            Bullet bullet = Bullet.Default();
            bullet.Speed = new Number(50);
            bullet.Action = action;
            bullet.Color = bulletColor;

            Action boss = Action.Default();
            boss.Fire(bullet, DirType.ABSOLUTE, new Number(270));
            boss.Wait (new Number(130));

            // Centres the boss over 5 frames and waits 6; there is no BossInit, so health is not
            // set here.
            Action bossMovement = Action.Default(0);
            bossMovement.MoveTo(new Number(.5f), new Number(.5f), new Number(.000001f),
                new Number(5));
            bossMovement.Wait(new Number(6));

            Action final = Action.Default();

            final.AddAction(bossMovement);
            final.Repeat(boss, new Number(99999));

            return final;
        }
        #region Pattern 10 Garbage no name
        /// <summary>
        /// While the boss patrols, fires rings of ten bullets at six-frame steps, with shot sounds
        /// alongside, and each bullet bends -80 degrees after 60 frames.
        /// </summary>
        public static Action GarbagePattern1(Color bulletColor)
        {
            // Each 100-frame move is followed by a 200-frame wait, so each stop lasts 200 frames.
            Action bossMovement = Action.Default(1);
            bossMovement.MoveTo(new Number(.45f, .55f), new Number(.2f, .3f), Num(.4), 
                new Number(100));
            bossMovement.Wait(new Number(200));
            bossMovement.MoveTo(new Number(.3f, .4f), new Number(.2f, .3f), Num(.4),
                new Number(100));
            bossMovement.Wait(new Number(200));
            bossMovement.MoveTo(new Number(.45f, .55f), new Number(.2f, .3f), Num(.4),
                new Number(100));
            bossMovement.Wait(new Number(200));
            bossMovement.MoveTo(new Number(.7f, .8f), new Number(.2f, .3f), Num(.4),
                new Number(100));
            bossMovement.Wait(new Number(200));
            Action sound = Action.Default(2);
            sound.Sound("shot1");
            sound.Wait(new Number(10));
            Action daSound = Action.Default(2);
            // 6 sounds 10 frames apart, which is 60 frames, run on 2.
            daSound.Repeat(sound, new Number(6), 2);
            Action child = Action.Default();
            child.Wait(new Number(60));
            // Waits 60 frames, then turns -80 relative over 100 frames, which curves every ring.
            child.ChangeDirection(DirType.RELATIVE, new Number(-80), new Number(100));
            Bullet childBullet = Bullet.Default();
            childBullet.Action = child;
            childBullet.Color = bulletColor;

            Action parent = Action.Default();
            parent.Fire(childBullet, DirType.SEQUENCE, new Number(40), "greenBullet");
            Action shootBullets = Action.Default();
            // The first shot sets absolute 0 and speed 100, and parent then adds 9 SEQUENCE steps
            // of 40, which makes 10 bullets per ring.
            shootBullets.Fire(childBullet, DirType.ABSOLUTE, new Number(0), SpeedType.ABSOLUTE, 
                new Number(100), "greenBullet");
            shootBullets.Repeat(parent, new Number(9));
            shootBullets.Wait (new Number(10));

            Action parentChild = Action.Default();
            parentChild.AddAction(daSound);
            // 6 rings, each ending in a 10-frame wait, take 60 frames, the same length as the 6
            // sounds in daSound.
            parentChild.Repeat(shootBullets, new Number(6), 0);
            parentChild.Wait (new Number(200));

            Action pattern = Action.Default();
            pattern.Repeat(bossMovement, new Number(99999), 1);
            pattern.Repeat(parentChild, new Number(99999));

            return pattern;
        }
        #endregion
        /// Pattern #11 Fast sucks
        public static Action Rolling_fire()
        {
            /// Child bullets that go to each side
            Action action = Action.Default();
            // Each trail shot waits one frame and lowers the SEQUENCE speed by 0.051.
            action.Wait(new Number(1));
            action.Fire(SpeedType.SEQUENCE, new Number(-.051f));

            Action differentAction = Action.Default();
            // Turns -90 and reaches speed 1000 over 4 frames, then starts a slow SEQUENCE turn of
            // 20 over 600 frames.
            differentAction.ChangeDirection(DirType.RELATIVE, new Number(-90), new Number(4));
            differentAction.ChangeSpeed(SpeedType.ABSOLUTE, new Number(1000), new Number(4));
            differentAction.Wait(new Number(4));
            differentAction.ChangeDirection(DirType.SEQUENCE, new Number(20), new Number(600));
            // The first trail shot sets an absolute speed of 80; if each of the 60 SEQUENCE steps
            // subtracts 0.051, the last shot ends near 80 - 60 × 0.051 = 76.94.
            differentAction.Fire(SpeedType.ABSOLUTE, new Number(80));
            differentAction.Repeat(action, new Number(60));
            differentAction.Vanish();
            Action differentAction2 = Action.Default();
            // Like differentAction but with a -20 sequence turn, and the speed-up takes 60 frames
            // instead of 4.
            differentAction2.ChangeDirection(DirType.RELATIVE, new Number(-90), new Number(4));
            differentAction2.ChangeSpeed(SpeedType.ABSOLUTE, new Number(1000), new Number(60));
            differentAction2.Wait(new Number(4));
            differentAction2.ChangeDirection(DirType.SEQUENCE, new Number(-20), new Number(600));
            differentAction2.Fire(SpeedType.ABSOLUTE, new Number(80));
            differentAction2.Repeat(action, new Number(60));
            differentAction2.Vanish();

            Bullet bullet = Bullet.Default();
            bullet.Speed = new Number(100);
            bullet.AddAction(differentAction);
            Bullet bullet2 = Bullet.Default();
            bullet2.AddAction(differentAction2);

            /// Parent bullet
            Action multiFire = Action.Default(2);
            multiFire.Sound("shot1");
            multiFire.Wait (3);
            // One Number instance is shared by both Fire calls, so both bullets leave at 270.
            Number signSwitch = new Number(270);
            Action sideways = Action.Default();
            // The 18 sounds, 3 frames apart, run on 2.
            sideways.Repeat(multiFire, new Number(18), 2);
            sideways.Fire(bullet, DirType.ABSOLUTE, signSwitch);
            sideways.Fire(bullet2, DirType.ABSOLUTE, signSwitch);
            sideways.Wait (new Number(300));
            Action final = Action.Default();
            final.Repeat(sideways, new Number(9999));
            return final;

        }
        /// <summary>
        /// At each of four stops the boss repeats a volley of an 18-shot ring of short-lived fast
        /// bullets that each fire once, followed by 20 wedge-shaped walls.
        /// </summary>
        public static Action Round_2_boss_circle_fire(Color circleColor, Color wallColor)
        {
            Action childParent = Action.Default();
            // Each ring bullet waits 3 frames, fires a single bullet at absolute 270 in the circle
            // colour and vanishes.
            childParent.Wait(new Number(3));
            childParent.Fire(DirType.ABSOLUTE, new Number(270), "greenBullet", circleColor);
            childParent.Vanish();
            Bullet inAndOut = Bullet.Default();
            inAndOut.Action = childParent;
            inAndOut.Color = circleColor;

            Action mostChildAction = Action.Default();
            // 18 repeats with a SEQUENCE step of 20 cover 18 × 20 = 360 degrees, at speed 800.
            mostChildAction.Fire(inAndOut, DirType.SEQUENCE, new Number(20), SpeedType.ABSOLUTE,
                new Number(800));

            Action child3 = Action.Default();
            // Every wall shot steps 17 to 22 degrees, so the gaps vary from one shot to the next.
            child3.Fire(DirType.SEQUENCE, new Number(17, 22), SpeedType.ABSOLUTE,
                new Number(260), wallColor);
            Action wedgeChild = Action.Default();
            // A wedge starts at a direction between 300 and 306 and adds 15 stepped shots, 16
            // bullets at speed 260, then waits 5 frames.
            wedgeChild.Fire(DirType.ABSOLUTE, new Number(300, 306), SpeedType.ABSOLUTE,
                new Number(260), wallColor);
            wedgeChild.Repeat(child3, new Number(15));
            wedgeChild.Wait (new Number(5));

            Action child2 = Action.Default();
            child2.Repeat(mostChildAction, new Number(18));
            child2.Sound("shot1");
            // 20 wedges of 16 bullets gives 320 wall bullets per volley.
            child2.Repeat(wedgeChild, new Number(20));

            Action parent = Action.Default();
            // delay is both the move duration and the basis for the repeat counts.
            Number delay = new Number(200);
            parent.MoveTo(new Number(.1f, .2f), new Number(.15f, .25f), new Number(.3f), delay);
            // delay.Value1 / 50 = 200 / 50 = 4 volleys per stop.
            parent.Repeat(child2, new Number(delay.Value1 / 50));
            parent.MoveTo(new Number(.35f, .45f), new Number(.15f, .25f), new Number(.3f), delay);
            parent.Repeat(child2, new Number(delay.Value1 / 50));
            parent.MoveTo(new Number(.8f, .9f), new Number(.15f, .25f), new Number(.3f), delay);
            parent.Repeat(child2, new Number(delay.Value1 / 50));
            parent.MoveTo(new Number(.35f, .45f), new Number(.15f, .25f), new Number(.3f), delay);
            parent.Repeat (child2, new Number(delay.Value1 / 50));

            Action final = Action.Default();
            final.Repeat(parent, new Number(9999));
            return final;
        }
        /// <summary>
        /// Every 60 frames fires a spread of six bullets that stop, hold, then each fire one aimed
        /// bullet and four SEQUENCE follow-ups before vanishing.
        /// </summary>
        public static Action Round_1_Boss_Grow_Bullets(Color seedColor)
        {
            Action bulletFire = Action.Default();
            bulletFire.Fire(SpeedType.SEQUENCE, new Number(20), seedColor);

            Action slowTarget = Action.Default();
            slowTarget.ChangeSpeed(SpeedType.ABSOLUTE, new Number(0), new Number(60));
            // The hold is 61 frames, one more than the 60-frame slowdown.
            slowTarget.Wait(new Number(61));
            slowTarget.Fire(DirType.AIM, new Number(0), SpeedType.ABSOLUTE, new Number(100), seedColor);
            // One aimed shot at speed 100 plus 4 SEQUENCE speed steps of 20 gives 5 bullets per
            // paused bullet, 30 per spread.
            slowTarget.Repeat(bulletFire, new Number(4));
            slowTarget.Vanish();
            Bullet pausedBullet = Bullet.Default();
            pausedBullet.Action = slowTarget;
            pausedBullet.Color = seedColor;

            Action spread = Action.Default();
            spread.Fire(pausedBullet, DirType.SEQUENCE, new Number(15), SpeedType.ABSOLUTE, 
                new Number(120));
            Action yes = Action.Default();
            // The spread starts 45 degrees off the aim and adds 5 SEQUENCE steps of 15.
            yes.Fire(pausedBullet, DirType.AIM, new Number(-45), SpeedType.ABSOLUTE, new Number(120));
            yes.Repeat(spread, new Number(5));
            yes.Sound("shot1");
            yes.Wait(new Number(60));

            Action final = Action.Default();
            final.AddAction(BossInit(500, 10, .5f, .3f, 10));
            final.Repeat(yes, new Number(9999));
            return final;
        }
        /// <summary>
        /// The boss scatters 400 bullets in random directions and speeds; each stops after a random
        /// time, waits, then leaves in a new random direction, followed by a 600-frame pause. A
        /// shot sound plays every 600 frames on 1, which matches the 300 + 300 frames of waiting in
        /// finalBoss.
        /// </summary>
        public static Action AwesomeTime(Color color)
        {
            Action parentChild = Action.Default();

            Bullet bullet = Bullet.Default();
            bullet.DirType = DirType.ABSOLUTE;
            bullet.Direction = new Number(270);
            bullet.SpeedType = SpeedType.ABSOLUTE;
            bullet.Speed = new Number(100);
            bullet.Color = color;

            Action stop = Action.Default();
            // The stop takes between 30 and 260 frames, so bullets freeze at different times.
            stop.ChangeSpeed(SpeedType.ABSOLUTE, new Number(0), new Number(30, 260));
            stop.Wait(new Number(300));
            // A one-frame turn to a random absolute direction before speeding up to 50.
            stop.ChangeDirection(DirType.ABSOLUTE, new Number(0, 360), new Number(1));
            stop.ChangeSpeed(SpeedType.ABSOLUTE, new Number(50), new Number(60));

            bullet.Action = stop;
            Action boss = Action.Default();
            // Direction 0 to 360 and speed 50 to 125 in the Fire call take the place of the
            // template's 270 and 100.
            boss.Fire(bullet, DirType.ABSOLUTE, new Number(0, 360), SpeedType.ABSOLUTE, 
                new Number(50, 125));
            Action fireSound = Action.Default(1);
            fireSound.Sound("shot1");
            fireSound.Wait(600);

            Action finalBoss = Action.Default();
            finalBoss.Repeat(boss, new Number(400));
            finalBoss.Wait(new Number(300));
            finalBoss.Sound("phase_expire");
            finalBoss.Wait(new Number(300));

            parentChild.AddAction(BossInit(2000, 400, .5f, .3f, 60));
            // Reads GameHandle.Game._gameDifficulty while building; the cinematic is skipped only
            // when it is 1, while the wait and the SIN background still run.
            if (GameHandle.Game._gameDifficulty != 1)
            {
                parentChild.Cinematic(GameHandle.Game.GameState.Boss);
            }
            parentChild.Wait(30);
            parentChild.BackgroundEffect(BackgroundPostProcess.SIN);
            parentChild.Repeat(fireSound, new Number(999999), 1);
            parentChild.Repeat(finalBoss, new Number(9999));
            return parentChild;
        }
        /// <summary>
        /// Same scatter as AwesomeTime, but bullets hold for 120 to 300 frames and then turn toward
        /// the aim. There is no cinematic or background effect, and no bullet colour is set.
        /// </summary>
        public static Action AwesomeTimeWithAiming()
        {
            Action parentChild = Action.Default();

            Bullet bullet = Bullet.Default();
            bullet.DirType = DirType.ABSOLUTE;
            bullet.Direction = new Number(270);
            bullet.SpeedType = SpeedType.ABSOLUTE;
            bullet.Speed = new Number(100);

            Action stop = Action.Default();
            stop.ChangeSpeed(SpeedType.ABSOLUTE, new Number(0), new Number(30, 260));
            stop.Wait(new Number(120, 300));
            stop.ChangeDirection(DirType.AIM, new Number(0), new Number(1));
            stop.ChangeSpeed(SpeedType.ABSOLUTE, new Number(80), new Number(90));

            bullet.Action = stop;
            Action boss = Action.Default();
            boss.Fire(bullet, DirType.ABSOLUTE, new Number(0, 360), SpeedType.ABSOLUTE,
                new Number(50, 125));
            Action fireSound = Action.Default(1);
            fireSound.Sound("shot1");
            // 520 frames, equal to finalBoss's 120 + 400 frames of waiting.
            fireSound.Wait(520);

            Action finalBoss = Action.Default();
            finalBoss.Repeat(boss, new Number(400));
            finalBoss.Wait(new Number(120));
            finalBoss.Sound("phase_expire");
            finalBoss.Wait(new Number(400));

            parentChild.AddAction(BossInit(1000, 400, .5f, .3f, 100));
            parentChild.Repeat(fireSound, new Number(999999), 1);
            parentChild.Repeat(finalBoss, new Number(9999));
            return parentChild;
        }
        /// <summary>
        /// Mixes the two scatters: 100 bullets that re-aim after a fixed 300-frame hold, then 400
        /// that leave in random directions after a random 120 to 300 frame hold.
        /// </summary>
        public static Action AwesomeTimeMix()
        {
            Action parentChild = Action.Default();

            Bullet bullet = Bullet.Default();
            bullet.ModelName = "greenBullet";
            bullet.DirType = DirType.ABSOLUTE;
            bullet.Direction = new Number(270);
            bullet.SpeedType = SpeedType.ABSOLUTE;
            bullet.Speed = new Number(100);

            Bullet bullet2 = Bullet.Default();
            bullet2.DirType = DirType.ABSOLUTE;
            bullet2.Direction = new Number(270);
            bullet2.SpeedType = SpeedType.ABSOLUTE;
            bullet2.Speed = new Number(100);

            Action stop = Action.Default();
            stop.ChangeSpeed(SpeedType.ABSOLUTE, new Number(0), new Number(30, 260));
            stop.Wait(new Number(300));
            // Aiming bullets turn toward the aim in one frame and reach speed 80 over 90 frames.
            stop.ChangeDirection(DirType.AIM, new Number(0), new Number(1));
            stop.ChangeSpeed(SpeedType.ABSOLUTE, new Number(80), new Number(90));

            Action stop2 = Action.Default();
            stop2.ChangeSpeed(SpeedType.ABSOLUTE, new Number(0), new Number(30, 260));
            stop2.Wait(new Number(120, 300));
            stop2.ChangeDirection(DirType.ABSOLUTE, new Number(0, 360), new Number(1));
            stop2.ChangeSpeed(SpeedType.ABSOLUTE, new Number(80), new Number(90));

            bullet.Action = stop;
            bullet2.Action = stop2;
            Action boss = Action.Default();
            boss.Fire(bullet, DirType.ABSOLUTE, new Number(0, 360), SpeedType.ABSOLUTE,
                new Number(50, 125));
            Action boss2 = Action.Default();
            boss2.Fire(bullet2, DirType.ABSOLUTE, new Number(0, 360), SpeedType.ABSOLUTE,
                new Number(50, 125));
            Action fireSound = Action.Default(1);
            fireSound.Sound("shot1");
            fireSound.Wait(520);

            Action finalBoss = Action.Default();
            // Both template loops run before the 120 + 400 frames of waiting, which matches
            // fireSound's 520.
            finalBoss.Repeat(boss, new Number(100));
            finalBoss.Repeat(boss2, new Number(400));
            finalBoss.Wait(new Number(120));
            finalBoss.Sound("phase_expire");
            finalBoss.Wait(new Number(400));

            parentChild.AddAction(BossInit(1000, 400, .5f, .3f, 100));
            parentChild.Repeat(fireSound, new Number(999999), 1);
            parentChild.Repeat(finalBoss, new Number(9999));
            return parentChild;
        }
        /// <summary>
        /// Every 30 frames fires an eye bullet in a random direction. The eye speeds up, picks a
        /// new random heading after 60 frames and drops a stationary shadow every 9 frames; each
        /// shadow, after 40 frames, fires two perpendicular bullets and vanishes.
        /// </summary>
        public static Action Round_4_Boss_Eye_Ball(Color shadowColor, Color eyeColor)
        {
            Action childChildChild = Action.Default();
            childChildChild.Wait(new Number(40));
            // Fires at -90 and +90 relative to the shadow's direction, at speed 40, in the shadow
            // colour; the shadow itself takes the eye colour.
            childChildChild.Fire(DirType.RELATIVE, new Number(-90), SpeedType.ABSOLUTE,
            new Number(40), shadowColor);
            childChildChild.Fire(DirType.RELATIVE, new Number(90), SpeedType.ABSOLUTE,
                new Number(40), shadowColor);
            childChildChild.Vanish();
            Bullet shadow = Bullet.Default();
            shadow.Speed = new Number(0);
            shadow.Action = childChildChild;
            shadow.ModelName = "greenBullet";
            shadow.Color = eyeColor;

            Action childChild = Action.Default();
            // The speed range is written as 500, 200, in that order, and the change runs over 400
            // frames.
            childChild.ChangeSpeed(SpeedType.ABSOLUTE, new Number(500, 200), new Number(400));
            childChild.Wait(new Number(60));
            // The heading changes to a random absolute direction over 80 frames.
            childChild.ChangeDirection(DirType.ABSOLUTE, new Number(0, 360), new Number(80));

            Action childChild2 = Action.Default();
            childChild2.Fire(shadow, DirType.RELATIVE, new Number(0));
            childChild2.Wait (new Number(9));

            Action child = Action.Default();
            // childChild runs once through AddAction, then the shadow drop repeats.
            child.AddAction(childChild);
            child.Repeat(childChild2, new Number(9999));

            Bullet featherEye = Bullet.Default();
            featherEye.Speed = new Number(10);
            featherEye.Action = child;
            featherEye.ModelName = "greenBullet";
            featherEye.Color = eyeColor;

            Action daBullets = Action.Default();
            daBullets.Fire(featherEye, DirType.ABSOLUTE, new Number(0, 360));
            daBullets.Wait(new Number(30));

            Action final = Action.Default();
            final.AddAction(BossInit(1000, 100, .5f, .3f, 30));
            final.Repeat(daBullets, new Number(9999));
            return final;
        }
        /// <summary>
        /// Sends out two bullets every 2 frames in SEQUENCE steps; each one stops after a random
        /// delay and then drops at absolute -90 with a random speed, while a shot sound plays every
        /// 6 frames on 1.
        /// </summary>
        public static Action Round_2_Boss_Struggling(Color color)
        {
            Action bulletChange = Action.Default();
            // A random wait of 15 to 200 frames means bullets stop at different distances.
            bulletChange.Wait(new Number(15, 200));
            bulletChange.ChangeSpeed(SpeedType.ABSOLUTE, new Number(0), new Number(40));
            bulletChange.Wait(new Number(40));
            bulletChange.ChangeDirection(DirType.ABSOLUTE, new Number(-90), new Number(60));
            bulletChange.ChangeSpeed(SpeedType.ABSOLUTE, new Number(50, 120), new Number(20));

            Bullet generalBullet = Bullet.Default();
            generalBullet.Speed = new Number(60);
            generalBullet.Action = bulletChange;
            generalBullet.Color = color;

            Action bulletFire = Action.Default();
            // Steps of 180 and then 160 to 170, so the pair alternates sides and drifts a little
            // each cycle.
            bulletFire.Fire(generalBullet, DirType.SEQUENCE, new Number(180));
            bulletFire.Fire(generalBullet, DirType.SEQUENCE, new Number(160, 170));
            bulletFire.Wait (new Number(2));

            Action soundChange = Action.Default(1);
            soundChange.Sound("shot1");
            soundChange.Wait(6);

            Action final = Action.Default();
            // Health 1700 with no invulnerability.
            final.AddAction(BossInit(1700, 0, .5f, .3f, 100));
            final.Repeat(soundChange, 999999, 1);
            final.Repeat(bulletFire, new Number(9999));
            return final;
        }
        /// <summary>
        /// Every 120 frames fires ten spray bullets at -30 and 210 degrees at five speeds. Each one
        /// after 40 frames launches a fast rocket and vanishes; the rocket keeps spraying pairs of
        /// slowing bullets every 5 to 7 frames.
        /// </summary>
        public static Action Round_4_Boss_Fast_Rocket(Color rocketColor, Color sprayColor)
        {
            Action sprayRocket = Action.Default();
            // AccelV is given -.02 and 10 for every spray bullet.
            sprayRocket.AccelV(new Number(-.02f), new Number(10));

            Bullet sprayRocketBullet = Bullet.Default();
            sprayRocketBullet.Action = sprayRocket;
            Action sprayRocketBullets = Action.Default();
            sprayRocketBullets.Fire(sprayRocketBullet, DirType.ABSOLUTE, new Number(90), 
                SpeedType.ABSOLUTE, new Number(50));
            // Each spray cycle fires one bullet at 90 and speed 50 and one at 180 to 270 and speed
            // 100.
            sprayRocketBullets.Fire(sprayRocketBullet, DirType.ABSOLUTE, new Number(180, 270), 
                SpeedType.ABSOLUTE, new Number(100));
            sprayRocketBullets.Wait(new Number(5, 7));
            Action sprayBullets = Action.Default();
            sprayBullets.Repeat(sprayRocketBullets, new Number(9999));

            Bullet finishBullet = Bullet.Default();
            finishBullet.Action = sprayBullets;
            finishBullet.Color = rocketColor;
            Action finish = Action.Default();
            finish.Wait(new Number(40));
            // The rocket leaves at absolute 364 at speed 500 and takes the spray loop with it.
            finish.Fire(finishBullet, DirType.ABSOLUTE, new Number(364), SpeedType.ABSOLUTE, new Number(500));
            finish.Vanish();

            Bullet sprayBullet = Bullet.Default();
            sprayBullet.Action = finish;
            sprayBullet.Color = sprayColor;
            Action noAction = Action.Default();
            Action childBullets = Action.Default();
            // Five speeds (100, 130, 160, 190, 210) in each of two directions, 10 spray bullets
            // per volley.
            childBullets.Fire(sprayBullet, DirType.ABSOLUTE, new Number(-30), 
                SpeedType.ABSOLUTE, new Number(100));
            childBullets.Fire(sprayBullet, DirType.ABSOLUTE, new Number(-30),
                SpeedType.ABSOLUTE, new Number(130));
            childBullets.Fire(sprayBullet, DirType.ABSOLUTE, new Number(-30),
                SpeedType.ABSOLUTE, new Number(160));
            childBullets.Fire(sprayBullet, DirType.ABSOLUTE, new Number(-30),
                SpeedType.ABSOLUTE, new Number(190));
            childBullets.Fire(sprayBullet, DirType.ABSOLUTE, new Number(-30),
                SpeedType.ABSOLUTE, new Number(210));

            childBullets.Fire(sprayBullet, DirType.ABSOLUTE, new Number(210), SpeedType.ABSOLUTE, new Number(100));
            childBullets.Fire(sprayBullet, DirType.ABSOLUTE, new Number(210), SpeedType.ABSOLUTE, new Number(130));
            childBullets.Fire(sprayBullet, DirType.ABSOLUTE, new Number(210), SpeedType.ABSOLUTE, new Number(160));
            childBullets.Fire(sprayBullet, DirType.ABSOLUTE, new Number(210), SpeedType.ABSOLUTE, new Number(190));
            childBullets.Fire(sprayBullet, DirType.ABSOLUTE, new Number(210), SpeedType.ABSOLUTE, new Number(210));
            childBullets.AddAction(noAction);
            childBullets.Wait(new Number(120));

            Action final = Action.Default();
            final.AddAction(BossInit(1000, 20, .5f, .3f, 30));
            final.Wait (new Number(50));
            // Up to 999 volleys, after BossInit and a 50-frame wait.
            final.Repeat(childBullets, new Number(999));
            return final;
        }
        /// <summary>
        /// Every 200 frames fires two sprout bullets angled 40 degrees either side of the aim. Each
        /// sprout fires a seed bullet every 10 frames with a SEQUENCE step of 25, at speed 40.
        /// </summary>
        public static Action Boss_Last_Roud_Wave(Color seedColor, Color sproutColor)
        {
            Bullet sproutBullet = Bullet.Default();
            Action seedBullet = Action.Default();
            seedBullet.Wait(new Number(10));
            // Each sprout's SEQUENCE step of 25 makes its seeds spiral as it travels.
            seedBullet.Fire(DirType.SEQUENCE, new Number(25), SpeedType.ABSOLUTE, new Number(40), "greenBullet", seedColor);
            Action repeat = Action.Default();
            repeat.Repeat(seedBullet, new Number(9999));
            sproutBullet.Action = repeat;
            sproutBullet.Color = sproutColor;

            Action parent = Action.Default();
            parent.Sound("shot1");
            // The +40 shot sets absolute speed 30; the -40 shot passes no speed.
            parent.Fire(sproutBullet, DirType.AIM, new Number(40), SpeedType.ABSOLUTE, new Number(30), "yellowBullet");
            parent.Fire(sproutBullet, DirType.AIM, new Number(-40), "yellowBullet");
            parent.Wait(new Number(200));

            Action final = Action.Default();
            final.AddAction(BossInit(1000, 0, .5f, .3f, 70));
            final.Repeat(parent, new Number(9999));
            return final;
        }
        /// <summary>
        /// Same firework structure as EntityTest, built from Bullet templates and coloured by the
        /// arguments. Each rocket spawns 7 second-stage rockets and each of those 13 small bullets,
        /// 91 per rocket; the boss fires 10 rockets per patrol cycle.
        /// </summary>
        public static Action BillsBulletPatternNo1(Color fireworkColor, Color explosionColor)
        {
            Bullet rocket = Bullet.Default();
            rocket.ModelName = "greenBullet";
            rocket.Color = Color.CornflowerBlue;
            rocket.Speed = new Number(150);
            // Color is set twice on this template, and fireworkColor, written last, is the value
            // it keeps.
            rocket.Color = fireworkColor;

            Bullet rocket2 = Bullet.Default();
            rocket2.ModelName = "greenBullet";
            rocket2.Color = Color.CornflowerBlue;
            rocket2.Speed = new Number(150);
            rocket2.Color = fireworkColor;

            Bullet smallWhiteRocket = Bullet.Default();
            smallWhiteRocket.Speed = new Number(50);
            smallWhiteRocket.Color = explosionColor;

            Action fireWhiteRockets = Action.Default();
            fireWhiteRockets.Fire(smallWhiteRocket, DirType.SEQUENCE, new Number(30));

            Action loopRockets = Action.Default();
            loopRockets.Wait(new Number(20));
            loopRockets.Fire(smallWhiteRocket, DirType.RELATIVE, new Number(-90));
            // One relative shot at -90 and 12 SEQUENCE steps of 30 make 13 small bullets.
            loopRockets.Repeat(fireWhiteRockets, new Number(12));
            loopRockets.Vanish();
            rocket2.AddAction(loopRockets);

            Action moveRocket = Action.Default();
            moveRocket.Fire(rocket2, DirType.SEQUENCE, new Number(-30));
            Action explodeRocket = Action.Default();
            explodeRocket.Wait(new Number(60));
            explodeRocket.Fire(rocket2, DirType.RELATIVE, new Number(-90));
            // One relative shot and 6 steps of -30 make 7 second-stage rockets.
            explodeRocket.Repeat(moveRocket, new Number(6));
            explodeRocket.Sound("shot1");
            explodeRocket.Vanish();
            rocket.AddAction(explodeRocket);

            Action moveBoss = Action.Default();
            Number frame = new Number(200);
            moveBoss.MoveTo(new Number(.1f, .15f), new Number(.15f, .2f), Num(.4), frame);
            moveBoss.Wait(frame);
            moveBoss.Fire(rocket, DirType.ABSOLUTE, new Number(-30));
            moveBoss.Fire(rocket, DirType.ABSOLUTE, new Number(-60));
            moveBoss.Sound("shot1");
            moveBoss.MoveTo(new Number(.45f, .55f), new Number(.15f, .2f), Num(.4), frame);
            moveBoss.Wait(frame);
            moveBoss.Fire(rocket, DirType.ABSOLUTE, new Number(-30));
            moveBoss.Fire(rocket, DirType.ABSOLUTE, new Number(-90));
            moveBoss.Fire(rocket, DirType.ABSOLUTE, new Number(-150));
            moveBoss.Sound("shot1");
            moveBoss.MoveTo(new Number(.85f, .9f), new Number(.15f, .2f), Num(.4), frame);
            moveBoss.Wait(frame);
            moveBoss.Fire(rocket, DirType.ABSOLUTE, new Number(210));
            moveBoss.Fire(rocket, DirType.ABSOLUTE, new Number(240));
            moveBoss.Sound("shot1");
            moveBoss.MoveTo(new Number(.45f, .55f), new Number(.15f, .2f), Num(.4), frame);
            moveBoss.Wait(frame);
            moveBoss.Fire(rocket, DirType.ABSOLUTE, new Number(-30));
            moveBoss.Fire(rocket, DirType.ABSOLUTE, new Number(-90));
            moveBoss.Fire(rocket, DirType.ABSOLUTE, new Number(-150));
            moveBoss.Sound("shot1");

            Action final = Action.Default();
            // Health 1500 and 240 invulnerability frames, with an entry over 18 frames.
            final.AddAction(BossInit(1500, 240, .5f, .3f, 18));
            final.Repeat(moveBoss, new Number(9999));
            return final;
        }
        /// <summary>
        /// Sets health and moves to spawn without BossInit, then patrols on 1 while looping a
        /// burst: 4 half fireworks of 6 bullets 20 frames apart, a 60-frame pause, 2 full fireworks
        /// of 13 bullets 35 frames apart, and another 60-frame pause.
        /// </summary>
        public static Action EasyTouhou1(Color halfFireworkColor, Color fullFireworkColor)
        {
            Action boss = Action.Default();
            boss.BossHealth(new Number(1000));

            Action moveToSpawn = Action.Default(0);
            moveToSpawn.MoveTo(new Number(.5f), new Number(.2f), new Number(.000001f),
                new Number(30));
            moveToSpawn.Wait(new Number(30));

            // delay is a two-value Number used for every patrol wait.
            Number delay = new Number(200f, 150);
            Action move = Action.Default(1);
            move.Wait(delay);
            move.MoveTo(new Number(.2f, .4f), new Number(.1f, .3f), Num(.4), new Number(100));
            move.Wait(delay);
            move.MoveTo(new Number(.4f, .6f), new Number(.1f, .3f), Num(.4), new Number(100));
            move.Wait(delay);
            move.MoveTo(new Number(.6f, .9f), new Number(.1f, .3f), Num(.4), new Number(100));
            move.Wait(delay);
            move.MoveTo(new Number(.4f, .7f), new Number(.2f, .3f), Num(.4), new Number(100));

            // Firework(220, 20, 5, ...) gives 6 shots; Sound and Wait are appended to the Action
            // Firework returns.
            Action halfFirework = Firework(220, 20, 5, 60, "yellowBullet", halfFireworkColor);
            halfFirework.Sound("shot1");
            halfFirework.Wait(new Number(20));
            Action burstTwoBullets = Action.Default();
            burstTwoBullets.Repeat(halfFirework, new Number(4));
            // Firework(0, 30, 12, ...) gives 13 shots, and 12 × 30 = 360 degrees of steps.
            Action fullFirework = Firework(0, 30, 12, 40, "greenBullet", fullFireworkColor);
            fullFirework.Sound("shot1");
            fullFirework.Wait(new Number(35));
            Action explode = Action.Default();
            explode.Repeat(fullFirework, new Number(2));

            Action bossFeast = Action.Default();
            bossFeast.AddAction(burstTwoBullets);
            bossFeast.Wait(new Number(60));
            bossFeast.AddAction(explode);
            bossFeast.Wait(new Number(60));

            Action final = Action.Default();
            final.Wait(60);
            final.AddAction(boss);
            final.AddAction(moveToSpawn);
            final.Repeat(move, new Number(9999), 1);

            final.Repeat(bossFeast, new Number(9999));
            return final;
        }
        /// <summary>
        /// Fires two fans of stepped shots from the boss in a loop with sound on 2. It also sends
        /// out two invisible blockers that move to the top corners, run side to side and drop
        /// drifting rockets.
        /// </summary>
        public static Action BillsBulletPatternNo2(Color fireworkColor, Color childColor)
        {
            Action rocketDrift = Action.Default();
            rocketDrift.Wait(20);
            // Rockets wait 20 frames and then drift by a random -20 to 20 relative turn over 30
            // frames.
            rocketDrift.ChangeDirection(DirType.RELATIVE, new Number(-20, 20), new Number(30));
            Bullet rocket = Bullet.Default();
            rocket.AddAction(rocketDrift);
            rocket.Color = childColor;

            Action rocketParent = Action.Default(2);
            rocketParent.Sound("shot1");
            rocketParent.Wait(50);

            Action rocketAngle1 = Action.Default(1);
            rocketAngle1.Fire(DirType.SEQUENCE, new Number(15), SpeedType.ABSOLUTE, new Number(70),
                "greenBullet", fireworkColor);

            Action rocketAngle2 = Action.Default(1);
            rocketAngle2.Fire(DirType.SEQUENCE, new Number(4), SpeedType.ABSOLUTE, new Number(70),
                "greenBullet", fireworkColor);
            // rocketAngle2 begins with a SEQUENCE 4 shot and 23 repeats of a SEQUENCE 15 shot on
            // 1, then waits 30.
            rocketAngle2.Repeat(rocketAngle1, new Number(23), 1);
            rocketAngle2.Wait(30);

            Action rocketAngle3 = Action.Default(1);
            rocketAngle3.Fire(DirType.SEQUENCE, new Number(15), SpeedType.ABSOLUTE, new Number(70),
                "greenBullet", fireworkColor);

            // These steps go on rocketAngle2, not rocketAngle3, so rocketAngle2 gains a second
            // fan: SEQUENCE 8 followed by 23 repeats of rocketAngle3, which gives 48 shots in all.
            rocketAngle2.Fire(DirType.SEQUENCE, new Number(8), SpeedType.ABSOLUTE, new Number(70),
                "greenBullet", fireworkColor);
            rocketAngle2.Repeat(rocketAngle3, new Number(23), 1);
            Action fireFireworks = Action.Default(1);
            fireFireworks.AddAction(rocketAngle2);
            fireFireworks.Wait(new Number(30));

            Bullet blocker1a = Bullet.Default();
            blocker1a.Deleteable = false;
            blocker1a.Collideable = false;
            blocker1a.DirType = DirType.ABSOLUTE;

            // Alternates an absolute heading of -90 and 90 every 47 frames, on 1.
            Action moveBlockierLeft = Action.Default(1);
            moveBlockierLeft.ChangeDirection(DirType.ABSOLUTE, new Number(-90), new Number(1));
            moveBlockierLeft.Wait(47);
            moveBlockierLeft.ChangeDirection(DirType.ABSOLUTE, new Number(90), new Number(1));
            moveBlockierLeft.Wait(47);

            Action fireBlocker1 = Action.Default();
            fireBlocker1.Fire(rocket, DirType.ABSOLUTE, new Number(0), SpeedType.ABSOLUTE, new Number(50));
            fireBlocker1.Wait(new Number(5, 20));

            Action daMove1 = Action.Default();
            daMove1.Visible(false);
            // Moves the hidden blocker to (0, 0) in one frame and then sets speed 500, so the
            // heading changes push it back and forth.
            daMove1.MoveTo(0, 0, 0, 1);
            daMove1.Wait(1);
            daMove1.ChangeSpeed(SpeedType.ABSOLUTE, new Number(500), new Number(1));
            daMove1.Repeat(moveBlockierLeft, new Number(9999), 1);
            daMove1.Repeat(fireBlocker1, new Number(9999));

            blocker1a.AddAction(daMove1);

            Bullet blocker1b = Bullet.Default();
            blocker1b.Deleteable = false;
            blocker1b.Collideable = false;
            blocker1b.DirType = DirType.ABSOLUTE;

            Action moveBlocker1 = Action.Default(1);
            moveBlocker1.ChangeDirection(DirType.ABSOLUTE, new Number(-90), new Number(1));
            moveBlocker1.Wait(47);
            moveBlocker1.ChangeDirection(DirType.ABSOLUTE, new Number(90), new Number(1));
            moveBlocker1.Wait(47);

            Action fireBlocker2 = Action.Default();
            fireBlocker2.Fire(rocket, DirType.ABSOLUTE, new Number(180), SpeedType.ABSOLUTE, new Number(50));
            fireBlocker2.Wait(new Number(5, 20));

            Action daMove2 = Action.Default();
            daMove2.Visible(false);
            // The second blocker starts at (1, 0) and drops rockets at 180 instead of 0.
            daMove2.MoveTo(1, 0, 0, 1);
            daMove2.Wait(1);
            daMove2.ChangeSpeed(SpeedType.ABSOLUTE, new Number(500), new Number(1));
            daMove2.Repeat(moveBlocker1, new Number(9999), 1);
            daMove2.Repeat(fireBlocker2, new Number(9999));
            blocker1b.AddAction(daMove2);

            Action final = Action.Default();
            final.BossHealth(new Number(1500));
            final.MoveTo(new Number(.5f), new Number(.3f), new Number(.1f), new Number(20));
            final.Wait(20);
            // The sound loop runs on 2 and the fan loop on 1; the blockers are fired after the
            // 80-frame wait that follows.
            final.Repeat(rocketParent, new Number(9999), 2);
            final.Repeat(fireFireworks, new Number(9999), 1);
            final.Wait(80);
            final.Fire(blocker1a);
            final.Fire(blocker1b);
            return final;
        }
        /// <summary>
        /// Two hidden emitters sweep above the top edge, dropping yellow path bullets every 3
        /// frames. After a 500-frame wait the boss sends out eight LineShot emitters that move up
        /// the left and right edges over 2000 frames, firing stripes across, then eight more that
        /// sweep down.
        /// </summary>
        public static Action WindingRoadWithPotholes(Color path, Color stripe1, Color stripe2)
        {
            // quickMoveFrames sets each sweep leg and the sound rhythm; stayAliveFrames sets the
            // LineShot legs, the post-intro wait and the wait between the two sets of stripes.
            float quickMoveFrames = 300, stayAliveFrames = 2000;
            Bullet goBetween = Bullet.Default();
            goBetween.Deleteable = false;
            goBetween.Collideable = false;
            goBetween.DirType = DirType.ABSOLUTE;

            Bullet shot = Bullet.Default();
            shot.ModelName = "yellowBullet";
            shot.Color = path;

            Action moveGoing = Action.Default(1);
            // Sweeps between x .2 and 1.1 at y -.1; the second emitter covers -.1 to .8. Each
            // range is 0.9 wide, and the two are offset by 0.3.
            moveGoing.MoveTo(.2, -.1, .2, quickMoveFrames);
            moveGoing.Wait(quickMoveFrames);
            moveGoing.MoveTo(1.1, -.1, .2, quickMoveFrames);
            moveGoing.Wait(quickMoveFrames);
            Action findNewSpot = Action.Default();
            // Path bullets are dropped at absolute -90, speed 40.
            findNewSpot.Fire(shot, DirType.ABSOLUTE, new Number(-90), SpeedType.ABSOLUTE, new Number(40));
            findNewSpot.Wait(3);
            Action daMovie = Action.Default();
            daMovie.Visible(false);
            // Snaps to the far end of the range in one frame, so the sweep starts from there.
            daMovie.MoveTo(1.1, -.1, .2, 1);
            daMovie.Wait(1);
            daMovie.Repeat(moveGoing, new Number(9999), 1);
            daMovie.Repeat(findNewSpot, new Number(9999));

            goBetween.AddAction(daMovie);

            Bullet goBetween2 = Bullet.Default();
            goBetween2.Deleteable = false;
            goBetween2.Collideable = false;
            goBetween2.DirType = DirType.ABSOLUTE;

            Bullet shot2 = Bullet.Default();
            shot2.ModelName = "yellowBullet";
            shot2.Color = path;

            Action findNewSpot2 = Action.Default();
            findNewSpot2.Fire(shot2, DirType.ABSOLUTE, new Number(-90), SpeedType.ABSOLUTE, new Number(40));
            findNewSpot2.Wait(3);
            Action moveGoing2 = Action.Default(1);
            moveGoing2.MoveTo(-.1, -.1, .2, quickMoveFrames);
            moveGoing2.Wait(quickMoveFrames);
            moveGoing2.MoveTo(.8, -.1, .2, quickMoveFrames);
            moveGoing2.Wait(quickMoveFrames);
            Action daMovie2 = Action.Default();
            daMovie2.Visible(false);
            daMovie2.MoveTo(.8, -.1, .2, 1);
            daMovie2.Wait(1);
            daMovie2.Repeat(moveGoing2, new Number(9999), 1);
            daMovie2.Repeat(findNewSpot2, new Number(9999));

            goBetween2.AddAction(daMovie2);

            Action postIntro = Action.Default(1);
            // Plays the phase sound and then waits stayAliveFrames, on 1.
            postIntro.Sound("phase_expire");

            postIntro.Wait(stayAliveFrames);
            Action allStripes = Action.Default(2);
            allStripes.Sound("shot1");
            allStripes.Wait(quickMoveFrames);

            Action final = Action.Default();
            // quickMoveFrames + 100 = 400 frames of invulnerability on a 3000-health boss.
            final.AddAction(BossInit(3000, quickMoveFrames + 100, .5f, .2f, 10));
            // Reads the boss entity from GameHandle.Game.GameState while building.
            final.Cinematic(GameHandle.Game.GameState.Boss);
            final.Wait(30);
            final.BackgroundEffect(BackgroundPostProcess.BLOCKY);
            final.Fire(goBetween);
            final.Fire(goBetween2);
            final.Repeat(allStripes, 9999, 2);
            final.Wait(500);
            final.Repeat(postIntro, 9999, 1);
            // The first set starts at y 1.0 to 1.7 in 0.1 steps, with targets .2 to .9,
            // alternating the x = 0 edge (firing at 0) and the x = 1 edge (firing at 180). Speed
            // is 400, with 10 to 20 frames between shots.
            final.Fire(LineShot(0, 1, 0, .2f, stayAliveFrames, new Number(0), 
                new Number(400), new Number(10,20), "greenBullet", stripe1));
            final.Fire(LineShot(1, 1.1f, 1, .3f, stayAliveFrames, new Number(180), new Number(400),
                new Number(10, 20), "greenBullet", stripe2));
            final.Fire(LineShot(0, 1.2f, 0, .4f, stayAliveFrames, new Number(0), new Number(400),
                new Number(10, 20), "greenBullet", stripe1));
            final.Fire(LineShot(1, 1.3f, 1, .5f, stayAliveFrames, new Number(180), new Number(400),
                new Number(10, 20), "greenBullet", stripe2));
            final.Fire(LineShot(0, 1.4f, 0, .6f, stayAliveFrames, new Number(0), new Number(400),
                new Number(10, 20), "greenBullet", stripe1));
            final.Fire(LineShot(1, 1.5f, 1, .7f, stayAliveFrames, new Number(180), new Number(400),
                new Number(10, 20), "greenBullet", stripe2));
            final.Fire(LineShot(0, 1.6f, 0, .8f, stayAliveFrames, new Number(0), new Number(400),
                new Number(10, 20), "greenBullet", stripe1));
            final.Fire(LineShot(1, 1.7f, 1, .9f, stayAliveFrames, new Number(180), new Number(400),
                new Number(10, 20), "greenBullet", stripe2));
            // Waits one full LineShot leg, 2000 frames, before the second set.
            final.Wait(stayAliveFrames);
            // The second set starts at y 0 down to -0.7, with targets .8 down to .1, and
            // alternates edges starting at x = 1.
            final.Fire(LineShot(1, 0, 1, .8f, stayAliveFrames, new Number(180), new Number(400),
                new Number(10, 20), "greenBullet", stripe2));
            final.Fire(LineShot(0, -.1f, 0, .7f, stayAliveFrames, new Number(0), new Number(400),
                new Number(10, 20), "greenBullet", stripe1));
            final.Fire(LineShot(1, -.2f, 1, .6f, stayAliveFrames, new Number(180), new Number(400),
                new Number(10, 20), "greenBullet", stripe2));
            final.Fire(LineShot(0, -.3f, 0, .5f, stayAliveFrames, new Number(0), new Number(400),
                new Number(10, 20), "greenBullet", stripe1));
            final.Fire(LineShot(1, -.4f, 1, .4f, stayAliveFrames, new Number(180), new Number(400),
                new Number(10, 20), "greenBullet", stripe2));
            final.Fire(LineShot(0, -.5f, 0, .3f, stayAliveFrames, new Number(0), new Number(400),
                new Number(10, 20), "greenBullet", stripe1));
            final.Fire(LineShot(1, -.6f, 1, .2f, stayAliveFrames, new Number(180), new Number(400),
                new Number(10, 20), "greenBullet", stripe2));
            final.Fire(LineShot(0, -.7f, 0, .1f, stayAliveFrames, new Number(0), new Number(400),
                new Number(10, 20), "greenBullet", stripe1));
            return final;
        }
    }
}
