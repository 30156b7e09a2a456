/*
 * Loads the game's assets through an XNA ContentManager and serves them by short name from five
 * static dictionaries, one per asset kind. LoadAssets stores the manager, then runs five group
 * loaders, each of which passes its assets through LoadAsset. That method updates Message and adds
 * the loaded object under its key. A loading screen can poll NumberOfLoadedAssets against
 * TotalNumberOfAssets, along with Message and Loaded, which turns true only after the last group
 * finishes. The getters need LoadAssets to have run, since a name not yet added is missing from
 * its dictionary.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace PoniesVsDragons
{
    static class AssetManager
    {
        /// <summary>
        /// Chooses which dictionary LoadAsset fills and which content type it loads; PARTICLES
        /// loads Texture2D like TEXTURES but keeps them apart, so a key such as "fire" can exist in
        /// both.
        /// </summary>
        enum AssetType
        {
            MODELS,
            TEXTURES,
            FONTS,
            PARTICLES,
            EFFECTS
        }

        // Maintained dictionaries of assets
        static Dictionary<string, Model> models             = new Dictionary<string, Model>();
        static Dictionary<string, Texture2D> textures       = new Dictionary<string, Texture2D>();
        static Dictionary<string, SpriteFont> fonts         = new Dictionary<string, SpriteFont>();
        static Dictionary<string, Texture2D> particles      = new Dictionary<string, Texture2D>();
        static Dictionary<string, Effect> effects           = new Dictionary<string, Effect>();

        // content manager used to load all assets
        static ContentManager content;

        // For loading screen
        private const int NUMBER_OF_RESOURCES = 105;

        /// <summary>
        /// Last status line from LoadAsset, "Loading: path" before a load and "Loaded: path" after;
        /// null until the first asset starts.
        /// </summary>
        static string message;

        public static int NumberOfLoadedAssets
        {
            // Sums all five dictionary counts, so it rises by one per completed LoadAsset and
            // reaches 105 once all loads succeed.
            get { return models.Count + textures.Count + fonts.Count + particles.Count+ effects.Count; }
        }

        public static int TotalNumberOfAssets
        {
            // Hand-kept constant: 21 models + 68 textures + 4 fonts + 11 particles + 1 effect =
            // 105; adding or removing a LoadAsset line without changing it skews any progress
            // ratio built from these two properties.
            get { return NUMBER_OF_RESOURCES; }
        }

        /// <summary>
        /// Read-only view of the status text for display while loading.
        /// </summary>
        public static string Message
        {
            get { return message; }
        }

        static bool loaded;
        /// <summary>
        /// Set only at the end of LoadAssets; if any load throws, it stays false even though
        /// earlier assets remain in the dictionaries.
        /// </summary>
        public static bool Loaded
        {
            get
            {
                return loaded;
            }
        }

        /// <summary>
        /// Gets the specified model.
        /// </summary>
        public static Model GetModel(String name)
        {
            // Keys are the short names passed to LoadAsset, not content paths; an unknown or
            // not-yet-loaded name throws KeyNotFoundException. The same holds for the other
            // getters below.
            return models[name];
        }

        /// <summary>
        /// Get the specified texture
        /// </summary>
        public static Texture2D GetTexture(String name)
        {
            return textures[name];
        }

        /// <summary>
        /// Get the specified font
        /// </summary>
        public static SpriteFont GetFont(String name)
        {
            return fonts[name];
        }

        /// <summary>
        /// Get the specified texture
        /// </summary>
        public static Texture2D GetParticle(String name)
        {
            return particles[name];
        }

        /// <summary>
        /// Gets the specified effect
        /// </summary>
        public static Effect GetEffect(String name)
        {
            // Effects are loaded from the Particles folder but are looked up only through this
            // getter.
            return effects[name];
        }

        /// <summary>
        /// Private step used by all group loaders; the switch over AssetType decides both the
        /// content type passed to Load and the dictionary that keeps it.
        /// </summary>
        private static void LoadAsset(string name, string path, AssetType type)
        {
            // Set before the load so the status names the asset in progress; if Load throws, the
            // message stays at "Loading:" for that path.
            message = string.Format("Loading: {0}", path);

            switch (type)
            {
                case AssetType.MODELS:
                    // Dictionary.Add throws ArgumentException on a repeated key, so a key must be
                    // unique within its kind, and running LoadAssets twice hits that error on the
                    // first model.
                    models.Add(name, content.Load<Model>(path));
                    break;
                case AssetType.TEXTURES:
                    textures.Add(name, content.Load<Texture2D>(path));
                    break;
                case AssetType.FONTS:
                    fonts.Add(name, content.Load<SpriteFont>(path));
                    break;
                case AssetType.PARTICLES:
                    // Same Texture2D load as TEXTURES, but stored in the particle dictionary read
                    // by GetParticle.
                    particles.Add(name, content.Load<Texture2D>(path));
                    break;
                case AssetType.EFFECTS:
                    effects.Add(name, content.Load<Effect>(path));
                    break;
            }
            // Written only after the Add succeeds, so it confirms the asset is both loaded and
            // counted.
            message = string.Format("Loaded: {0}", path);
        }


        #region Loading
        /// <summary>
        /// Call this to load all assets
        /// </summary>
        public static void LoadAssets(ContentManager content)
        {
            // Must come first: LoadAsset reads this static field for every load.
            AssetManager.content = content;

            // Groups run in this fixed order, so progress and Message move through models, then
            // textures, fonts, particles and the effect.
            LoadModels();
            LoadTextures();
            LoadFonts();
            LoadParticles();
            LoadEffect();

            // Reached only if no group threw.
            loaded = true;
        }

        /// <summary>
        /// Load all models
        /// </summary>
        private static void LoadModels()
        {
            // Each call maps a lookup key to a content path relative to the manager's root
            // directory; keys usually equal the file name but need not.
            LoadAsset("pony_tree", "Models\\pony_tree", AssetType.MODELS);
            LoadAsset("dragon_tree", "Models\\dragon_tree", AssetType.MODELS);
            LoadAsset("plant", "Models\\plant", AssetType.MODELS);
            LoadAsset("pony_hero", "Models\\pony_hero", AssetType.MODELS);
            LoadAsset("dragon_hero", "Models\\dragon_hero", AssetType.MODELS);
            LoadAsset("pony_main_city", "Models\\pony_main_city", AssetType.MODELS);
            LoadAsset("pony_ancillary_city", "Models\\pony_ancillary_city", AssetType.MODELS);
            LoadAsset("pony_tower", "Models\\pony_tower", AssetType.MODELS);
            LoadAsset("pony_creep", "Models\\pony_creep", AssetType.MODELS);
            // Key and path differ here: callers ask for "projectile", which loads the fireball
            // model, as TowerAttack does for its shots.
            LoadAsset("projectile", "Models\\fireball", AssetType.MODELS);
            LoadAsset("dragon_main_city", "Models\\dragon_main_city", AssetType.MODELS);
            LoadAsset("dragon_ancillary_city", "Models\\dragon_ancillary_city", AssetType.MODELS);
            LoadAsset("dragon_tower", "Models\\dragon_tower", AssetType.MODELS);
            LoadAsset("dragon_creep", "Models\\dragon_creep", AssetType.MODELS);
            // Another renamed key: "city_shield" loads the translucent sphere model.
            LoadAsset("city_shield", "Models\\translucent_sphere", AssetType.MODELS);
            LoadAsset("wall", "Models\\wall", AssetType.MODELS);
            LoadAsset("terrain", "Models\\terrain", AssetType.MODELS);
            LoadAsset("rocket", "Models\\rocket", AssetType.MODELS);
            LoadAsset("coin", "Models\\coin", AssetType.MODELS);
            LoadAsset("health_potion", "Models\\health_potion", AssetType.MODELS);
            // Last of the 21 models counted in the resource total.
            LoadAsset("sword", "Models\\sword", AssetType.MODELS);
        }

        /// <summary>
        /// load all textures
        /// </summary>
        private static void LoadTextures()
        {
            LoadAsset("background", "Textures\\background", AssetType.TEXTURES);
            LoadAsset("gradient", "Textures\\gradient", AssetType.TEXTURES);
            LoadAsset("white", "Textures\\White", AssetType.TEXTURES);
            LoadAsset("menu_pony", "Textures\\menu_pony", AssetType.TEXTURES);
            LoadAsset("menu_dragon", "Textures\\menu_dragon", AssetType.TEXTURES);
            LoadAsset("title", "Textures\\title", AssetType.TEXTURES);
            LoadAsset("border", "Textures\\UI\\border", AssetType.TEXTURES);
            LoadAsset("fire", "Textures\\UI\\fire", AssetType.TEXTURES);
            LoadAsset("fly", "Textures\\UI\\fly", AssetType.TEXTURES);
            LoadAsset("minimap", "Textures\\UI\\minimap", AssetType.TEXTURES);
            LoadAsset("money", "Textures\\UI\\money", AssetType.TEXTURES);
            LoadAsset("roar", "Textures\\UI\\roar", AssetType.TEXTURES);
            LoadAsset("tower", "Textures\\UI\\tower", AssetType.TEXTURES);
            LoadAsset("ui_left_blade", "Textures\\ui_left_blade", AssetType.TEXTURES);
            LoadAsset("ui_right_blade", "Textures\\ui_right_blade", AssetType.TEXTURES);
            // Shares the key "terrain" with a model; this works because textures and models sit in
            // different dictionaries.
            LoadAsset("terrain", "Textures\\Terrain\\terrain", AssetType.TEXTURES);
            LoadAsset("map_border", "Textures\\UI\\map_border", AssetType.TEXTURES);
            LoadAsset("minimap_dot", "Textures\\UI\\minimap_dot", AssetType.TEXTURES);
            LoadAsset("blank", "Textures\\blank", AssetType.TEXTURES);
            LoadAsset("full", "Textures\\UI\\Health\\full", AssetType.TEXTURES);
            LoadAsset("empty", "Textures\\UI\\Health\\empty", AssetType.TEXTURES);
            LoadAsset("full_edge", "Textures\\UI\\Health\\full_edge", AssetType.TEXTURES);
            LoadAsset("empty_edge", "Textures\\UI\\Health\\empty_edge", AssetType.TEXTURES);
            LoadAsset("rainbow", "Textures\\UI\\rainbow", AssetType.TEXTURES);
            LoadAsset("friendship", "Textures\\UI\\friendship", AssetType.TEXTURES);
            LoadAsset("dash", "Textures\\UI\\dash", AssetType.TEXTURES);
            LoadAsset("friendly_unit_full", "Textures\\UI\\Health\\unit_full", AssetType.TEXTURES);
            LoadAsset("friendly_unit_empty", "Textures\\UI\\Health\\unit_empty", AssetType.TEXTURES);
            // Enemy health bar keys point at the red variants of the unit health textures, so code
            // must use these keys rather than the file names.
            LoadAsset("enemy_unit_full", "Textures\\UI\\Health\\unit_full_red", AssetType.TEXTURES);
            LoadAsset("enemy_unit_empty", "Textures\\UI\\Health\\unit_empty_red", AssetType.TEXTURES);
            LoadAsset("dragonhead", "Textures\\dragonhead", AssetType.TEXTURES);
            LoadAsset("ponyhead", "Textures\\ponyhead", AssetType.TEXTURES);
            LoadAsset("pony_cursor", "Textures\\UI\\pony_cursor", AssetType.TEXTURES);
            LoadAsset("dragon_cursor", "Textures\\UI\\dragon_cursor", AssetType.TEXTURES);
            LoadAsset("default_cursor", "Textures\\cursor", AssetType.TEXTURES);
            LoadAsset("upgrade", "Textures\\upgrade", AssetType.TEXTURES);
            LoadAsset("creep_damage_dragon", "Textures\\Upgrades\\creep_damage_dragon", AssetType.TEXTURES);
            LoadAsset("creep_damage_pony", "Textures\\Upgrades\\creep_damage_pony", AssetType.TEXTURES);
            LoadAsset("creep_explode", "Textures\\Upgrades\\creep_explode", AssetType.TEXTURES);
            LoadAsset("creep_health_dragon", "Textures\\Upgrades\\creep_health_dragon", AssetType.TEXTURES);
            LoadAsset("creep_health_pony", "Textures\\Upgrades\\creep_health_pony", AssetType.TEXTURES);
            LoadAsset("creep_regen_pony", "Textures\\Upgrades\\creep_regen_pony", AssetType.TEXTURES);
            LoadAsset("creep_regen_dragon", "Textures\\Upgrades\\creep_regen_dragon", AssetType.TEXTURES);
            LoadAsset("creep_spread_dragon", "Textures\\Upgrades\\creep_spread_dragon", AssetType.TEXTURES);
            LoadAsset("creep_spread_pony", "Textures\\Upgrades\\creep_spread_pony", AssetType.TEXTURES);
            LoadAsset("tower_damage_dragon", "Textures\\Upgrades\\tower_damage_dragon", AssetType.TEXTURES);
            LoadAsset("tower_damage_pony", "Textures\\Upgrades\\tower_damage_pony", AssetType.TEXTURES);
            LoadAsset("tower_health", "Textures\\Upgrades\\tower_health", AssetType.TEXTURES);
            LoadAsset("tower_rocket", "Textures\\Upgrades\\tower_rocket", AssetType.TEXTURES);
            LoadAsset("tower_slow", "Textures\\Upgrades\\tower_slow", AssetType.TEXTURES);
            LoadAsset("tower_stun", "Textures\\Upgrades\\tower_stun", AssetType.TEXTURES);
            LoadAsset("dragon_anti_morale", "Textures\\Upgrades\\dragon_anti_morale", AssetType.TEXTURES);
            LoadAsset("dragon_cooldown", "Textures\\Upgrades\\dragon_cooldown", AssetType.TEXTURES);
            LoadAsset("dragon_disco_inferno", "Textures\\Upgrades\\dragon_disco_inferno", AssetType.TEXTURES);
            LoadAsset("dragon_respawn", "Textures\\Upgrades\\dragon_respawn", AssetType.TEXTURES);
            LoadAsset("pony_bff", "Textures\\Upgrades\\pony_bff", AssetType.TEXTURES);
            LoadAsset("pony_cooldown", "Textures\\Upgrades\\pony_cooldown", AssetType.TEXTURES);
            LoadAsset("pony_morale", "Textures\\Upgrades\\pony_morale", AssetType.TEXTURES);
            LoadAsset("pony_respawn", "Textures\\Upgrades\\pony_respawn", AssetType.TEXTURES);
            LoadAsset("pony_health", "Textures\\Upgrades\\pony_health", AssetType.TEXTURES);
            LoadAsset("dragon_health", "Textures\\Upgrades\\dragon_health", AssetType.TEXTURES);
            LoadAsset("cake_picture", "Textures\\HowToPlay\\cake", AssetType.TEXTURES);
            LoadAsset("cupcake_picture", "Textures\\HowToPlay\\cupcake", AssetType.TEXTURES);
            LoadAsset("volcano_picture", "Textures\\HowToPlay\\volcano", AssetType.TEXTURES);
            LoadAsset("volcano_small_picture", "Textures\\HowToPlay\\volcano_small", AssetType.TEXTURES);
            LoadAsset("controller_picture", "Textures\\HowToPlay\\controller", AssetType.TEXTURES);
            LoadAsset("keyboard_picture", "Textures\\HowToPlay\\keyboard", AssetType.TEXTURES);
            // Last texture; this group holds 68 entries, matching the count in the resource total.
            LoadAsset("mouse_picture", "Textures\\HowToPlay\\mouse", AssetType.TEXTURES);
        }

        /// <summary>
        /// Load all Fonts
        /// </summary>
        private static void LoadFonts()
        {
            // Font keys match their file names, so GetFont takes names such as "LucidaConsole32".
            LoadAsset("LucidaConsole12", "Fonts\\LucidaConsole12", AssetType.FONTS);
            LoadAsset("LucidaConsole32", "Fonts\\LucidaConsole32", AssetType.FONTS);
            LoadAsset("LucidaConsole64", "Fonts\\LucidaConsole64", AssetType.FONTS);
            LoadAsset("menufont", "Fonts\\menufont", AssetType.FONTS);
        }

        /// <summary>
        /// Load all particles
        /// </summary>
        private static void LoadParticles()
        {
            // This "fire" is a particle texture distinct from the UI texture with the same key;
            // GetParticle and GetTexture return different assets.
            LoadAsset("fire", "Particles\\fire", AssetType.PARTICLES);
            LoadAsset("smoke", "Particles\\smoke", AssetType.PARTICLES);
            LoadAsset("orb", "Particles\\orb", AssetType.PARTICLES);
            LoadAsset("heart", "Particles\\heart", AssetType.PARTICLES);
            LoadAsset("star", "Particles\\star", AssetType.PARTICLES);
            LoadAsset("flare", "Particles\\flare", AssetType.PARTICLES);
            LoadAsset("spark", "Particles\\spark", AssetType.PARTICLES);
            // Also shares a key, "coin", with a model held in another dictionary.
            LoadAsset("coin", "Particles\\coin", AssetType.PARTICLES);
            LoadAsset("cross", "Particles\\cross", AssetType.PARTICLES);
            LoadAsset("lightning", "Particles\\lightning", AssetType.PARTICLES);
            LoadAsset("bloodsplat", "Particles\\bloodsplat", AssetType.PARTICLES);
        }

        /// <summary>
        /// Load effects
        /// </summary>
        private static void LoadEffect()
        {
            // The only effect, fetched by GetEffect("ParticleEffect").
            LoadAsset("ParticleEffect", "Particles\\ParticleEffect", AssetType.EFFECTS);
        }


        #endregion
    }
}
