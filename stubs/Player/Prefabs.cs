// The player's prefab table: what the game loads with Resources.Load/LoadAll as a GameObject. Each prefab is the
// object with the components and children the scripts look up; the art fields a prefab's inspector would have
// filled get blank placeholders (Art.Fill), and the text assets the data files of src/Assets/Resources.
using System;
using System.Reflection;
using UnityEngine;

namespace Player
{
    public static class Prefabs
    {
        // Number of AudioSources on the UI audio player: the UI sounds that can play at once.
        private const int UIAudioSourceCount = 4;

        // The folder of the prefabs LevelBase builds its object "MandatoryDataPrefab" from (Resources.LoadAll).
        private const string Mandatory = "MandatoryDataPrefabs/";

        // The troop prefabs BattleUnitDefinition loads, under Prefabs/Units/Troops/.
        private static readonly string[] ms_troops =
        {
            "samurai/samurai_retainer", "samurai/samurai_retainer_right", "samurai/samurai", "samurai/samurai_right",
            "samurai/samurai_elite", "samurai/samurai_elite_right", "body_guard/body_guard", "body_guard/body_guard_right",
            "general/general_player", "general/general_right", "archer/Archer", "archer/Archer_right",
            "archer/Archer_consumable", "archer/Archer_elite", "archer/Archer_elite_right",
            "monks/monk_archer/monk_archer", "monks/monk_archer/monk_archer_right",
            "monks/monk_archer/monk_archer_elite", "monks/monk_archer/monk_archer_elite_right",
            "yari/Yari_heimin", "yari/Yari_heimin_right", "yari/Yari", "yari/Yari_right", "yari/Yari_elite", "yari/Yari_elite_right",
            "monks/monk_naginata/monk_naginata", "monks/monk_naginata/monk_naginata_right", "monks/monk_consumable",
            "monks/monk_naginata/monk_naginata_elite", "monks/monk_naginata/monk_naginata_elite_right",
            "matchlock/matchlock", "matchlock/matchlock_right", "matchlock/matchlock_elite", "matchlock/matchlock_elite_right",
            "monks/monk_matchlock/monk_matchlock", "monks/monk_matchlock/monk_matchlock_right",
            "monks/monk_matchlock/monk_matchlock_elite", "monks/monk_matchlock/monk_matchlock_elite_right",
            "cannon/cannon and cannoneer", "cannon/cannon and cannoneer_right",
            "cannon/cannon and cannoneer_elite", "cannon/cannon and cannoneer_right_elite",
            "cavalry/cavalry_samurai", "cavalry/cavalry_samurai_right", "cavalry/cavalry_samurai_elite", "cavalry/cavalry_samurai_elite_right",
            "cavalry/cavalry_monk", "cavalry/cavalry_monk_right", "cavalry/cavalry_monk_elite", "cavalry/cavalry_monk_elite_right",
            "ninja/ninja", "ninja/ninja_right", "ninja/ninja_elite", "ninja/ninja_elite_right",
            "warbanner/warbanner_boost_flag", "drum/drum_with_drummer_left", "drum/drum_with_drummer_right"
        };

        // The building prefabs BuildingUnitDefinition loads, under Prefabs/Units/Buildings/.
        private static readonly string[] ms_buildings =
        {
            "barracks/barracks", "barracks/barracks_scaffold", "dojo/dojo", "dojo/dojo_scaffold",
            "monastery/monastery", "monastery/monastery_scaffold", "HQ/HQ", "HQ/HQ_scaffolding",
            "blacksmith/blacksmith", "blacksmith/blacksmith_scaffold", "lumber/lumber_yard", "lumber/lumber_yard_scaffold",
            "market/market", "market/market_scaffold", "shrine/shrine", "shrine/shrine_scaffold",
            "watchtower/watchtower_right", "general's_windbreaker/general's_windbreaker"
        };

        // Puts every prefab in the host's table (call after Host.Reset).
        public static void RegisterAll()
        {
            RegisterTuning<UITuningValues>(Mandatory, ui =>
            {
                ui.UIAtlases = new[] { UIAtlas() };
                ui.UnitsBarShelfShadowsDown = Models("UnitsBarShelfShadowDown", 8);
                ui.UnitsBarShelfShadowsUp = Models("UnitsBarShelfShadowUp", 8);
                // the units bar's shelf, which the bar centres on the screen by its width: 15 wide, 945 pixels at the
                // bar's scale, as long as its eight slots
                GameObject shelf = Art.Blank("UnitsBarShelfBackground");
                shelf.AddComponent<MeshFilter>().mesh = new Mesh { vertices = new[] { new Vector3(0f, 0f, 0f), new Vector3(15f, 1f, 0f) } };
                ui.UnitsBarShelfBackground = shelf.transform;
            });
            RegisterTuning<GameTuningValues>(Mandatory, game =>
            {
                // the gallery's screenshots: a still one and one of each scrolling kind
                game.PCAssetValues = Tuning<PCAssetValues>(pc =>
                {
                    pc.GalleryScreenshots = Array.ConvertAll(
                        new[] { "gallery_01", "gallery_02_horizontal", "gallery_03_vertical" }, name => (Texture)Resources.Load(name, typeof(Texture)));
                    // the letter, which LetterScreen lays out by the size of its background and top: the screen's size,
                    // its top a band across it
                    pc.LetterBackgroundPC = new Texture2D(1024, 768) { name = "LetterBackgroundPC" };
                    pc.LetterTopTexturePC = new Texture2D(1024, 128) { name = "LetterTopTexturePC" };
                });
                game.TuningParametersTextAsset = Text("TuningParameters");
                game.LocalizedStringsPCMac = Text("LocalizedStringsPCMac");
                game.LocalizedStoryStrings = Text("LocalizedStoryStrings");
                game.LevelsList = Text("LevelsList");
                game.UpgradesExport = Text("UpgradesExport");
                game.AudioVariations = Text("AudioVariations");
                game.CraneModel = Bird("crane");
                game.CrowModel = Bird("crow");
                game.SeagullModel = Bird("seagull");
            });
            RegisterTuning<SoundTuningValuesVolumes>(Mandatory, null);
            Host.RegisterPrefab(Mandatory + "UIAudioPlayer", () =>
            {
                GameObject player = new GameObject("UIAudioPlayer");
                for (int i = 0; i < UIAudioSourceCount; ++i)
                {
                    player.AddComponent<AudioSource>();
                }
                return player;
            });
            RegisterTuning<SoundTuningValues2D>(Mandatory, null);
            RegisterTuning<SoundTuningValues3D>(Mandatory, SoundTuning);
            RegisterTuning<SoundTuningValuesBuildings>(Mandatory, SoundTuning);
            RegisterTuning<SoundTuningValuesProjectiles>(Mandatory, SoundTuning);
            RegisterTuning<TroopTuningValues>(Mandatory, troops =>
            {
                troops.CannonFireEffectPrefab = CannonFire("CannonFireEffect");
                troops.CannonFireGrapeShotEffectPrefab = CannonFire("CannonFireGrapeShotEffect");
                troops.GeneralStoolPrefabLeft = Stool("GeneralStoolPrefabLeft");
            });
            RegisterTuning<BuildingTuningValues>(Mandatory, null);
            RegisterTuning<LevelTypeTuningValues>(Mandatory, null);

            // Loaded by name.
            RegisterTuning<MenuTuningValues>(string.Empty, null);
            RegisterTuning<LevelPresentationTuningValues>(string.Empty, null);
            foreach (string path in ms_troops)
            {
                Host.RegisterPrefab("Prefabs/Units/Troops/" + path, () => Troop(Name(path)));
            }
            foreach (string path in ms_buildings)
            {
                Host.RegisterPrefab("Prefabs/Units/Buildings/" + path, () => Building(Name(path)));
            }
        }

        // A building: a blank model whose mesh is a box over its cell, so that the player can pick it on the
        // screen (BattleField.GetClosestUnit hits the model's bounds).
        private static GameObject Building(string name)
        {
            GameObject building = Art.Model(name);
            if (building.GetComponent<MeshFilter>() == null)
            {
                Mesh box = new Mesh { vertices = new[] { new Vector3(-0.75f, 0f, -0.75f), new Vector3(0.75f, 1f, 0.75f) } };
                building.AddComponent<MeshFilter>().mesh = box;
            }
            return building;
        }

        // The sounds' settings that the prefab's inspector would have given: where one is left at zero, the value
        // of a new AudioSource (volume and pitch 1, heard from 1 to 500 metres).
        private static void SoundTuning(Component tuning)
        {
            foreach (FieldInfo field in tuning.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (field.FieldType != typeof(float) || (float)field.GetValue(tuning) != 0f)
                {
                    continue;
                }
                if (field.Name.EndsWith("Volume") || field.Name.EndsWith("Pitch") || field.Name.EndsWith("MinDistance"))
                {
                    field.SetValue(tuning, 1f);
                }
                else if (field.Name.EndsWith("MaxDistance"))
                {
                    field.SetValue(tuning, 500f);
                }
            }
        }

        // A bird of Fauna's flocks: its wings' "flap" animation and its "body".
        private static GameObject Bird(string name)
        {
            GameObject bird = new GameObject(name);
            bird.AddComponent<Animation>().AddClip((AnimationClip)Resources.Load(name + "_flap", typeof(AnimationClip)), "flap");
            GameObject body = new GameObject("body");
            body.AddComponent<MeshRenderer>().sharedMaterial = (Material)Resources.Load(name, typeof(Material));
            body.transform.parent = bird.transform;
            return bird;
        }

        // The general's stool: a model with the animation it plays when the general stands up to fight.
        private static Transform Stool(string name)
        {
            GameObject stool = Art.Blank(name);
            stool.AddComponent<Animation>();
            return stool.transform;
        }

        // The cannon's muzzle effect: the long and short flashes and the smoke, each an emitter that its script
        // stops after a moment.
        private static Transform CannonFire(string name)
        {
            GameObject effect = new GameObject(name);
            Emitter<cannon_shot_long>("shot_long", effect);
            Emitter<cannon_shot_short>("shot_short", effect);
            Emitter<cannon_smoke>("smoke", effect);
            return effect.transform;
        }

        private static void Emitter<T>(string name, GameObject parent) where T : MonoBehaviour
        {
            GameObject emitter = new GameObject(name);
            emitter.AddComponent<ParticleEmitter>();
            emitter.AddComponent<T>();
            emitter.transform.parent = parent.transform;
        }

        // Registers under `folder` the prefab of tuning component T, named after its class.
        private static void RegisterTuning<T>(string folder, Action<T> fill) where T : Component
        {
            Host.RegisterPrefab(folder + typeof(T).Name, () => Tuning(fill));
        }

        // An object named after tuning component T and holding one, filled by `fill` and then with placeholder art.
        private static GameObject Tuning<T>(Action<T> fill) where T : Component
        {
            GameObject prefab = new GameObject(typeof(T).Name);
            T component = prefab.AddComponent<T>();
            if (fill != null)
            {
                fill(component);
            }
            Art.Fill(component);
            return prefab;
        }

        private static TextAsset Text(string name)
        {
            return (TextAsset)Resources.Load(name, typeof(TextAsset));
        }

        private static string Name(string path)
        {
            return path.Substring(path.LastIndexOf('/') + 1);
        }

        private static Transform[] Models(string name, int count)
        {
            Transform[] models = new Transform[count];
            for (int i = 0; i < count; ++i)
            {
                models[i] = Art.Model(name + i).transform;
            }
            return models;
        }

        // The UI atlas: one sprite for every ManagedTextureID, named after it, 64x32 but for the sizes a layout
        // measures: the options' slider bar, long enough for its tab (64 wide) to slide over 0.8 of it, the
        // mark laid over the bottom of an upgrades category's button, small enough to leave the button clickable,
        // and the level presentation's objective and challenge panels, wide enough for their text (404 from x 8)
        // and their headers (75 narrower).
        private static tk2dSpriteCollectionData UIAtlas()
        {
            tk2dSpriteCollectionData atlas = new GameObject("UIAtlas").AddComponent<tk2dSpriteCollectionData>();
            string[] names = Enum.GetNames(typeof(ManagedTextureID));
            atlas.SpriteDefinitions = Array.ConvertAll(names, name => new tk2dSpriteDefinition { name = name, width = 64, height = 32, uvs = new Vector2[4] });
            atlas.SpriteDefinitions[Array.IndexOf(names, "sliderBase")].width = 256;
            tk2dSpriteDefinition mark = atlas.SpriteDefinitions[Array.IndexOf(names, "upgradedOne")];
            mark.width = 24;
            mark.height = 12;
            foreach (string panel in new[] { "Objective", "Challenge" })
            {
                tk2dSpriteDefinition definition = atlas.SpriteDefinitions[Array.IndexOf(names, panel)];
                definition.width = 420;
                definition.height = 64;
            }
            atlas.TextureName = "UIAtlas";
            atlas.Transparent = true;
            return atlas;
        }

        // A character: its animation, the skeleton the atoms mix animations on (Root/Hips/Spine) and a skinned mesh.
        private static GameObject Troop(string name)
        {
            GameObject troop = new GameObject(name);
            troop.AddComponent<Animation>();
            Transform root = new GameObject("Root").transform;
            root.parent = troop.transform;
            Transform hips = new GameObject("Hips").transform;
            hips.parent = root;
            new GameObject("Spine").transform.parent = hips;
            GameObject mesh = new GameObject(name + "_mesh");
            mesh.AddComponent<SkinnedMeshRenderer>().sharedMaterial = (Material)Resources.Load(name, typeof(Material));
            mesh.transform.parent = troop.transform;
            return troop;
        }
    }
}
