// One test a job, each on the start's own scene, with frames run until the result shows.
// The engine stand-in is one static scene, so these run one after another in this one class.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class JobTests {

	/// <summary>
	/// xUnit makes a new instance for each test, so each test gets a fresh scene on a cleared
	/// Engine.
	/// </summary>
	readonly Scene scene = Scene.Load();

	static void RunUntil(Func<bool> done) {
		// Checks once per 0.02 s frame for at most 2000 frames, 40 s of game time, then asserts,
		// so a result that never shows fails instead of hanging.
		for (int frame = 0; frame < 2000 && !done(); frame++) Engine.Run(Time.deltaTime);
		Assert.True(done());
	}

	static string Playing(TerrorBehaviour1 enemy) => enemy.GetComponent<Animator>().playing;

	/// <summary>
	/// Single throws unless exactly one state is enabled; the stub's CrossFade leaves only the
	/// last-faded one enabled.
	/// </summary>
	static string Fading(TerrorBehaviour1 enemy) => enemy.GetComponent<Animation>().Cast<AnimationState>().Single(s => s.enabled).name;

	void StartGameWithout(TerrorBehaviour1 quiet) {
		// An inactive object's behaviours never get Start or Update from Engine.Run, and Raycast
		// skips it.
		quiet.gameObject.SetActive(false);
		GameManager.Instance.isGameStart = true;
		GameManager.Instance.isAttackPos = true;
	}

	[Fact]
	public void TypewriterTypesLetterByLetterWithSoundWhenSet() {
		scene.dialog.text = "Go!";
		Engine.Run(0.1f);
		// With typy unset, five frames must already have emptied the text.
		Assert.Equal("", scene.dialog.text);
		GameManager.Instance.typy = true;
		string shown = "";
		int frames = 0;
		while (shown != "Go!" && frames++ < 100) {
			Engine.Run(Time.deltaTime);
			// Each frame the text either stays or gains exactly the next letter of "Go!".
			Assert.True(scene.dialog.text == shown || scene.dialog.text == "Go!".Substring(0, shown.Length + 1));
			shown = scene.dialog.text;
		}
		Assert.False(GameManager.Instance.typy);
		// Three letters must take 22 to 25 frames, that is 0.44 to 0.5 s.
		Assert.InRange(frames, 2 * 11, 2 * 12 + 1);
		Assert.Equal(3, scene.voice.played);

		// With no clip the typing must still run, the first letter within one frame, and the sound
		// count must stay at 3.
		scene.dialog.GetComponent<AutoType>().sound = null;
		GameManager.Instance.typy = true;
		Engine.Run(0.02f);
		Assert.Equal("G", scene.dialog.text);
		RunUntil(() => scene.dialog.text == "Go!");
		Assert.Equal(3, scene.voice.played);
	}

	[Fact]
	public void EnemiesWakeOnGameStart() {
		Vector3 at = scene.patrol.transform.position;
		Engine.Run(1);
		Assert.Null(Playing(scene.guard));
		Assert.Equal(at, scene.patrol.transform.position);
		GameManager.Instance.isGameStart = true;
		Engine.Run(0.04f);
		Assert.Equal("fire", Playing(scene.guard));
		Assert.Contains(Playing(scene.patrol), new[] { "run", "walk" });
		Assert.NotEqual(at, scene.patrol.transform.position);
	}

	[Fact]
	public void PatrolRunsToTheChosenPathAndAttacksThere() {
		StartGameWithout(scene.guard);
		Vector3 at = scene.patrol.transform.position;
		Engine.Run(0.1f);
		Assert.Equal(scene.patrol.moveSpeed == 1.5f ? "walk" : "run", Playing(scene.patrol));
		// Five frames at moveSpeed units a second: at 1.5 that is 0.15, to three decimal places.
		Assert.Equal(scene.patrol.moveSpeed * 0.1f, Vector3.Distance(at, scene.patrol.transform.position), 3);
		scene.patrol.SetWaypoints(2);
		// The later call wins: the patrol must end 1.9 to 2 units from set 3's first point, (16,
		// 0, 14).
		scene.patrol.SetWaypoints(3);
		RunUntil(() => Playing(scene.patrol) == "fire");
		Assert.InRange(Vector3.Distance(scene.patrol.attackwaypoints3[0].position, scene.patrol.transform.position), 1.9f, 2);
		scene.patrol.GetComponent<Status>().hp = 90;
		scene.patrol.doCommand(0);
		Engine.Run(0.02f);
		Assert.Equal(2, scene.patrol.moveSpeed);
	}

	[Fact]
	public void AttackTurnsAboutTheVerticalAxisShootsInRangeAndMovesOn() {
		StartGameWithout(scene.patrol);
		// From the guard at (0, 0, 12) the player is at (0, 5, -12), yet the guard must face (0,
		// 0, -1): only its yaw follows.
		scene.player.transform.position = new Vector3(0, 5, 0);
		Engine.Run(1);
		Vector3 facing = scene.guard.transform.rotation * new Vector3(0, 0, 1);
		Assert.True(Vector3.Distance(facing, new Vector3(0, 0, -1)) < 0.01f);
		Assert.Equal("fire", Playing(scene.guard));
		Assert.Equal(scene.guard.transform.position, Engine.objects.Last(o => o.name == "Bullet(Clone)").transform.position);

		// The player is 13 units away, the square root of 25 + 144, beyond a range of 5, so after
		// 0.1 s no bullets may follow.
		scene.guard.shotRange = 5;
		Engine.Run(0.1f);
		int bullets = scene.Bullets();
		Engine.Run(3);
		Assert.Equal("idel", Playing(scene.guard));
		Assert.Equal(bullets, scene.Bullets());

		scene.guard.gameObject.SetActive(false);
		scene.patrol.gameObject.SetActive(true);
		bullets = scene.Bullets();
		RunUntil(() => Playing(scene.patrol) == "fire");
		RunUntil(() => Playing(scene.patrol) != "fire");
		Assert.InRange(scene.Bullets() - bullets, 5, 6);
		Vector3 at = scene.patrol.transform.position;
		Engine.Run(0.5f);
		Assert.NotEqual(at, scene.patrol.transform.position);
	}

	[Fact]
	public void ShotsCostHealthOnlyOnThePlayerWhileInAttackPosition() {
		// Cases: attack position, player's tag, expected health and blood; off the Player tag the
		// blood still shows but health stays 100.
		foreach ((bool attackPos, string tag, int health, bool blood) in new[] { (true, "Player", 90, true), (false, "Player", 100, false), (true, "Untagged", 100, true) }) {
			Scene shot = Scene.Load();
			StartGameWithout(shot.patrol);
			GameManager.Instance.isAttackPos = attackPos;
			shot.player.tag = tag;
			shot.guard.shootAccuracy = 0;
			// With these values exactly one bullet must come in 0.4 s, 20 frames.
			shot.guard.shotDelay = 10;
			Engine.Run(0.4f);
			Assert.Equal(1, shot.Bullets());
			Assert.Equal(health, GameManager.Instance.PlayerHealth);
			Assert.Equal(blood, shot.blood.activeSelf);
			// The slider follows health only while blood shows; otherwise it keeps Load's 100.
			Assert.Equal(blood ? health : 100, shot.slider.value);
			Engine.Run(0.2f);
			Assert.False(shot.blood.activeSelf);
		}
	}

	[Fact]
	public void PauseStopsTheAnimatorAndSpeedForItsTime() {
		StartGameWithout(scene.guard);
		Engine.Run(0.1f);
		float speed = scene.patrol.moveSpeed;
		Vector3 at = scene.patrol.transform.position;
		scene.patrol.SetPauseAnimation(1);
		// Within the 1 s pause, 0.9 s in, the enemy must be frozen; 0.2 s later, 1.1 s in, it must
		// have resumed.
		Engine.Run(0.9f);
		Assert.False(scene.patrol.GetComponent<Animator>().enabled);
		Assert.Equal(0, scene.patrol.moveSpeed);
		Assert.Equal(at, scene.patrol.transform.position);
		Engine.Run(0.2f);
		Assert.True(scene.patrol.GetComponent<Animator>().enabled);
		Assert.Equal(speed, scene.patrol.moveSpeed);
		Assert.NotEqual(at, scene.patrol.transform.position);
	}

	[Fact]
	public void IdleStopsAndLooksAround() {
		StartGameWithout(scene.guard);
		Engine.Run(0.5f);
		scene.patrol.doCommand(4);
		// 0.3 s to settle into idle, then a whole second without moving.
		Engine.Run(0.3f);
		Vector3 at = scene.patrol.transform.position;
		Engine.Run(1);
		Assert.Equal(at, scene.patrol.transform.position);
		Assert.Contains(Fading(scene.patrol), new[] { "LookAround2", "SitdownLookAround", "IdleSitdownOnce" });
	}

	[Fact]
	public void DeathSwitchesTheEnemyOff() {
		GameManager.Instance.isGameStart = true;
		Engine.Run(0.5f);
		scene.guard.doCommand(5);
		Assert.False(scene.guard.enabled);
		Assert.False(scene.guard.GetComponent<Animator>().enabled);

		scene.patrol.DeadAction();
		Assert.False(scene.patrol.GetComponent<CharacterController>().enabled);
		Assert.Equal("death", Playing(scene.patrol));
		Assert.True(scene.patrol.enabled);
		// DeadAction leaves the script on for a while; within 0.6 s it must be off, and no bullets
		// may follow in 5 s.
		Engine.Run(0.6f);
		Assert.False(scene.patrol.enabled);
		int bullets = scene.Bullets();
		Engine.Run(5);
		Assert.Equal(bullets, scene.Bullets());
	}

	[Fact]
	public void HitReactionDependsOnTheStateAndGoesOn() {
		GameManager.Instance.isGameStart = true;
		Engine.Run(0.1f);
		// Each row: the state faded to first, the hit states allowed, the state after a second and
		// the speed then.
		foreach ((TerrorBehaviour1 enemy, string from, string hits, string after, float speedAfter) in new[] {
			(scene.guard, "SitdownLookAround", "HittedSitdown", "SitdownLookAround", 0f),
			(scene.guard, "ShootForward", "HittedShootPos HittedStand", "ShootForward", 0f),
			(scene.patrol, "Idle", "HittedStand", "InjuryRun", 2f) }) {
			enemy.GetComponent<Animation>().CrossFade(from);
			enemy.HittedAction();
			Assert.Contains(Fading(enemy), hits.Split(' '));
			Assert.Equal(0, enemy.moveSpeed);
			Engine.Run(1);
			Assert.Equal(after, Fading(enemy));
			Assert.Equal(speedAfter, enemy.moveSpeed);
		}
	}
}
