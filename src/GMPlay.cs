/*
 * Runs one play session in which the player's avatar flies along negative Z through a chain of
 * recycled rings, racing a countdown timer. Init builds the rings, the islands, the player, the
 * chase camera and the HUD textures once, then calls StartNewGame, which repositions everything
 * and resets the score, level and timer. Each frame Update advances the player, the islands, the
 * rings and the items, eases the camera and drives the rumble state. HandleInput turns stick input
 * into velocity and rotation. Both Draw overloads render the scene and then the HUD. m_aRings,
 * m_iCombo, m_fTimeLeft and m_iCurrentLevel are shared by all of these steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TalbeNor
{
    /// <summary>
    /// Gameplay mode: fly through the rings before the time runs out.
    /// </summary>
    class GMPlay : GameMode
    {
        /// <summary>
        /// Seconds the rumble keeps running after a missed ring. Update compares it against
        /// m_fVibration.
        /// </summary>
        private const float MAX_VIBRATION_TIME = 0.5f;

        /// <summary>
        /// The ring models and their glow overlays are parallel lists, so index k in both lists is
        /// the same ring. Index 0 is always the next ring the player must pass, because
        /// SpawnNewRing moves a passed ring from the front of both lists to the back.
        /// </summary>
        private List<SceneObject> m_aRings;
        /// <summary>
        /// The glow overlay at index 0 is shown only while the player is lined up with the front
        /// ring. Every overlay that is re-added to the list is hidden.
        /// </summary>
        private List<SceneObject> m_aRingLights;

        // The gameplay time (from 0 to infinite), it never stops.
        private float m_fGameplayTime;

        /// <summary>
        /// A manual Y-axis toggle flipped by the Y button. It is combined with the profile's own
        /// invert setting, so when both are on they cancel out.
        /// </summary>
        private bool m_bInvertY;

        /// <summary>
        /// True once the front ring has been scored. This stops the ring from scoring again on
        /// later frames while the player is still inside the 2-unit window. SpawnNewRing and
        /// SpawnRings clear it.
        /// </summary>
        private bool m_bRingAchieved;

        /// <summary>
        /// The single local player. Init creates it, and every update, input and score step reads
        /// it.
        /// </summary>
        private Player m_Player;

        /// <summary>
        /// Seconds remaining. The game is running while this is &gt;= 0; ring hits, level-ups and
        /// time items add to it.
        /// </summary>
        private float m_fTimeLeft;
        /// <summary>
        /// Starts at 1 in StartNewGame and rises every 10 rings. It scales speed, scoring, ring
        /// patterns, item odds and the camera distance.
        /// </summary>
        private int m_iCurrentLevel;
        /// <summary>
        /// Rings scored in the current level. Reaching 10 triggers StartNextLevel, which resets it.
        /// </summary>
        private int m_iCurrentLevelRingsAchieved;
        /// <summary>
        /// Running total of scored rings for the match. It is only ever incremented and reset.
        /// </summary>
        private int m_iTotalRingsAchieved;

        /// <summary>
        /// Pickups floating between rings. UpdateItems recycles them in place instead of removing
        /// them.
        /// </summary>
        private List<Item> m_aItems;
        // Icon used to show the time left.
        private Texture2D m_TexClock;

        // Icons used to visually know the Stereo state.
        private List<Texture2D> m_aStereoTextures;

        // The radius for the rings around a given Y.
        private int m_iRadiusRingsX;

        // The base value for the Y-radius of the rings.
        private int m_iBaseRingsY;

        // The Y-radius of the rings around the base Y.
        private int m_iRadiusRingsY;

		// To give points
		private int m_iCombo;
        /// <summary>
        /// Rumble state machine: m_bVibrating requests a pulse, m_bWasVibrating records that the
        /// motors actually started, and m_fVibration accumulates how long they have been running.
        /// </summary>
        private bool m_bVibrating;
        private bool m_bWasVibrating;
        private float m_fVibration;
        /// <summary>
        /// Chase camera offset at level 1. Update pulls the camera 0.125 units closer in Z per
        /// level beyond 1.
        /// </summary>
        private Vector3 m_v3fOffsetReset = new Vector3(0f, 1.5f, 1.5f);
        private Vector3 m_v3fTargetOffset = new Vector3(0f, 0f, -3.6f);
        /// <summary>
        /// Rotation the avatar is eased toward once time runs out, while the waving animation
        /// plays.
        /// </summary>
        private Vector3 m_v3fWavingRotation = new Vector3(0.0f, -52f, 0.0f);

        /// <summary>
        /// Best level and score read from the stored high scores. The HUD colours, the end message
        /// and the decision to submit a new score all compare against these.
        /// </summary>
        private int m_iBestLevel;
        private long m_iBestScore;

        /// <summary>
        /// Current placement pattern for new rings, with a counter of rings placed under it.
        /// SpawnNewRing picks a new pattern each time the counter reaches 10.
        /// </summary>
        private ERingGenerator m_eRingGenerator;
        private int m_iRingGeneratorIndex;

        /// <summary>
        /// Only sets defaults. The lists, player and camera stay null until Init runs, so no update
        /// or draw may happen before Init.
        /// </summary>
        public GMPlay()
        {
            m_iCombo = 0;

            m_bVibrating = false;
            m_bWasVibrating = false;
            m_fVibration = 0.0f;

            m_iRadiusRingsX = 64;
            m_iRadiusRingsY = 25;
            m_iBaseRingsY = 75;

            m_Player = null;

            m_iCurrentLevel = 0;

            m_bShowGUI = true;

            m_aRings = null;
            m_aRingLights = null;

            m_bRingAchieved = false;

            m_fTimeLeft = 0.0f;
            m_iCurrentLevelRingsAchieved = 0;
            m_iTotalRingsAchieved = 0;

            m_aItems = null;

            m_TexClock = null;

            m_iBestLevel = 0;
            m_iBestScore = 0;

            m_eRingGenerator = ERingGenerator.RING_RANDOM;
            m_iRingGeneratorIndex = 0;

            m_fGameplayTime = 0.0f;

            m_bInvertY = false;
        }

        /// <summary>
        /// Builds everything the mode needs once, and only if base.Init succeeds. It returns the
        /// base result. It must run before any Update, HandleInput or Draw, since those dereference
        /// the lists, the player and the camera created here.
        /// </summary>
        public bool Init(PlayerIndex playerIndex, ScreenManager screenManager,
            Game game, GraphicsDeviceManager graphics, SoundBank soundBank)
        {
            // Set before base.Init; CreateEnvironment later uses it as the capacity, and so the
            // count, of the island list.
            m_iMaxNumIslands = 50;

            bool bResult = base.Init(screenManager, game, graphics, soundBank);

            if (bResult)
            {
                // A capacity of 30 fixes the ring count, because CreateRings and SpawnRings loop
                // up to Capacity rather than Count.
                m_aRings = new List<SceneObject>(30);
                m_aRingLights = new List<SceneObject>(30);
                CreateRings();

                // Init Level
                m_iCurrentLevel = 0;

                m_aItems = new List<Item>(10);

                // Preloads the three clock models, presumably for items created later, so spawning
                // one mid-flight does not load from disk.
                m_World.CacheFile("Models\\reloj_bronce");
                m_World.CacheFile("Models\\reloj_plata");
                m_World.CacheFile("Models\\reloj_oro");

                m_Player = new Player();
                m_Player.Init("lalala", playerIndex, m_World, Vector3.UnitY, screenManager.m_Avatar);
                m_Player.Spawn();
                // Limits are 128 wide, 37.5 high and centred on 75, which is wider than the ring
                // spread of ±64 by 50..99, so every ring position stays reachable.
                m_Player.SetLimits(m_iRadiusRingsX * 2.0f, m_iRadiusRingsY * 1.5f, m_iBaseRingsY);
                // The avatar becomes the master entity that the base mode tracks.
                m_MasterEntity = m_Player.GetAvatar();

                // The chase camera follows the avatar using the level-1 offsets. Update later
                // lerps its two offset fields every frame.
                CameraChase camera = (CameraChase)m_World.AddCamera(ECameraType.CAMERA_TYPE_CHASE);
                camera.Init(m_World, "Player1Camera", m_Player.GetAvatar(), m_v3fOffsetReset, m_v3fTargetOffset);
                camera.NearDist = 0.1f;
                camera.FarDist = 5000.0f;
                m_Camera = camera;
                m_World.SetActiveCamera(m_Camera);

                // Create the GUI.
                m_TexClock = m_Content.Load<Texture2D>("Images\\sand_clock");

                // Loads one icon per stereo format in enum order, so DrawGUI can index this list
                // directly with the current format cast to int.
                int iNumStereoFormats = (int)ECameraStereoFormat.STEREO_MAX_FORMATS;
                m_aStereoTextures = new List<Texture2D>(iNumStereoFormats);
                for (int i = 0; i < iNumStereoFormats; i++)
                {
                    m_aStereoTextures.Add(m_Content.Load<Texture2D>("Images\\" + m_Camera.GetStereoTextureName((ECameraStereoFormat)i)));
                }

                // Generate the scene.
                CreateEnvironment();

                // Register the event arising when the player signs out.
                SignedInGamer.SignedOut += SignedInGamer_SignedOut;

                // The first game starts right away, so the rings, items and timer are valid on
                // return.
                StartNewGame();
            }
            return bResult;
        }

        /// <summary>
        /// Called when the player signs out, to enable us to bail gracefully.
        /// </summary>
        public virtual void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e)
        {
            // Only the sign-out of this mode's own player raises the flag; other controllers
            // signing out are ignored.
            if (e.Gamer.PlayerIndex == m_Player.m_PlayerIndex)
            {
                m_bPlayerSignChanged = true;
            }
        }

        /// <summary>
        /// Unsubscribes from sign-out before base teardown, matching the subscription in Init.
        /// </summary>
        public override void End()
        {
            // Unregister the event arising when the player signs out.
            SignedInGamer.SignedOut -= SignedInGamer_SignedOut;

            base.End();
        }

        /// <summary>
        /// Reloads the best level and score for this player from the global high-score table. It
        /// takes entry 0 of up to 10 returned rows as the best. When there are no rows it leaves
        /// the previous values, which start at 0 after construction.
        /// </summary>
        public void UpdateLastScores()
        {
            // Check if we must update the new highest position.
            Highscore[] aHighscores = new Highscore[10];
            int iNumHighscores = HighscoreComponent.Global.GetHighscores(aHighscores, m_Player.m_PlayerIndex);
            if (iNumHighscores > 0)
            {
                m_iBestLevel = (int)aHighscores[0].Level;
                m_iBestScore = aHighscores[0].Score;
            }
        }

        /// <summary>
        /// Creates the island scene objects once, one every 100 units along negative Z, each with a
        /// random model from isla1 to isla7, a random X inside ±m_iRadiusIslands and a random yaw
        /// converted to radians.
        /// </summary>
        public override void CreateEnvironment()
        {
            // Create islands.
            m_aIslands = new List<SceneObject>(m_iMaxNumIslands);
            for (int k = 0; k < m_aIslands.Capacity; k++)
            {
                SceneObject island = m_World.AddSceneObject("Isla" + k.ToString(),
                     "Models\\Islands\\isla" + m_Random.Next(1, 8),
                    new Vector3(m_Random.Next(-m_iRadiusIslands, m_iRadiusIslands), 0.0f, -k * 100));
                // 359 * NextDouble gives 0 to just under 359 degrees before conversion.
                island.Rotation = new Vector3(0.0f, MathHelper.ToRadians(359.0f * (float)m_Random.NextDouble()), 0.0f);
                m_aIslands.Add(island);
            }
        }

        /// <summary>
        /// Spawn the environment in positions inside the range
        /// that the player already knows.
        /// </summary>
        public virtual void SpawnEnvironment()
        {
            // Distribute islands.
            for (int k = 0; k < m_aIslands.Capacity; k++)
            {
                // Reuses the islands from CreateEnvironment with the same layout rule. It indexes
                // up to Capacity, so the list must still hold as many islands as it was created
                // with.
                SceneObject island = m_aIslands[k];
                island.Position = new Vector3(m_Random.Next(-m_iRadiusIslands, m_iRadiusIslands), 0.0f, -k * 100);
                island.Rotation = new Vector3(0.0f, MathHelper.ToRadians(359.0f * (float)m_Random.NextDouble()), 0.0f);
            }
        }

        /// <summary>
        /// Ends and discards all current items, then places fresh ones. Every level takes the
        /// default branch, which puts two 50-point items halfway between rings 4 and 5 and between
        /// rings 8 and 9. If either Init fails, the list is emptied and the level has no items. It
        /// reads ring positions, so SpawnRings must run first.
        /// </summary>
        public virtual void SpawnItems()
        {
            bool bResult = true;
            foreach (Item i in m_aItems)
            {
                i.End();
            }
            m_aItems.Clear();

            switch (m_iCurrentLevel)
            {
                default:
                    {
                        for (int i = 0; bResult && i < 2; i++)
                        {
                            Item item = new Item();
                            // iStart is 4 for the first item and 8 for the second; the item sits
                            // at iStart plus half the vector to the next ring.
                            int iStart = 4 + i * 4;
                            Vector3 v3fPosition = m_aRings[iStart].Position +
                                ((m_aRings[iStart + 1].Position - m_aRings[iStart].Position) / 2.0f);
                            bResult = item.Init(EItemType.EITEM_POINTS50, v3fPosition, m_World);
                            if (bResult)
                            {
                                m_aItems.Add(item);
                            }
                        }
                        if (bResult == false)
                        {
                            m_aItems.Clear();
                        }
                    } break;
            }
        }

        /// <summary>
        /// Repositions all 30 existing rings for a new game, spaced along negative Z from 0. Rings
        /// 0–9 alternate left and right, rings 10–19 alternate up and down, and rings 20–29 are
        /// random with gentle steps. The last pattern set here, random, becomes the starting
        /// pattern for SpawnNewRing; m_iRingGeneratorIndex is not touched here.
        /// </summary>
        public virtual void SpawnRings()
        {
            m_bRingAchieved = false;

            SceneObject ring = null;
            SceneObject lightRing = null;
            // A random seed point in X -64..63 and Y 50..99 (Next's upper bound is exclusive). It
            // only supplies the starting Y or X that the first patterned ring inherits.
            Vector3 v3fPrevious = new Vector3(m_Random.Next(-m_iRadiusRingsX, m_iRadiusRingsX), m_Random.Next(m_iBaseRingsY - m_iRadiusRingsY,
                m_iBaseRingsY + m_iRadiusRingsY), 0.0f);
            Vector3 v3fCurrent = v3fPrevious;
            // Z of the previously placed ring. Each pattern subtracts its own gap from it: 150 for
            // alternate X, 100 for alternate Y and 200 for random.
            float fJustBefore = 0;

            for (int k = 0; k < m_aRings.Capacity; k++)
            {
                ring = m_aRings[k];
                lightRing = m_aRingLights[k];

                if (k > 0)
                {
                    v3fPrevious = m_aRings[k - 1].Position;
                }

                if (k < 10)
                {
                    m_eRingGenerator = ERingGenerator.RING_ALTERNATEX;
                }
                else if (k < 20)
                {
                    m_eRingGenerator = ERingGenerator.RING_ALTERNATEY;
                }
                else
                {
                    m_eRingGenerator = ERingGenerator.RING_RANDOM;
                }
                switch (m_eRingGenerator)
                {
                    case ERingGenerator.RING_RANDOM:
                        {
                            // Rejection sampling: it redraws until the new ring is within 32 units
                            // of the previous one in both X and Y, so that consecutive rings can
                            // be reached.
                            v3fCurrent = new Vector3(m_Random.Next(-m_iRadiusRingsX, m_iRadiusRingsX),
                                m_Random.Next(m_iBaseRingsY - m_iRadiusRingsY, m_iBaseRingsY + m_iRadiusRingsY), fJustBefore - 200.0f);

                            // In order to make it feasible to pass, check the coordinates.
                            // To keep things simple, the next fase will be only 32, 
                            while (Math.Abs(v3fCurrent.X - v3fPrevious.X) > 32 || Math.Abs(v3fCurrent.Y - v3fPrevious.Y) > 32)
                            {
                                v3fCurrent = new Vector3(m_Random.Next(-m_iRadiusRingsX, m_iRadiusRingsX),
                                    m_Random.Next(m_iBaseRingsY - m_iRadiusRingsY, m_iBaseRingsY + m_iRadiusRingsY), fJustBefore - 200.0f);
                            }
                        }
                        break;
                    case ERingGenerator.RING_ALTERNATEX:
                        {
                            // With a radius of 64 this gives X = 24 for even k and -24 for odd k,
                            // while Y is carried over from the previous ring.
                            float fNewX = (k % 2 == 0 ? m_iRadiusRingsX - 40 : -m_iRadiusRingsX + 40);
                            v3fCurrent = new Vector3(fNewX,
                                v3fPrevious.Y, fJustBefore - 150.0f);
                        }
                        break;
                    case ERingGenerator.RING_ALTERNATEY:
                        {
                            // With a base of 75 and a radius of 25 this gives Y = 80 for even k
                            // and 70 for odd k, while X is carried over.
                            float fNewY = (k % 2 == 0 ? m_iBaseRingsY + m_iRadiusRingsY - 20 : m_iBaseRingsY - m_iRadiusRingsY + 20);
                            v3fCurrent = new Vector3(v3fPrevious.X,
                                fNewY, fJustBefore - 100.0f);
                        }
                        break;
                }

                ring.Position = v3fCurrent;
                ring.Scale = 1.0f;
                lightRing.Position = v3fCurrent;
                lightRing.Scale = 1.0f;

                fJustBefore = v3fCurrent.Z;
            }
        }

        /// <summary>
        /// Recycles the front ring after it has been passed: it takes ring 0, computes a position
        /// beyond the last ring using the current pattern, and moves the ring and its glow to the
        /// back of both lists. Every 10 calls it picks a new pattern from the current level. It
        /// also clears m_bRingAchieved, so the new front ring can score.
        /// </summary>
        public virtual void SpawnNewRing()
        {
            m_bRingAchieved = false;

            SceneObject ring = m_aRings[0];
            SceneObject lightRing = m_aRingLights[0];

            // Get the last ring to extract the Z position.
            Vector3 v3fPrevious = (m_aRings[m_aRings.Count - 1]).Position;

            Vector3 v3fCurrent = v3fPrevious;

            float fJustBefore = v3fPrevious.Z;

            // The pattern is chosen from the level at the moment the counter wraps. The counter
            // counts recycled rings, not levels, so a pattern can carry over a level boundary.
            if (m_iRingGeneratorIndex == 10)
            {
                m_iRingGeneratorIndex = 0;

                // Checks run in order, and the first match wins. For example, level 21 is listed
                // for alternate Y but is a multiple of 7, so alternate X wins. Level 8 matches
                // only the %8 rule and gets sine Y. Levels with no match, such as 1, 2 or 5, stay
                // random.
                bool bIsAlternateX = ((m_iCurrentLevel == 3) || (m_iCurrentLevel == 13) || (m_iCurrentLevel == 18) || ((m_iCurrentLevel % 7) == 0));
                bool bIsAlternateY = ((m_iCurrentLevel == 4) || (m_iCurrentLevel == 17) || (m_iCurrentLevel == 21) || ((m_iCurrentLevel % 9) == 0));
                bool bIsSinX = ((m_iCurrentLevel == 6) || (m_iCurrentLevel == 10) || ((m_iCurrentLevel % 11) == 0));
                bool bIsSinY = ((m_iCurrentLevel == 7) || (m_iCurrentLevel == 12) || ((m_iCurrentLevel % 8) == 0));

                if (bIsAlternateX)
                {
                    m_eRingGenerator = ERingGenerator.RING_ALTERNATEX;
                }
                else if (bIsAlternateY)
                {
                    m_eRingGenerator = ERingGenerator.RING_ALTERNATEY;
                }
                else if (bIsSinX)
                {
                    m_eRingGenerator = ERingGenerator.RING_SINX;
                }
                else if (bIsSinY)
                {
                    m_eRingGenerator = ERingGenerator.RING_SINY;
                }
                else
                {
                    m_eRingGenerator = ERingGenerator.RING_RANDOM;
                }
            }
            switch (m_eRingGenerator)
            {
                case ERingGenerator.RING_RANDOM:
                    {
                        // From level 20 on, the gap grows by 10 + level; at level 25 the ring
                        // lands 235 units past the last one.
                        float fThisStep = (m_iCurrentLevel >= 20 ? 10 + m_iCurrentLevel : 0);
                        v3fCurrent = new Vector3(m_Random.Next(-m_iRadiusRingsX, m_iRadiusRingsX),
                            m_Random.Next(m_iBaseRingsY - m_iRadiusRingsY, m_iBaseRingsY + m_iRadiusRingsY), (fJustBefore - 200.0f) - fThisStep);

                        // In order to make it feasible to pass, check the coordinates.
                        // To keep things simple, the next fase will be only 27, 
                        while (Math.Abs(v3fCurrent.X - v3fPrevious.X) > (27) || Math.Abs(v3fCurrent.Y - v3fPrevious.Y) > (27))
                        {
                            v3fCurrent = new Vector3(m_Random.Next(-m_iRadiusRingsX, m_iRadiusRingsX),
                                m_Random.Next(m_iBaseRingsY - m_iRadiusRingsY, m_iBaseRingsY + m_iRadiusRingsY), (fJustBefore - 200.0f) - fThisStep);
                        }
                    }
                    break;
                case ERingGenerator.RING_ALTERNATEX:
                    {
                        // The X swing narrows as levels rise: ±10 up to level 8, ±7 for levels
                        // 9–14 and ±5 above 14. The Z gap is 150 + level.
                        float fForwardStep = 10;
                        if (m_iCurrentLevel > 14)
                        {
                            fForwardStep = 5;
                        }
                        else if (m_iCurrentLevel > 8)
                        {
                            fForwardStep = 7;
                        }
                        // The counter is checked for 10 and only incremented after this switch, so
                        // it is 0..9 here and its parity alternates the side.
                        float fNewX = (m_iRingGeneratorIndex % 2 == 0 ? fForwardStep : -fForwardStep);
                        v3fCurrent = new Vector3(fNewX,
                            v3fPrevious.Y, (fJustBefore - 150.0f) - m_iCurrentLevel);
                    }
                    break;
                case ERingGenerator.RING_ALTERNATEY:
                    {
                        // With a step of 20 the Y values are 80 and 70. Above level 15 the step is
                        // 25, and both branches give 75. The Z gap is 100 + level.
                        float fForwardStep = 20;
                        if (m_iCurrentLevel > 15)
                        {
                            fForwardStep = 25;
                        }
                        float fNewY = (m_iRingGeneratorIndex % 2 == 0 ? m_iBaseRingsY + m_iRadiusRingsY - fForwardStep : m_iBaseRingsY - m_iRadiusRingsY + fForwardStep);
                        v3fCurrent = new Vector3(v3fPrevious.X,
                            fNewY, (fJustBefore - 100.0f) - m_iCurrentLevel);
                    }
                    break;
                case ERingGenerator.RING_SINX:
                    {
                        float fForwardStep = (m_iCurrentLevel < 20 ? 20 : 10);
                        // The counter walks a sine wave over 8 rings per period. With an amplitude
                        // of 20, index 2 gives X = 20 and index 6 gives X = -20. The amplitude
                        // drops to 10 from level 20.
                        float fNewX = (float)Math.Sin(MathHelper.Pi * m_iRingGeneratorIndex / 4.0f) * fForwardStep;
                        v3fCurrent = new Vector3(fNewX, v3fPrevious.Y, (fJustBefore - 100.0f));
                    }
                    break;
                case ERingGenerator.RING_SINY:
                    {
                        // The amplitude is 25 - level below level 20 (level 8 gives ±17 around Y =
                        // 75) and 10 afterwards.
                        float fForwardStep = (m_iCurrentLevel < 20 ? m_iRadiusRingsY - m_iCurrentLevel : 10);
                        float fNewY = m_iBaseRingsY + (float)Math.Sin(MathHelper.Pi * m_iRingGeneratorIndex / 4.0f) * fForwardStep;
                        v3fCurrent = new Vector3(v3fPrevious.X, fNewY, (fJustBefore - 100.0f));
                    }
                    break;
            }
            m_iRingGeneratorIndex++;

            // Remove the first one to be added again as the last one.
            m_aRings.RemoveAt(0);
            m_aRingLights.RemoveAt(0);

            ring.Position = v3fCurrent;
            ring.Scale = 1.0f;
            lightRing.Position = v3fCurrent;
            lightRing.Scale = 1.0f;

            // From level 10 a ring may shrink, which tightens the hit radius of 5 × scale used in
            // UpdateRings.
            if (m_iCurrentLevel > 9)
            {
                // Next(0, 100) yields 0..99. At level 15 values 86..99 pass, a 14% chance.
                int iPercentage = m_Random.Next(0, 100);
                if (iPercentage > (100 - m_iCurrentLevel))
                {
                    // The shrink is capped at level 40. At level 15 the scale is 75..99 / 100, and
                    // it never goes below 0.50.
                    int iValueLimit = (m_iCurrentLevel < 40 ? m_iCurrentLevel : 40);
                    ring.Scale = m_Random.Next(90 - iValueLimit, 100) / 100.0f;
                    lightRing.Scale = ring.Scale;
                }
            }

            // Add the modified ring as the last one.
            m_aRings.Add(ring);
            lightRing.Visible = false;
            m_aRingLights.Add(lightRing);
        }

        /// <summary>
        /// Creates the 30 ring and glow scene objects once, 200 units apart along negative Z
        /// starting at 0. Each ring stays within 27 units in X and Y of the previous one. The glows
        /// start hidden. The lists must be allocated with capacity 30 before this runs, since the
        /// loop bound is Capacity.
        /// </summary>
        public virtual void CreateRings()
        {
            m_aRings.Clear();
            m_aRingLights.Clear();

            SceneObject ring = null;
            SceneObject lightRing = null;
            Vector3 v3fPrevious = new Vector3(m_Random.Next(-m_iRadiusRingsX, m_iRadiusRingsX), m_Random.Next(m_iBaseRingsY - m_iRadiusRingsY,
                m_iBaseRingsY + m_iRadiusRingsY), 0.0f);
            Vector3 v3fCurrent = v3fPrevious;
            for (int k = 0; k < m_aRings.Capacity; k++)
            {
                // Ring 0 has no predecessor, so it is constrained against the random seed point
                // instead.
                if (k > 0)
                {
                    v3fPrevious = m_aRings[k - 1].Position;
                }

                // In order to make it feasible to pass, check the coordinates.
                // To keep things simple, the next fase will be only 27, 
                v3fCurrent = new Vector3(m_Random.Next(-m_iRadiusRingsX, m_iRadiusRingsX),
                    m_Random.Next(m_iBaseRingsY - m_iRadiusRingsY, m_iBaseRingsY + m_iRadiusRingsY), (-k * 200.0f));
                while (Math.Abs(v3fCurrent.X - v3fPrevious.X) > (27) || Math.Abs(v3fCurrent.Y - v3fPrevious.Y) > (27))
                {
                    v3fCurrent = new Vector3(m_Random.Next(-m_iRadiusRingsX, m_iRadiusRingsX),
                        m_Random.Next(m_iBaseRingsY - m_iRadiusRingsY, m_iBaseRingsY + m_iRadiusRingsY), (-k * 200.0f));
                }

                ring = m_World.AddSceneObject("Ring" + k.ToString(), "Models\\aro", v3fCurrent);
                ring.Lighting = false;
                lightRing = m_World.AddSceneObject("RingLight" + k.ToString(), "Models\\luces_aro", v3fCurrent);
                lightRing.Lighting = false;

                m_aRings.Add(ring);
                lightRing.Visible = false;
                m_aRingLights.Add(lightRing);
            }
        }

        /// <summary>
        /// Resets the session: it picks a sky colour, repositions the islands, rings and items,
        /// places the player 500 units behind the first ring, and resets the score, the 30-second
        /// timer, the level, the counters and the combo. It then reloads the best scores used by
        /// the HUD.
        /// </summary>
        public override void StartNewGame()
        {
            base.StartNewGame();

            m_fGameplayTime = 0.0f;

            // Next(100) is 0..99, so the sky colour odds are 60% sky blue, 20% orange, 10% deep
            // sky blue and 10% light sky blue.
            int iRandBack = m_Random.Next(100);
            if (iRandBack < 60)
            {
                m_World.ClearColor = Color.SkyBlue;
            }
            else if (iRandBack < 80)
            {
                m_World.ClearColor = Color.Orange;
            }
            else if (iRandBack < 90)
            {
                m_World.ClearColor = Color.DeepSkyBlue;
            }
            else
            {
                m_World.ClearColor = Color.LightSkyBlue;
            }
            m_ScreenManager.ClearColor = m_World.ClearColor;

            // Order matters: SpawnItems reads ring positions, so the rings must be placed before
            // the items.
            SpawnEnvironment();
            SpawnRings();
            SpawnItems();

            m_Player.SetMatchScore(0);
            // Positive Z is behind the rings, so the player starts 500 units back and flies toward
            // them.
            m_Player.Spawn(m_aRings[0].Position + 500.0f * Vector3.UnitZ);
            m_fTimeLeft = 30.0f;

            m_iCurrentLevelRingsAchieved = 0;
            m_iCurrentLevel = 1;
            m_iTotalRingsAchieved = 0;
            m_iCombo = 0;
            m_Player.m_bUnlockRotationAtLevel10 = false;

            UpdateLastScores();
        }

        /// <summary>
        /// Raises the level and grants bonus time. Below level 10 the bonus is 10 - level / 2 with
        /// integer division: level 2 gets 9 s, level 5 gets 8 s and level 9 gets 6 s. Levels 10–19
        /// get 3 s, levels 20–29 get 1 s, and level 30 and up get nothing.
        /// </summary>
        public virtual void StartNextLevel()
        {
            m_iCurrentLevel++;
            m_iCurrentLevelRingsAchieved = 0;
            if (m_iCurrentLevel < 10)
            {
                m_fTimeLeft += 10.0f - (m_iCurrentLevel / 2);
            }
            else if (m_iCurrentLevel < 20)
            {
                m_fTimeLeft += 3.0f;
            }
            else if (m_iCurrentLevel < 30)
            {
                m_fTimeLeft += 1.0f;
            }
        }

        public virtual int GetCurrentLevel()
        {
            return m_iCurrentLevel;
        }

        /// <summary>
        /// The game is over when the base says so, when time is below zero, or in trial mode once
        /// the level passes 5. In the trial case each call halves the remaining time, and DrawGUI
        /// calls this on every draw.
        /// </summary>
        public override bool IsGameOver()
        {
            bool bResult = base.IsGameOver();
            bResult |= m_fTimeLeft < 0.0f;

            bool bIsTrialMode = Guide.IsTrialMode && m_iCurrentLevel > 5;
            bResult |= bIsTrialMode;
            if (bIsTrialMode)
            {
                m_fTimeLeft *= 0.5f;
            }

            return (bResult);
        }

        /// <summary>
        /// Per-frame step. It advances the player, the islands, the rings and the items, then eases
        /// the camera and handles either the countdown or the time-out sequence, and finally runs
        /// the rumble state machine. The rings are updated before the timer check, so a ring hit on
        /// the last frame can still add time.
        /// </summary>
        public override void Update(float fElapsedSec)
        {
            base.Update(fElapsedSec);
            m_fGameplayTime += fElapsedSec;

            m_Player.Update(fElapsedSec);

            // Update the environment.
            UpdateEnvironment(fElapsedSec);

            // Update the rings.
            UpdateRings(fElapsedSec);

            // Update the items.
            UpdateItems(fElapsedSec);

            // Update camera offsets.
            Vector3 v3fCameraOffsetTarget = m_v3fOffsetReset - Vector3.UnitZ * (float)(m_iCurrentLevel - 1) * 0.125f;
            Vector3 v3fCameraTargetOffset = m_v3fTargetOffset - Vector3.UnitZ * (float)(m_iCurrentLevel - 1) * 0.125f;

            // Zero still counts as running, because the game only ends when time goes below zero.
            if (m_fTimeLeft >= 0.0f) // Game is on
            {
                m_fTimeLeft -= fElapsedSec;

                Vector3 v3fRotTarget = m_Player.GetRotation();
                // Yaw is eased toward -90 each frame, using the elapsed time as the lerp factor.
                v3fRotTarget.Y = -90.0f;
                m_Player.SetRotation(Vector3.Lerp(m_Player.GetRotation(), v3fRotTarget, fElapsedSec));
            }
            else // Time out!
            {
                // A fixed factor of 0.5 per frame, so the avatar snaps toward the waving pose
                // within a few frames regardless of frame rate.
                Vector3 v3fRotTarget = Vector3.Lerp(m_Player.GetRotation(), m_v3fWavingRotation, 0.5f);
                m_Player.SetRotation(v3fRotTarget);

                m_Player.GetAvatar().Velocity = Vector3.Lerp(m_Player.GetAvatar().Velocity,
                    Vector3.Zero, fElapsedSec);

                // Move the camera away.
                v3fCameraOffsetTarget = m_v3fOffsetReset + new Vector3(1.0f, 0.0f, 1.0f);
                v3fCameraTargetOffset = m_v3fTargetOffset + new Vector3(1.0f, 1.25f, 3.6f);

                // Set the Waving animation at the end.
                EAnimationType eAnimType = m_Player.GetAvatar().GetAnimationType();
                // This branch runs only on the first time-out frame. After that the animation is
                // already Waving or WavingLoop, so the sound, the animation start and any
                // high-score submission happen once.
                if ((eAnimType != EAnimationType.Waving) && (eAnimType != EAnimationType.WavingLoop))
                {
                    m_SoundBank.PlayCue("time_end");
                    m_Player.GetAvatar().SetAnimation(EAnimationType.Waving);

                    // A new score is submitted if either the score or the level beats the stored
                    // best, and only for a signed-in, non-guest profile allowed online sessions.
                    if ((m_Player.GetMatchScore() > m_iBestScore) || (m_iCurrentLevel > m_iBestLevel))
                    {
                        SignedInGamer gamer = Gamer.SignedInGamers[m_Player.m_PlayerIndex];
                        if (gamer != null && !gamer.IsGuest && gamer.Privileges.AllowOnlineSessions)
                        {
                            HighscoreComponent.Global.SetNewScore(gamer.Gamertag, m_Player.GetMatchScore(), m_iCurrentLevel);
                        }
                    }
                }
                else
                {
                    // When the one-shot wave ends it switches to the looping variant.
                    if (m_Player.GetAvatar().CurrentAnimHasFinished())
                    {
                        m_Player.GetAvatar().SetAnimation(EAnimationType.WavingLoop);
                    }
                }
            }

            ((CameraChase)m_World.GetActiveCamera()).m_v3fOffsetToTarget = Vector3.Lerp(((CameraChase)m_World.GetActiveCamera()).m_v3fOffsetToTarget,
                v3fCameraOffsetTarget, fElapsedSec);
            ((CameraChase)m_World.GetActiveCamera()).m_v3fViewOffsetFromTarget = Vector3.Lerp(((CameraChase)m_World.GetActiveCamera()).m_v3fViewOffsetFromTarget,
                v3fCameraTargetOffset, fElapsedSec);

            // Check vibration termination if needed.
            if (m_bVibrating)
            {
                // SetVibration is retried each frame until it reports success. Only then does the
                // 0.5-second timer start, and stopping is retried the same way.
                if (!m_bWasVibrating)
                {
                    if (GamePad.SetVibration(m_Player.m_PlayerIndex, 1.0f, 1.0f) == true)
                    {
                        m_bWasVibrating = true;
                        m_fVibration = 0.0f;
                    }
                }
                else
                {
                    if (m_fVibration > MAX_VIBRATION_TIME)
                    {
                        if (GamePad.SetVibration(m_Player.m_PlayerIndex, 0.0f, 0.0f) == true)
                        {
                            m_bVibrating = false;
                        }
                    }
                    else
                    {
                        m_fVibration += fElapsedSec;
                    }
                }
            }
        }

        /// <summary>
        /// Leapfrogs islands: any island more than 50 units behind the player is moved ahead to the
        /// camera's far distance, at a random X. Islands whose names do not start with "Isla" are
        /// left in place.
        /// </summary>
        public virtual void UpdateEnvironment(float fElapsedSec)
        {
            // Manage the islands.
            int iNumIslands = m_aIslands.Count;
            SceneObject island;
            Vector3 v3fPlayerPosition = m_Player.GetPosition();
            for (int k = 0; k < iNumIslands; k++)
            {
                island = m_aIslands[k];
                // Only move our islands.
                if (island.Name.StartsWith("Isla"))
                {
                    if ((island.Position.Z) > (v3fPlayerPosition.Z + 50.0f))
                    {
                        island.Position = new Vector3(m_Random.Next(-m_iRadiusIslands, m_iRadiusIslands), 0.0f,
                            v3fPlayerPosition.Z - m_World.GetActiveCamera().FarDist);
                        island.Rotation = new Vector3(0.0f, 359 * (float)m_Random.NextDouble(), 0.0f);
                    }
                }
            }
        }

        /// <summary>
        /// Spins the front ring and its glow around Z at 75 per second, with an extra Y flip on odd
        /// levels. While time remains, it checks whether the player hits the front ring and
        /// recycles the ring once the player is 5 units past it.
        /// </summary>
        public virtual void UpdateRings(float fElapsedSec)
        {
            // Rotate our ring slowly around Z independently of the achievements.
            SceneObject ring = m_aRings[0];
            if (m_iCurrentLevel % 2 == 0)
            {
                ring.Rotation = new Vector3(0.0f, 0.0f, ring.Rotation.Z + fElapsedSec * 75);
                m_aRingLights[0].Rotation = new Vector3(0.0f, 0.0f, m_aRingLights[0].Rotation.Z + fElapsedSec * 75);
            }
            else
            {
                ring.Rotation = new Vector3(0.0f, 180.0f, ring.Rotation.Z + fElapsedSec * 75);
                m_aRingLights[0].Rotation = new Vector3(0.0f, 180.0f, m_aRingLights[0].Rotation.Z + fElapsedSec * 75);
            }

            if (m_fTimeLeft >= 0.0f)
            {
                // The ring was not previously achieved.
                if (!m_bRingAchieved)
                {
                    m_aRingLights[0].Visible = false;

                    float fDistZ = Math.Abs(ring.Position.Z - m_Player.GetPosition().Z);

                    // Feasible area close between the player and the ring, filtering Z.
                    if (fDistZ < 500.0f)
                    {
                        Vector2 v2fRing = new Vector2(ring.Position.X, ring.Position.Y);
                        Vector2 v2fPlayer = new Vector2(m_Player.GetPosition().X, m_Player.GetPosition().Y);
                        // Feasible area close between the player and the ring.
                        if ((Vector2.Distance(v2fRing, v2fPlayer) < (5.0f * ring.Scale)))
                        {
                            m_aRingLights[0].Visible = true;

                            if (fDistZ < 2.0f)
                            {
                                m_bRingAchieved = true;
                                // Consecutive hits build the combo, and the score is (9 + level) ×
                                // combo. At level 1 with a third hit in a row that gives 10 × 3 =
                                // 30.
                                m_iCombo++;
                                m_Player.AddScore((9 + m_iCurrentLevel) * m_iCombo);

                                // Each hit adds 1 s below level 10, 0.5 s for levels 10–19, 0.25 s
                                // for levels 20–29 and nothing from 30. The player's rotation
                                // unlock flag follows the same level-10 boundary.
                                if (m_iCurrentLevel < 10) // The first levels are the simple ones.
                                {
                                    m_fTimeLeft += 1.0f;
                                    m_Player.m_bUnlockRotationAtLevel10 = false;
                                }
                                else
                                {
                                    m_Player.m_bUnlockRotationAtLevel10 = true;
                                    if (m_iCurrentLevel < 20)
                                    {
                                        m_fTimeLeft += 0.5f;
                                    }
                                    else if (m_iCurrentLevel < 30)
                                    {
                                        m_fTimeLeft += 0.25f;
                                    }
                                }

                                m_iCurrentLevelRingsAchieved++;
                                m_iTotalRingsAchieved++;
                                // The tenth ring of a level plays the level-up cue instead of the
                                // hit cue.
                                if (m_iCurrentLevelRingsAchieved == 10)
                                {
                                    m_SoundBank.PlayCue("level_up");
                                    StartNextLevel();
                                }
                                else
                                {
                                    // Play explosion sound.
                                    m_SoundBank.PlayCue("ring_achived");
                                }
                            }
                        }
                    }
                }
                // The ring was just passed.
                if (ring.Position.Z > m_Player.GetPosition().Z + 5.0f)
                {
                    // Boom!
                    if (!m_bRingAchieved)
                    {
                        // A miss resets the combo and requests a rumble pulse, which Update then
                        // drives.
                        m_iCombo = 0;

                        // Rumble when the player has missed a target.
                        m_bVibrating = true;
                        m_bWasVibrating = false;
                    }
                    // Update the ring to be rendered.
                    SpawnNewRing();
                }
            }
        }

        /// <summary>
        /// Checks each item against the player. An item counts as gone when it is within 10 units
        /// of the player or less than 5 units ahead in Z. It pays out only if it was near and time
        /// remains, and it is then re-initialised in place with a new type chosen from level-based
        /// odds. Items that are not gone simply update.
        /// </summary>
        public void UpdateItems(float fElapsedSec)
        {
            // The count is read once; items are recycled in place rather than removed, so the list
            // never changes size during the loop.
            int iNumItems = m_aItems.Count;
            Item item = null;
            for (int k = 0; k < iNumItems; k++)
            {
                item = m_aItems[k];

                bool bIsBehind = item.GetPosition().Z > (m_Player.GetPosition().Z - 5.0f);
                bool bIsNear = (Vector3.Distance(item.GetPosition(), m_Player.GetPosition()) < 10.0f);

                // The item is gone.
                if (bIsNear || bIsBehind)
                {
                    EItemType eItemType = item.GetItemType();
                    int iAddedPoints = 0;
                    float fAddedTime = 0.0f;
                    bool bCollected = false;
                    switch (eItemType)
                    {
                        case EItemType.EITEM_POINTS50:
                            // Point items scale with the current combo, so collecting one right
                            // after a miss (combo 0) gives 0 points.
                            iAddedPoints = 50 * m_iCombo;
                            bCollected = true;
                            break;
                        case EItemType.EITEM_POINTS75:
                            iAddedPoints = 75 * m_iCombo;
                            bCollected = true;
                            break;
                        case EItemType.EITEM_POINTS100:
                            iAddedPoints = 100 * m_iCombo;
                            bCollected = true;
                            break;
                        case EItemType.EITEM_POINTS250:
                            iAddedPoints = 250 * m_iCombo;
                            bCollected = true;
                            break;
                        // Time items give less than their names: TIME2 adds 1 s, TIME5 adds 3 s
                        // and TIME10 adds 5 s.
                        case EItemType.EITEM_TIME2:
                            fAddedTime = 1.0f;
                            break;
                        case EItemType.EITEM_TIME5:
                            fAddedTime = 3.0f;
                            break;
                        case EItemType.EITEM_TIME10:
                            fAddedTime = 5.0f;
                            break;
                    }
                    if (bIsNear)
                    {
                        if (m_fTimeLeft >= 0.0f)
                        {
                            if (bCollected)
                            {
                                m_SoundBank.PlayCue("monedas2");
                            }
                            else
                            {
                                m_SoundBank.PlayCue("time");
                            }
                            m_Player.AddScore(iAddedPoints);
                            m_fTimeLeft += fAddedTime;
                        }
                    }

                    // Spawn the item.

                    int iFirstChance = m_Random.Next(0, 100);
                    // The new spot is ring 8 minus half the vector to ring 9, which is half a gap
                    // on the player's side of ring 8 when the spacing is even.
                    Vector3 v3fPosition = m_aRings[8].Position -
                                ((m_aRings[9].Position - m_aRings[8].Position) / 2.0f);
                    EItemType eNewItemType = EItemType.EITEM_INVALID;

                    // Below level 5 the odds are 20% TIME2 and 80% 50 points. Each later band
                    // shifts the odds toward larger point items and rarer time items.
                    if (m_iCurrentLevel < 5)
                    {
                        if (iFirstChance < 20)
                        {
                            eNewItemType = EItemType.EITEM_TIME2;
                        }
                        else
                        {
                            eNewItemType = EItemType.EITEM_POINTS50;
                        }
                    }
                    else if (m_iCurrentLevel < 10)
                    {
                        // For levels 5–9: 5% TIME5, 15% TIME2, 20% 100 points, 30% 75 points and
                        // 30% 50 points.
                        if (iFirstChance < 5)
                        {
                            eNewItemType = EItemType.EITEM_TIME5;
                        }
                        else if (iFirstChance < 20)
                        {
                            eNewItemType = EItemType.EITEM_TIME2;
                        }
                        else if (iFirstChance < 40)
                        {
                            eNewItemType = EItemType.EITEM_POINTS100;
                        }
                        else if (iFirstChance < 70)
                        {
                            eNewItemType = EItemType.EITEM_POINTS75;
                        }
                        else
                        {
                            eNewItemType = EItemType.EITEM_POINTS50;
                        }
                    }
                    else if (m_iCurrentLevel < 20)
                    {
                        // For levels 10–19: 5% TIME10, 5% TIME5, 10% TIME2, 30% 75 points, 45% 100
                        // points and 5% 250 points.
                        if (iFirstChance < 5)
                        {
                            eNewItemType = EItemType.EITEM_TIME10;
                        }
                        else if (iFirstChance < 10)
                        {
                            eNewItemType = EItemType.EITEM_TIME5;
                        }
                        else if (iFirstChance < 20)
                        {
                            eNewItemType = EItemType.EITEM_TIME2;
                        }
                        else if (iFirstChance < 50)
                        {
                            eNewItemType = EItemType.EITEM_POINTS75;
                        }
                        else if (iFirstChance < 95)
                        {
                            eNewItemType = EItemType.EITEM_POINTS100;
                        }
                        else
                        {
                            eNewItemType = EItemType.EITEM_POINTS250;
                        }
                    }
                    else if (m_iCurrentLevel < 30)
                    {
                        // For levels 20–29: 2% TIME10, 3% TIME5, 5% TIME2, 40% 75 points, 40% 100
                        // points and 10% 250 points.
                        if (iFirstChance < 2)
                        {
                            eNewItemType = EItemType.EITEM_TIME10;
                        }
                        else if (iFirstChance < 5)
                        {
                            eNewItemType = EItemType.EITEM_TIME5;
                        }
                        else if (iFirstChance < 10)
                        {
                            eNewItemType = EItemType.EITEM_TIME2;
                        }
                        else if (iFirstChance < 50)
                        {
                            eNewItemType = EItemType.EITEM_POINTS75;
                        }
                        else if (iFirstChance < 90)
                        {
                            eNewItemType = EItemType.EITEM_POINTS100;
                        }
                        else
                        {
                            eNewItemType = EItemType.EITEM_POINTS250;
                        }
                    }
                    else
                    {
                        // From level 30: the same time odds as levels 20–29, then 20% 75 points,
                        // 20% 100 points and 50% 250 points.
                        if (iFirstChance < 2)
                        {
                            eNewItemType = EItemType.EITEM_TIME10;
                        }
                        else if (iFirstChance < 5)
                        {
                            eNewItemType = EItemType.EITEM_TIME5;
                        }
                        else if (iFirstChance < 10)
                        {
                            eNewItemType = EItemType.EITEM_TIME2;
                        }
                        else if (iFirstChance < 30)
                        {
                            eNewItemType = EItemType.EITEM_POINTS75;
                        }
                        else if (iFirstChance < 50)
                        {
                            eNewItemType = EItemType.EITEM_POINTS100;
                        }
                        else
                        {
                            eNewItemType = EItemType.EITEM_POINTS250;
                        }
                    }
                    // The item is reused without End being called first; Init is expected to reset
                    // its type and position.
                    item.Init(eNewItemType, v3fPosition, m_World);
                }
                else
                {
                    // Update the item.
                    item.Update(fElapsedSec);
                }
            }
        }

        /// <summary>
        /// Reads this player's pad. The triggers toggle and cycle the stereo view, Y toggles manual
        /// Y inversion, and one thumbstick steers. While time is above zero, the steering sets
        /// velocity, roll, pitch and the flight animation.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);

            int iPlayerIndex = (int)m_Player.m_PlayerIndex;

            GamePadState gamePadState = input.CurrentGamePadStates[iPlayerIndex];

            Vector3 v3fAvatarForward = Vector3.Zero;

            PlayerIndex playerIndex;

            // Toggle the stereo view.
            if (input.IsNewButtonPress(Buttons.LeftTrigger, null, out playerIndex))
            {
                // Presses from other controllers are ignored, so only the owner toggles stereo.
                if (playerIndex == m_Player.m_PlayerIndex)
                {
                    m_ScreenManager.SetStereo(!m_ScreenManager.GetStereo());
                }
            }

            if (input.IsNewButtonPress(Buttons.RightTrigger, null, out playerIndex))
            {
                // Cycling the stereo format only works while stereo is on.
                if ((playerIndex == m_Player.m_PlayerIndex) && m_ScreenManager.GetStereo())
                {
                    m_ScreenManager.SetNextStereoFormat();
                }
            }

            // Look up inputs for the active player profile.
            Vector2 leftThumbStick = gamePadState.ThumbSticks.Left;
            Vector2 rightThumbStick = gamePadState.ThumbSticks.Right;

            // Invert the Y-Axis if necessary applying the user preferences.
            float fInvertYAxis = 1.0f;

            // The profile's InvertYAxis preference sets the base sign; without a signed-in gamer
            // it stays 1.
            SignedInGamer gamer = Gamer.SignedInGamers[m_Player.m_PlayerIndex];
            if (gamer != null)
            {
                if (gamer.GameDefaults.InvertYAxis == true)
                {
                    fInvertYAxis = -1.0f;
                }
            }

            if (input.IsNewButtonPress(Buttons.Y, null, out playerIndex))
            {
                if (playerIndex == m_Player.m_PlayerIndex)
                {
                    m_bInvertY = !m_bInvertY;
                }
            }

            if (m_bInvertY)
            {
                fInvertYAxis = (-fInvertYAxis);
            }

            // Exactly one stick must be past the 0.1 dead zone. If both are pushed, neither steers
            // and the avatar just flies forward.
            if ((leftThumbStick.Length() > 0.1f) && (rightThumbStick.Length() <= 0.1f))
            {
                // Squaring while keeping the sign softens small deflections; a stick at 0.5 gives
                // 0.25.
                float fX = leftThumbStick.X * Math.Abs(leftThumbStick.X);
                v3fAvatarForward.X += fX;
                float fY = fInvertYAxis * (leftThumbStick.Y * Math.Abs(leftThumbStick.Y));
                // The stick's Y is negated before use, so the default pad direction pitches the
                // opposite way to the raw stick.
                v3fAvatarForward.Y += -fY;
            }
            else if ((rightThumbStick.Length() > 0.1f) && (leftThumbStick.Length() <= 0.1f))
            {
                float fX = rightThumbStick.X * Math.Abs(rightThumbStick.X);
                v3fAvatarForward.X += fX;
                float fY = fInvertYAxis * (rightThumbStick.Y * Math.Abs(rightThumbStick.Y));
                v3fAvatarForward.Y += -fY;
            }

            // Diagonal input is clamped to length 1, so steering never exceeds the straight-axis
            // maximum.
            if (v3fAvatarForward.Length() > 1.0f)
            {
                v3fAvatarForward.Normalize();
            }

            // Rotate the avatar.
            float fLevelStep = (0.5f + (0.01f * m_iCurrentLevel));
            float fLevelStepZ = (1.0f + (0.1f * m_iCurrentLevel));

            if (m_fTimeLeft > 0.0f)
            {
                // Lerp with 0.8 keeps 80% of the previous velocity and takes 20% of the new target
                // each frame, smoothing changes of direction.
                m_Player.GetAvatar().Velocity = Vector3.Lerp(new Vector3(v3fAvatarForward.X * fLevelStep, v3fAvatarForward.Y * fLevelStep, -fLevelStepZ),
                    m_Player.GetAvatar().Velocity, 0.8f);

                // Roll follows horizontal input (× 15) and pitch follows vertical input (× 10),
                // both scaled by the level factor.
                m_Player.SetRotation(m_Player.GetRotation() - Vector3.UnitZ * v3fAvatarForward.X * fLevelStep * 15);
                m_Player.SetRotation(m_Player.GetRotation() + Vector3.UnitX * v3fAvatarForward.Y * fLevelStep * 10);

                // Update animation
                if (v3fAvatarForward.X < -0.2f)
                {
                    m_Player.GetAvatar().SetAnimation(EAnimationType.TurnLeft);
                }
                else if (v3fAvatarForward.X > 0.2f)
                {
                    m_Player.GetAvatar().SetAnimation(EAnimationType.TurnRight);
                }
                else if ((v3fAvatarForward.Y > 0.2f) || (v3fAvatarForward.Y < -0.2f))
                {
                    m_Player.GetAvatar().SetAnimation(EAnimationType.TurnUpDown);
                }
                else
                {
                    if (m_iCurrentLevel >= 10)
                    {
                        m_Player.GetAvatar().SetAnimation(EAnimationType.FlyHandsUp);
                    }
                    else
                    {
                        m_Player.GetAvatar().SetAnimation(EAnimationType.FlyHandsBack);
                    }
                }
            }
            else
            {
                // Once time is up the rotation is left unchanged; Update's time-out branch drives
                // the pose instead.
                m_Player.SetRotation(m_Player.GetRotation() - Vector3.UnitZ * 0.0f);
                m_Player.SetRotation(m_Player.GetRotation() + Vector3.UnitX * 0.0f);
            }
        }

        /// <summary>
        /// Stereo-pass variant. It draws the scene for the given eye, then the HUD in its own
        /// SpriteBatch Begin/End pair.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, ECameraStereoPass eCameraStereoPass)
        {
            base.Draw(spriteBatch, eCameraStereoPass);

            spriteBatch.Begin();

            DrawGUI(spriteBatch);

            spriteBatch.End();
        }

        /// <summary>
        /// Mono variant with the same HUD pass.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);

            spriteBatch.Begin();

            DrawGUI(spriteBatch);

            spriteBatch.End();
        }

        /// <summary>
        /// Draws the HUD. Each text is drawn twice, once in black offset by one pixel as a shadow
        /// and then in colour. Score and level turn lime green when they beat the stored best.
        /// While the game is running it adds the timer, the combo, the stereo controls and the
        /// early hints; otherwise it shows the end screen.
        /// </summary>
        private void DrawGUI(SpriteBatch spriteBatch)
        {
            Rectangle titleSafeArea = m_Viewport.TitleSafeArea;
            Color colTextColor = Color.FloralWhite;
            if (m_Player.GetMatchScore() > m_iBestScore)
            {
                colTextColor = Color.LimeGreen;
            }
            spriteBatch.DrawString(m_ScreenManager.Font, "Score: " + m_Player.GetMatchScore().ToString(),
                new Vector2(titleSafeArea.Left, titleSafeArea.Top + 10) + Vector2.One, Color.Black);
            spriteBatch.DrawString(m_ScreenManager.Font, "Score: " + m_Player.GetMatchScore().ToString(),
                new Vector2(titleSafeArea.Left, titleSafeArea.Top + 10), colTextColor);

            colTextColor = Color.FloralWhite;
            if (m_iCurrentLevel > m_iBestLevel)
            {
                colTextColor = Color.LimeGreen;
            }
            spriteBatch.DrawString(m_ScreenManager.Font, "Level " + m_iCurrentLevel.ToString(),
                new Vector2(titleSafeArea.Left, titleSafeArea.Top) + (60.0f * Vector2.UnitY) + Vector2.One, Color.Black);
            spriteBatch.DrawString(m_ScreenManager.Font, "Level " + m_iCurrentLevel.ToString(),
                new Vector2(titleSafeArea.Left, titleSafeArea.Top) + (60.0f * Vector2.UnitY), colTextColor);


            // This calls IsGameOver, which in trial mode above level 5 also halves the remaining
            // time.
            if (IsGameOver() == false)
            {
                if (Guide.IsTrialMode)
                {
                    string strText = "Get Full Game";

                    Vector2 v2fPosition = new Vector2(titleSafeArea.Left + 100, titleSafeArea.Bottom - 100);

                    float fMarginToBottom = 30.0f;
                    Color color = Color.White;
                    float fTrialImageScale = 0.50f;
                    float fTextScale = 0.75f;

                    // Glyphs from the button font are drawn as controller icons; half their
                    // measured size is used as the origin to centre them.
                    Vector2 v2fTrialCenter = m_ScreenManager.FontButtons.MeasureString("&") / 2;

                    v2fPosition.Y = (m_Viewport.TitleSafeArea.Bottom - fMarginToBottom - v2fTrialCenter.Y / 2);

                    // Draw the title button
                    spriteBatch.DrawString(m_ScreenManager.FontButtons, "&", v2fPosition,
                        color, 0, v2fTrialCenter, fTrialImageScale, SpriteEffects.None, 0);

                    v2fTrialCenter = m_ScreenManager.Font.MeasureString(strText) / 2;
                    v2fPosition.Y += fMarginToBottom;
                    spriteBatch.DrawString(m_ScreenManager.Font, strText, (v2fPosition + Vector2.One),
                        Color.Black, 0, v2fTrialCenter, fTextScale, SpriteEffects.None, 0);

                    spriteBatch.DrawString(m_ScreenManager.Font, strText, v2fPosition,
                    color, 0, v2fTrialCenter, fTextScale, SpriteEffects.None, 0);
                }

                // Time remaining.
                float fTimeLeft = m_fTimeLeft < 0 ? 0.0f : m_fTimeLeft;
                TimeSpan t = TimeSpan.FromSeconds(fTimeLeft);

                // Pick the colour of the remaining time.
                Color timecolor = Color.LimeGreen;
                // The timer is shown in red under 10 s, orange under 20 s and lime green
                // otherwise.
                if (t.TotalSeconds < 10)
                {
                    timecolor = Color.Red;
                }
                else if (t.TotalSeconds < 20)
                {
                    timecolor = Color.Orange;
                }

                spriteBatch.Draw(m_TexClock, new Vector2(titleSafeArea.Right - m_TexClock.Width, titleSafeArea.Top),
                    Color.White);
                string strTime = "";
                // The format is minutes:seconds with a quote mark, padding the seconds to two
                // digits; 65.4 s shows as 1:05".
                strTime += t.Minutes.ToString() + ":";
                if (t.Seconds < 10)
                {
                    strTime += "0";
                }
                strTime += t.Seconds.ToString() + "\"";
                Vector2 v2fTimePosition = new Vector2(titleSafeArea.Right - m_TexClock.Width - 200, titleSafeArea.Top + 30);
                spriteBatch.DrawString(m_ScreenManager.FontBig, strTime, (v2fTimePosition + Vector2.One),
                    Color.Black);
                spriteBatch.DrawString(m_ScreenManager.FontBig, strTime, v2fTimePosition,
                    timecolor);

                // A combo of 0 is shown as x1.
                int iShownCombo = (m_iCombo <= 0 ? 1 : m_iCombo);
                spriteBatch.DrawString(m_ScreenManager.Font, "Combo", new Vector2(titleSafeArea.Left, titleSafeArea.Top) +
                    (210.0f * Vector2.UnitY) + Vector2.One, Color.Black);
                spriteBatch.DrawString(m_ScreenManager.Font, "Combo", new Vector2(titleSafeArea.Left, titleSafeArea.Top) +
                    (210.0f * Vector2.UnitY), Color.FloralWhite);

                // The combo text grows by 2.5% per combo step and is capped at 3× scale, which a
                // combo of 80 reaches.
                float fScale = ((m_iCombo * 0.025f) + 1);
                fScale = fScale < 3 ? fScale : 3;
                spriteBatch.DrawString(m_ScreenManager.Font, "x" + iShownCombo.ToString(),
                    new Vector2(titleSafeArea.Left, titleSafeArea.Top) + (260.0f * Vector2.UnitY) + Vector2.One, Color.Black,
                    0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0.0f);
                spriteBatch.DrawString(m_ScreenManager.Font, "x" + iShownCombo.ToString(),
                    new Vector2(titleSafeArea.Left, titleSafeArea.Top) + (260.0f * Vector2.UnitY), Color.Blue,
                    0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0.0f);

                Vector2 v2fCenter = m_ScreenManager.FontButtons.MeasureString(",");

                Vector2 v2fCenterPlus = m_ScreenManager.FontButtons.MeasureString("+");
                float fImageScale = 0.5f;

                // Indexed by the current stereo format, matching the load order in Init.
                Texture2D texStereoMode = m_aStereoTextures[(int)m_ScreenManager.GetStereoFormat()];
                // Button.
                spriteBatch.DrawString(m_ScreenManager.FontButtons, ",",
                    new Vector2(titleSafeArea.Right - (texStereoMode.Width + v2fCenterPlus.X / 2.0f * fImageScale),
                        titleSafeArea.Bottom - (v2fCenter.Y * fImageScale * 0.5f)) - ((v2fCenter * fImageScale) / 2),
                        (m_ScreenManager.GetStereo() ? Color.Gray : Color.White),
                    0.0f, Vector2.Zero, fImageScale, SpriteEffects.None, 1.0f);

                // Text;
                spriteBatch.DrawString(m_ScreenManager.Font, "3D",
                    new Vector2(titleSafeArea.Right - (texStereoMode.Width / 2) - (m_ScreenManager.Font.MeasureString("3D").X * 0.66f),
                        titleSafeArea.Bottom - (v2fCenter.Y * fImageScale / 2)) - ((v2fCenter * fImageScale) / 2)
                        + Vector2.One,
                        Color.Black, 0, Vector2.Zero, 2.0f,
                        SpriteEffects.None, 1.0f);
                spriteBatch.DrawString(m_ScreenManager.Font, "3D",
                    new Vector2(titleSafeArea.Right - (texStereoMode.Width / 2) - (m_ScreenManager.Font.MeasureString("3D").X * 0.66f),
                        titleSafeArea.Bottom - (v2fCenter.Y * fImageScale / 2)) - ((v2fCenter * fImageScale) / 2),
                        (m_ScreenManager.GetStereo() ? Color.Gray : Color.Yellow), 0, Vector2.Zero, 2.0f,
                        SpriteEffects.None, 1.0f);

                // Show the stereo format if 3D is being used.
                if (m_ScreenManager.GetStereo() == true)
                {
                    // Draw the stereo vision icon.
                    spriteBatch.Draw(texStereoMode,
                        new Vector2(titleSafeArea.Right - texStereoMode.Width,
                            titleSafeArea.Bottom - texStereoMode.Height - (v2fCenterPlus.Y * fImageScale)),
                            Color.White);
                    // Button.
                    spriteBatch.DrawString(m_ScreenManager.FontButtons, "+",
                        new Vector2(titleSafeArea.Right - (texStereoMode.Width + v2fCenterPlus.X / 2.0f * fImageScale),
                        titleSafeArea.Bottom - (v2fCenterPlus.Y * fImageScale * 1.5f)) - ((v2fCenterPlus * fImageScale) / 2),
                        Color.White,
                    0.0f, Vector2.Zero, fImageScale, SpriteEffects.None, 1.0f);
                }

                // The hints are shown only during the first 5 s of gameplay time, which
                // StartNewGame resets.
                if (m_fGameplayTime < 5.0f)
                {
                    spriteBatch.DrawString(m_ScreenManager.FontButtons, "(",
                        new Vector2(titleSafeArea.Center.X, titleSafeArea.Center.Y + 180) -
                        ((m_ScreenManager.FontButtons.MeasureString("(") / 2.0f) * 0.5f),
                         Color.White, 0.0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0.0f);

                    string strInvertText = "Press the Y Button to invert Y-movement";
                    Vector2 v2fTextPosition = new Vector2(titleSafeArea.Center.X, titleSafeArea.Center.Y) - m_ScreenManager.FontSmall.MeasureString(strInvertText) / 2.0f + (230.0f * Vector2.UnitY);
                    spriteBatch.DrawString(m_ScreenManager.FontSmall, strInvertText, v2fTextPosition + Vector2.One, Color.Black);
                    spriteBatch.DrawString(m_ScreenManager.FontSmall, strInvertText, v2fTextPosition, Color.White);
                }
            }
            else
            {
                DrawEndScreen(spriteBatch);
            }
        }

        /// <summary>
        /// Centres one message 160 pixels above the centre of the title-safe area, with a one-pixel
        /// shadow. Trial mode takes priority, then a beaten score or level, then the retry prompt.
        /// </summary>
        private void DrawEndScreen(SpriteBatch spriteBatch)
        {
            Rectangle titleSafeArea = m_Viewport.TitleSafeArea;

            string strRetry = "";

            if (Guide.IsTrialMode)
            {
                strRetry = "Get the Full Game for Unlimited gameplay!";
            }
            else if ((m_Player.GetMatchScore() > m_iBestScore) || (m_iCurrentLevel > m_iBestLevel))
            {
                strRetry = "            Congratulations!\nYou have reached a new High Score!";
            }
            else
            {
                strRetry = "Try again to beat your High Score!";
            }
            Vector2 v2fCenter = m_ScreenManager.Font.MeasureString(strRetry);
            spriteBatch.DrawString(m_ScreenManager.Font, strRetry,
            new Vector2(titleSafeArea.Center.X, titleSafeArea.Center.Y - 160) - (v2fCenter / 2) + Vector2.One,
                Color.Black);
            spriteBatch.DrawString(m_ScreenManager.Font, strRetry,
            new Vector2(titleSafeArea.Center.X, titleSafeArea.Center.Y - 160) - (v2fCenter / 2),
                Color.Khaki);
        }
    }
}
