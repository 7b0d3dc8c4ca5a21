// The host's part, as a scene and the engine would play it: builds one small level, runs it at a
// fixed step, presses interact and attack, clicks the cutscene and fires the clips' events.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using static UnityEngine.Engine;

// Every placed object is kept here so that all of them can be switched on together once their
// fields are set.
var level = new List<GameObject>();
GameObject Place(string name, float x, int layer = 0)
{
    var gameObject = new GameObject(name) { layer = layer };
    // Starting inactive keeps AddComponent from waking a behaviour before its serialized fields
    // are set; Awake runs for all of them at the SetActive(true) below.
    gameObject.SetActive(false);
    gameObject.transform.position = new Vector3(x, 0);
    level.Add(gameObject);
    return gameObject;
}
GameObject Body(string name, float x, int layer = 0)
{
    GameObject gameObject = Place(name, x, layer);
    AddComponent<SpriteRenderer>(gameObject);
    AddComponent<Animator>(gameObject);
    AddComponent<Collider2D>(gameObject);
    return gameObject;
}

GameObject player = Body("Player", 0, 1);
AddComponent<Health>(player, ("_startHealth", 100f));
AddComponent<Player>(player);
// The mask 1 << 2 selects layer 2, the layer the enemy is placed on.
Fighting fighting = AddComponent<Fighting>(player, ("_attackLayerMask", (LayerMask)(1 << 2)));
InteractSystem interactSystem = AddComponent<InteractSystem>(player);

GameObject enemy = Body("Enemy", 6, 2);
AddComponent<EnemyHealth>(enemy, ("_startHealth", 3f));
var wayPoints = new List<Transform> { Place("Waypoint", 8).transform, Place("Waypoint", 3).transform };
// The sight mask 1 << 1 selects the player's layer 1, and the enemy walks between the waypoints at
// 8 and 3.
AddComponent<EnemyScript>(enemy, ("wayPoints", wayPoints), ("speed", 2f), ("_chillTime", 1f), ("_visionDistance", 3f), ("_seeLayerMask", (LayerMask)(1 << 1)));

AddComponent<InteractObject>(Place("Lever", -1), ("_interactObjectName", "Lever"));
// The door gets a bare collider of unit size, and at 0.9 it already overlaps the player's box at
// 0, since 0.9 is less than 0.5 + 0.5. The first frame's contact pass therefore reports the two
// touching.
AddComponent<FinalDoorScript>(AddComponent<Collider2D>(Place("FinalDoor", 0.9f)).gameObject);

GameObject palo = Body("Palo", -14);
AddComponent<Palo>(palo, ("_attacksAnimations", new List<string> { "Slash", "Scream", "Stomp" }), ("_moveSpeed", 2f), ("_minAttackDistance", 2f), ("_attackCooldown", 1f), ("_chillingTime", 3f));
AddComponent<Scream>(palo, ("_screamEffectPosMultipplier", new Vector2(1.5f, 0)));
AddComponent<Stomp>(palo, ("_maxColumnCount", 3), ("_distanceBetweenColumns", 1f), ("_columnLifeTime", 1f), ("_columnSpeed", 2f));

GameObject panel = Place("Cutscene", 0);
TMP_Text text = AddComponent<TMP_Text>(panel);
Button button = AddComponent<Button>(panel);
var lines = new[] { "The door is near.", "Palo is coming!" }.Select(line => new CutsceneButton { text = line, events = new UnityEvent() }).ToList();
var cutscene = AddComponent<CutSceneScript>(panel, ("_allTexts", lines), ("_cutsceneText", text), ("_hovoriaciImage", AddComponent<Image>(panel)), ("_cutsceneButton", button));
// Clicking while the first line is shown runs this listener, which moves the panel on to the
// second line.
lines[0].events.AddListener(() => cutscene.SetText(1));

level.ForEach(each => each.SetActive(true));
Debug.Log("Cutscene: " + text.text);
Animator animator = player.GetComponent<Animator>(), paloAnimator = palo.GetComponent<Animator>();
int clips = 0;
float clipEnd = -1;
// 240 frames of 0.05 s play twelve seconds; time is the clock after this frame's step, for example
// 1 s at frame 20.
for (int frame = 1; frame <= 240; frame++)
{
    float time = frame * 0.05f;
    Step(0.05f);
    if (frame == 10) Press(interactSystem.OnInteract);
    if (frame == 30) Press(fighting.OnAttack);
    if (frame == 10 || frame == 30) Debug.Log("The player plays " + animator.played.Last());
    // The stub Animator plays nothing, so the attack clip's events are sent by hand: CantAttack
    // with the press and EndAttack two frames (0.1 s) later.
    if (frame == 30) player.SendMessage("CantAttack");
    if (frame == 32) player.SendMessage("EndAttack");
    if (frame == 20) button.onClick.Invoke();
    if (frame == 20) Debug.Log("Cutscene: " + text.text);
    // At most one newly played clip is taken a frame, in order, through the clips index. Scream
    // and Stomp get their start events, and every clip is given 0.5 s before it ends.
    if (paloAnimator.played.Count > clips)
    {
        string clip = paloAnimator.played[clips++];
        Debug.Log("Palo plays " + clip);
        if (clip == "Scream") palo.SendMessage("StartScream");
        if (clip == "Stomp") palo.SendMessage("StartStomp");
        clipEnd = time + 0.5f;
    }
    // When the half second is up, both end events are sent whatever the clip was, and a clipEnd of
    // -1 marks that no clip is running.
    if (clipEnd >= 0 && time >= clipEnd)
    {
        palo.SendMessage("StopScreaming");
        palo.SendMessage("EndAttack");
        clipEnd = -1;
    }
    // Every twentieth frame, once a second, the state is logged; the prompts are the names on
    // every InteractUiHandler whose panel is active.
    if (frame % 20 == 0)
    {
        var prompts = Object.FindObjectsOfType<InteractUiHandler>().Where(each => each._interactPanel.activeSelf).Select(each => each.interactObjectNameText.text);
        Debug.Log($"{time:0}s: health {player.GetComponent<Health>()._health}, player at {player.transform.position.x:0.#}, enemy at {enemy.transform.position.x:0.#}, Palo at {palo.transform.position.x:0.#}, prompt: {string.Join(", ", prompts)}");
    }
}

// One press as the handlers see it: a started context, then two without started, in the pattern of
// an action's started, performed and canceled callbacks.
static void Press(System.Action<InputAction.CallbackContext> handler)
{
    handler(new InputAction.CallbackContext { started = true });
    handler(new InputAction.CallbackContext());
    handler(new InputAction.CallbackContext());
}
