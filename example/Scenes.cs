/*
 * Builds the game's scenes between frames. BuildMenu makes the menu with its prompt. Run steps the
 * engine and builds ModuleLoader once that level is loaded. BuildModuleLoader makes the camera and
 * lane markers, two linked players, the controler, prefabs under an inactive parent, and one root
 * ModuleSettings per module. On the next frame every new script gets Awake and Start, where the
 * settings register, and in that same frame the controler's first Update lays the modules out.
 */
using UnityEngine;

/// <summary>
/// Builds the game's two scenes in code from the real scripts, wired as the Inspector would be, and
/// runs frames as the engine does; scenes are engine files and are not written.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Runs frames at 60 a second and builds the ModuleLoader scene once MenuLoader has loaded it.
    /// </summary>
    public static void Run(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame(1f / 60f);
            // Checked after each frame, so the scene is built right after the frame that applied
            // the load. Only active controlers count, and the new one prevents a rebuild.
            if (Application.loadedLevelName == "ModuleLoader" && Object.FindObjectsOfType<GameControler>().Length == 0)
            {
                BuildModuleLoader();
            }
        }
    }

    public static MenuLoader BuildMenu()
    {
        MenuLoader menu = Make("Menu", null, 0, 0).AddComponent<MenuLoader>();
        // A child, so that DontDestroyOnLoad keeps it with the menu.
        menu.textPrefab = Make("PressToStart", menu.gameObject, 0, 0);
        return menu;
    }

    public static GameControler BuildModuleLoader()
    {
        // Tagged so that Camera.main finds it; the lane markers sit at x -10, 0 and 10.
        GameObject view = Make("Main Camera", null, 0, 0);
        view.tag = "MainCamera";
        view.AddComponent<Camera>();
        CameraManager camera = view.AddComponent<CameraManager>();
        camera.m_Left = Make("Left", null, -10, 0);
        camera.m_Center = Make("Center", null, 0, 0);
        camera.m_Right = Make("Right", null, 10, 0);

        // Start flips the colour set here: player one starts Rose, player two Bleu.
        Falling one = Player("PlayerOne", -5, ObjectColor.Bleu, camera);
        Falling two = Player("PlayerTwo", 3, ObjectColor.Rose, camera);
        // The chained assignment makes player one the left player as well; player two keeps
        // m_IsLeft at its default.
        one.m_IsPlayerOne = one.m_IsLeft = true;
        two.m_IsPlayerOne = false;
        one.m_OtherPlayer = two.gameObject;
        two.m_OtherPlayer = one.gameObject;
        camera.m_PlayerOne = one.gameObject;
        camera.m_PlayerTwo = two.gameObject;

        GameControler controler = Make("GameControler", null, 0, -2).AddComponent<GameControler>();
        // Prefabs wait under an inactive object, as assets do.
        GameObject prefabs = Make("Prefabs", null, 0, 0);
        // Inactive, so nothing under it gets messages or is found. A copy made by Instantiate with
        // a position has no parent and is active.
        prefabs.SetActive(false);
        GameObject text = Make("FloatingText", prefabs, 0, 0);
        text.AddComponent<TextMesh>();
        text.AddComponent<FloatingText>().speedToMoveY = 2;
        controler.m_FloatingText = text;

        GameObject items = Module("Items", prefabs, 20);
        Item(items, -5, -4, ObjectColor.Rose, ColisionWith.SameColor);
        Item(items, -5, -8, ObjectColor.Bleu, ColisionWith.DifferentColor).differentColorScore = 20;
        Item(items, -5, -13, ObjectColor.Bleu, ColisionWith.SameColor).sameColorScore = 30;
        Item(items, 3, -6, ObjectColor.Rose, ColisionWith.AllColor).destroyOnHit = false;
        Item(items, 3, -17, ObjectColor.Rose, ColisionWith.SameColor);

        GameObject hazards = Module("Hazards", prefabs, 20);
        Laser laser = Make("Laser", hazards, -10, -5).AddComponent<Laser>();
        laser.color = ObjectColor.Rose;
        Make("Blue", laser.gameObject, 0, 0);
        Make("Rose", laser.gameObject, 0, 0);
        // A solid sphere: touching a player or an item gives no trigger message, since neither
        // side is a trigger, but Physics.Raycast can hit it.
        Sphere(Make("Wall", hazards, 8, -5), 1, false);

        GameObject missile = Make("Missile", prefabs, 0, 0);
        Sphere(missile, 0.3f, true);
        missile.AddComponent<Misille>();
        missile.AddComponent<Colectable>().colisionType = ColisionWith.DifferentColor;
        Make("Pink_Projectile_FX", missile, 0, 0);
        Make("Blue_Projectile_FX", missile, 0, 0);
        MisileLauncher launcher = Make("Launcher", hazards, 0, -14).AddComponent<MisileLauncher>();
        launcher.color = ObjectColor.Rose;
        launcher.m_Misille = missile;
        // Copy rewrites only references into the copied tree. A laid-out launcher therefore still
        // refers to this player two and this missile prefab.
        launcher.m_Targer = two.gameObject;
        launcher.m_FireRate = 1.5f;
        launcher.missilLauch = launcher.gameObject.AddComponent<AudioSource>();

        Moving moving = Make("Moving", hazards, 0, -16).AddComponent<Moving>();
        moving.source = Make("Source", hazards, -6, -16);
        moving.destination = Make("Destination", hazards, 6, -16);
        GameObject line = Make("Line", hazards, 0, -18);
        line.AddComponent<LineRenderer>();
        CreateLine ends = line.AddComponent<CreateLine>();
        // These all lie under the hazards module, so in a copy they point at the copied Source and
        // Moving.
        ends.PositionA = moving.source;
        ends.PositionB = moving.gameObject;

        GameObject intermodule = Module("Intermodule", prefabs, 10);
        // Registered out of their sequential order, which the layout sorts.
        Settings(items, 1, 20, false, 0, 2);
        Settings(hazards, 2, 20, false, 0, 0);
        // In sequential mode the order is hazards, intermodule, items, with tops at y -2, -22 and
        // -32, and the intermodule shifted to x 1. In procedural mode, if neither is marked used,
        // items (difficulty 1) comes first and hazards (2) last, with the intermodule between them
        // and the same tops.
        Settings(intermodule, 0, 10, true, 1, 1);
        return controler;
    }

    static GameObject Make(string name, GameObject parent, float x, float y)
    {
        // The parent is set before the position, so x and y are local to the parent; null makes a
        // root object.
        GameObject g = new GameObject(name);
        g.transform.parent = parent?.transform;
        g.transform.localPosition = new Vector3(x, y, 0);
        return g;
    }

    static void Sphere(GameObject g, float radius, bool isTrigger)
    {
        SphereCollider sphere = g.AddComponent<SphereCollider>();
        sphere.radius = radius;
        sphere.isTrigger = isTrigger;
    }

    static Falling Player(string name, float x, ObjectColor color, CameraManager camera)
    {
        GameObject g = Make(name, null, x, 0);
        Sphere(g, 0.5f, false);
        foreach (string child in new[] { "Rose", "Bleu", "ParticleRose", "ParticleBlue" })
        {
            Make(child, g, 0, 0);
        }
        Falling player = g.AddComponent<Falling>();
        player.color = color;
        player.m_BaseFallSpeed = camera.m_BaseFallSpeed;
        player.m_MoveSpeed = 3;
        player.m_Left = camera.m_Left;
        player.m_Center = camera.m_Center;
        player.m_Right = camera.m_Right;
        player.swapSFX = g.AddComponent<AudioSource>();
        // Each sound has its own source, so each keeps its own one-second playing time.
        player.askToSwap = Make("AskToSwap", g, 0, 0).AddComponent<AudioSource>();
        return player;
    }

    // A module's top is its origin; its "Finish" trigger is a large sphere just under its bottom.
    static GameObject Module(string name, GameObject prefabs, float height)
    {
        GameObject module = Make(name, prefabs, 0, 0);
        // For a height of 20, End sits at y -50 with radius 30, so its top reaches -20, the
        // module's bottom.
        GameObject end = Make("End", module, 0, -height - 30);
        end.tag = "Finish";
        Sphere(end, 30, true);
        return module;
    }

    static Colectable Item(GameObject module, float x, float y, ObjectColor color, ColisionWith rule)
    {
        // Named from colour and rule, e.g. "Bleu DifferentColor". The Renderer is needed because
        // SetColor skips objects without one.
        GameObject g = Make(color + " " + rule, module, x, y);
        g.AddComponent<Renderer>();
        Sphere(g, 0.5f, false);
        Colectable item = g.AddComponent<Colectable>();
        item.color = color;
        item.colisionType = rule;
        return item;
    }

    static void Settings(GameObject module, int dificulty, float height, bool isIntermodule, float offsetX, int sequentialNumber)
    {
        // A root outside the inactive prefabs, so its Start runs and registers the module; it is
        // named like "ItemsSettings".
        ModuleSettings settings = Make(module.name + "Settings", null, 0, 0).AddComponent<ModuleSettings>();
        settings.m_Module = module;
        settings.m_Dificulty = dificulty;
        settings.m_Height = height;
        settings.m_IsIntermodule = isIntermodule;
        settings.m_OffsetX = offsetX;
        settings.m_SequentialNumber = sequentialNumber;
    }
}
