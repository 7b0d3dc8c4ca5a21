/*
 * Checks the game scripts in the stub engine, with one fresh scene per test. Each object is built
 * inactive by Body, gets its serialized fields through AddComponent, and is then activated so that
 * Awake sees those fields. Frames are driven with Steps at a fixed delta. Results are read from
 * positions, health fields, flipX and the state names the Animator recorded. The Animator plays no
 * clips, so each test sends the clip events, such as EndAttack or CantAttack, itself with
 * SendMessage at the point a clip would fire them.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;
using static UnityEngine.Engine;

public class GameTests
{
    private const int PlayerLayer = 1;
    private const int EnemyLayer = 2;

    /// <summary>
    /// xUnit builds a new instance for each test, so this Reset empties the static scene, routines,
    /// contacts and clock. Without it, objects from earlier tests would still get Start and Update
    /// in Step.
    /// </summary>
    public GameTests()
    {
        Reset();
    }

    /// <summary>
    /// The object is left inactive so that the AddComponent calls that follow can set fields before
    /// any Awake runs; callers activate it when done.
    /// </summary>
    private static GameObject Body(string name, float x, int layer = 0)
    {
        var gameObject = new GameObject(name) { layer = layer };
        gameObject.SetActive(false);
        gameObject.transform.position = new Vector3(x, 0);
        AddComponent<SpriteRenderer>(gameObject);
        AddComponent<Animator>(gameObject);
        AddComponent<Collider2D>(gameObject);
        return gameObject;
    }

    /// <summary>
    /// The player sits on layer 1 and attacks layer 2, the enemy's layer. The returned
    /// Player.Instance is the one set by Player's Awake at the SetActive below.
    /// </summary>
    private static Player MakePlayer(float x, bool flipX = false)
    {
        GameObject gameObject = Body("Player", x, PlayerLayer);
        gameObject.GetComponent<SpriteRenderer>().flipX = flipX;
        AddComponent<Health>(gameObject, ("_startHealth", 100f));
        AddComponent<Fighting>(gameObject, ("_attackLayerMask", (LayerMask)(1 << EnemyLayer)));
        AddComponent<InteractSystem>(gameObject);
        AddComponent<Player>(gameObject).gameObject.SetActive(true);
        return Player.Instance;
    }

    /// <summary>
    /// Waypoint A is at the given x and B at -1. A speed of 4 moves 0.5 per default step, and
    /// seeLayers of 0 masks out every layer.
    /// </summary>
    private static GameObject MakeEnemy(float x, float waypoint, int seeLayers = 0)
    {
        GameObject gameObject = Body("Enemy", x, EnemyLayer);
        AddComponent<EnemyHealth>(gameObject, ("_startHealth", 2f));
        var wayPoints = new List<Transform> { new GameObject("A").transform, new GameObject("B").transform };
        wayPoints[0].position = new Vector3(waypoint, 0);
        wayPoints[1].position = new Vector3(-1, 0);
        AddComponent<EnemyScript>(gameObject, ("wayPoints", wayPoints), ("speed", 4f), ("_chillTime", 0.5f), ("_seeLayerMask", (LayerMask)seeLayers));
        gameObject.SetActive(true);
        return gameObject;
    }

    /// <summary>
    /// The default delta of 0.125 s makes eight steps one second.
    /// </summary>
    private static void Steps(int count, float deltaTime = 0.125f)
    {
        for (int i = 0; i < count; i++) Step(deltaTime);
    }

    private static void Press(System.Action<InputAction.CallbackContext> handler)
    {
        handler(new InputAction.CallbackContext { started = true });
        handler(new InputAction.CallbackContext());
        handler(new InputAction.CallbackContext());
    }

    /// <summary>
    /// 100 - 30 leaves 70 with no death; the 70 that follows reaches 0 and dies once. The last 10
    /// adds neither a Damage state nor a second death event, so the record stays Damage then Death.
    /// </summary>
    [Fact]
    public void HealthTakesHitsAndDies()
    {
        GameObject gameObject = Body("Target", 0);
        var died = 0;
        var whenDie = new UnityEvent();
        whenDie.AddListener(() => died++);
        Health health = AddComponent<Health>(gameObject, ("_startHealth", 100f), ("_eventsWhenDie", whenDie));
        gameObject.SetActive(true);

        health.Damage(30);
        Assert.Equal((70, 0), (health._health, died));
        health.Damage(70);
        health.Damage(10);
        Assert.Equal(new[] { "Damage", "Death" }, gameObject.GetComponent<Animator>().played);
        Assert.Equal(1, died);
    }

    /// <summary>
    /// The enemy is at 0 and, going by the patrol test, faces right when flipX is false. A hit
    /// lands only in the two rows where the player stands behind its back and has the same flipX,
    /// taking health from 2 to 1. Facing another way or standing in front leaves it at 2.
    /// </summary>
    [Theory]
    [InlineData(false, false, -1, true)]
    [InlineData(true, true, 1, true)]
    [InlineData(false, true, -1, false)]
    [InlineData(false, false, 1, false)]
    [InlineData(true, true, -1, false)]
    public void EnemyIsHitOnlyFromBehind(bool enemyFlipX, bool playerFlipX, float playerX, bool lands)
    {
        MakePlayer(playerX, playerFlipX);
        GameObject enemy = MakeEnemy(0, 0);
        enemy.GetComponent<SpriteRenderer>().flipX = enemyFlipX;

        enemy.GetComponent<EnemyHealth>().Damage(1);

        Assert.Equal(lands ? 1 : 2, enemy.GetComponent<EnemyHealth>()._health);
    }

    /// <summary>
    /// At 0.5 a step, the 2 units to A take four steps. The asserts then catch the rest at A with x
    /// set to 0, the arrival at B facing left after the 3 units back, and the turn toward A that
    /// leaves it at -0.5.
    /// </summary>
    [Fact]
    public void EnemyPatrolsTheWaypointsInTurn()
    {
        GameObject enemy = MakeEnemy(0, 2);
        var spriteRenderer = enemy.GetComponent<SpriteRenderer>();

        Steps(4);
        Assert.Equal((2, false), (enemy.transform.position.x, spriteRenderer.flipX));
        Steps(4);
        Assert.Equal((2, 0f), (enemy.transform.position.x, enemy.GetComponent<Animator>().values["x"]));
        Steps(7);
        Assert.Equal((-1, true), (enemy.transform.position.x, spriteRenderer.flipX));
        Steps(4);
        Assert.Equal((-0.5f, false), (enemy.transform.position.x, spriteRenderer.flipX));
    }

    /// <summary>
    /// The sight mask holds the player's layer 1 and layer 0, where the wall Body sits, but not the
    /// enemy's own layer 2. An unspotted enemy walks 6 × 0.5 = 3; a spotted one stands at 2, and
    /// the player loses 10. The rows cover in sight, behind at -3, too far at 9, and a wall at 3.5
    /// between them.
    /// </summary>
    [Theory]
    [InlineData(5, null, true)]
    [InlineData(-3, null, false)]
    [InlineData(9, null, false)]
    [InlineData(5, 3.5f, false)]
    public void EnemySpotsThePlayerInSight(float playerX, float? wallX, bool spots)
    {
        Player player = MakePlayer(playerX);
        if (wallX.HasValue) Body("Wall", wallX.Value).SetActive(true);
        GameObject enemy = MakeEnemy(0, 5, 1 << PlayerLayer | 1);

        Steps(6);

        Assert.Equal(spots ? 90 : 100, player.healthScript._health);
        Assert.Equal(spots, enemy.GetComponent<Animator>().played.Contains("Spoted"));
        Assert.Equal(spots ? 2 : 3, enemy.transform.position.x);
    }

    /// <summary>
    /// The enemy at 1 stands in front of the player. CantAttack, sent as the clip's event, makes
    /// the second press do nothing, and EndAttack plus a step lets the third press kill the enemy
    /// from 1 health. The Null check relies on Destroy removing the component at once.
    /// </summary>
    [Fact]
    public void PlayerAttackDamagesTheFirstHealthAhead()
    {
        Player player = MakePlayer(0);
        GameObject enemy = MakeEnemy(1, 1);
        var fighting = player.GetComponent<Fighting>();

        Press(fighting.OnAttack);
        player.gameObject.SendMessage("CantAttack");
        Press(fighting.OnAttack);
        Assert.Equal(new[] { "Attack" }, player.animator.played);
        Assert.Equal(new[] { "Damage" }, enemy.GetComponent<Animator>().played);

        player.gameObject.SendMessage("EndAttack");
        Steps(1);
        Press(fighting.OnAttack);
        Assert.Equal("Death", enemy.GetComponent<Animator>().played.Last());

        enemy.SendMessage("Disable");
        Assert.False(enemy.GetComponent<Collider2D>().enabled);
        Assert.Null(enemy.GetComponent<EnemyScript>());
    }

    /// <summary>
    /// The first step sees no contact, as the door at 5 is far from the player. At 4.5 the boxes
    /// overlap (0.5 &lt; 1), and the two steps hurt only once, because Enter is sent only for a
    /// pair that was not touching the frame before.
    /// </summary>
    [Fact]
    public void FinalDoorHurtsThePlayerWhoTouchesIt()
    {
        Player player = MakePlayer(0);
        AddComponent<FinalDoorScript>(Body("Door", 5)).gameObject.SetActive(true);

        Steps(1);
        player.transform.position = new Vector3(4.5f, 0);
        Steps(2);

        Assert.Equal(90, player.healthScript._health);
    }

    /// <summary>
    /// Palo starts at 4 on layer 0 and moves 0.5 a step. After six steps it has closed to within
    /// the attack distance of 2 of a player at 0.
    /// </summary>
    private static GameObject MakePalo()
    {
        GameObject gameObject = Body("Palo", 4);
        AddComponent<Palo>(gameObject, ("_minAttackDistance", 2f), ("_attacksAnimations", new List<string> { "Slash", "Roar" }), ("_moveSpeed", 4f), ("_chillingTime", 1f), ("_attackCooldown", 0.5f));
        gameObject.SetActive(true);
        Steps(6);
        return gameObject;
    }

    /// <summary>
    /// The 0.5 s cooldown is four steps, so the second attack, Roar, comes on the fifth. The 1 s
    /// rest after it keeps x at 0 through seven steps, and the attacks wrap back to Slash. With the
    /// player at -6, Palo walks from 1.5 to 0.5; stun holds it there, and one step after unstun it
    /// reaches 0.
    /// </summary>
    [Fact]
    public void PaloChasesAttacksInOrderRestsAndFreezesWhenStunned()
    {
        Player player = MakePlayer(0);
        GameObject palo = MakePalo();
        var animator = palo.GetComponent<Animator>();
        Assert.Equal((1.5f, true), (palo.transform.position.x, palo.GetComponent<SpriteRenderer>().flipX));
        Assert.Equal(("Slash", false), (animator.played.Single(), palo.GetComponent<Collider2D>().enabled));

        palo.SendMessage("EndAttack");
        Assert.True(palo.GetComponent<Collider2D>().enabled);
        Steps(4);
        Assert.Single(animator.played);
        Steps(1);
        Assert.Equal(new[] { "Slash", "Roar" }, animator.played);

        palo.SendMessage("EndAttack");
        Steps(7);
        Assert.Equal((2, 1.5f, 0f), (animator.played.Count, palo.transform.position.x, animator.values["x"]));
        Steps(2);
        Assert.Equal("Slash", animator.played.Last());

        palo.SendMessage("EndAttack");
        player.transform.position = new Vector3(-6, 0);
        Steps(6);
        Assert.Equal(0.5f, palo.transform.position.x);
        palo.SendMessage("OnStun");
        Steps(4);
        Assert.Equal(0.5f, palo.transform.position.x);
        palo.SendMessage("OnUnstun");
        Steps(1);
        Assert.Equal(0, palo.transform.position.x);
    }

    /// <summary>
    /// The boss stands at 2 on the enemy layer; the scream offset is 1.5 sideways and 0.5 up.
    /// </summary>
    private static GameObject MakeBoss(bool flipX, params (string, object)[] stomp)
    {
        GameObject boss = Body("Palo", 2, EnemyLayer);
        boss.GetComponent<SpriteRenderer>().flipX = flipX;
        AddComponent<Scream>(boss, ("_screamEffectPosMultipplier", new Vector2(1.5f, 0.5f)));
        AddComponent<Stomp>(boss, stomp).gameObject.SetActive(true);
        return boss;
    }

    /// <summary>
    /// Unflipped, the scream appears at 2 + 1.5 = 3.5 with scale 1; flipped, it appears at 2 - 1.5
    /// = 0.5 with scale -1 toward the faced side. The Empty check relies on Destroy taking effect
    /// at once.
    /// </summary>
    [Theory]
    [InlineData(false, 3.5f, 1)]
    [InlineData(true, 0.5f, -1)]
    public void ScreamAppearsAtTheOffsetOnTheFacedSide(bool flipX, float x, float scaleX)
    {
        GameObject boss = MakeBoss(flipX);

        boss.SendMessage("StartScream");
        Transform scream = Object.FindObjectsOfType<PaloHitbox>().Single().transform;
        Assert.Equal((x, 0.5f, scaleX), (scream.position.x, scream.position.y, scream.localScale.x));

        boss.SendMessage("StopScreaming");
        Assert.Empty(Object.FindObjectsOfType<PaloHitbox>());
    }

    /// <summary>
    /// Facing left, the first column rises at 2 - 1.5 = 0.5, at y -1.5, under the player, and
    /// climbs 1 per second, so three 0.25 s steps bring it to -0.75 and cost the player 1. At one
    /// second the second column appears at -1, one gap further left. After five more steps the
    /// first, past its two-second life, is gone, leaving -1 and -2.5. With at most three columns,
    /// nothing is left eight steps later.
    /// </summary>
    [Fact]
    public void StompRaisesColumnsAheadOneGapApartThatHurtThePlayer()
    {
        Player player = MakePlayer(0.5f);
        GameObject boss = MakeBoss(true, ("_spawnColumnTimeDifference", 1f), ("_columnLifeTime", 2f), ("_columnSpeed", 1f), ("_maxColumnCount", 3), ("_distanceBetweenColumns", 1.5f));
        Vector3[] Columns() => Object.FindObjectsOfType<PaloHitbox>().Select(column => column.transform.position).ToArray();

        boss.SendMessage("StartStomp");
        Assert.Equal((0.5f, -1.5f), (Columns()[0].x, Columns()[0].y));
        Steps(3, 0.25f);
        Assert.Equal(-0.75f, Columns().Single().y);
        Assert.Equal(99, player.healthScript._health);
        Steps(1, 0.25f);
        Assert.Equal((-1f, -1.25f), (Columns()[1].x, Columns()[1].y));
        Steps(5, 0.25f);
        Assert.Equal(new[] { -1f, -2.5f }, Columns().Select(column => column.x));
        Steps(8, 0.25f);
        Assert.Empty(Columns());
    }

    /// <summary>
    /// Counts Interact calls, so the test can tell which object was used.
    /// </summary>
    private class Lever : InteractObject
    {
        public int uses;

        public override void Interact()
        {
            uses++;
        }
    }

    /// <summary>
    /// Lever is at 1 and Chest at 2, and the prompt names only the nearer one; at -5 neither is in
    /// range and no prompt is active. The press uses the Lever alone and plays its interact
    /// animation on the player. CantInteract blocks the next press until CanInteract is sent.
    /// </summary>
    [Fact]
    public void InteractionUsesTheNearestObjectInRange()
    {
        Player player = MakePlayer(0);
        var levers = new[] { ("Lever", 1), ("Chest", 2) }.Select(each => AddComponent<Lever>(Body(each.Item1, each.Item2), ("_interactObjectName", each.Item1), ("interactAnimationName", "Pull"))).ToArray();
        levers.ToList().ForEach(lever => lever.gameObject.SetActive(true));
        var interactSystem = player.GetComponent<InteractSystem>();
        string[] Prompts() => Object.FindObjectsOfType<TMP_Text>().Select(text => text.text).ToArray();

        Steps(1);
        Assert.Equal(new[] { "Lever" }, Prompts());
        player.transform.position = new Vector3(-5, 0);
        Steps(1);
        Assert.Empty(Prompts());

        player.transform.position = Vector3.zero;
        Steps(1);
        Press(interactSystem.OnInteract);
        Assert.Equal((1, 0), (levers[0].uses, levers[1].uses));
        Assert.Equal(new[] { "Pull" }, player.animator.played);

        player.gameObject.SendMessage("CantInteract");
        Press(interactSystem.OnInteract);
        Assert.Equal(1, levers[0].uses);
        player.gameObject.SendMessage("CanInteract");
        Press(interactSystem.OnInteract);
        Assert.Equal(2, levers[0].uses);
    }

    [Fact]
    public void CutsceneClickRunsOnlyTheShownLine()
    {
        GameObject panel = Body("Cutscene", 0);
        var calls = new int[2];
        var lines = Enumerable.Range(0, 2).Select(line => new CutsceneButton { text = "Line " + line, hovoriaciSprite = new Sprite(), events = new UnityEvent() }).ToList();
        lines.ForEach(line => line.events.AddListener(() => calls[lines.IndexOf(line)]++));
        TMP_Text text = AddComponent<TMP_Text>(panel);
        Image image = AddComponent<Image>(panel);
        Button button = AddComponent<Button>(panel);
        var cutscene = AddComponent<CutSceneScript>(panel, ("_allTexts", lines), ("_cutsceneText", text), ("_hovoriaciImage", image), ("_cutsceneButton", button));
        lines[0].events.AddListener(() => cutscene.SetText(1));
        panel.SetActive(true);
        Assert.Equal(("Line 0", lines[0].hovoriaciSprite), (text.text, image.sprite));

        button.onClick.Invoke();
        Assert.Equal(("Line 1", lines[1].hovoriaciSprite), (text.text, image.sprite));
        button.onClick.Invoke();
        Assert.Equal(new[] { 1, 1 }, calls);
    }
}
