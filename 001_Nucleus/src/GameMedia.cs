/*
 * Loads shared render assets into static fields that other code reads after a single Load call.
 * Load creates the in-game font handle, then builds the particle materials, each pairing a texture
 * handle with a particle effect handle and registering it with the engine. Last comes the flagella
 * material, backed by a named 1x1 texture that is created only if the engine has none under that
 * name. Everything goes through the Engine singleton, so Load has to run after the engine can load
 * textures and effects.
 */
using PelraFen;
using PelraFen.Content;
using PelraFen.Debug;
using PelraFen.Effects;
using NLog;

namespace Nucleus
{
    public class GameMedia
    {
        /// <summary>
        /// An engine font handle, not a font object; pass it to the engine's text calls.
        /// </summary>
        public static int InGameFontHandle;

        public static Material BadBacteria,
            PetriDishTexture,
            WormBacteria,
            LaserProjectile,
            HomingProjectile,
            DeathCircle,
            BackgroundCellMaterial,
            BackgroundCellMaterialTwo,
            Prokaryotic,
            BloodCell,
            Flagella,
            ShipMaterial,
            InvulnerabilityMaterial,
            NucleusMaterial,
            ManaMaterial,
            ShieldMaterial,
            Laser,
            Mine,
            WeaponUp,
            VulcanCannonProjectile,
            InfectionMaterial,
            RadarMaterial;

        /// <summary>
        /// Filled in by CreateParticleMaterials; each one is registered with the engine right after
        /// it is built.
        /// </summary>
        public static ParticleMaterial SparkParticleMaterial,
                                       WormExplosionParticleMaterial,
                                       PetriDishBackgroundParticleMaterial,
                                       PetriDishCellEffectParticleMaterial,
                                       RoundParticleMaterial,
                                       StarParticleMaterial,
                                       HomingProjectileParticleMaterial,
                                       NucleusWarpParticleMaterial,
                                       NucleusStarburstParticleMaterial,
                                       PlayerExplosionStreaksParticleMaterial;

        public static Material UICircle;

        /// <summary>
        /// A static logger shared by all GameMedia instances.
        /// </summary>
        private static Logger _logger = Logging.GetLogger("GameMedia");

        public void Load()
        {
            // This warning is written on every Load call.
            _logger.Warn("Loading assets through GameMedia. Get rid of this.");
            var engine = Engine.Instance;
            InGameFontHandle = Engine.Instance.CreateSpriteFontFromFile("fonts\\neuropolitical_18");

            // Order: UI textures, then particle materials, then the flagella material; these steps
            // do not read each other's results.
            CreateUITextures(engine);
            CreateParticleMaterials(engine);
            CreateFlagellaMaterial();
        }

        private static void CreateParticleMaterials(Engine engine)
        {
            // Sparks, worm explosion, round, star, homing, nucleus warp and player streak
            // materials use the plain ParticleEffect shader. The two petri dish materials and the
            // starburst use the random-rotation variant.
            SparkParticleMaterial = new ParticleMaterial
                                    {
                                        TextureHandle = engine.LoadTextureFromFile("Textures\\Particles\\spark"),
                                        EffectHandle = engine.CreateEffectFromFile("Shaders\\ParticleEffect"),
                                    };

            // The material is registered right after it is built, so the engine knows it before
            // any particle system uses it.
            engine.RegisterMaterial(SparkParticleMaterial);
            WormExplosionParticleMaterial = new ParticleMaterial()
                                            {
                                                TextureHandle = engine.LoadTextureFromFile("Textures\\Particles\\WormExplosionParticle"),
                                                EffectHandle = engine.CreateEffectFromFile("Shaders\\ParticleEffect"),
                                                };

            engine.RegisterMaterial(WormExplosionParticleMaterial);

            // Random-rotation shader, unlike the spark and worm materials above.
            PetriDishCellEffectParticleMaterial = new ParticleMaterial
                                               {
                                                   TextureHandle = engine.LoadTextureFromFile("Textures\\Particles\\fluid_background"),
                                                   EffectHandle = engine.CreateEffectFromFile("Shaders\\ParticleEffect_randomRotation")
                                               };
            engine.RegisterMaterial(PetriDishCellEffectParticleMaterial);

            PetriDishBackgroundParticleMaterial = new ParticleMaterial
                                               {
                                                   TextureHandle = engine.LoadTextureFromFile("Textures\\Particles\\fluid_backgroundLarge"),
                                                   EffectHandle = engine.CreateEffectFromFile("Shaders\\ParticleEffect_randomRotation")
                                               };
            engine.RegisterMaterial(PetriDishBackgroundParticleMaterial);

            RoundParticleMaterial = new ParticleMaterial
                                    {
                                        TextureHandle = engine.LoadTextureFromFile("Textures\\Particles\\RoundParticle"),
                                        EffectHandle = engine.CreateEffectFromFile("Shaders\\ParticleEffect")
                                    };
            engine.RegisterMaterial(RoundParticleMaterial);

            StarParticleMaterial = new ParticleMaterial()
                                   {
                                       TextureHandle = engine.LoadTextureFromFile("Textures\\Particles\\Star"),
                                       EffectHandle = engine.CreateEffectFromFile("Shaders\\ParticleEffect")
                                   };
            engine.RegisterMaterial(StarParticleMaterial);

            HomingProjectileParticleMaterial = new ParticleMaterial
                                    {
                                        TextureHandle = engine.LoadTextureFromFile("Textures\\Particles\\homingProjectile"),
                                        EffectHandle = engine.CreateEffectFromFile("Shaders\\ParticleEffect")
                                    };
            engine.RegisterMaterial(HomingProjectileParticleMaterial);

            NucleusWarpParticleMaterial = new ParticleMaterial
                                    {
                                        TextureHandle = engine.LoadTextureFromFile("Textures\\Particles\\NucleusWarp"),
                                        EffectHandle = engine.CreateEffectFromFile("Shaders\\ParticleEffect")
                                    };
            engine.RegisterMaterial(NucleusWarpParticleMaterial);

            // Starburst uses the random-rotation shader like the petri dish materials.
            NucleusStarburstParticleMaterial = new ParticleMaterial
                                               {
                                                   TextureHandle = engine.LoadTextureFromFile("Textures\\Particles\\NucleusStarburst"),
                                                   EffectHandle = engine.CreateEffectFromFile("Shaders\\ParticleEffect_randomRotation")
                                               };
            engine.RegisterMaterial(NucleusStarburstParticleMaterial);

            PlayerExplosionStreaksParticleMaterial = new ParticleMaterial
                                         {
                                             TextureHandle = engine.LoadTextureFromFile("Textures\\Particles\\PlayerExplosionStreak"),
                                             EffectHandle = engine.CreateEffectFromFile("Shaders\\ParticleEffect")
                                         };
            engine.RegisterMaterial(PlayerExplosionStreaksParticleMaterial);
        }

        private void CreateUITextures(Engine engine)
        {
        }

        /// <summary>
        /// Builds the flagella material from a one-pixel texture made from the byte array below and
        /// the Textured2D shader.
        /// </summary>
        private void CreateFlagellaMaterial()
        {
            // Four bytes for a single pixel, passed by ref to CreateTexture.
            byte[] white = { 202, 247, 73, 255 };

            var handle = Engine.Instance.GetTextureHandleByName("ProkaryoticFlagellum");
            // A handle of -1 is treated as not found, so a second Load reuses the named texture
            // instead of creating another.
            if (handle == -1)
            {
                handle = Engine.Instance.CreateTexture("ProkaryoticFlagellum", 1, 1, ref white);
            }
            // The material is rebuilt and registered on each call even when the texture already
            // existed.
            Flagella = new Material { TextureHandle = handle, EffectHandle = Engine.Instance.CreateEffectFromFile("Shaders\\Textured2D") };
            Engine.Instance.RegisterMaterial(Flagella);
        }
    }
}
