using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PoniesVsDragons.GameStateManagement;
using PoniesVsDragons.ParticleEngine;
using Xunit;

namespace PoniesVsDragons.Tests
{
    /// <summary>
    /// The game's particle systems drawn for real, with the game's particle effect, into a render
    /// target that is read back.
    /// </summary>
    [Collection("Game")]
    public class ParticleTests
    {
        private const int Size = 128;

        private readonly GameHost host;

        public ParticleTests(GameHost host)
        {
            this.host = host;
        }

        [Fact]
        public void ParticlesAppearAndRetireByAge()
        {
            host.ToMainMenu();
            host.Run(() =>
            {
                GraphicsDevice device = host.Game.GraphicsDevice;
                BurnParticleSystem system = NewBurnSystem(device);
                Assert.Equal(TimeSpan.FromSeconds(1), system.ParticleDuration);
                using (RenderTarget2D target = NewTarget(device))
                {
                    Assert.Equal(0, LitPixels(DrawSystems(device, target, system), 0, Size));

                    for (int i = 0; i < 10; i++)
                    {
                        system.AddParticle(Vector3.Zero, Vector3.Zero);
                    }
                    // A newborn particle is still transparent; a third of the way through its
                    // life it is near its brightest.
                    system.Update(Step(0.3));
                    Color[] young = DrawSystems(device, target, system);
                    Assert.True(LitPixels(young, 0, Size) > 20, "no particle drawn at a third of its life");
                    Assert.Equal(10, ActiveCount(system));

                    // Past the duration the next Update retires them all, and nothing is drawn.
                    system.Update(Step(0.8));
                    Assert.Equal(0, ActiveCount(system));
                    Assert.Equal(0, LitPixels(DrawSystems(device, target, system), 0, Size));
                }
            });
        }

        [Fact]
        public void RingWrapsAndDrawsBothPartsOfTheLiveRange()
        {
            host.ToMainMenu();
            host.Run(() =>
            {
                GraphicsDevice device = host.Game.GraphicsDevice;
                BurnParticleSystem system = NewBurnSystem(device);
                Vector3 left = new Vector3(-50, 0, 0);
                Vector3 right = new Vector3(50, 0, 0);
                using (RenderTarget2D target = NewTarget(device))
                {
                    // 60 particles live and die out of view, and their slots are freed after a few
                    // draws.
                    Vector3 outOfView = new Vector3(0, 500, 0);
                    for (int i = 0; i < 60; i++)
                    {
                        system.AddParticle(outOfView, Vector3.Zero);
                    }
                    system.Update(Step(0.3));
                    DrawSystems(device, target, system);
                    system.Update(Step(0.8));
                    for (int i = 0; i < 4; i++)
                    {
                        DrawSystems(device, target, system);
                        system.Update(Step(0));
                    }
                    Assert.Equal(60, Ring(system, "firstActiveParticle"));
                    Assert.Equal(60, Ring(system, "firstRetiredParticle"));

                    // 40 fill the ring's end on the right, then more go round to its start on the
                    // left (over the slots the first 60 used) until the ring is full; the surplus
                    // is dropped.
                    for (int i = 0; i < 40; i++)
                    {
                        system.AddParticle(right, Vector3.Zero);
                    }
                    Assert.Equal(0, Ring(system, "firstFreeParticle"));
                    for (int i = 0; i < 200; i++)
                    {
                        system.AddParticle(left, Vector3.Zero);
                    }
                    Assert.Equal(59, Ring(system, "firstFreeParticle"));
                    Assert.Equal(99, ActiveCount(system));

                    system.Update(Step(0.3));
                    Color[] wrapped = DrawSystems(device, target, system);
                    Assert.True(Ring(system, "firstActiveParticle") > Ring(system, "firstFreeParticle"), "the live range did not wrap");
                    Assert.True(LitPixels(wrapped, Size * 6 / 10, Size) > 20, "the end of the ring (right) was not drawn");
                    Assert.True(LitPixels(wrapped, 0, Size * 4 / 10) > 20, "the start of the ring (left) was not drawn");

                    system.Update(Step(0.8));
                    Assert.Equal(0, ActiveCount(system));
                    Assert.Equal(0, LitPixels(DrawSystems(device, target, system), 0, Size));
                }
            });
        }

        [Fact]
        public void HeroAttackTrailIsDrawnInAMatch()
        {
            GameplayScreen match = host.StartMatch(Faction.PONY);
            ParticleManager particleManager = (ParticleManager)Field(match, "particleManager");
            Camera camera = (Camera)Field(match, "camera");
            HashSet<ParticleEmitterEntity> before = host.Run(() => new HashSet<ParticleEmitterEntity>(Entities(particleManager)));

            // With the pointer above the hero, the hero turns to face up the screen; a left click
            // then fires its attack that way, and the projectile trails particles.
            ModelManager models = (ModelManager)Field(match, "modelManager");
            host.MoveMouse(640, 200);
            host.FramesUntil(() => Math.Abs(Math.IEEERemainder(models.PlayerHero.Facing - models.PlayerHero.DesiredFacing, MathHelper.TwoPi)) < 0.01, 120);
            host.Click(640, 200);
            RenderTarget2D target = host.Run(() => NewTarget(host.Game.GraphicsDevice));
            try
            {
                host.FramesUntil(() =>
                {
                    List<ParticleEmitterEntity> added = Entities(particleManager).Where(e => !before.Contains(e)).ToList();
                    if (added.Count == 0)
                    {
                        return false;
                    }
                    GraphicsDevice device = host.Game.GraphicsDevice;
                    Color[] pixels = Draw(device, target, () =>
                    {
                        foreach (ParticleEmitterEntity entity in added)
                        {
                            entity.Draw(new GameTime(), camera);
                        }
                    });
                    return LitPixels(pixels, 0, Size) > 0;
                }, 60);
            }
            finally
            {
                host.Run(() => target.Dispose());
            }
        }


        private static BurnParticleSystem NewBurnSystem(GraphicsDevice device)
        {
            BurnParticleSystem system = new BurnParticleSystem(device, AssetManager.GetEffect("ParticleEffect"),
                AssetManager.GetParticle("fire"), 0.1f, TimeSpan.FromSeconds(1));
            system.Initialize();
            system.LoadContent();
            return system;
        }

        private static RenderTarget2D NewTarget(GraphicsDevice device)
        {
            return new RenderTarget2D(device, Size, Size, false, SurfaceFormat.Color, DepthFormat.Depth24);
        }

        private static GameTime Step(double seconds)
        {
            return new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds));
        }

        /// <summary>
        /// Draws the system seen from 100 units along +Z, looking at the origin with a 90 degree
        /// view, so x = -50 and x = 50 fall a quarter of the way in from each side.
        /// </summary>
        private static Color[] DrawSystems(GraphicsDevice device, RenderTarget2D target, ParticleSystem system)
        {
            return Draw(device, target, () =>
            {
                system.SetCamera(Matrix.CreateLookAt(new Vector3(0, 0, 100), Vector3.Zero, Vector3.Up),
                                 Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver2, 1, 1, 1000));
                system.Draw(new GameTime());
            });
        }

        /// <summary>
        /// Runs the drawing into the cleared target and reads it back, then gives the device back
        /// its back buffer and states so the game draws on as before.
        /// </summary>
        private static Color[] Draw(GraphicsDevice device, RenderTarget2D target, Action draw)
        {
            BlendState blend = device.BlendState;
            DepthStencilState depth = device.DepthStencilState;
            RasterizerState rasterizer = device.RasterizerState;
            device.SetRenderTarget(target);
            try
            {
                device.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Black, 1, 0);
                draw();
            }
            finally
            {
                device.SetRenderTarget(null);
                device.BlendState = blend;
                device.DepthStencilState = depth;
                device.RasterizerState = rasterizer;
            }
            Color[] pixels = new Color[Size * Size];
            target.GetData(pixels);
            return pixels;
        }

        /// <summary>Pixels brighter than near-black in the columns [fromX, toX).</summary>
        private static int LitPixels(Color[] pixels, int fromX, int toX)
        {
            int lit = 0;
            for (int y = 0; y < Size; y++)
            {
                for (int x = fromX; x < toX; x++)
                {
                    Color c = pixels[y * Size + x];
                    if (c.R + c.G + c.B > 30)
                    {
                        lit++;
                    }
                }
            }
            return lit;
        }

        private static int Ring(ParticleSystem system, string name)
        {
            return (int)typeof(ParticleSystem).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(system);
        }

        /// <summary>Particles added and not yet retired: the active and new ranges of the ring.</summary>
        private static int ActiveCount(ParticleSystem system)
        {
            ParticleSettings settings = (ParticleSettings)typeof(ParticleSystem)
                .GetField("settings", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(system);
            int capacity = settings.MaxParticles;
            return (Ring(system, "firstFreeParticle") - Ring(system, "firstActiveParticle") + capacity) % capacity;
        }

        private static object Field(object owner, string name)
        {
            return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        private static List<ParticleEmitterEntity> Entities(ParticleManager particleManager)
        {
            return (List<ParticleEmitterEntity>)Field(particleManager, "particleEmitterEntities");
        }
    }
}
