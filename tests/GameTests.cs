/*
 * Plays the example scene and checks what the player sees and hears. The constructor builds and
 * settles a scene for each test. Each test then drives it with key, mouse and scroll calls on
 * Engine, advances it with Engine.RunFrame, and reads positions, layers, animator states, colours,
 * texts and recorded sounds. Engine's objects and its SoundPlayed event are static and shared by
 * all tests, so the assembly attribute turns off parallel runs, and each instance unsubscribes its
 * recorder on Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job of the game, then the rules they rest on; each starts from a fresh scene of the
/// example, settled for 30 frames, and plays it through the stand-in's devices and frames.
/// </summary>
public class GameTests : IDisposable
{
    /// <summary>
    /// Every sound played since the constructor's settling frames, in order, as clip name, volume
    /// and name of the playing object.
    /// </summary>
    private readonly List<(string clip, float volume, string source)> _sounds = new List<(string, float, string)>();

    /// <summary>
    /// Record is subscribed before the scene is built, and the list is cleared after the 30
    /// settling frames. Sounds of the build and of things coming to rest are therefore never
    /// counted by a test.
    /// </summary>
    public GameTests()
    {
        Engine.SoundPlayed += Record;
        GameScene.Build();
        Frames(30);
        _sounds.Clear();
    }

    /// <summary>
    /// SoundPlayed is a static event, so without this the recorders of finished test instances
    /// would keep collecting sounds from later tests.
    /// </summary>
    public void Dispose() => Engine.SoundPlayed -= Record;

    private void Record(AudioSource source, AudioClip clip, float volume) => _sounds.Add((clip.name, volume, source.gameObject.name));

    /// <summary>
    /// Counts by clip name only, whatever the volume or source.
    /// </summary>
    private int Played(string clip) => _sounds.Count(sound => sound.clip == clip);

    private static GameObject Find(string path) => Engine.Find(path);
    private static T Get<T>(string path) where T : Component => Find(path).GetComponent<T>();
    private static Vector3 At(string path) => Find(path).transform.position;
    private static string Layer(string path) => LayerMask.LayerToName(Find(path).layer);
    private static void Put(string path, float x, float y) => Find(path).transform.position = new Vector3(x, y, 0f);

    private static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.RunFrame();
        }
    }

    /// <summary>
    /// The key is held for exactly the given number of frames and released afterwards with no frame
    /// run, so a key-down registers on the first of those frames.
    /// </summary>
    private static void Press(KeyCode key, int frames)
    {
        Engine.SetKey(key, true);
        Frames(frames);
        Engine.SetKey(key, false);
    }

    /// <summary>
    /// Converts a world point through the main camera so tests can aim at scene objects directly.
    /// </summary>
    private static void Aim(Vector3 world)
    {
        Vector3 screen = Camera.main.WorldToScreenPoint(world);
        Engine.SetMousePosition(screen.x, screen.y);
    }

    /// <summary>
    /// Two frames of hovering come first, the same wait Point_HoversTheItemUnderTheCursor needs for
    /// the hover to register, so the press lands on a hovered item; one frame after the press the
    /// item is held.
    /// </summary>
    private static void Grab(string item)
    {
        Aim(At(item));
        Frames(2);
        Engine.SetMouseButton(true);
        Frames(1);
    }

    /// <summary>
    /// The 20 frames let the held item travel to the target before release; one frame after release
    /// runs the drop.
    /// </summary>
    private static void Drag(string item, Vector3 to)
    {
        Grab(item);
        Aim(to);
        Frames(20);
        Engine.SetMouseButton(false);
        Frames(1);
    }

    /// <summary>
    /// Drops Mushroom1 onto the ground so that it meets it at the given speed.
    /// </summary>
    private void Knock(float speed)
    {
        // Lifts the item for a frame so that the next touch with the ground counts as a new
        // contact and sends OnCollisionEnter2D instead of nothing.
        Put("Mushroom1", 0.25f, 0.3f);
        Frames(1);
        _sounds.Clear();
        Put("Mushroom1", 0.25f, 0.045f);
        // Move adds gravity before moving, so with frame time f the velocity becomes 9.81f − speed
        // − 9.81f = −speed. For Knock(5.5f) the collision's relativeVelocity y is therefore −5.5.
        Get<Rigidbody2D>("Mushroom1").velocity = new Vector2(0f, 9.81f * Engine.FrameTime - speed);
        Frames(1);
    }

    /// <summary>
    /// Only x and y are compared; z is ignored.
    /// </summary>
    private static void AssertNear(Vector3 expected, Vector3 actual, float tolerance = 0.001f)
    {
        Assert.True(Math.Abs(expected.x - actual.x) <= tolerance && Math.Abs(expected.y - actual.y) <= tolerance, $"expected {expected}, got {actual}");
    }

    [Fact]
    public void NewGame_ResetsFinalQuestCount()
    {
        // FinalQuestProgress is static and outlives a scene, so a rebuilt scene must set it back;
        // one frame lets the scene's code run.
        Quest.FinalQuestProgress = 5;
        GameScene.Build();
        Frames(1);
        Assert.Equal(0, Quest.FinalQuestProgress);
    }

    [Fact]
    public void Walk_MovesFacesAndAnimates()
    {
        Engine.SetKey(KeyCode.LeftArrow, true);
        Frames(1);
        float start = At("Player").x;
        Frames(10);
        Assert.Equal(-0.17f, At("Player").x - start, 3);
        // A negative x scale is how the player is shown facing left.
        Assert.Equal(-1f, Find("Player").transform.localScale.x);
        Assert.Equal("Walk", Get<Animator>("Player/SpriteBack").CurrentState);
        Assert.Equal("Walk", Get<Animator>("Player/SpriteFront").CurrentState);
        Assert.True(Get<AudioSource>("Player/SoundWalkLoop").isPlaying);

        Engine.SetKey(KeyCode.LeftArrow, false);
        Frames(1);
        Assert.Equal("Idle", Get<Animator>("Player/SpriteFront").CurrentState);
        Assert.False(Get<AudioSource>("Player/SoundWalkLoop").isPlaying);
    }

    [Fact]
    public void Jump_RisesOnlyFromTheGroundAndLandsWithASound()
    {
        // The velocity is read right after the single frame the key is held.
        Press(KeyCode.Space, 1);
        Assert.Equal(2.5f, Get<Rigidbody2D>("Player").velocity.y);
        Assert.Equal(1, Played("Jump"));
        Frames(5);
        Assert.Equal("Jump", Get<Animator>("Player/SpriteBack").CurrentState);
        // A second jump key while airborne must not jump again, so the count stays at 1.
        Press(KeyCode.W, 1);
        Assert.Equal(1, Played("Jump"));

        Frames(30);
        Assert.Equal(0.15f, At("Player").y, 2);
        (string clip, float volume, string source) landing = _sounds.Single(sound => sound.clip == "Landing");
        // The landing sound's volume is taken to grow with the landing speed, so only a range is
        // checked.
        Assert.InRange(landing.volume, 0.1f, 0.2f);

        // The 25 frames on the ground come before the second jump, which must still work; the W
        // press that follows in the air must not add a third.
        Frames(25);
        Press(KeyCode.Space, 1);
        Frames(1);
        Assert.Equal("Jump", Get<Animator>("Player/SpriteBack").CurrentState);
        Press(KeyCode.W, 1);
        Assert.Equal(2, Played("Jump"));
    }

    [Fact]
    public void Backpack_FadesWhileTheCursorIsOverIt()
    {
        Aim(At("Player/Backpack"));
        Frames(21);
        // 21 frames give the fade time to reach full transparency, and the player's front sprite
        // and the ropes fade together with the backpack.
        Assert.Equal(0f, Get<SpriteRenderer>("Player/Backpack/Sprite").color.a);
        Assert.Equal(0f, Get<SpriteRenderer>("Player/SpriteFront").color.a);
        Assert.Equal(0f, Get<LineRenderer>("Player/Backpack/Ropes/ForegroundRope1").startColor.a);

        // (0.6, 1) is used across these tests as a point over no item and away from the backpack.
        Aim(new Vector3(0.6f, 1f, 0f));
        Frames(21);
        Assert.Equal(1f, Get<SpriteRenderer>("Player/Backpack/Sprite").color.a);
        Assert.Equal(0.208f, Get<LineRenderer>("Player/Backpack/Ropes/ForegroundRope1").endColor.r, 3);
    }

    [Fact]
    public void Point_HoversTheItemUnderTheCursor()
    {
        Aim(At("Mushroom1"));
        Frames(2);
        AssertNear(At("Mushroom1"), At("Cursor"));
        Assert.Equal(0.65f, Get<SpriteRenderer>("Mushroom1").color.r);

        Aim(new Vector3(0.6f, 1f, 0f));
        Frames(2);
        Assert.Equal(Color.white, Get<SpriteRenderer>("Mushroom1").color);
    }

    [Fact]
    public void DragAndDrop_CarriesTheItemToTheCursor()
    {
        Grab("Mushroom1");
        Assert.Equal("CursorGrab", Get<SpriteRenderer>("Cursor/Sprite").sprite.name);
        Assert.Equal("Grabbed Items", Layer("Mushroom1"));
        Assert.Equal("Grabbed Items", Get<SpriteRenderer>("Mushroom1").sortingLayerName);
        // With angularVelocity set to 10, one held frame leaves 7, so holding takes away 30% of
        // the spin each frame.
        Get<Rigidbody2D>("Mushroom1").angularVelocity = 10f;
        Aim(new Vector3(0.6f, 0.6f, 0f));
        Frames(1);
        Assert.Equal(7f, Get<Rigidbody2D>("Mushroom1").angularVelocity, 3);
        Frames(20);
        // After 20 frames the item must be within 0.02 of the cursor on each axis.
        AssertNear(new Vector3(0.6f, 0.6f, 0f), At("Mushroom1"), 0.02f);

        Engine.SetMouseButton(false);
        Frames(1);
        Assert.Equal("CursorIdle", Get<SpriteRenderer>("Cursor/Sprite").sprite.name);
        Assert.Equal("Items in World", Layer("Mushroom1"));
        Assert.Equal("Items in World", Get<SpriteRenderer>("Mushroom1").sortingLayerName);
    }

    [Fact]
    public void Harvest_BreaksTheJointWithTheGatherSound()
    {
        // A fast drag pulls the berry faster than its joint's breakForce, so the joint is removed
        // and the berry becomes a free item.
        Drag("Berry2", new Vector3(1.1f, 0.8f, 0f));
        Assert.Null(Get<Joint2D>("Berry2"));
        Assert.Equal(1, Played("Gather"));
        Assert.Equal("Items in World", Layer("Berry2"));
    }

    [Fact]
    public void ItemKnock_PlaysAtHalfVolumeAtSpeedFiveAndAHalf()
    {
        Knock(5.5f);
        // Single also proves nothing else sounded: a knock at 5.5 plays ItemHit once, at half
        // volume, from the item itself.
        Assert.Equal(("ItemHit", 0.5f, "Mushroom1"), _sounds.Single());
    }

    [Fact]
    public void Backpack_TakesInItemsAndLetsThemOut()
    {
        // One more frame after the drop lets the backpack react to the item resting inside it.
        Drag("Mushroom1", At("Player/Backpack"));
        Frames(1);
        Assert.Equal("Items in Backpack", Layer("Mushroom1"));
        Assert.Equal("Items in Backpack", Get<SpriteRenderer>("Mushroom1").sortingLayerName);

        Put("Mushroom1", 0.6f, 0.6f);
        Frames(1);
        Assert.Equal("Items in World", Layer("Mushroom1"));
        Assert.Equal("Items in World", Get<SpriteRenderer>("Mushroom1").sortingLayerName);
    }

    [Fact]
    public void Ropes_FollowTheirAnchors()
    {
        // Walking moves the ropes' anchors, so the check shows the line ends are updated, not just
        // set once.
        Press(KeyCode.A, 5);
        foreach (string rope in new[] { "BackgroundRope", "ForegroundRope1", "ForegroundRope2", "ForegroundRope3" })
        {
            LineRenderer line = Get<LineRenderer>("Player/Backpack/Ropes/" + rope);
            AssertNear(At("Player/Backpack/Ropes/" + rope + "Backpack"), line.GetPosition(0));
            AssertNear(At("Player/Backpack/Ropes/" + rope + "Shoulder"), line.GetPosition(1));
        }
    }

    [Fact]
    public void Camera_FollowsThePlayerAndZooms()
    {
        Press(KeyCode.D, 20);
        Frames(1);
        // The camera keeps 0.35 above the player one frame after walking stops.
        AssertNear(At("Player") + new Vector3(0f, 0.35f, 0f), At("Main Camera"));
        Engine.Scroll(3f);
        Frames(1);
        // Scrolling 3 brings the orthographic size to 0.7, within 0.0001.
        Assert.Equal(0.7f, Get<Camera>("Main Camera").orthographicSize, 4);
    }

    [Fact]
    public void Fairy_CirclesClockwise()
    {
        Vector3 before = Find("Fairy/Sprite").transform.localPosition;
        Frames(1);
        Vector3 after = Find("Fairy/Sprite").transform.localPosition;
        // The sprite's local offset stays at radius 0.04 around its parent.
        Assert.Equal(0.04f, ((Vector2)after).magnitude, 4);
        // The z of the 2D cross product before × after is negative only when the turn from before
        // to after is clockwise.
        Assert.True(before.x * after.y - before.y * after.x < 0f);
    }

    [Fact]
    public void Hint_ShowsWhileThePlayerIsNear()
    {
        // Walking left for 40 frames brings the player to the fairy, and 21 frames let the hint
        // fade fully in.
        Press(KeyCode.A, 40);
        Frames(21);
        Assert.Equal(1, Played("ShowHint"));
        Assert.Equal(1f, Get<TextMeshPro>("Fairy/Hint").color.a);

        Press(KeyCode.D, 40);
        Frames(21);
        Assert.Equal(0f, Get<TextMeshPro>("Fairy/Hint").color.a);
    }

    [Fact]
    public void Quest_TakesItemsRewardsAndHides()
    {
        Vector3 quest = At("Giver/Quest");
        // Each berry counts 1 toward the giver's goal of 2, as the tracker text 1/2 shows; an
        // accepted item is deactivated.
        Drag("Berry1", quest);
        Assert.False(Find("Berry1").activeSelf);
        Assert.Equal(1, Played("AcceptItem"));
        Assert.Equal("1/2", Get<TextMeshPro>("Giver/Quest/Tracker").text);

        Drag("Berry2", quest);
        Assert.Equal(1, Played("CompleteQuest"));
        Assert.Equal(1, Played("HideQuest"));
        // The reward appears as a clone of Flower, while the bush, the giver's hint, its collider
        // and its tracker are all switched off.
        Assert.True(Find("Flower(Clone)").activeSelf);
        Assert.False(Find("Bush").activeSelf);
        Assert.False(Get<ShowHint>("Giver").enabled);
        Assert.False(Get<Collider2D>("Giver").enabled);
        Assert.False(Find("Giver/Hint").activeSelf);
        Assert.False(Find("Giver/Quest/Tracker").activeSelf);
    }

    [Fact]
    public void Ritual_StartsAfterTheSevenFinalQuests()
    {
        // Mushroom(8 − i) goes to Quest i, so Mushroom1 fills Quest7 and Mushroom7 fills Quest1;
        // the order of the quests does not matter.
        for (int i = 7; i >= 1; i--)
        {
            Drag("Mushroom" + (8 - i), At("Fairy/Quest" + i));
        }
        Assert.Equal("You did it!\nI will start the Ritual in 5...", Get<TextMeshPro>("Fairy/Hint").text);
        Frames(250);

        // 7 of these sounds are the deliveries. Ritual_CountsDownASecondAStep shows 4 more by the
        // time the count reads 1, and the remaining 5 come later in the 250 frames.
        Assert.Equal(7 + 4 + 5, Played("AcceptItem"));
        Assert.Equal(1, Played("Cleanse"));
        Assert.True(Find("Fairy/Rainbow").activeSelf);
        // This is the camera's exact colour at the end of the ritual.
        Assert.Equal(new Color(0.263261f, 0.396049f, 0.6415094f, 1f), Get<Camera>("Main Camera").backgroundColor);
        Assert.Equal("Fairy Animation Cast", Get<Animator>("Fairy/Sprite").CurrentState);
        Assert.False(Get<ParticleSystem>("Main Camera/RainParticles").isPlaying);
        Assert.False(Find("Main Camera/SoundRain").activeSelf);
        Assert.False(Find("Fairy/Hint").activeSelf);
        Assert.All(Enumerable.Range(1, 7), i => Assert.False(Find($"Fairy/Quest{i}/Tracker").activeSelf));
    }

    [Fact]
    public void DebugPause_ShowsTheCursorAndStopsPlay()
    {
        // Cursor.visible is checked right after the pause; holding D for 10 frames must then leave
        // the player at x = 0, so no frame ran.
        Press(KeyCode.Pause, 1);
        Assert.True(Cursor.visible);
        Engine.SetKey(KeyCode.D, true);
        Frames(10);
        Assert.Equal(0f, At("Player").x);
    }

    [Fact]
    public void Knock_IsSilentBelowSpeedOneAndFullAboveTen()
    {
        // A speed of 0.9 gives no sound at all, while 12 is past the top of the range and is
        // capped at volume 1.
        Knock(0.9f);
        Assert.Empty(_sounds);
        Knock(12f);
        Assert.Equal(1f, _sounds.Single().volume);
    }

    [Fact]
    public void Landing_WithinHalfASecondOfTheLastIsNotTaken()
    {
        // Two drops from 0.3 give two landings 15 frames apart. A jump 12 frames after the second
        // landing is refused, while one 22 frames after it is taken.
        Put("Player", 0f, 0.3f);
        Frames(15);
        Put("Player", 0f, 0.3f);
        Frames(12);
        Press(KeyCode.Space, 1);
        Assert.Equal(0, Played("Jump"));
        Frames(10);
        Press(KeyCode.Space, 1);
        Assert.Equal(1, Played("Jump"));
    }

    [Fact]
    public void Zoom_IsHeldBetweenItsLimits()
    {
        // A large scroll either way must stop at the limits: 1.6 at most, 0.6 at least.
        Engine.Scroll(-30f);
        Frames(1);
        Assert.Equal(1.6f, Get<Camera>("Main Camera").orthographicSize);
        Engine.Scroll(30f);
        Frames(1);
        Assert.Equal(0.6f, Get<Camera>("Main Camera").orthographicSize);
    }

    [Fact]
    public void Hover_LeavesADeliveredItemAndStaysWhileHolding()
    {
        Aim(At("Mushroom3"));
        Frames(2);
        // The hovered item is deactivated, the way a delivered item is, and hovering must move on
        // to the next item rather than stay stuck on it.
        Find("Mushroom3").SetActive(false);
        Aim(At("Mushroom4"));
        Frames(2);
        Assert.Equal(0.65f, Get<SpriteRenderer>("Mushroom4").color.r);

        // While Mushroom1 is held, another item under the cursor is not tinted.
        Grab("Mushroom1");
        Aim(At("Mushroom7"));
        Frames(4);
        Assert.Equal(Color.white, Get<SpriteRenderer>("Mushroom7").color);
    }

    [Fact]
    public void Grab_OverNothingTakesNothingAndAJointHoldsItsItem()
    {
        // Pressing over empty space grabs nothing.
        Aim(new Vector3(0.6f, 1f, 0f));
        Frames(1);
        Engine.SetMouseButton(true);
        Frames(1);
        Assert.Null(GameCursor.GrabbedItem);
        Engine.SetMouseButton(false);

        // A 0.05 pull is too slow to break the joint, so the berry stays jointed on the Growing
        // Items layer.
        Drag("Berry2", At("Berry2") + new Vector3(0.05f, 0f, 0f));
        Assert.NotNull(Get<Joint2D>("Berry2"));
        Assert.Equal("Growing Items", Layer("Berry2"));
        Assert.Equal("Growing Items", Get<SpriteRenderer>("Berry2").sortingLayerName);
    }

    [Fact]
    public void Quest_IgnoresOtherTagsAndTakesNoMoreWhenDone()
    {
        Vector3 quest = At("Fairy/Quest1");
        // A berry at the fairy's quest is the wrong tag, so it stays active and the tracker stays
        // at 0/1.
        Put("Berry1", quest.x, quest.y);
        Frames(1);
        Assert.True(Find("Berry1").activeSelf);
        Assert.Equal("0/1", Get<TextMeshPro>("Fairy/Quest1/Tracker").text);

        Put("Mushroom1", quest.x, quest.y);
        Frames(1);
        // The quest needs one, so Mushroom1 fills it and Mushroom2 is not taken; the tracker stays
        // shown because the other final quests are still open.
        Put("Mushroom2", quest.x, quest.y);
        Frames(1);
        Assert.True(Find("Mushroom2").activeSelf);
        Assert.Equal("1/1", Get<TextMeshPro>("Fairy/Quest1/Tracker").text);
        Assert.True(Find("Fairy/Quest1/Tracker").activeSelf);
    }

    [Fact]
    public void RepeatableQuest_StartsOverKeepingTheSurplus()
    {
        Get<Quest>("Giver/Quest").RepeatableQuest = true;
        // A value of 3 against a goal of 2 completes the quest once and carries 1 into the
        // restarted quest, giving 1/2 with the hint still shown.
        Get<GameItem>("Berry1").ResourceValue = 3;
        Vector3 quest = At("Giver/Quest");
        Put("Berry1", quest.x, quest.y);
        Frames(1);
        Assert.Equal("1/2", Get<TextMeshPro>("Giver/Quest/Tracker").text);
        Assert.True(Find("Giver/Hint").activeSelf);
        Assert.Equal(1, Played("CompleteQuest"));
    }

    [Fact]
    public void Rope_InactiveAnchorFoldsOntoThePreviousOne()
    {
        // With its shoulder anchor inactive, the rope's second point takes the position of its
        // first.
        Find("Player/Backpack/Ropes/BackgroundRopeShoulder").SetActive(false);
        Frames(1);
        LineRenderer line = Get<LineRenderer>("Player/Backpack/Ropes/BackgroundRope");
        AssertNear(line.GetPosition(0), line.GetPosition(1));
    }

    [Fact]
    public void Hint_SoundPlaysOncePerVisit()
    {
        Press(KeyCode.A, 40);
        // A second object coming near the fairy while the player is still there must not play
        // ShowHint again.
        Put("Mushroom1", At("Fairy").x, 0.1f);
        Frames(1);
        Assert.Equal(1, Played("ShowHint"));
    }

    [Fact]
    public void Ritual_CountsDownASecondAStep()
    {
        // One frame per delivery; the last one starts the countdown.
        for (int i = 1; i <= 7; i++)
        {
            Vector3 quest = At("Fairy/Quest" + i);
            Put("Mushroom" + i, quest.x, quest.y);
            Frames(1);
        }
        // The step to 4 comes 50 frames after the last delivery: 5 is still shown after 49 frames
        // and 4 after the 50th. The 150 frames that follow give three more steps, down to 1.
        Frames(49);
        Assert.EndsWith("in 5...", Get<TextMeshPro>("Fairy/Hint").text);
        Frames(1);
        Assert.EndsWith("in 4...", Get<TextMeshPro>("Fairy/Hint").text);
        Frames(150);
        Assert.EndsWith("in 1...", Get<TextMeshPro>("Fairy/Hint").text);
        // 7 deliveries plus one AcceptItem for each of the 4 countdown steps.
        Assert.Equal(7 + 4, Played("AcceptItem"));
    }
}
