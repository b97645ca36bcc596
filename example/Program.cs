// The start: does the engine's part. It loads the scene that the scripts expect, raises the
// GameManager flags as the rest of the game would, and runs 20 seconds of frames, printing each
// second what a player would see.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// Load empties the static Engine first, so the scene holds only what it builds, and
// GameManager.Instance exists only after it, because Awake runs inside AddComponent.
Scene scene = Scene.Load();
GameManager.Instance.isGameStart = true;
GameManager.Instance.isAttackPos = true;
GameManager.Instance.typy = true;
// Each Engine.Run(1) is 50 frames of 0.02 s, and Time.time is the frame count times 0.02, so the
// lines read 1s up to 20s.
for (int second = 0; second < 20; second++) {
	Engine.Run(1);
	System.Console.WriteLine($"{Time.time:F0}s \"{scene.dialog.text}\" | guard {Seen(scene.guard)} | patrol {Seen(scene.patrol)} | health {GameManager.Instance.PlayerHealth}, slider {scene.slider.value}, blood {(scene.blood.activeSelf ? "shows" : "hidden")}, bullets {scene.Bullets()}");
}

// Position is printed to one decimal; the state is the Animator's last Play argument, printed
// empty while none has been played.
static string Seen(TerrorBehaviour1 enemy) => $"{enemy.transform.position} {enemy.GetComponent<Animator>().playing}";

// The scene, built as the engine would load it.
public class Scene {
	public GameObject player, blood;
	public Text dialog;
	public AudioSource voice;
	public Slider slider;
	public TerrorBehaviour1 guard, patrol;
	/// <summary>
	/// An inactive template; the stub's Instantiate makes new objects named "Bullet(Clone)", which
	/// Bullets counts.
	/// </summary>
	GameObject bullet;

	public static Scene Load() {
		Engine.Reset();
		new GameObject("GameManager").AddComponent<GameManager>();
		Scene scene = new Scene();
		scene.player = new GameObject("Player");
		scene.player.tag = "Player";
		scene.player.AddComponent<CharacterController>();
		GameObject dialog = new GameObject("Dialog");
		scene.dialog = dialog.AddComponent<Text>();
		scene.dialog.text = "Two of them. Stay low and watch the road.";
		scene.voice = dialog.AddComponent<AudioSource>();
		// sound is set after AddComponent returns, so AutoType's Awake, run inside AddComponent,
		// sees it unset.
		dialog.AddComponent<AutoType>().sound = new AudioClip();
		scene.slider = new GameObject("Slider").AddComponent<Slider>();
		scene.slider.value = 100;
		scene.blood = new GameObject("Blood");
		scene.blood.SetActive(false);
		scene.bullet = new GameObject("Bullet");
		scene.bullet.SetActive(false);
		// Enemy copies player, bullet, slider and blood from these fields, so it must run after
		// they are set.
		scene.guard = scene.Enemy("Guard", 1, new Vector3(0, 0, 12));
		scene.patrol = scene.Enemy("Patrol", 2, new Vector3(10, 0, 20));
		scene.patrol.attackwaypoints1 = new[] { Point(6, 8), Point(2, 6) };
		scene.patrol.attackwaypoints2 = new[] { Point(12, 8), Point(8, 4) };
		scene.patrol.attackwaypoints3 = new[] { Point(16, 14), Point(10, 10) };
		return scene;
	}

	TerrorBehaviour1 Enemy(string name, int level, Vector3 position) {
		GameObject enemy = new GameObject(name);
		enemy.transform.position = position;
		enemy.AddComponent<Status>();
		enemy.AddComponent<CharacterController>();
		enemy.AddComponent<Animator>();
		enemy.AddComponent<Animation>().AddClip(new AnimationClip { length = 1 }, "HittedShootPos");
		// Added last, so its Awake finds the other components already there; the fields below are
		// set after Awake and before Start, which comes on the first frame.
		TerrorBehaviour1 terror = enemy.AddComponent<TerrorBehaviour1>();
		terror.enemyLevel = level;
		terror.target = player.transform;
		terror.bullet = bullet;
		terror.shotPos = enemy.transform;
		terror.slider = slider;
		terror.blood = blood;
		return terror;
	}

	static Transform Point(float x, float z) {
		Transform point = new GameObject("Waypoint").transform;
		point.position = new Vector3(x, 0, z);
		return point;
	}

	public int Bullets() => Engine.objects.Count(o => o.name == "Bullet(Clone)");
}
