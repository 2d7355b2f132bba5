/*
 * Shared factory helpers for the scene builders. Obj creates a named GameObject with an optional
 * parent and active state, and UI adds a RectTransform to it. The label, picture, button and
 * rank-badge helpers add their components on top of UI. Art comes from 4x4 textures, sprites made
 * from them and new materials, while DataFolder and Data read the game's text data from disk.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Small helpers the scene builders share: objects, UI elements and blank placeholder art.
/// </summary>
public static class SceneKit
{
    /// <summary>Folder of the game's data files (src/Assets/Data, copied beside the build as Assets/Data).</summary>
    public static string DataFolder
    {
        get
        {
            // Uses Assets/Data beside the running executable if that folder exists; otherwise
            // falls back to a path relative to the working directory.
            string beside = Path.Combine(System.AppContext.BaseDirectory, "Assets", "Data");
            return Directory.Exists(beside) ? beside : Path.Combine("src", "Assets", "Data");
        }
    }

    public static TextAsset Data(string _file)
    {
        // Reads the whole file again on every call; File.ReadAllText throws if the file is
        // missing.
        return new TextAsset(File.ReadAllText(Path.Combine(DataFolder, _file)));
    }

    public static GameObject Obj(string _name, Transform _parent = null, bool _active = true)
    {
        GameObject go = new GameObject(_name);
        // An active child under an inactive parent still stays hidden until the parent is
        // activated.
        go.SetActive(_active);
        if (_parent != null)
            go.transform.SetParent(_parent, false);
        return go;
    }

    public static GameObject UI(string _name, Transform _parent = null, bool _active = true)
    {
        GameObject go = Obj(_name, _parent, _active);
        // The check means a RectTransform is added only when the object has none.
        if (go.GetComponent<RectTransform>() == null)
            go.AddComponent<RectTransform>();
        return go;
    }

    public static T Add<T>(string _name, Transform _parent = null) where T : Component
    {
        return Obj(_name, _parent).AddComponent<T>();
    }

    public static Text Label(string _name, Transform _parent)
    {
        return UI(_name, _parent).AddComponent<Text>();
    }

    public static Image Picture(string _name, Transform _parent)
    {
        Image image = UI(_name, _parent).AddComponent<Image>();
        image.sprite = BlankSprite();
        return image;
    }

    public static Button Press(string _name, Transform _parent)
    {
        GameObject go = UI(_name, _parent);
        go.AddComponent<Image>().sprite = BlankSprite();
        return go.AddComponent<Button>();
    }

    public static Texture2D BlankTexture()
    {
        return new Texture2D(4, 4);
    }

    public static Sprite BlankSprite()
    {
        // Covers the whole 4x4 texture, with the pivot at its centre.
        return Sprite.Create(BlankTexture(), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
    }

    public static Sprite[] BlankSprites(int _count)
    {
        Sprite[] sprites = new Sprite[_count];
        for (int i = 0; i < _count; i++)
            sprites[i] = BlankSprite();
        return sprites;
    }

    /// <summary>A pilot rank badge: the level and the sprite of the highest rank reached (ranks every 5 levels).</summary>
    public static UIPilotUpgradeLevelDisplayIcon RankIcon(string _name, Transform _parent)
    {
        GameObject go = UI(_name, _parent);
        UIPilotUpgradeLevelDisplayIcon icon = go.AddComponent<UIPilotUpgradeLevelDisplayIcon>();
        icon.levelDisplay = Label("Level", go.transform);
        icon.iconDisplay = Picture("Rank", go.transform);
        // Six rank thresholds, 5 levels apart from 0 to 25; for example, level 12 has reached the
        // threshold of 10.
        int[] levels = { 0, 5, 10, 15, 20, 25 };
        icon.iconLevelTypes = new UIPilotUpgradeLevelDisplayIcon.IconLevelType[levels.Length];
        for (int i = 0; i < levels.Length; i++)
        {
            icon.iconLevelTypes[i] = new UIPilotUpgradeLevelDisplayIcon.IconLevelType();
            icon.iconLevelTypes[i].iconLevelNum = levels[i];
            icon.iconLevelTypes[i].iconSprite = BlankSprite();
        }
        return icon;
    }

    public static Material BlankMaterial()
    {
        return new Material("blank");
    }
}
