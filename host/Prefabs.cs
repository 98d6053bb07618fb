// Prefabs the scenes share, built once per run as assets (not in any scene until instantiated):
// the five playable characters and the two dictionaries that list characters and levels.
using System.Collections.Generic;
using UnityEngine;

public static class Prefabs
{
    /// <summary>The characters in CharBlueprint's id order.</summary>
    public static readonly string[] characterKeys = { "babydoll", "sweetpea", "rocket", "amber", "blondie" };

    static List<GameObject> characters;

    public static void Reset() { characters = null; }

    /// <summary>The five playable characters, each with its CharacterInformation.</summary>
    public static List<GameObject> Characters()
    {
        if (characters != null && characters.TrueForAll(c => c != null)) return characters;
        characters = new List<GameObject>();
        for (int id = 0; id < characterKeys.Length; id++) characters.Add(Character(id));
        return characters;
    }

    static GameObject Character(int id)
    {
        string key = characterKeys[id];
        return Engine.Asset(() =>
        {
            GameObject go = Build.Object(key);
            CharacterInformation info = go.AddComponent<CharacterInformation>();
            info.id = id;
            info.nameKey = key;
            info.portrait = Build.Texture("portrait_" + key, 128, 128);
            info.selectionMenuPortrait = Build.Texture("selection_" + key, 128, 256);
            info.selectionMenuElement2D = "SELECTION_" + key.ToUpperInvariant();
            info.mainMenuAnimation = "menu_idle";
            info.mainMenuAngle = 180f;
            Animation animation = go.AddComponent<Animation>();
            animation.AddClip(new AnimationClip { name = "menu_idle", length = 2f, wrapMode = WrapMode.Loop }, "menu_idle");
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = key };
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { name = key };
            return go;
        });
    }

    /// <summary>The scene objects (tagged, as the game finds them) listing the characters and the levels.</summary>
    public static void Dictionaries()
    {
        GameObject chars = Build.Object("CharPrefabDict", "CharPrefabDict");
        chars.AddComponent<CharPrefabDict>().characterPrefabs = new List<GameObject>(Characters());
        GameObject levels = Build.Object("LevelInfoDict", "LevelInfoDict");
        levels.AddComponent<LevelInfoDict>().playableLevels = new List<LevelInfo>
        {
            new LevelInfo { id = 0, name = "_FeudalJapan Exterior", scene = Scenes.FeudalJapan, element2D = "LEVEL_SELECTION_FEUDALJAPAN",
                thumb = Build.Texture("thumb_feudaljapan"), background = Build.Texture("background_feudaljapan", 800, 600) },
            new LevelInfo { id = 1, name = "_Train Exterior", scene = Scenes.Train, element2D = "LEVEL_SELECTION_TRAIN",
                thumb = Build.Texture("thumb_train"), background = Build.Texture("background_train", 800, 600) },
        };
    }
}
