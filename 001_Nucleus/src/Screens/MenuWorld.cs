/*
 * Builds the menu background scene. It loads settings.config and installs a new camera, the
 * settings, render layers and a world of radius 2000 into the shared GameState. It then creates
 * the petri dish background, a nucleus and two lights, and feeds three scenes' output textures
 * into a composite scene. Update animates the background and nucleus and makes the ambient light
 * flicker. Draw renders the three scenes, composites them, and hands the result to bloom.
 */
using Nucleus.Entities;
using Nucleus.FX.Bloom;
using Nucleus.Scenes;
using PelraFen;
using PelraFen.Effects;
using PelraFen.Entities;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Settings = Nucleus.Config.Settings;

namespace Nucleus.Screens
{
    public class MenuWorld
    {
        private readonly PetriDishBackgroundScene _petriDishBackgroundScene;
        private readonly EntitiesScene _entityScene;
        private readonly LightShaftsScene _lightShaftsScene;
        private readonly BloomEffect _bloomEffect;
        private readonly Material _composeSceneMaterial;
        private PetriDishBackground _petriDishBackground;
        private Entities.Nucleus _nucleus;
        private Light _largeAmbientLight;
        private CompositeScene _compositeScene;
        
        public MenuWorld()
        {
            // Settings and World must be in GameState before any entity is created, because entity
            // constructors such as those of Mine and StarDude read GameState.Instance.Settings and
            // World.
            Settings settings = new Settings();
            settings.LoadConfig("settings.config");
            
            var gameState = GameState.Instance;
            
            gameState.Camera = new Camera2D();
            gameState.Settings = settings;
            gameState.RenderLayers = new RenderLayers();
            
            // A centre of (2000, 2000) with radius 2000 makes the dish span 0 to 4000 on both
            // axes.
            var world = new World
            {
                WorldRadius = 2000,
                WorldCenter = new Vector2(2000, 2000),
                CollisionGrid = new PelraFen.Collision.CollisionGrid(400, 100, 100)
            };

            gameState.World = world;
            _bloomEffect = new BloomEffect();

            // The background is spawned here, while the nucleus is only constructed and is driven
            // by hand from Update.
            _petriDishBackground = new PetriDishBackground();
            _petriDishBackground.Spawn();
            _nucleus = new Entities.Nucleus();

            AddLights();
            
            _petriDishBackgroundScene = new PetriDishBackgroundScene(_petriDishBackground);
            _entityScene = new EntitiesScene(null);
            _lightShaftsScene = new LightShaftsScene();
            _compositeScene = new CompositeScene();

            var petriBackgroundMaterial = new Material
            {
                TextureHandle = _petriDishBackgroundScene.OutputTargetHandle.Value
            };

            var entitiesMaterial = new Material
            {
                TextureHandle = _entityScene.OutputTargetHandle.Value,
                BlendStateHandle = 0
            };

            var lightShaftsMaterial = new Material
            {
                TextureHandle = _lightShaftsScene.OutputTargetHandle.Value,
                BlendStateHandle = 1
            };
            
            // The three materials are added with the values 0, 1 and 2: background, entities, then
            // light shafts.
            _compositeScene.AddSceneTexture(petriBackgroundMaterial, 0u);
            _compositeScene.AddSceneTexture(entitiesMaterial, 1u);
            _compositeScene.AddSceneTexture(lightShaftsMaterial, 2u);
        }

        private void AddLights()
        {
            var cyanLight = Entity<Light>.New();
            // Both lights sit at the world centre. This one is a local and is never touched after
            // Spawn.
            cyanLight.Position = new Vector2(2000, 2000);
            cyanLight.Sprite.Color = new Color(25, 56, 135, 255);
            cyanLight.Radius = 400;
            cyanLight.Density = 10.6f;
            cyanLight.Weight = 1.9f;
            cyanLight.Decay = 0.98f;
            cyanLight.Exposure.Value = 1.9f;
            cyanLight.DrawLightShaftsEffect = true;
            cyanLight.Spawn();

            _largeAmbientLight = Entity<Light>.New();
            _largeAmbientLight.Position = new Vector2(2000, 2000);
            _largeAmbientLight.Sprite.Color = new Color(223, 106, 12, 255);
            _largeAmbientLight.Exposure.Value = 0.31f;
            _largeAmbientLight.Decay = 1;
            _largeAmbientLight.Density = 10.6f;

            _largeAmbientLight.Radius = 2000;
            _largeAmbientLight.DrawLightShaftsEffect = true;

            _largeAmbientLight.Spawn();
        }

        public void Shutdown()
        {
            // Only the background is deactivated here; the lights and nucleus are not.
            _petriDishBackground.Deactivate();
        }

        public void Update()
        {
            _petriDishBackground.Update();
            _nucleus.Update();
            // A random walk of between -0.01 and 0.01 per frame, held within [0.1, 0.3]. The
            // starting 0.31 moves by at most 0.01, so the first Update always clamps it to 0.3.
            _largeAmbientLight.Exposure.Value +=  (float)(GlobalState.Random.NextDouble() - 0.5) * 0.02f ;

            if (_largeAmbientLight.Exposure.Value < 0.1f)
            {
                _largeAmbientLight.Exposure.Value = 0.1f;
                return;
            }

            if (_largeAmbientLight.Exposure.Value > 0.3f)
            {
                _largeAmbientLight.Exposure.Value = 0.3f;
            }
        }
        
        public void Draw()
        {
            // Each scene must render its output before the composite reads it, and bloom reads the
            // composite's output last.
            _petriDishBackgroundScene.Draw();
            _entityScene.Draw();
            _lightShaftsScene.Draw();
            _compositeScene.Draw();
            _bloomEffect.Draw(_compositeScene.OutputTargetHandle.Value);
        }
    }
}
