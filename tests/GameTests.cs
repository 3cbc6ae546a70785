/*
 * Drives the game's menu and module scenes frame by frame through Scenes.Run and reads positions,
 * flags, colours and scores back off the scene objects. Input is set by writing axis values into
 * Input.axes, mostly through Hold. Each test starts from Fresh, which resets the engine and the
 * scripts' statics, so no scene or flag leaks from one test into the next. Game builds the module
 * loader and picks out the two Falling players by m_IsPlayerOne. The remaining helpers turn
 * FindObjectsOfType and child lookups into short values the assertions can compare.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's and the scripts' statics are shared, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the example's scenes through the stand-in's frame loop, with input set by axis name.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Set by Game; they stay null in tests that only build the menu.
    /// </summary>
    GameControler game;
    Falling one;
    Falling two;

    /// <summary>
    /// xUnit makes a new instance for every test, so each test gets its own Fresh before anything
    /// runs.
    /// </summary>
    public GameTests() => Fresh();

    /// <summary>
    /// Static so a test can call it between two scenes; the engine is reset before the script
    /// statics are cleared.
    /// </summary>
    static void Fresh()
    {
        Engine.Reset();
        GameControler.instance = null;
        GameControler.m_ModuleToLoad.Clear();
        MenuLoader.m_SceneLoaded = false;
        MenuLoader.m_ProseduralMode = false;
    }

    void Game(bool procedural = false)
    {
        // The flag is set before the scene is built and run, so the layout order comes from this
        // call's argument alone.
        MenuLoader.m_ProseduralMode = procedural;
        game = Scenes.BuildModuleLoader();
        // Start, then the layout in the first Update.
        Scenes.Run(2);
        // First throws if no player matches, so a scene without both players fails here rather
        // than in a later assertion.
        one = All<Falling>().First(p => p.m_IsPlayerOne);
        two = All<Falling>().First(p => !p.m_IsPlayerOne);
    }

    static void Hold(params string[] names)
    {
        // Clearing first releases every axis not named, so Hold() with no names lets go of
        // everything; tests that need -1 or 0.5 write Input.axes after this.
        Input.axes.Clear();
        names.ToList().ForEach(name => Input.axes[name] = 1);
    }

    // Bounded, so that a broken job fails instead of hanging.
    static void RunUntil(System.Func<bool> done)
    {
        // The condition is checked before each frame, so nothing runs if it already holds; after
        // 1200 frames the loop just returns, and the next assertion reports the failure.
        for (int i = 0; i < 1200 && !done(); i++)
        {
            Scenes.Run(1);
        }
    }

    static T[] All<T>() where T : Component => Object.FindObjectsOfType<T>();
    static float X(Component c) => c.transform.position.x;
    static float Y(Component c) => c.transform.position.y;
    /// <summary>
    /// Find returns null for a missing child, which makes this throw instead of reading as hidden.
    /// </summary>
    static bool Shown(Component c, string child) => c.transform.Find(child).gameObject.active;
    /// <summary>
    /// The beam's length is read from the Rose child's y scale, which the laser test compares with
    /// a distance divided by 50.
    /// </summary>
    static float Beam(Laser laser) => laser.transform.Find("Rose").localScale.y;
    /// <summary>
    /// Lists root objects whose names end in "(Clone)", each name followed by its position with two
    /// decimals, for example "Hazards(Clone)(0.00, -2.00, 0.00)".
    /// </summary>
    static string Layout() => string.Join(" ", All<Transform>().Where(t => t.parent == null && t.gameObject.name.EndsWith("(Clone)")).Select(t => t.gameObject.name + t.position));

    [Fact]
    public void MenuFlashesThePromptAndLoadsTheChosenModeOnce()
    {
        MenuLoader menu = Scenes.BuildMenu();
        // The prompt is shown at frame 30, hidden at frame 70 and shown again at frame 100.
        Scenes.Run(30);
        Assert.True(menu.textPrefab.active);
        Scenes.Run(40);
        Assert.False(menu.textPrefab.active);
        Scenes.Run(30);
        Assert.True(menu.textPrefab.active);

        Hold("ProceduralP2");
        Scenes.Run(2);
        Assert.Equal("ModuleLoader", Application.loadedLevelName);
        Assert.True(MenuLoader.m_ProseduralMode);
        GameControler loaded = GameControler.instance;
        // A second button after the load changes neither the mode nor the loaded controller.
        Hold("SequentialP1");
        Scenes.Run(5);
        Assert.True(MenuLoader.m_ProseduralMode);
        Assert.Same(loaded, GameControler.instance);
    }

    [Fact]
    public void BothMenuButtonsInOneFrameGiveSequential()
    {
        Scenes.BuildMenu();
        // Both buttons pressed in the same frame load the game in sequential mode.
        Hold("ProceduralP1", "SequentialP2");
        Scenes.Run(1);
        Assert.True(MenuLoader.m_SceneLoaded && !MenuLoader.m_ProseduralMode);
    }

    [Fact]
    public void LayoutGoesDownwardInSequentialOrProceduralOrder()
    {
        Game();
        // Sequential puts Hazards at y -2, Intermodule at x 1, y -22 and Items at -32; procedural
        // swaps Hazards and Items and keeps the same spacing.
        Assert.Equal("Hazards(Clone)(0.00, -2.00, 0.00) Intermodule(Clone)(1.00, -22.00, 0.00) Items(Clone)(0.00, -32.00, 0.00)", Layout());
        Fresh();
        Game(procedural: true);
        Assert.Equal("Items(Clone)(0.00, -2.00, 0.00) Intermodule(Clone)(1.00, -22.00, 0.00) Hazards(Clone)(0.00, -32.00, 0.00)", Layout());
    }

    [Fact]
    public void CameraDropsAtBasePlusExtraSpeedAndTheBoundsFollow()
    {
        Game();
        CameraManager camera = All<CameraManager>()[0];
        float y = Y(camera);
        // Sixty frames drop the camera by 6, so the base speed is 5 per second.
        Scenes.Run(60);
        // Hazards come first: difficulty 2 gives 1 of extra speed.
        Assert.Equal(y - 6, Y(camera), 0.05);
        foreach (GameObject bound in new[] { camera.m_Left, camera.m_Center, camera.m_Right })
        {
            Assert.Equal(Y(camera), bound.transform.position.y, 0.2);
        }
    }

    [Fact]
    public void PlayersFallSteerInTheirHalvesAndClimbThenDriftBack()
    {
        Game();
        // From x -5, 30 frames of steering give -3.5; the next 90 frames stop player one at -2 and
        // player two at 5.5, the edges of their halves.
        Hold("HorizontalP1", "HorizontalP2", "VerticalP1");
        // Half a second at m_MoveSpeed 3, however many GUI events each frame has.
        Scenes.Run(30);
        Assert.Equal(-3.5, X(one), 0.1);
        Scenes.Run(90);
        Assert.Equal(-2, X(one), 0.1);
        Assert.Equal(5.5, X(two), 0.1);
        Assert.Equal(-12, Y(two), 0.2);
        float climb = Y(one) - Y(two);
        Assert.True(climb > 3);

        Hold("VerticalP2");
        // Reversing both moves player one 6 to -8, while player two stops at 1 instead of -0.5;
        // holding VerticalP2 now closes the gap by more than 3.
        Input.axes["HorizontalP1"] = Input.axes["HorizontalP2"] = -1;
        Scenes.Run(120);
        Assert.Equal(-8, X(one), 0.1);
        Assert.Equal(1, X(two), 0.1);
        Assert.True(Y(one) - Y(two) < climb - 3);
    }

    [Fact]
    public void DashMultipliesSteeringAndRechargesOnceSpent()
    {
        Game();
        // The budget starts empty and refills first.
        Scenes.Run(40);
        Hold("HorizontalP1", "DashLP1");
        // Plain steering would reach -4.5 in 10 frames, so passing -3.8 shows the dash more than
        // doubles it.
        Scenes.Run(10);
        Assert.True(X(one) > -3.8f);

        Hold("DashLP1");
        // Holding dash without steering for 52 frames spends the budget below 0.1.
        Scenes.Run(52);
        Assert.True(one.m_DashLock < 0.1f);
        Hold("HorizontalP1", "DashLP1");
        float x = X(one);
        Scenes.Run(10);
        // With the budget spent, 10 frames gain under 0.6, close to the plain 0.5, and 25 more
        // frames leave it under 1.
        Assert.True(X(one) - x < 0.6f);
        Scenes.Run(25);
        Assert.True(one.m_DashLock < 1);
    }

    [Fact]
    public void BothPlayersAtAFullPressSwapColours()
    {
        Game();
        // Start flips the Inspector's colours.
        Assert.True(one.color == ObjectColor.Rose && two.color == ObjectColor.Bleu);
        Scenes.Run(60);
        Hold("SwapP1", "SwapP2");
        Scenes.Run(2);
        Assert.True(one.color == ObjectColor.Bleu && two.color == ObjectColor.Rose);
        // After the swap only the new colour's child is shown, and no swap prompt particles
        // remain.
        Assert.True(Shown(one, "Bleu") && !Shown(one, "Rose") && Shown(two, "Rose"));
        Assert.False(Shown(one, "ParticleRose") || Shown(two, "ParticleRose"));
        Assert.True(one.swapSFX.isPlaying);
    }

    [Fact]
    public void SwapNeedsBothAtAFullPressAndWaitsForTheCooldown()
    {
        Game();
        Scenes.Run(60);
        Hold("SwapP1");
        Scenes.Run(5);
        Assert.Equal(ObjectColor.Rose, one.color);
        // A press from one player alone shows both prompts and plays the request sound for that
        // player only.
        Assert.True(Shown(one, "ParticleRose") && Shown(two, "ParticleRose"));
        Assert.True(one.askToSwap.isPlaying && !two.askToSwap.isPlaying);
        // A half press from player two is not enough.
        Input.axes["SwapP2"] = 0.5f;
        Scenes.Run(5);
        Assert.Equal(ObjectColor.Rose, one.color);

        Input.axes["SwapP2"] = 1;
        Scenes.Run(2);
        Assert.Equal(ObjectColor.Bleu, one.color);
        // Both keep holding: the colours stay for 55 frames and flip back within the next 10,
        // which brackets the cooldown.
        Scenes.Run(55);
        Assert.Equal(ObjectColor.Bleu, one.color);
        Scenes.Run(10);
        Assert.Equal(ObjectColor.Rose, one.color);
    }

    [Fact]
    public void ItemScoresDisappearsAndShowsARisingText()
    {
        Game(procedural: true);
        Colectable item = All<Colectable>().First(c => c.colisionType == ColisionWith.SameColor && c.color == ObjectColor.Rose);
        Colectable bleu = All<Colectable>().First(c => c.color == ObjectColor.Bleu);
        // A Bleu item's material takes the controller's m_BleuColor.
        Assert.Equal(game.m_BleuColor, bleu.GetComponent<Renderer>().material.color);
        Scenes.Run(65);
        Assert.Equal(10, game.m_Score);
        Assert.DoesNotContain(item, All<Colectable>());
        FloatingText text = All<FloatingText>().Single();
        Assert.Equal("+10", text.GetComponent<TextMesh>().text);
        // The "+10" text starts above the item's last position and is gone 60 frames later.
        Assert.True(Y(text) > Y(item));
        Scenes.Run(60);
        Assert.DoesNotContain(text, All<FloatingText>());
    }

    [Fact]
    public void ColourRulesDecideWhatScoresAndWhatStays()
    {
        Game(procedural: true);
        Scenes.Run(250);
        // Player one, Rose: Rose SameColor 10, Bleu DifferentColor 20, Bleu SameColor left alone.
        // Player two, Bleu: Rose AllColor 10 and stays, Rose SameColor left alone.
        Assert.Equal(40, game.m_Score);
        // The two items left alone and the AllColor item that stays make 3, and only that AllColor
        // one has destroyOnHit off.
        Assert.Equal(3, All<Colectable>().Length);
        Assert.Single(All<Colectable>(), c => !c.destroyOnHit);
    }

    [Fact]
    public void TouchedItemIsCheckedAgainRightAfterASwap()
    {
        Game(procedural: true);
        // Player one, Rose, rests on the Bleu SameColor item.
        RunUntil(() => Y(one) <= -14.6f);
        float score = game.m_Score;
        Hold("SwapP1", "SwapP2");
        Scenes.Run(3);
        // The gain of 30 within three frames of the swap shows that the item is scored again
        // without any new contact.
        Assert.Equal(score + 30, game.m_Score);
    }

    [Fact]
    public void LaserBeamTakesTheHitDistanceOnlyWithinTheCameraWindow()
    {
        Game();
        Laser laser = All<Laser>()[0];
        Transform wall = laser.transform.parent.Find("Wall");
        Scenes.Run(10);
        Assert.True(Shown(laser, "Rose") && !Shown(laser, "Blue"));
        // From x -10 to the wall's edge at 7.
        Assert.Equal(17 / 50f, Beam(laser), 3);
        // Moving the wall 50 up still leaves a length of 17/50.
        wall.localPosition += new Vector3(0, 50, 0);
        Scenes.Run(5);
        Assert.Equal(17 / 50f, Beam(laser), 3);

        wall.localPosition = new Vector3(3, -5, 0);
        Scenes.Run(1);
        // The wall at x 3 shortens the beam to 12/50 while the camera is in the window; once the
        // camera is at or below -17, moving the wall no longer changes it.
        Assert.Equal(12 / 50f, Beam(laser), 3);
        RunUntil(() => Camera.main.transform.position.y <= -17);
        wall.localPosition = new Vector3(0, -5, 0);
        Scenes.Run(5);
        Assert.Equal(12 / 50f, Beam(laser), 3);
    }

    [Fact]
    public void LauncherFiresColouredHomingMissilesWhileTheCameraIsNear()
    {
        Game();
        MisileLauncher launcher = All<MisileLauncher>()[0];
        // Runs until the first missile exists.
        RunUntil(() => All<Misille>().Length > 0);
        // The first fires as the camera enters the window, 10 above the launcher at -16.
        Assert.InRange(Camera.main.transform.position.y, -6.2f, -6);
        Misille missile = All<Misille>().Single();
        Assert.Same(launcher.m_Targer, missile.m_target);
        Assert.Equal(ObjectColor.Rose, missile.GetComponent<Colectable>().color);
        Assert.True(Shown(missile, "Pink_Projectile_FX") && !Shown(missile, "Blue_Projectile_FX"));
        Assert.True(launcher.missilLauch.isPlaying);

        // It homes on player two, Bleu, and scores by the DifferentColor rule.
        Scenes.Run(60);
        // Within 60 frames the missile hits and is removed; 35 frames later the next one has
        // fired.
        Assert.Empty(All<Misille>());
        Assert.Equal(10, game.m_Score);
        Scenes.Run(35);
        Assert.Single(All<Misille>());
    }

    [Fact]
    public void LeavingTheWindowClearsTheTimerAndCloseMissilesFlyStraight()
    {
        Game();
        Transform camera = Camera.main.transform;
        camera.position = new Vector3(0, -10, 0);
        Scenes.Run(1);
        camera.position = new Vector3(0, 50, 0);
        Scenes.Run(1);
        camera.position = new Vector3(0, -10, 0);
        Scenes.Run(1);
        // Leaving the window and coming back fires a second missile at once, because the timer was
        // cleared.
        Assert.Equal(2, All<Misille>().Length);

        Misille missile = All<Misille>().Last();
        GameObject mark = new GameObject("Mark");
        mark.transform.position = missile.transform.position + new Vector3(2, 0, 0);
        // The missile is retargeted to a mark 2 to its right, and after one frame the mark jumps
        // 20 up.
        missile.m_target = mark;
        Scenes.Run(1);
        Vector3 start = missile.transform.position;
        mark.transform.position = start + new Vector3(0, 20, 0);
        Scenes.Run(5);
        // Five frames later the missile has moved only along x, 0.25 a frame, so it keeps its
        // earlier direction.
        Assert.Equal(start + new Vector3(1.25f, 0, 0), missile.transform.position);
    }

    [Fact]
    public void MovingGoesBackAndForthAndTheLineFollows()
    {
        Game();
        Moving moving = All<Moving>()[0];
        LineRenderer line = All<LineRenderer>()[0];
        // Both start at 0, so the checks below also need the path to cross x 0.
        float least = 0;
        float most = 0;
        for (int i = 0; i < 400; i++)
        {
            Scenes.Run(1);
            least = Mathf.Min(least, X(moving));
            most = System.Math.Max(most, X(moving));
            Assert.Equal(-18, Y(moving), 3);
        }
        // Over 400 frames it stays at y -18 and reaches beyond x -3.9 and 3.9.
        Assert.True(least < -3.9f && most > 3.9f);
        // The line runs from the source's position to the moving object's position.
        Assert.Equal(moving.source.transform.position, line.GetPosition(0));
        Assert.Equal(moving.transform.position, line.GetPosition(1));
    }

    [Fact]
    public void ModuleEndsSetTheExtraSpeedAndTheLastStopsThePlayers()
    {
        Game();
        Assert.Equal(1, game.GetExtraSpeed());
        // Extra speed is 1 at the start and 0 once player one is at or below -24.
        RunUntil(() => Y(one) <= -24);
        Assert.Equal(0, game.GetExtraSpeed());
        Assert.False(one.m_HasTouchedBottom);
        Scenes.Run(600);
        // After 600 more frames extra speed is 0.5, both players have touched bottom, player one's
        // colour children are hidden and player two rests near y -52.
        Assert.Equal(0.5f, game.GetExtraSpeed());
        Assert.True(one.m_HasTouchedBottom && two.m_HasTouchedBottom);
        Assert.False(Shown(one, "Rose") || Shown(one, "Bleu"));
        Assert.Equal(-52, Y(two), 0.5);
    }
}
