/*
 * Builds one fixed scene by creating game objects one at a time and setting the fields of the
 * game's scripts on them. Build has to come first because it starts from an empty scene and
 * everything after it only adds objects. Every object goes through Add, which names it, parents
 * it, places it at a local position and picks its layer by name. Circle, Item, Giver and QuestAt
 * then add colliders, sprites, sounds and scripts on top of that. Objects point at each other by
 * direct references (the rainbow, the bush, the rope anchors), and their names form the paths that
 * Engine.Find and the start's show command look up.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// Builds the game's scene in code, as the engine would load it: the smallest scene in which
/// every job can be played. Ground level is y = 0; the camera first shows x -1.33 to 1.33.
/// </summary>
public static class GameScene
{
    /// <summary>
    /// The ground is a circle of this radius centred at y = -1000, so its top touches y = 0. Near
    /// the play area it is almost flat: at x = 1.45 the surface is only about 1.45² / 2000 ≈ 0.001
    /// below zero.
    /// </summary>
    private const float GROUND_RADIUS = 1000f;
    /// <summary>
    /// The player's centre is placed at this height so its circle rests on the ground, and its
    /// GroundCheck child sits this far below the centre, at the feet.
    /// </summary>
    private const float PLAYER_RADIUS = 0.15f;
    /// <summary>
    /// Items on the ground are placed with y equal to this radius so their colliders rest on y = 0.
    /// </summary>
    private const float ITEM_RADIUS = 0.04f;

    /// <summary>
    /// Starts a new scene and fills it; objects are then reached with Engine.Find.
    /// </summary>
    public static void Build()
    {
        // This clears the objects, input and pending Invoke calls of any earlier scene, so Build
        // can run more than once; each GameObject made after this joins the new scene.
        Engine.NewScene();
        // The game draws its own cursor in place of the system's.
        Cursor.visible = false;

        Add("Main", null, 0f, 0f).AddComponent<Main>();
        // The "Ground" layer name must match the one in the player's LayerMaskForGroundCheck.
        Circle(Add("Ground", null, 0f, -GROUND_RADIUS, "Ground"), GROUND_RADIUS, false);

        BuildPlayer();

        // Add places the camera at y 0.5, and the next lines then push it back to z = -10 while
        // keeping that height.
        GameObject cameraObject = Add("Main Camera", null, 0f, 0.5f);
        // The tag is what Camera.main looks for, so without it the show command has no camera for
        // screen positions.
        cameraObject.tag = "MainCamera";
        cameraObject.transform.localPosition = new Vector3(0f, 0.5f, -10f);
        Camera camera = cameraObject.AddComponent<Camera>();
        // A size of 1 makes the view 2 units tall around y 0.5, so it shows y -0.5 to 1.5.
        camera.orthographicSize = 1f;
        camera.backgroundColor = new Color(0.35f, 0.35f, 0.4f, 1f);
        cameraObject.AddComponent<GameCamera>();
        // Rain and its sound are children of the camera, so they move with it; SoundRain starts
        // playing during Build, before any frame runs.
        Add("RainParticles", cameraObject.transform, 0f, 0f).AddComponent<ParticleSystem>();
        Add("SoundRain", cameraObject.transform, 0f, 0f).AddComponent<AudioSource>().Play();

        GameObject cursorObject = Add("Cursor", null, 0f, 0f, "Cursor");
        // The cursor is a tiny trigger on the "Cursor" layer, so it can be checked for overlaps
        // without pushing anything.
        Circle(cursorObject, 0.01f, true);
        GameCursor cursor = cursorObject.AddComponent<GameCursor>();
        cursor.SpriteIdle = new Sprite { name = "CursorIdle" };
        cursor.SpriteGrab = new Sprite { name = "CursorGrab" };
        // Shifting 1 by the layer index gives a one-bit mask for "Backpack", the layer that
        // BuildPlayer gives to the backpack's "Inside" trigger.
        cursor.LayerMaskForBackpackHover = 1 << LayerMask.NameToLayer("Backpack");
        // The child sprite starts with the same Sprite object as SpriteIdle.
        Add("Sprite", cursorObject.transform, 0f, 0f).AddComponent<SpriteRenderer>().sprite = cursor.SpriteIdle;

        // Seven mushrooms lie on the ground at x = 0.25 + 0.09 i, from 0.25 up to 0.79 for i = 6,
        // one for each of the fairy's seven quests.
        for (int i = 0; i < 7; i++)
        {
            Item("Mushroom" + (i + 1), "Mushroom", null, 0.25f + 0.09f * i, ITEM_RADIUS);
        }
        Item("Berry1", "Berry", null, 0.95f, ITEM_RADIUS);
        // The bush stands under the second berry and is the object that the berry quest destroys
        // on completion.
        GameObject bush = Add("Bush", null, 1.1f, 0.3f);
        bush.AddComponent<SpriteRenderer>().sprite = new Sprite { name = "Bush" };
        // Berry2 hangs at y 0.35 above the bush. Its layer and sorting layer are changed from the
        // "Items in World" that Item set, and it gets a Joint2D with a break force of 2.
        GameObject growing = Item("Berry2", "Berry", null, 1.1f, 0.35f);
        growing.layer = LayerMask.NameToLayer("Growing Items");
        growing.GetComponent<SpriteRenderer>().sortingLayerName = "Growing Items";
        growing.AddComponent<Joint2D>().breakForce = 2f;

        // This giver asks for two berries, and the scene holds exactly two: Berry1 and Berry2.
        GameObject giver = Giver("Giver", 1.45f, 0.25f, 0.25f, "Bring me two berries");
        Quest giverQuest = QuestAt(giver, "Quest", -0.2f, 0.2f, 0.1f, "Berry", 2);
        // This replaces the empty array that QuestAt set.
        giverQuest.DestroyOnQuestCompletion = new[] { bush };
        // The reward flower is a hidden item at Giver/Quest/Reward/Flower, 0.3 to the left of the
        // quest.
        Item("Flower", "Flower", Add("Reward", giverQuest.transform, -0.3f, 0f).transform, 0f, 0f).SetActive(false);

        // The fairy stands left of the start, at x -0.9, with a larger trigger than the berry
        // giver.
        GameObject fairy = Giver("Fairy", -0.9f, 0.3f, 0.3f, "Bring me seven mushrooms\nto cleanse the forest");
        GameObject fairySprite = Add("Sprite", fairy.transform, 0f, 0f);
        fairySprite.AddComponent<Animator>().Play("Fairy Animation Idle");
        fairySprite.AddComponent<SpriteRenderer>().sprite = new Sprite { name = "Fairy" };
        fairySprite.AddComponent<FairyFly>();
        // One hidden rainbow, 0.8 above the fairy, is shared by all seven of its quests.
        GameObject rainbow = Add("Rainbow", fairy.transform, 0f, 0.8f);
        rainbow.AddComponent<SpriteRenderer>().sprite = new Sprite { name = "Rainbow" };
        rainbow.SetActive(false);
        for (int i = 0; i < 7; i++)
        {
            // Quests Quest1 to Quest7 sit in a row at x = -0.39 + 0.13 i, from -0.39 to 0.39,
            // centred on the fairy. Each one needs a single mushroom.
            Quest quest = QuestAt(fairy, "Quest" + (i + 1), -0.39f + 0.13f * i, 0.55f, 0.05f, "Mushroom", 1);
            quest.FinalQuest = true;
            quest.DontHideAfterCompletion = true;
            quest.Rainbow = rainbow;
            quest.SoundsCleanse = Clips("Cleanse");
            // The last quest gives no reward; the others make a blossom grow above them.
            quest.Reward = i < 6;
            if (quest.Reward)
            {
                // The hidden blossom lies at Fairy/QuestN/Reward/Blossom, 0.12 above its quest.
                GameObject blossom = Add("Blossom", Add("Reward", quest.transform, 0f, 0.12f).transform, 0f, 0f);
                blossom.AddComponent<SpriteRenderer>().sprite = new Sprite { name = "Blossom" };
                blossom.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Builds the player and its backpack; the Player script receives its ground check, sounds and
    /// the objects it hides when the inventory opens.
    /// </summary>
    private static void BuildPlayer()
    {
        // The player is both on the "Player" layer and tagged "Player"; the layer comes from Add
        // and the tag from the next line.
        GameObject playerObject = Add("Player", null, 0f, PLAYER_RADIUS, "Player");
        playerObject.tag = "Player";
        playerObject.AddComponent<Rigidbody2D>();
        Circle(playerObject, PLAYER_RADIUS, false);
        playerObject.AddComponent<AudioSource>();
        // The back sprite has an Animator but no SpriteRenderer; only the front one gets a
        // picture.
        Add("SpriteBack", playerObject.transform, 0f, 0f).AddComponent<Animator>();
        GameObject front = Add("SpriteFront", playerObject.transform, 0f, 0f);
        front.AddComponent<Animator>();
        front.AddComponent<SpriteRenderer>().sprite = new Sprite { name = "PlayerFront" };
        Add("SoundWalkLoop", playerObject.transform, 0f, 0f).AddComponent<AudioSource>().Play();

        Player player = playerObject.AddComponent<Player>();
        // GroundCheck sits PLAYER_RADIUS below the centre, so it is at y = 0 while the player
        // rests on the ground.
        player.groundCheck = Add("GroundCheck", playerObject.transform, 0f, -PLAYER_RADIUS).transform;
        player.LayerMaskForGroundCheck = 1 << LayerMask.NameToLayer("Ground");
        player.SoundPlayerJump = Clips("Jump");
        player.SoundPlayerLanding = Clips("Landing");

        // The backpack sits behind and slightly above the player's centre, at local (-0.13, 0.05).
        GameObject backpack = Add("Backpack", playerObject.transform, -0.13f, 0.05f);
        GameObject backpackSprite = Add("Sprite", backpack.transform, 0f, 0f);
        backpackSprite.AddComponent<SpriteRenderer>().sprite = new Sprite { name = "Backpack" };
        player.ObjectsToHideOnInventoryReveal = new[] { backpackSprite };
        // This trigger is on the "Backpack" layer, which is the layer the cursor's hover mask
        // selects.
        GameObject inside = Add("Inside", backpack.transform, 0f, 0f, "Backpack");
        Circle(inside, 0.1f, true);
        inside.AddComponent<BackpackInside>();

        GameObject ropesObject = Add("Ropes", backpack.transform, 0f, 0f);
        BackpackRopes ropes = ropesObject.AddComponent<BackpackRopes>();
        // The order of these names fixes which anchors go to which rope field below.
        string[] names = { "BackgroundRope", "ForegroundRope1", "ForegroundRope2", "ForegroundRope3" };
        Transform[][] anchors = new Transform[names.Length][];
        // Rope i anchors between a backpack end at (0.05, 0.06 - 0.04 i) and a shoulder end at
        // (0.16, 0.08 - 0.03 i). For example, ForegroundRope3 (i = 3) runs from (0.05, -0.06) to
        // (0.16, -0.01).
        player.RopesToHideOnInventoryReveal = new GameObject[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            GameObject rope = Add(names[i], ropesObject.transform, 0f, 0f);
            // Two line points per rope, one for each anchor.
            rope.AddComponent<LineRenderer>().positionCount = 2;
            player.RopesToHideOnInventoryReveal[i] = rope;
            anchors[i] = new[]
            {
                Add(names[i] + "Backpack", ropesObject.transform, 0.05f, 0.06f - 0.04f * i).transform,
                Add(names[i] + "Shoulder", ropesObject.transform, 0.16f, 0.08f - 0.03f * i).transform
            };
        }
        // Index 0 is the background rope and 1 to 3 are the foreground ropes, matching the names
        // array.
        ropes.BackgroundRopeAnchorsTransforms = anchors[0];
        ropes.ForegroundRope1AnchorsTransforms = anchors[1];
        ropes.ForegroundRope2AnchorsTransforms = anchors[2];
        ropes.ForegroundRope3AnchorsTransforms = anchors[3];
    }

    /// <summary>
    /// A quest giver: a hint that shows when something enters its trigger.
    /// </summary>
    private static GameObject Giver(string name, float x, float y, float radius, string hint)
    {
        GameObject giver = Add(name, null, x, y);
        // The giver's circle is a trigger, so things pass through it instead of being stopped.
        Circle(giver, radius, true);
        giver.AddComponent<AudioSource>();
        giver.AddComponent<ShowHint>().SoundsShowHint = Clips("ShowHint");
        // The hint floats 0.15 above the top edge of the trigger circle.
        Add("Hint", giver.transform, 0f, radius + 0.15f).AddComponent<TextMeshPro>().text = hint;
        return giver;
    }

    private static Quest QuestAt(GameObject giver, string name, float x, float y, float radius, string tag, int needed)
    {
        // A quest is a child of its giver, so its position is relative to the giver.
        GameObject questObject = Add(name, giver.transform, x, y);
        Circle(questObject, radius, true);
        questObject.AddComponent<AudioSource>();
        // The tracker text sits 0.03 above the quest's circle and starts empty.
        Add("Tracker", questObject.transform, 0f, radius + 0.03f).AddComponent<TextMeshPro>();
        Quest quest = questObject.AddComponent<Quest>();
        quest.RequiredItemTag = tag;
        quest.NumberOfRequiredItems = needed;
        // Every quest starts with an empty list rather than none; the berry quest then replaces
        // it.
        quest.DestroyOnQuestCompletion = new GameObject[0];
        quest.SoundsAcceptItem = Clips("AcceptItem");
        quest.SoundsCompleteQuest = Clips("CompleteQuest");
        quest.SoundsHideQuest = Clips("HideQuest");
        return quest;
    }

    /// <summary>
    /// Returns the GameObject rather than the GameItem, so callers can change its layer, parent or
    /// active state.
    /// </summary>
    private static GameObject Item(string name, string tag, Transform parent, float x, float y)
    {
        GameObject itemObject = Add(name, parent, x, y, "Items in World");
        itemObject.tag = tag;
        SpriteRenderer spriteRenderer = itemObject.AddComponent<SpriteRenderer>();
        // The sprite is named after the tag, so all mushrooms share one picture name.
        spriteRenderer.sprite = new Sprite { name = tag };
        spriteRenderer.sortingLayerName = "Items in World";
        // A Rigidbody2D with a solid circle makes the item a physical body.
        itemObject.AddComponent<Rigidbody2D>();
        Circle(itemObject, ITEM_RADIUS, false);
        itemObject.AddComponent<AudioSource>();
        GameItem item = itemObject.AddComponent<GameItem>();
        item.SoundsIngredientGather = Clips("Gather");
        item.SoundsItemHit = Clips("ItemHit");
        return itemObject;
    }

    private static GameObject Add(string name, Transform parent, float x, float y, string layer = "Default")
    {
        GameObject o = new GameObject(name);
        // A null parent leaves the object at the scene root, where Engine.Find can reach it by its
        // bare name.
        o.transform.SetParent(parent);
        o.transform.localPosition = new Vector3(x, y, 0f);
        o.layer = LayerMask.NameToLayer(layer);
        return o;
    }

    private static void Circle(GameObject o, float radius, bool trigger)
    {
        CircleCollider2D collider = o.AddComponent<CircleCollider2D>();
        collider.radius = radius;
        collider.isTrigger = trigger;
    }

    /// <summary>
    /// Each call makes a new one-element array holding a blank clip with that name.
    /// </summary>
    private static AudioClip[] Clips(string name) => new[] { new AudioClip { name = name } };
}
