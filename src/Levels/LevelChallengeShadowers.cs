/*
 * Runs a timed survival challenge that never finishes through isLevelFinished and that scores
 * points while any contestant's ship is near the world origin. StartLevel sets up seven spawner
 * zones, a ring of seven half-eye enemies and a translucent disk that marks the scoring zone. Many
 * spawners start with a maxSpawn of 0 or are switched off. Each frame, Update adds score, moves
 * the half-eye ring in and out between two radii, and every 15 seconds moves to the next of six
 * difficulty phases, each raising spawn limits or rates. Draw renders the half-eyes and then the
 * disk with a static BasicEffect, which Update creates on the first frame of any instance.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Peldaro.Gameplay;
using Peldaro.Tools;
using Peldaro.Ennemies;
using Peldaro.Procedural_Graphics;

namespace Peldaro.Levels
{
    public class LevelChallengeShadowers : LevelBase
    {
        /// <summary>
        /// The phases advance in order from Phase1 to Phase6. Phase6 has no timed exit, so the
        /// challenge stays there until it ends some other way.
        /// </summary>
        private enum DifficultyLevel
        {
            DifficultyPhase1,
            DifficultyPhase2,
            DifficultyPhase3,
            DifficultyPhase4,
            DifficultyPhase5,
            DifficultyPhase6
        }

        /// <summary>
        /// The base rate of score per second spent in the bonus zone, before the bonus multiplier
        /// is applied.
        /// </summary>
        const float pointsPerSeconds = 20.0f;

        /// <summary>
        /// The bonus zone and the explosion spawners are kept as fields because Update changes
        /// their limits and timings when a phase changes.
        /// </summary>
        private SpawnerZone rynthExplosion;
        private SpawnerZone bonusZone;
        
        private SpawnerZone spawnWanderes;
        private SpawnerZone spawnWandererAtEdge;

        private SpawnerZone spawnExposionsSmallAroundShip;
        private SpawnerZone spawnExplosionsSmallRandom;
        private SpawnerZone spawnExplosionsMediumRandom;
        
        public List<TheHalfEye> allHalfEye = new List<TheHalfEye>();
        
        /// <summary>
        /// The half-eye ring moves 0.02 units per frame, along each eye's direction from Center. It
        /// reverses once an eye is farther than 20 units or nearer than 10 units.
        /// </summary>
        float circleSpeed = 0.02f;
        float circleMinDist = 10.0f;
        float circleMaxDist = 20.0f;
        private enum StateCircleGrow
        {
            Growing,
            Shrinking
        }
        /// <summary>
        /// Update checks this value to choose the direction the ring moves, and flips it at either
        /// distance limit.
        /// </summary>
        StateCircleGrow myStateCircleGrow;

        public Disk myDiskGraphics;

        /// <summary>
        /// Static, so every instance of this level shares it. It is created once through
        /// initEffect, guarded by isInit.
        /// </summary>
        public static BasicEffect basicShelterEffect;
        /// <summary>
        /// Static and never reset here, so a second instance of this level skips initEffect and
        /// reuses the existing effect.
        /// </summary>
        static bool isInit = false;

        /// <summary>
        /// White at an alpha of 50 out of 255. Draw turns it into a colour vector for the disk's
        /// material.
        /// </summary>
        Color colorBonusZone = new Color(Color.White, (byte)50);
        /// <summary>
        /// The bonus zone's radius. The same value sets the bonus spawner's distance, the half-eye
        /// ring's starting radius, the disk's scale and the score test in Update.
        /// </summary>
        private float SizeZoneBonus = 12.5f;
        DifficultyLevel difficultyCurrent;
        /// <summary>
        /// Time spent in the current phase, reset to zero at each phase change. Each phase lasts 15
        /// seconds.
        /// </summary>
        TimeSpan timeCurrentPhase;
        TimeSpan timePhase1;
        TimeSpan timePhase2;
        TimeSpan timePhase3;
        TimeSpan timePhase4;
        TimeSpan timePhase5;

        public LevelChallengeShadowers(Peldaro in_game)
            : base(in_game)
        {
            StartLevel();
            ChallengeType = ScoreSheet.ChallengeType.ChallengeShadower;
        }

        public override void StartLevel()
        {
            base.StartLevel();
            // nbBonusTaken starts at 1, so scoring starts at 1.06 times the base rate rather than
            // 1.
            nbBonusTaken = 1;
            nbPoints = 0;
            pointsBonusExpo = 1.06f;
            timeCurrentPhase = TimeSpan.Zero;
            difficultyCurrent = DifficultyLevel.DifficultyPhase1;
            timePhase1 = TimeSpan.FromSeconds(15);
            timePhase2 = TimeSpan.FromSeconds(15);
            timePhase3 = TimeSpan.FromSeconds(15);
            timePhase4 = TimeSpan.FromSeconds(15);
            timePhase5 = TimeSpan.FromSeconds(15);

            BuildHDLevel();

            // The wanderer spawners use the level rectangle shrunk by 0.5 on each side. The width
            // and height therefore each lose 1 unit.
            float gridOffset = 0.5f;
            Vector3 bottomLeft = BottomLeftcorner + new Vector3(gridOffset, gridOffset, 0.0f);
            Vector2 gridSize = Size - new Vector2(2.0f* gridOffset, 2.0f *gridOffset);

            // Uses the safe rectangle, spawns at most one at a time and waits 5 seconds between
            // spawns.
            rynthExplosion = new SpawnerZone(myGame, this, BottomLeftCornerSafe, SizeSafe, SpawnerZone.SpawnType.RynthColorExplosion, 0.0f);
            rynthExplosion.TimeBetweenSpawns = TimeSpan.FromSeconds(5);
            rynthExplosion.maxSpawn = 1;
            allSpawnZone.Add(rynthExplosion);

            // Spawns shadow bonuses at SizeZoneBonus from the centre, up to five at once and one
            // per second. Phase 4 raises the limit to 8.
            bonusZone = new SpawnerZone(myGame, this, BottomLeftcorner, Size, SpawnerZone.SpawnType.ShadowBonusAroundCenter, 0.0f);
            bonusZone.maxSpawn = 5;
            bonusZone.distFromCenter = SizeZoneBonus;
            bonusZone.TimeBetweenSpawns = TimeSpan.FromSeconds(1);
            allSpawnZone.Add(bonusZone);

            spawnWanderes = new SpawnerZone(myGame, this, bottomLeft, gridSize, SpawnerZone.SpawnType.SpawnWanderers, 0.0f);
            spawnWanderes.TimeBetweenSpawns = TimeSpan.FromSeconds(0.5f);
            spawnWanderes.maxSpawn = 3;
            allSpawnZone.Add(spawnWanderes);

            spawnWandererAtEdge = new SpawnerZone(myGame, this, bottomLeft, gridSize, SpawnerZone.SpawnType.SpawnWanderersAtEdge, 0.0f);
            spawnWandererAtEdge.TimeBetweenSpawns = TimeSpan.FromSeconds(8.5f);
            // Stays inactive until the change to Phase 3 turns it on.
            spawnWandererAtEdge.IsActive = false;
            allSpawnZone.Add(spawnWandererAtEdge);

            // The three explosion spawners below all start with a maxSpawn of 0. Later phases set
            // their limits above zero, and Phase 4 sets this one back to 0.
            spawnExposionsSmallAroundShip = new SpawnerZone(myGame, this, BottomLeftCornerSafe, SizeSafe, SpawnerZone.SpawnType.SpawnExplosionLevel4, 0.0f);
            spawnExposionsSmallAroundShip.TimeBetweenSpawns = TimeSpan.FromSeconds(1);
            spawnExposionsSmallAroundShip.maxSpawn = 0;
            allSpawnZone.Add(spawnExposionsSmallAroundShip);
            
            spawnExplosionsSmallRandom = new SpawnerZone(myGame, this, BottomLeftCornerSafe, SizeSafe, SpawnerZone.SpawnType.SpawnExplosionSmallRandom, 0.0f);
            spawnExplosionsSmallRandom.TimeBetweenSpawns = TimeSpan.FromSeconds(0.8f);
            spawnExplosionsSmallRandom.maxSpawn = 0;
            allSpawnZone.Add(spawnExplosionsSmallRandom);

            spawnExplosionsMediumRandom = new SpawnerZone(myGame, this, BottomLeftCornerSafe, SizeSafe, SpawnerZone.SpawnType.SpawnExplosionMediumAroundCenter, 0.0f);
            spawnExplosionsMediumRandom.TimeBetweenSpawns = TimeSpan.FromSeconds(2.5f);
            spawnExplosionsMediumRandom.maxSpawn = 0;
            // Medium explosions are placed at 1.32 times the bonus radius, which is 16.5 units.
            spawnExplosionsMediumRandom.distFromCenter = SizeZoneBonus*1.32f;
            allSpawnZone.Add(spawnExplosionsMediumRandom);

            myStateCircleGrow = StateCircleGrow.Growing;
            float damageHP = 0.04f;
            // Passed to each TheHalfEye as its angular speed, 0.006.
            float angularSpeed = 0.012f / 2.0f; 
            int nbeyes = 7;
            // Seven eyes spread evenly: a step of 2π/7, about 0.898 radians, starting at π/2. With
            // a radius of 12.5 around (-0.5, -0.5), the first eye sits at (-0.5, 12, 0).
            float step = 2.0f * (float)Math.PI / ((float)nbeyes);
            float angle = (float)Math.PI / 2.0f;
            float Radius = SizeZoneBonus;
            Vector3 center = new Vector3(-0.5f, -0.5f, 0.0f);
            for (int i = 0; i < nbeyes; i++)
            {
                Vector3 position = new Vector3(Radius * (float)Math.Cos(angle), Radius * (float)Math.Sin(angle), 0.0f);
                // Each eye is placed on the ring around (-0.5, -0.5, 0). Its Angle and its
                // rotation about Z both use its place on the ring.
                TheHalfEye tmp = new TheHalfEye(myGame, center + position, new Vector2(1.0f, 1.0f), 0.0f, angularSpeed, 15.0f, 5.0f);
                tmp.Angle = angle;
                tmp.SetRotation(-(float)Math.PI / 2.0f, 0.0f, angle);
                // Each eye applies 0.04 of damage per tick to shadows.
                tmp.DamagePerTickToShadows = damageHP / 1.0f;
                allHalfEye.Add(tmp);
                angle += step;
            }
            // The disk is loaded on the graphics device, placed at the origin and scaled by
            // SizeZoneBonus, so its scale matches the radius of the score test in Update.
            myDiskGraphics = new Disk(0.0f, 1.0f, Color.White, 40, 0.0f);
            myDiskGraphics.Load(myGame.graphics.GraphicsDevice);
            myDiskGraphics.SetPosition(Vector3.Zero);
            myDiskGraphics.SetSize(Vector3.One * SizeZoneBonus);

            if (textureInstructions == null)
            {
                textureInstructions = myGame.Content.Load<Texture2D>("Images/InstructionChallengeShadowe");
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // The texture, the half-eyes and the disk are released only on an explicit dispose,
            // after base.Dispose has run.
            if (disposing)
            {
                if (textureInstructions != null)
                {
                    textureInstructions = null;
                }

                foreach (TheHalfEye ennemy in allHalfEye)
                {
                    ennemy.Dispose();
                }
                allHalfEye.Clear();

                if (myDiskGraphics != null)
                {
                    myDiskGraphics.Dispose();
                }
            }
        }

        /// <summary>
        /// Disposes the half-eyes and the disk before base.DisposeForRestart, and leaves the
        /// instruction texture alone.
        /// </summary>
        public override void DisposeForRestart()
        {
            foreach (TheHalfEye ennemy in allHalfEye)
            {
                ennemy.Dispose();
            }
            allHalfEye.Clear();

            if (myDiskGraphics != null)
            {
                myDiskGraphics.Dispose();
            }

            base.DisposeForRestart();
        }

        public override void Update(GameTime elapsedTime)
        {
            // The shared effect needs the graphics device, so it is built on the first Update
            // rather than in the constructor.
            if (!isInit)
            {
                isInit = true;
                initEffect(myGame.graphics);
            }

            // base.Update runs before the state check, so the level's own logic sees the state
            // that base.Update leaves.
            base.Update(elapsedTime);

            if (myState == LevelState.LevelRunning)
            {
                bool bAnyShipInBonusZone = false;
                {
                    foreach (Contestant contestant in myGame.myWorld)
                    {
                        // Measures each ship's distance from the world origin, not from Center.
                        // One ship within 12.5 units is enough to score.
                        if (contestant.mySpaceShip.GetCenter().Length() < SizeZoneBonus)
                        {
                            bAnyShipInBonusZone = true;
                        }
                    }
                }

                if (bAnyShipInBonusZone)
                {
                    // The score added is seconds × 20 × 1.06^nbBonusTaken. For example, 0.5 s with
                    // nbBonusTaken at 1 gives 0.5 × 20 × 1.06 = 10.6 points.
                    AddScoreFromTime((float)elapsedTime.ElapsedRealTime.TotalSeconds * pointsPerSeconds * (float)Math.Pow(pointsBonusExpo,nbBonusTaken));
                }

                // Uses real elapsed time, the same clock as the scoring above.
                timeCurrentPhase += elapsedTime.ElapsedRealTime;

                foreach (TheHalfEye ennemy in allHalfEye)
                {
                    ennemy.Update(elapsedTime);
                }
                // The direction is chosen once per frame, before the loop. If one eye crosses a
                // limit partway through, the rest of the eyes still move the old way this frame,
                // and the whole ring reverses on the next frame.
                if (myStateCircleGrow == StateCircleGrow.Growing)
                {
                    foreach (TheHalfEye ennemy in allHalfEye)
                    {
                        Vector3 distanceToCenter = ennemy.GetPosition() - Center;
                        // The distance is tested before the move, so an eye can end up to 0.02
                        // units past a limit before the ring reverses.
                        if (distanceToCenter.Length() > circleMaxDist)
                        {
                            myStateCircleGrow = StateCircleGrow.Shrinking;
                        }

                        distanceToCenter.Normalize();
                        ennemy.SetPosition(ennemy.GetPosition() + distanceToCenter * circleSpeed);
                    }
                }
                else if (myStateCircleGrow == StateCircleGrow.Shrinking)
                {
                    foreach (TheHalfEye ennemy in allHalfEye)
                    {
                        // The vector is negated so that it points from the eye toward Center,
                        // which moves the eye inward.
                        Vector3 distanceToCenter = -(ennemy.GetPosition() - Center);
                        if (distanceToCenter.Length() < circleMinDist)
                        {
                            myStateCircleGrow = StateCircleGrow.Growing;
                        }

                        distanceToCenter.Normalize();
                        ennemy.SetPosition(ennemy.GetPosition() + distanceToCenter * circleSpeed);
                    }
                }

                // DIFFICULTY LEVELS
                if (difficultyCurrent == DifficultyLevel.DifficultyPhase1)
                {
                    // CompareTo above zero means more than 15 seconds have passed. Any extra time
                    // past the boundary is dropped when the timer resets.
                    if (timeCurrentPhase.CompareTo(timePhase1) > 0)
                    {
                        difficultyCurrent = DifficultyLevel.DifficultyPhase2;
                        timeCurrentPhase = TimeSpan.Zero;

                        // Phase 2 allows up to 9 wanderers and turns on small explosions around
                        // the ship, with up to 2 at a time.
                        spawnWanderes.maxSpawn = 9;
                        spawnExposionsSmallAroundShip.maxSpawn = 2;
                    }
                }
                else if (difficultyCurrent == DifficultyLevel.DifficultyPhase2)
                {
                    if (timeCurrentPhase.CompareTo(timePhase2) > 0)
                    {
                        difficultyCurrent = DifficultyLevel.DifficultyPhase3;
                        timeCurrentPhase = TimeSpan.Zero;

                        // Phase 3 allows 15 wanderers at twice the spawn rate, and turns on edge
                        // wanderers every 12 seconds.
                        spawnWanderes.maxSpawn = 15;
                        spawnWanderes.TimeBetweenSpawns = TimeSpan.FromSeconds(0.25f);
                        spawnWandererAtEdge.TimeBetweenSpawns = TimeSpan.FromSeconds(12.0f);
                        spawnWandererAtEdge.IsActive = true;
                    }
                }
                else if (difficultyCurrent == DifficultyLevel.DifficultyPhase3)
                {
                    if (timeCurrentPhase.CompareTo(timePhase3) > 0)
                    {
                        difficultyCurrent = DifficultyLevel.DifficultyPhase4;
                        timeCurrentPhase = TimeSpan.Zero;

                        // Phase 4 turns on medium explosions (one every 5 s), raises the bonus
                        // limit to 8 and wanderers to 20, and turns off the small explosions
                        // around the ship.
                        spawnExplosionsMediumRandom.maxSpawn = 1;
                        bonusZone.maxSpawn = 8;
                        spawnExplosionsMediumRandom.TimeBetweenSpawns = TimeSpan.FromSeconds(5.0f);
                        spawnWanderes.maxSpawn = 20;
                        spawnExposionsSmallAroundShip.maxSpawn = 0;
                    }
                }
                else if (difficultyCurrent == DifficultyLevel.DifficultyPhase4)
                {
                    if (timeCurrentPhase.CompareTo(timePhase4) > 0)
                    {
                        difficultyCurrent = DifficultyLevel.DifficultyPhase5;
                        timeCurrentPhase = TimeSpan.Zero;

                        // Phase 5 allows 25 wanderers and halves the waits for medium explosions
                        // and edge wanderers.
                        spawnWanderes.maxSpawn = 25;
                        spawnExplosionsMediumRandom.TimeBetweenSpawns = TimeSpan.FromSeconds(2.5f);
                        spawnWandererAtEdge.TimeBetweenSpawns = TimeSpan.FromSeconds(8.5f);
                    }
                }
                else if (difficultyCurrent == DifficultyLevel.DifficultyPhase5)
                {
                    if (timeCurrentPhase.CompareTo(timePhase5) > 0)
                    {
                        difficultyCurrent = DifficultyLevel.DifficultyPhase6;
                        timeCurrentPhase = TimeSpan.Zero;

                        // Phase 6 turns on small random explosions, up to five at once, every 0.8
                        // s.
                        spawnExplosionsSmallRandom.TimeBetweenSpawns = TimeSpan.FromSeconds(0.8f);
                        spawnExplosionsSmallRandom.maxSpawn = 5;
                    }
                }
            }
        }

        public override bool isLevelFinished()
        {
            // Always returns false, so a running challenge never ends through this check.
            return false;
        }

        public override void CreateNextLevel()
        {
            base.CreateNextLevel();
            // Leaving the challenge leads to Level1.
            nextLevel = new Level1(myGame);
        }

        public override void Draw()
        {
            base.Draw();
            foreach (TheHalfEye ennemy in allHalfEye)
            {
                ennemy.Draw();
            }

            // The disk is drawn only once the shared effect exists, which it does not until the
            // first Update.
            if (myDiskGraphics != null && basicShelterEffect != null)
            {
                // Setup Effect
                basicShelterEffect.World = myDiskGraphics.Transformation;
                basicShelterEffect.View = Camera.Get().LookAtMatrix;
                basicShelterEffect.Projection = Camera.Get().ProjectionMatrix;
                basicShelterEffect.AmbientLightColor = colorBonusZone.ToVector3();
                basicShelterEffect.DiffuseColor = colorBonusZone.ToVector3();
                basicShelterEffect.SpecularColor = colorBonusZone.ToVector3();

                // The disk is drawn translucent, without writing depth and with both faces
                // visible. Afterwards these three render states are set to fixed values rather
                // than to whatever they were before.
                myGame.graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
                myGame.graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
                myGame.graphics.GraphicsDevice.RenderState.CullMode = CullMode.None;

                basicShelterEffect.Begin();
                foreach (EffectPass pass in basicShelterEffect.CurrentTechnique.Passes)
                {
                    pass.Begin();
                    myDiskGraphics.Render();
                    pass.End();
                }
                basicShelterEffect.End();
                myGame.graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
                myGame.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
                myGame.graphics.GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            }
        }

        public override void DrawAfterPostProcess()
        {
            base.DrawAfterPostProcess();

        }

        public override void OnEnnemyDead(GameplayObject2D ennemyDead)
        {

        }

        public override void DrawDebug()
        {
            base.DrawDebug();
            foreach (TheHalfEye ennemy in allHalfEye)
            {
                ennemy.DrawDebug();
            }
        }

        public override void RemoveEntitiesFromWorld()
        {
            base.RemoveEntitiesFromWorld();
        }

        public override Vector3 GetShipSpawnPoint()
        {
            // The ship spawns at the origin, inside the scoring zone that Update tests around the
            // origin.
            return new Vector3(0, 0, 0);
        }

        /// <summary>
        /// Configures the shared effect that draws the translucent bonus disk. It is called once,
        /// from the first Update of any instance of this level.
        /// </summary>
        static void initEffect(GraphicsDeviceManager in_graphics)
        {
            // Create a BasicEffect, which will be used to render the primitive.
            basicShelterEffect = new BasicEffect(in_graphics.GraphicsDevice, null);

            // Enable the default lighting
            basicShelterEffect.EnableDefaultLighting();

            // Turn on lighting in our scene
            basicShelterEffect.LightingEnabled = true;

            // Change the color of our diffuse material
            basicShelterEffect.DiffuseColor = Color.White.ToVector3();

            // And our specular material
            basicShelterEffect.SpecularColor = Color.White.ToVector3();

            // Give it some shininess so that the reflections show up
            basicShelterEffect.SpecularPower = 1f;

            // Turn on the first directional light
            basicShelterEffect.DirectionalLight0.Enabled = true;

            // Set the first light to white
            basicShelterEffect.DirectionalLight0.DiffuseColor = Color.White.ToVector3();
            basicShelterEffect.DirectionalLight0.SpecularColor = Color.White.ToVector3();

            // Turn on the second directional light as well
            basicShelterEffect.DirectionalLight1.Enabled = true;

            // Alpha is set to 0.3, so our primitive will render at 30% opacity
            basicShelterEffect.Alpha = 0.3f;

            // Commits the settings above to the effect.
            basicShelterEffect.CommitChanges();

        }

        public override void OnContestantDeath(bool fromTrialMode)
        {
            base.OnContestantDeath(fromTrialMode);
        }
    }
}
